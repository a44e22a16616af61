/*
 * Sets up the real-time scene on Start. It turns off NetworkController, then either opens the
 * cross PvP search page through a new page manager or instantiates the role selection prefab and
 * hands it the scene's panel, UI root and lights.
 */
using UnityEngine;
public class RealTimeSceneController : MonoBehaviour {
	
	public UIPanel RootPanel;
	public GameObject UIRoot2D;
	public GameObject GameLight1;
	public GameObject GameLight2;

    private UIPageManager upm;

    public UIPageManager PageManager { get { return upm; } }
    void Start()
    {
        // 必須設成失效，不然會去偵測網路掉了
        NetworkController.Instance.test = NetworkController.Instance.enabled = false;

        // Only the key's presence is checked, not its value, and without the key PageManager stays
        // null.
        if (CrossSceneDataModel.Instance.intTable.ContainsKey("isCrossPvp")){
            upm = new GameObject("UIPageManager").AddComponent<UIPageManager>();
            upm.Initialize(null, RootPanel);
            upm.PushPage("CrossPvpSearchEnemyPage");
        }else{
            RealTimeSelectRolePage SelectRole = NGUITools.AddChild(this.gameObject,Resources.Load("UILocal/Prefabs/RealTimeSelectRolePage")as GameObject).GetComponent<RealTimeSelectRolePage>();
            SelectRole.ShowContent(RootPanel.gameObject,UIRoot2D,GameLight1,GameLight2);
        }
    }
}
