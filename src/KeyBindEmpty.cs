/*
 * Key-bind component with no input of its own: Initialize stores the group and registers with the
 * UIKeyBindManager singleton, ignoring the key code, and OnDestroy unregisters it.
 */
using UnityEngine;

public class KeyBindEmpty : MonoBehaviour, UIKeyBindManager.KeyBindComponent
{
    #region KeyBindComponent 接口
    public GameObject Target { get { return gameObject; } }

    public GameObject BelongGroup { get { return _belongGO; } }
    #endregion


    private GameObject _belongGO = null;



    private void Start()
    {

    }

    public void Initialize(GameObject belongGO, KeyCode keyCode)
    {
        _belongGO = belongGO;

        if (UIKeyBindManager.Instance != null)
            UIKeyBindManager.Instance.RegisterComponent(this);
    }

    /// <summary>
    /// Does nothing, since this component holds no binding to switch on or off.
    /// </summary>
    public void Enable(bool enable)
    {
         
    }

    private void OnDestroy()
    {
        if (UIKeyBindManager.Instance != null)
            UIKeyBindManager.Instance.RemoveComponent(this);

        _belongGO = null;
    }
}
