/*
 * Turns a GameObject into a key-bound button: Initialize records its group, attaches a new
 * UIButtonKeyBinding for the given key and registers with the UIKeyBindManager singleton; Enable
 * toggles that binding and OnDestroy unregisters.
 */
using UnityEngine;

public class KeyBindButton : MonoBehaviour, UIKeyBindManager.KeyBindComponent {

    #region KeyBindComponent 接口
    public GameObject Target { get { return gameObject; } }

    public GameObject BelongGroup { get { return _belongGO; } }
    #endregion


    private GameObject _belongGO = null;

    private UIButtonKeyBinding uiBKB = null;
 
    private void Start () {
	
	}
    
    public void Initialize(GameObject belongGO, KeyCode keyCode)
    {
        _belongGO = belongGO;

        // Destroying any previous binding first lets Initialize run again without stacking two
        // bindings on the object.
        if (uiBKB != null)
            Destroy(uiBKB);

        uiBKB = gameObject.AddComponent<UIButtonKeyBinding>();
        uiBKB.keyCode = keyCode;

        if (UIKeyBindManager.Instance != null)
            UIKeyBindManager.Instance.RegisterComponent(this);
    }

    public void Enable(bool enable)
    {
        if (uiBKB != null)
            uiBKB.enabled = enable;
    }

    private void OnDestroy()
    {
        if(UIKeyBindManager.Instance != null)
            UIKeyBindManager.Instance.RemoveComponent(this);

        _belongGO = null;

        uiBKB = null;
    }



}
