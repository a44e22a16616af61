using UnityEngine;

/// <summary>
/// Sends functionName to target (or to itself) when the object is dragged (with the drag delta)
/// or when something is dropped on it (with the dropped object).
/// </summary>
public class UIDragDropMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnDrag,
        OnDrop,
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnDrag;

    void OnDrag(Vector2 delta)
    {
        if (enabled && trigger == Trigger.OnDrag)
        {
            Send(delta);
        }
    }

    void OnDrop(GameObject go)
    {
        if (enabled && trigger == Trigger.OnDrop)
        {
            Send(go);
        }
    }

    private void Send(object value)
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
    }
}
