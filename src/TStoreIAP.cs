using UnityEngine;


/// <summary>
/// This class handles in-apps purchase and processes results from the BillingReceiver's functions.
/// </summary>
public class TStoreIAP : MonoBehaviour
{
	
	/// <summary>
	/// Holds the latest text the Java side passed to AndroidLog. Each message replaces the previous
	/// one.
	/// </summary>
	public string androidLog;
	
	// BP
	public string appID = "YOUR_TSTORE_APP_ID";
	public string bpIP = string.Empty;
	public int bpPort = 0;

	private AndroidJavaObject activity;

    static GameObject _objInstance = null;

	private static TStoreIAP _instance = null ;
	/// <summary>
	/// On first access this creates a "TStoreIAP" GameObject that survives scene loads. A component
	/// placed in a scene by hand does not become _instance.
	/// </summary>
	public static TStoreIAP Instance
	{
		get
		{
			if ( _instance == null ) {
                _objInstance = new GameObject("TStoreIAP");
				_instance = _objInstance.AddComponent<TStoreIAP>();
                DontDestroyOnLoad(_objInstance);
			}  
			return _instance;
		}
	}
	
	/// <summary>
	/// activity is set only here, and every bridge method calls into it, so Awake must have run on
	/// Android first.
	/// </summary>
	private void Awake(){
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
		activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}
	
	void OnApplicationPause() {
		Debug.Log("OnApplicationPause()");
	}
    void OnApplicationQuit(  ) {
        Debug.Log("OnApplicationQuit()");
    }
	void OnApplicationFocus( ) {
		Debug.Log("OnApplicationFocus()");
	}
	


	// TStoreAP 호출시 가장 먼저 수행할 코드
	public void InitActivity () {
		// Unity Initialize 시점에서 수행할 작업을 위해 UnityPlayer 로 activity 을 넘김.
		activity.Call("initActivity", "TStoreIAP", "Initialize");
	}

	// iap초기화 한다., 안드로이드 모바일에서만 가능하다.
	void Initialize()
	{
		activity.Call("initAPLib", appID, bpIP, bpPort);
	}

	// from AP
	void AndroidLog(string newAndroidLog) {
		androidLog = newAndroidLog;
	}
	
	/// <summary>
	/// Forwards the result to a GameObject named "AppStore" through SendMessage. If none exists,
	/// nothing happens.
	/// </summary>
	public void RequestFailed() {
		GameObject scrollView = GameObject.Find("AppStore");
		if (scrollView) {
			scrollView.SendMessage("RequestFailed");
		}
	}
	public void PurchaseSuccessful(string productID) {
		GameObject scrollView = GameObject.Find("AppStore");
		if (scrollView) {
			scrollView.SendMessage("PurchaseSuccessful", productID);
		}
	}
	
	
	// BP Bridge Method
	public void PopPurchaseDlg(string productID){
		activity.Call("popPurchaseDlgWrapper", productID);
	}
	
	public void SendItemAuth(string productID){
		activity.Call("sendItemAuthWrapper", productID);
	}
	
	public void SendItemWholeAuth(){
		activity.Call("sendItemWholeAuthWrapper");
	}	

	public void SendItemUse(string productID){
		activity.Call("sendItemUseWrapper", productID);
	}
}
