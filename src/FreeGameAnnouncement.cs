/*
 * Shows a free-game ad page on top of another UI page. Show builds the panel once, raises a
 * loading box and starts a chain of form posts: first for an API token, then for the ad data, then
 * a download of the ad image. Each step runs as a coroutine and passes what it parsed (token,
 * advertisement_id, image_url, store_url) to the next step through instance fields. The one
 * FreeGameItem it creates calls back into SetFreeGameRecord, which posts a click record and opens
 * the store link. Closing shrinks the contents, tears them down and pushes the page chosen when
 * Show ran.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;


public class FreeGameAnnouncement : UIPageManager.UIPage {
	//Url
	public static string Url_GetApiToken = "https://api.dorvinex.example/AuthService.html";
	public static string Url_GetFreeGameData = "https://api.dorvinex.example/game/ad/getad.html";
	public static string Url_SetFreeGameRecord = "https://api.dorvinex.example/log/web/adaction.html";
	
	//ApiTokenParameter
	public static string api_client_id = "YOUR_API_CLIENT_ID";
	/// <summary>
	/// Only api_client_key is posted. api_client_secret is never sent as a field and only enters
	/// the MD5 in GetApiToken, together with the id and key.
	/// </summary>
	public static string api_client_key = "YOUR_API_CLIENT_KEY";
	public static string api_client_secret = "YOUR_API_CLIENT_SECRET";
	public static string api_client_type = "1";
	
	//GameDataParameter
	public static string client_id = "YOUR_CLIENT_ID";
	public static string dataVersion = "1.0.0";
	public static string size_id = "3";
	/// <summary>
	/// Posted through WWWForm's int overload and joined into the hashes as decimal text, so 0 adds
	/// the character 0.
	/// </summary>
	public static int context = 0;
	public static string store = "Play store";
	
	//RecordParameter
	public static string recordVersion = "1";
	public static string recordAct = "click";
	public static string user_info = "install";
	
	
	/// <summary>
	/// Maps an image URL to its downloaded texture; a failed download stores null under the URL.
	/// Cleared before each image load and in CleanUp.
	/// </summary>
	private Dictionary<string, Texture> picMap = new Dictionary<string, Texture>();
	
	/// <summary>
	/// Filled from the token response, then posted and hashed in the ad-data request.
	/// </summary>
	private string token = string.Empty;
	private string advertisement_id = string.Empty;
	private string image_url = string.Empty;
	private string store_url = string.Empty;
	
	// Params passed from PageManager
	private GameObject panel = null;
	
	// UI Rapper - for shortcut
	private GameObject contents = null;
	private WidgetsCollector widgetCollector = null;
	
	// Page register destination
	private UIPageManager manager;
	/// <summary>
	/// Name of the page pushed after closing, picked in Show from the type of the covering page.
	/// </summary>
	private string nextPage = null;
	
	// The page this page cover
	private UIPageManager.UIPage topPage;
	
	private TopFrame topframe = null;

	private float delayTime = 0.25f;

	// controls
	private UIButton closeBtn;
	private UILabel title;
	private GameObject scrollPanel;
	private GameObject scrollView;
	private GameObject scrollBar;
	private GameObject OnePanel;
	private GameObject DataPanel;
	private List<FreeGameItem> itemList = new List<FreeGameItem>();

	/// <summary>
	/// Device text for the click record: PlatformKind.None becomes ALL, and any other kind becomes
	/// its enum name in upper case, so a kind named Android would give ANDROID.
	/// </summary>
	public static string Platform
	{
		get{ 
			var platform = Game.GameApp.Instance.Platform;
			return platform == Game.PlatformKind.None ? "ALL" : platform.ToString().ToUpper();
		}
	}

	public static string Language
	{
		get{ 
			return Game.GameApp.Instance.Language;
		}
	}


    public override string Name {
        get { return "FreeGameAnnouncement"; }
    }
    public override UIPanel PagePanel {
        get { return this.panel.GetComponent<UIPanel>(); }
    }
	
	// What this page do when Pager Manager start
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}
	
	// What this page do when be showed
	public override void Show(UIPageManager.UIPage p) {
		// Any covering page that is neither ServerEnterPage nor SystemPageNew leads back to
		// MainPage.
		nextPage = p is ServerEnterPage?   "ServerEnterPage" :
					p is SystemPageNew?   	 "SystemPageNew" :
										  	 "MainPage";
	
		topframe = Main.Instance.topFrame;
		// Slides the top frame's objects over 0.2 seconds to positions derived from the screen
		// size; with a screen width of 1776 the x of topObj is 1776/2 − 888 − 17 = −17.
		if( Main.Instance.topFrame){
			topframe.PushTopObj();
			TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, 
	           new Vector3(0f+(Main.Instance.GetGameeScreenSize().x/2f-888f)-17f, 
	                               Main.Instance.GetGameeScreenSize().y/2f+115f, 
	                               Main.Instance.topFrame.topObj.transform.localPosition.z)
	                               );
			TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, 
	                new Vector3(
						0f, 
						Main.Instance.GetGameeScreenSize().y/2f+120f,
					0f)
					);
		}
		
		// Contents that still exist mean the page is already built and its requests have run, so
		// returning avoids duplicate UI and duplicate posts. FakeHiding and Hide set contents to
		// null, so a later Show rebuilds.
		if (this.contents != null) {
			return;
		}

		// The panel survives FakeHiding and is only recreated after Hide has destroyed it.
		if (this.panel == null) {
			this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
			this.panel.name = "FreeGameAnnouncementPanel";
			this.panel.AddComponent<UIPanel>();

			this.PagePanel.depth = 6;
		}
		
		this.topPage = p;
		SetupUIWidgets(p.PagePanel.gameObject);
		
		if (null != Main.Instance)
		{
			// The loading box is removed after the ad data is parsed, or when a request fails.
			Main.Instance.ShowUILoadingBox("FreeGameAnnouncement");
		}
		else if (null != UpdatePage.Instance)
		{
			UpdatePage.Instance.ShowLoadingBox("FreeGameAnnouncement");
		}

		// Starts the request chain; the ad-data request is only sent after the token response has
		// been parsed.
		GetApiToken();


	}
	
	/// <summary>
	/// The hash is the lowercase hex MD5 of id, key and secret joined with no separator.
	/// </summary>
	private void GetApiToken()
    {
        WWWForm form = new WWWForm();
		form.AddField("api_client_id", api_client_id);
        form.AddField("api_client_key", api_client_key);
		string hash = GetMd5(api_client_id + api_client_key + api_client_secret);
        form.AddField("hash", hash);
		form.AddField("api_client_type", api_client_type);

        WWW www = new WWW(FreeGameAnnouncement.Url_GetApiToken, form);
        base.StartCoroutine(WaitForGetApiToken(www));
    }
	
	/// <summary>
	/// On success, parsing continues the chain. On error the chain stops here and this page's
	/// loading-box entry is removed, so the box does not stay up.
	/// </summary>
	private IEnumerator WaitForGetApiToken(WWW www)
    {
        yield return www;

        //check for errors
        if (www.error == null)
        {
            ParseJsonForApiToken(www.data);
        }
        else
        {
            Debug.Log("www Error:" + www.error);
            if (null != Main.Instance)
            {
                Main.Instance.RemoveUILoadingBox("FreeGameAnnouncement");
            }
            else if (null != UpdatePage.Instance)
            {
                UpdatePage.Instance.RemoveLoadingBox("FreeGameAnnouncement");
            }
        }
    }
	
	/// <summary>
	/// valid and msg are only logged; the token is stored and the ad request is sent whatever valid
	/// says.
	/// </summary>
	private void ParseJsonForApiToken(string data)
    {
		CJsonValue jsonRoot = new CJsonValue(data); 

		bool valid = jsonRoot.Get<bool>("valid");
		Debug.Log("ParseJsonForApiToken valid:"+valid);

		string msg = jsonRoot.Get<string>("msg");
		Debug.Log("msg:"+msg);

		token = jsonRoot.Get<string>("token");
		string limit_time = jsonRoot.Get<string>("limit_time");

		GetFreeGameData();
	}

	private void GetFreeGameData()
    {
        WWWForm form = new WWWForm();
		form.AddField("client_id", client_id);
        form.AddField("version", dataVersion);
		form.AddField("token", token);
		form.AddField("size_id", size_id);
        form.AddField("context", context);
		form.AddField("store", store);
		// The hash covers every posted field in the order they are added, followed by a constant
		// salt; context appears as its decimal text.
		string hash = GetMd5(client_id + dataVersion + token + size_id + context + store +"YOUR_HASH_SALT");
        form.AddField("hash", hash);

        WWW www = new WWW(FreeGameAnnouncement.Url_GetFreeGameData, form);
        base.StartCoroutine(WaitForGetFreeGameData(www));
    }
	private IEnumerator WaitForGetFreeGameData(WWW www)
    {
        yield return www;

        //check for errors
        if (www.error == null)
        {
            ParseJsonForFreeGameData(www.data);
        }
        else
        {
            Debug.Log("www Error:" + www.error);
            if (null != Main.Instance)
            {
                Main.Instance.RemoveUILoadingBox("FreeGameAnnouncement");
            }
            else if (null != UpdatePage.Instance)
            {
                UpdatePage.Instance.RemoveLoadingBox("FreeGameAnnouncement");
            }
        }
    }
	
	/// <summary>
	/// The image download starts and the item is built before store_url is read; the item exists at
	/// once, and its texture is set later, when the download ends.
	/// </summary>
	private void ParseJsonForFreeGameData(string data)
    {
		CJsonValue jsonRoot = new CJsonValue(data); 

		bool valid = jsonRoot.Get<bool>("valid");
		Debug.Log("GetFreeGameData valid:" + valid);

		string msg = jsonRoot.Get<string>("msg");
		Debug.Log("msg:" + msg);

		advertisement_id = jsonRoot.Get<string>("advertisement_id");
		image_url = jsonRoot.Get<string>("image_url");
		// Clearing here stops LoadWWWPic's Add on a failed download from meeting a key left by an
		// earlier load.
		picMap.Clear();
		base.StartCoroutine(LoadWWWPic(image_url));
		SetupItem();
		store_url =  jsonRoot.Get<string>("store_url");
		string web_url = jsonRoot.Get<string>("web_url");

		if (null != Main.Instance)
		{
			Main.Instance.RemoveUILoadingBox("FreeGameAnnouncement");
		}
		else if (null != UpdatePage.Instance)
		{
			UpdatePage.Instance.RemoveLoadingBox("FreeGameAnnouncement");
		}
    }

	/// <summary>
	/// Downloads one image. The URL gets an entry on success or failure (null on failure), so
	/// SetupItemUrl's lookup of image_url finds a key when fileURL equals image_url.
	/// </summary>
	IEnumerator LoadWWWPic(string fileURL)
    {
        //create the WWW object with the URL
        using (WWW www = new WWW(fileURL))
        {
            //wait until it is done loading
            yield return www;

            //error check
            if (string.IsNullOrEmpty(www.error))
            {
                //set the texture
                picMap[fileURL] = www.texture;
            }
            else
            {
				picMap.Add(fileURL, null);
            }
			SetupItemUrl();
        }
        yield break;
    }

	/// <summary>
	/// Posts the click record without waiting for the reply and opens store_url straight away; the
	/// reply is only logged by ParseJsonForSetFreeGameRecord.
	/// </summary>
	public void SetFreeGameRecord()
	{
		WWWForm form = new WWWForm();
		form.AddField("uuid", Game.GameApp.Instance.SelfData.AccountID);
        form.AddField("client_id", client_id);
        form.AddField("version", dataVersion);
		form.AddField("advertisement_id", advertisement_id);
		form.AddField("context", context);
		form.AddField("action", recordAct);
		string device = Platform;
		string channel = Game.GameApp.Instance.Operator.ToString();
		// This local user_info is the translated string for key 5001239, the same key FreeGameItem
		// uses for its button label; it hides the static user_info field.
		string user_info = CommonData.Instance.TranslatedString(5001239);
		form.AddField("device", device);
		Debug.Log("operator:"+Game.GameApp.Instance.Operator.ToString());
		form.AddField("channel", channel);
		form.AddField("user_info", user_info);
		// The hash joins account id, API client id, record version, ad id, context, action,
		// device, channel and user_info, then the constant salt.
		string hash = GetMd5(Game.GameApp.Instance.SelfData.AccountID + api_client_id + recordVersion + advertisement_id + context + recordAct + device + channel + user_info + "YOUR_HASH_SALT");
        form.AddField("hash", hash);

        WWW www = new WWW(FreeGameAnnouncement.Url_SetFreeGameRecord, form);
        base.StartCoroutine(WaitForSetFreeGameRecord(www));

		OpenFreeGameURL(store_url);
	}

	public void OpenFreeGameURL(string strURL)
	{
		float newTime = Time.timeSinceLevelLoad;
		if (Time.timeSinceLevelLoad - newTime <= 1.0f)
		{
			Application.OpenURL(strURL);
		}
	}

	private IEnumerator WaitForSetFreeGameRecord(WWW www)
    {
        yield return www;

        //check for errors
        if (www.error == null)
        {
            ParseJsonForSetFreeGameRecord(www.data);
        }
        else
        {
            Debug.Log("www Error:" + www.error);
        }
    }
	
	private void ParseJsonForSetFreeGameRecord(string data)
    {
		CJsonValue jsonRoot = new CJsonValue(data); 

		bool valid = jsonRoot.Get<bool>("valid");
		Debug.Log("ParseJsonForSetFreeGameRecord valid:"+valid);

		string msg = jsonRoot.Get<string>("msg");
		Debug.Log("msg:"+msg);
    }



	/// <summary>
	/// MD5 of the ASCII bytes as lowercase hex. Each of the 16 hash bytes becomes two characters
	/// through x2 (byte 10 gives 0a), so the result is 32 characters long. ASCIIEncoding replaces
	/// any non-ASCII character before hashing.
	/// </summary>
	private string GetMd5(string str)
 	{
 		MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
 			byte[] bytHash = md5CSP.ComputeHash(new ASCIIEncoding().GetBytes(str));
 			StringBuilder sb = new StringBuilder();
		for (int i = 0; i < bytHash.Length; i++) {
 			sb.Append(bytHash[i].ToString("x2"));
 		}
 		return sb.ToString();

	}
	



	// Setup UI Contents
	private void SetupUIWidgets(GameObject parent)
	{
		// activate the Panel
		if (panel != null) {
			panel.SetActive(true);
		}
		
		// Contents are built once and stay until FakeHiding or Hide clears them; the prefab is
		// placed at local z −750.
		if (contents == null) {
			// create the contents
			contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/FreeAnnouncementPageContents") as GameObject);
			contents.transform.localPosition = new Vector3(0.0f, 0.0f, -750.0f);
			
			widgetCollector = contents.GetComponent<WidgetsCollector>();
			
			// Must run before DataPanel and closeBtn are used below, because it fills them from
			// the collector.
			MergewidgetCollector();

			DataPanel.SetActive(false);

			SetupCloseBtn();
			SetupInfo();
		}
	}

	/// <summary>
	/// Hides the scroll view and bar and creates a single item under OnePanel. Its parent is set to
	/// this page's object, so the item's button can reach SetFreeGameRecord.
	/// </summary>
	private void SetupItem()
	{
		scrollBar.SetActive(false);
		scrollView.SetActive(false);

		// create the contents
		itemList.Clear();
		for (int i = 0; i < 1; i++) {
			GameObject FreeItem = NGUITools.AddChild(OnePanel, Resources.Load("UILocal/Prefabs/FreeGameItem") as GameObject);
			FreeGameItem item = FreeItem.GetComponent<FreeGameItem>();
			item.parent = gameObject;
			itemList.Add(item);
		}
	}

	private void SetupItemUrl()
	{
		// Deferred by one frame. FreeGameItem.Start disables FreeImg, so setting the texture later
		// stops a newly created item's Start from hiding it again after a fast download.
		CDaemon.CallAfterFrames(1, () =>
        {
			foreach (var child in itemList)
			{
				// Every item shows the same image; picMap already holds image_url, because
				// LoadWWWPic writes the entry before calling here.
				child.SetUrl(image_url, picMap[image_url]);
			}
		});
	}

	/// <summary>
	/// Waits wt seconds, then shows the scroll view, enables its grid, pins the content to the top
	/// and resets the scroll position, and finally shows the bar.
	/// </summary>
	IEnumerator RunSetScrollView(float wt , GameObject scrollView, GameObject scrollBar) {
		yield return new WaitForSeconds(wt);
		scrollView.SetActive(true);
		scrollView.GetComponent<UIGrid>().enabled = true;
		scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
		scrollView.GetComponent<UIScrollView>().ResetPosition();
		scrollBar.SetActive(true);
	}

	/// <summary>
	/// Relies on the prefab's WidgetsCollector listing widgets in this order: close button, title
	/// label, scroll panel, scroll view, scroll bar, item parent, data panel.
	/// </summary>
	private void MergewidgetCollector()
	{
		closeBtn = (widgetCollector) ? (widgetCollector.collects[0] as GameObject).GetComponent<UIButton>() : null;
		title = (widgetCollector) ? (widgetCollector.collects[1] as GameObject).GetComponent<UILabel>() : null;
		scrollPanel = (widgetCollector) ? (widgetCollector.collects[2] as GameObject) : null;
		scrollView = (widgetCollector) ? (widgetCollector.collects[3] as GameObject) : null;
		scrollBar = (widgetCollector) ? (widgetCollector.collects[4] as GameObject) : null;
		OnePanel = (widgetCollector) ? (widgetCollector.collects[5] as GameObject) : null;
		DataPanel = (widgetCollector) ? (widgetCollector.collects[6] as GameObject) : null;
	}

	private void SetupInfo()
	{
		title.text = CommonData.Instance.TranslatedString(5001238); //"活動說明"
	}


	/// <summary>
	/// Clears any existing listeners so that BackBtnClick is the only click handler.
	/// </summary>
	private void SetupCloseBtn()
	{
		closeBtn.onClick.Clear();
		EventDelegate.Add(closeBtn.onClick, new EventDelegate.Callback(BackBtnClick));
	}

	/// <summary>
	/// The shared IsClickBtn flag drops repeat clicks. The 0.3-second Invoke lets the 0.2-second
	/// shrink finish before the page is torn down.
	/// </summary>
	private void BackBtnClick()
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			TweenScale.Begin(widgetCollector.gameObject, 0.2f, Vector3.zero);
			Invoke("OnLeaveCompleted", 0.3f);
		}
	}

	/// <summary>
	/// Destroys the contents but keeps the panel; the manager then pops this page and pushes the
	/// one chosen in Show.
	/// </summary>
	public void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PopPage();
		manager.PushPage(nextPage);
	}

	private void FakeHiding() {
		GameObject.Destroy(contents);
		CleanPart();
	}

	// What this page do when be hide
	public override void Hide() {
		// Destroys the panel at once and, through CleanUp, drops every reference and cached
		// texture, so the next Show rebuilds everything.
		GameObject.DestroyImmediate(panel);
		CleanUp();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// Fields sweeper
	private void CleanPart() {
		topPage = null;
		// Setting contents to null is what lets the next Show pass its early return and rebuild.
		contents = null;
		widgetCollector = null;
	}

	private void CleanUp() {
		CleanPart();
		panel = null;
		if (null != picMap)
		{
			picMap.Clear();
		}
	}

	private void OnDestroy()
	{
		//清除所有奇怪的怪東西
		MRelease.ClearAllObjectPoint(this);
	}

}
