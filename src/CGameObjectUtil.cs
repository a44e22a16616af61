using UnityEngine;

/// <summary>
/// Lookups below a transform by object name, searching the whole subtree depth first.
/// </summary>
public static class CGameObjectUtil
{
    /// <summary>
    /// The first object named name below parent (parent itself not included), or null.
    /// </summary>
    public static GameObject FindObjectWithName(Transform parent, string name)
    {
        Transform found = FindTransform(parent, name);
        return found != null ? found.gameObject : null;
    }

    /// <summary>
    /// Sets component to the componentType component of the object named name below parent and
    /// returns true; leaves it as it is and returns false when the object or the component is
    /// missing, logging a warning when report is set.
    /// </summary>
    public static bool FindComponentWithName<TType, TComponent>(Transform parent, string name, TType componentType, ref TComponent component, bool report)
        where TComponent : Component
    {
        System.Type type = componentType as System.Type ?? typeof(TComponent);
        Transform found = FindTransform(parent, name);
        TComponent c = found != null ? found.GetComponent(type) as TComponent : null;
        if (c == null)
        {
            if (report)
            {
                Debug.LogWarning(string.Format("CGameObjectUtil: no {0} on \"{1}\" under {2}", type.Name, name, parent != null ? parent.name : "null"));
            }
            return false;
        }
        component = c;
        return true;
    }

    /// <summary>
    /// Shows or hides every direct child of go; go itself keeps its state.
    /// </summary>
    public static void ActiveOnChild(GameObject go, bool active)
    {
        if (go == null)
        {
            return;
        }
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            t.GetChild(i).gameObject.SetActive(active);
        }
    }

    private static Transform FindTransform(Transform parent, string name)
    {
        if (parent == null)
        {
            return null;
        }
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindTransform(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
