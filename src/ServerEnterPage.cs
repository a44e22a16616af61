/*
 * Builds and runs a server-entry screen. Show creates a panel under the top page's panel and loads
 * a prefab whose WidgetsCollector supplies the title, buttons and labels by index. It then shows
 * either the account's saved server or, failing that, the newest server marked New. Clicks go
 * through OnBtnClicked: the server button opens a chooser that reports back through OnCheck, OK
 * may fetch invite data and ask for an invite code before calling LoginPage.SelectGameServer, and
 * the bulletin button pushes the announcement page. PlayerPrefs keeps the last server per account
 * and the invite-prompt flag between runs. FakeHiding destroys only the contents, so a later Show
 * rebuilds them inside the kept panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerEnterPage : UIPageManager.UIPage {

	private GameObject panel;
	private GameObject contents;

	private WidgetsCollector widgetCollector;

	public override string Name {
		get { return "ServerEnterPage"; }
	}


    public override UIPanel PagePanel {
        get { return panel.GetComponent<UIPanel>(); }
    }

	/// <summary>
	/// Stored as an int: a missing key reads as false and any nonzero value reads as true.
	/// </summary>
	private bool TermsOfUseAgreed {
		get { return PlayerPrefs.GetInt("TermsOfUseAgreed", 0) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("TermsOfUseAgreed", value ? 1 : 0); }
	}

	/// <summary>
	/// Reads default to 0; writes are dropped while LoginPage.portalAccountId is 0, so nothing is
	/// stored before an account id exists.
	/// </summary>
	public static int RecommendModel {
		get { return PlayerPrefs.GetInt("Recommend", 0); }
		set {
			if(LoginPage.portalAccountId != 0) {
				PlayerPrefs.SetInt("Recommend", value);
			}
		}
	}

	/// <summary>
	/// The new panel is parented to the incoming page's panel object, so topPage and its PagePanel
	/// must be non-null.
	/// </summary>
	public override void Show(UIPageManager.UIPage topPage) {
		SetUIWeiget(topPage.PagePanel.gameObject);
	}

	/// <summary>
	/// DestroyImmediate on the panel also removes the contents beneath it. CleanUp then clears all
	/// references, so the next Show creates a fresh panel.
	/// </summary>
	public override void Hide() {
		if(panel != null) {
			GameObject.DestroyImmediate(panel);
		}
		CleanUp();
	}

	public override void Initialize(UIPageManager manager) {
		// do nothing
	}

	/// <summary>
	/// The contents guard turns repeated Show calls into no-ops while contents exist. The panel is
	/// made only when missing, so after FakeHiding just the contents are rebuilt.
	/// </summary>
	private void SetUIWeiget(GameObject parent) {
		if(contents != null) {
			return;
		}

		if(panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "ServerEnterPagePanel";
			panel.AddComponent<UIPanel>();
		}

		contents = NGUITools.AddChild(panel);
		contents.name = "ServerEnterPagePanelContents";
		contents.transform.localPosition = Vector3.zero;

		SetupMain();
	}
	/// <summary>
	/// Set once a New server has been displayed; later calls that find no New server then keep the
	/// current choice instead of falling back.
	/// </summary>
	private bool isNew=false;
	/// <summary>
	/// Gathers New servers in the collection's enumeration order and shows the last one gathered.
	/// </summary>
	private void _ShowNewServer(){
		List<ServerInfo> newServers = new List<ServerInfo>();
		foreach( ServerInfo si in LoginPage.serverList.Values){
			if( (ServerInfo.Status.New == si.status)){
				newServers.Add(si);
			}
		}

		if(newServers.Count!=0){
			serverID=newServers[newServers.Count-1].id;

			SetUpStatusLabel(serverID);
			ServerLabel.text=LoginPage.serverList[serverID].id + "."+ LoginPage.serverList[serverID].name;
			StatusLabelPos();
			

			isNew=true;
		}else{
			if(!isNew){
				// The fallback looks up the key equal to the entry count: with 12 servers it reads
				// key 12.
				serverID=LoginPage.serverList[(LoginPage.serverList.Count)].id;
				SetUpStatusLabel(serverID);
				ServerLabel.text=LoginPage.serverList[serverID].id + "."+ LoginPage.serverList[serverID].name;
				StatusLabelPos();
			}
		}
	}
	
	/// <summary>
	/// The collector's collects array fixes which widget each property below returns (0 title, 1
	/// server button, 2 OK, 3 status, 4 server label, 5 bulletin).
	/// </summary>
	private void SetupMain() {

		widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ServerEnterContent") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0.0F, 0.0f, 0.0f);

		TitleLabel.text = CommonData.Instance.TranslatedLocalString(304);

		SetupBtn(ServerBtn, 1, "server_serverBtn");
		SetupBtn(OkBtn, 305, "server_okBtn");
		SetupBtn(BulletinBtn,310,"BulletinBtn");

		// A saved id that is missing from serverList is reset to -1 and replaced by the New-server
		// choice.
		serverID = LastServerID;
		if(serverID==-1){
			_ShowNewServer();
		}else {
			if(LoginPage.serverList.ContainsKey(serverID)){
				SetUpStatusLabel(LastServerID);
                ServerLabel.text = LoginPage.serverList[LastServerID].id + "." + LoginPage.serverList[LastServerID].name;
				StatusLabelPos();
			}else{
				LastServerID=-1;
				_ShowNewServer();
			}
		}

		// When bulletins are dirty, the contents are torn down at once and the bulletin opens one
		// frame later. The flag is then cleared so the next rebuild does not reopen it.
		if ( Game.GameApp.Instance.ActivityData.BulletinsDirty) {
			FakeHiding();
			CDaemon.CallAfterOneFrame(()=>{
				OnBulletinBtnClick();
				Game.GameApp.Instance.ActivityData.BulletinsDirty = false;
			});
		}
	}

    /// <summary>
    /// These return null once widgetCollector is cleared by FakeHiding or Hide, so they hold
    /// widgets only while contents exist.
    /// </summary>
    private UILabel TitleLabel {
        get { return widgetCollector ? ( widgetCollector.collects[0] as GameObject).GetComponent<UILabel>() : null; }
    }

    private GameObject ServerBtn {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }
    private GameObject OkBtn {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }
    private UILabel StatusLabel {
        get {return widgetCollector ? ( widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null; }
    }

    private UILabel ServerLabel {
        get { return widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>() : null; }
    }
    private GameObject BulletinBtn{
        get {return widgetCollector ? widgetCollector.collects[5] as GameObject : null; }
    }

	/// <summary>
	/// Sets the child "Label" text from a localized id. It then wires clicks to OnBtnClicked on
	/// this object, along with a sound and a double-click preventer.
	/// </summary>
	private void SetupBtn(GameObject button,int textID,string courseNumber) {
		
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(textID);
		MainUIGeneral.AddCourseButton(button,"mainpage",courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
	}

   

    /// <summary>
    /// The selectingServer and enteringGame flags stop a second chooser or a second enter request
    /// while one is pending. The chooser is seeded with the saved id, or with the displayed
    /// serverID when none is saved.
    /// </summary>
    public void  OnBtnClicked(GameObject src) {
        if (src == ServerBtn  && !selectingServer) {
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,UIButtonRecordTable.buttonName.enterNewbieStep_04,true);
			selectingServer = true;
			chooseServer = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ChooseServer") as GameObject);
			if (LastServerID == -1){
				chooseServer.GetComponent<ChooseServer>().ServerID = serverID;
			}
			else{
				chooseServer.GetComponent<ChooseServer>().ServerID = LastServerID;
			}
			chooseServer.GetComponent<ChooseServer>().OnCheck = OnCheck;
		}else if(src == OkBtn && !enteringGame) {
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,UIButtonRecordTable.buttonName.enterNewbieStep_05,true);
			ServerEnterPage.RecommendModel=0;
			// With the invite switch on, CheckRunFun runs only after a successful invite-data
			// response whose result is true.
			if(Game.GameApp.Instance.InviteCodeSwitch){
				GetInviteCode(CheckRunFun);
			}else{
				CheckRunFun();
			}
        } else if (src == BulletinBtn) {
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,UIButtonRecordTable.buttonName.enterNewbieStep_03,true);
			OnBulletinBtnClick();
		}
    }

	/// <summary>
	/// The code prompt appears only while the switch is on and CanShowInviteCode is still true.
	/// Cancel and successful entry both clear that flag, so once cleared OK enters directly.
	/// </summary>
	public  void CheckRunFun(){
			Debug.Log("Game.GameApp.Instance.InviteCodeSwitch:"+Game.GameApp.Instance.InviteCodeSwitch);
			if(Game.GameApp.Instance.InviteCodeSwitch){
				if(!CanShowInviteCode){
					RunEnterServer();
				}else{
					ShowInputMessageBox();
				}
			}else{
				RunEnterServer();
			}
		}

		/// <summary>
		/// After the callback, enteringGame ends false on both success and failure, so OK works
		/// again. Only success saves the id and destroys the contents.
		/// </summary>
		private void RunEnterServer(){
			enteringGame = true;
			LoginPage.Instance.SelectGameServer(serverID, (ok, msg) => {
				enteringGame = ok;
				if(ok) {
						LastServerID = serverID;
						enteringGame = false;
						FakeHiding();
				}
			});
		}


	/// <summary>
	/// The first read writes 1 when the key is missing, so the prompt defaults to shown and that
	/// default is persisted.
	/// </summary>
	public static bool CanShowInviteCode{
		get{
			if(!PlayerPrefs.HasKey("CanShowInviteCode")){
				PlayerPrefs.SetInt("CanShowInviteCode",1);
			}
			int v=PlayerPrefs.GetInt("CanShowInviteCode");
			if(v==0){
				return false;
			}else{
				return true;
			}
		}
		set{
			if(value==true){
				PlayerPrefs.SetInt("CanShowInviteCode",1);
			}else{
				PlayerPrefs.SetInt("CanShowInviteCode",0);
			}
		}
	}
	private void ShowInputMessageBox(){
		UIMessageBox.ShowInputMessageBox(PagePanel,false,InputOK,InputCancel);
	}

	private void ShowInputErrorMessagBox(){
		UIMessageBox.ShowInputErrorMessagBox(PagePanel,ShowInputMessageBox,InputCancel);
	}
	
	// 点击公告按钮
	private void OnBulletinBtnClick () {
		if (Game.GameApp.Instance.ActivityData.Bulletins.Count == 0) {
			Game.GameApp.Instance.MsgHandler.GetBulletins(delegate (WebMsg msg) {
				PushAnnouncement();
			});
		} else {
			PushAnnouncement();
		}
	}

	private void PushAnnouncement() {

		FakeHiding();
        Game.GameApp.Instance.ShowPopBulletin = false;
        Game.GameApp.Instance.ShowBulletin = true;
        UpdatePage.Instance.PageManager.PushPage("OnlineAnnouncement");
    }

    /// <summary>
    /// When set, this overrides the "PortalLogin" flag lookup; null defers to the flag.
    /// </summary>
    public static bool? forcePortalLogin;

public static bool portalLogin{
		get {
            return forcePortalLogin.HasValue ? forcePortalLogin.Value : Game.GameApp.Instance.Flags.Contains("PortalLogin");
		}
	}
	
	/// <summary>
	/// Requests made during portal login use WR_NoEncrypt; all others use Default.
	/// </summary>
	public static WebService.CWebService.Option webServiceOption{
		get{
			return portalLogin?WebService.CWebService.Option.WR_NoEncrypt:WebService.CWebService.Option.Default;
		}
	}
	
	/// <summary>
	/// The loading box is keyed by the endpoint name and removed in the callback. On an error
	/// response a message box is shown; the callback runs only when result is true, after the
	/// invite fields are copied into SelfData.
	/// </summary>
	public void GetInviteCode(System.Action callback){
		Debug.Log("=================== GetInviteCode =======================");
        UpdatePage.Instance.ShowLoadingBox("login/getInviteCode");
		var ws = new { CodeToGet = Game.GameApp.Instance.SelfData.MyInviteCode };
        WebService.CWebService.Request("login/getInviteCode", string.Empty, ws, (WebService.CWebServiceResult result) =>
		                               {
			UpdatePage.Instance.RemoveLoadingBox("login/getInviteCode");
			
			bool check=result.jsonValue.Get<bool>("result");
			Debug.Log("check:"+check);
			if(result.IsError){
				Debug.Log("show GetInviteCode Error");
				UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5001509),CommonData.Instance.TranslatedString(506011),CommonData.Instance.TranslatedString(5001259),null);
			}else if(result.jsonValue.Get<bool>("result")){
                System.DateTime createdTime = result.jsonValue.Get<System.DateTime>("CreatedTime");
                Debug.Log("CreatedTime:" + createdTime);
                Game.GameApp.Instance.SelfData.CreatedTime = createdTime;
                int invitePlayerCounts=result.jsonValue.Get<int>("InvitePlayerCounts");
                Debug.Log("InvitePlayerCounts:" + invitePlayerCounts);
                Game.GameApp.Instance.SelfData.InvitePlayerCounts=invitePlayerCounts;

                string invitePlayerRewardRecord = result.jsonValue.Get<string>("InvitePlayerRewardRecord");
                Debug.Log("InvitePlayerRewardRecord:" + invitePlayerRewardRecord);
                Game.GameApp.Instance.SelfData.InvitePlayerRewardRecord=invitePlayerRewardRecord;

                string invitationRewardRecord = result.jsonValue.Get<string>("InvitationRewardRecord");
                Debug.Log("InvitationRewardRecord:" + invitationRewardRecord);
                Game.GameApp.Instance.SelfData.InvitationRewardRecord=invitationRewardRecord;

                int hasInputCode = result.jsonValue.Get<int>("HasInputCode");
                Debug.Log("HasInputCode:" + hasInputCode);
                Game.GameApp.Instance.SelfData.HasInputCode=hasInputCode;

                int hasSendMail = result.jsonValue.Get<int>("HasSendMail");
                Debug.Log("HasSendMail:" + hasSendMail);
                Game.GameApp.Instance.SelfData.HasSendMail=hasSendMail;
                if (callback != null) callback();
			}
		} ,webServiceOption);
	}


	
	/// <summary>
	/// Sends the entered code, the player's own code and the portal account. On success, the info
	/// box's OK enters the server; an error or a false result shows the error box, which can lead
	/// back to input.
	/// </summary>
	private void CheckInviteCode(string code){
		Debug.Log("code:"+code);
		Debug.Log("MyInviteCode:"+Game.GameApp.Instance.SelfData.MyInviteCode);
		UpdatePage.Instance.ShowLoadingBox("login/checkInviteCode");
		var ws = new { invite_code = code, target_code = Game.GameApp.Instance.SelfData.MyInviteCode, sid = Game.GameApp.Instance.SelfData.PortalAccount };
		
		WebService.CWebService.Request("login/checkInviteCode", string.Empty, ws, (WebService.CWebServiceResult result) =>
		                               {
			UpdatePage.Instance.RemoveLoadingBox("login/checkInviteCode");

			if(result.IsError){
				Debug.Log("show CheckInviteCode.IsError");
				ShowInputErrorMessagBox();
			}else if(result.jsonValue.Get<bool>("result")){
				Debug.Log("check invite code ok");
				UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(506001),CommonData.Instance.TranslatedString(506007),CommonData.Instance.TranslatedString(5001259),InformationOK);
			}else{
                ShowInputErrorMessagBox();
			}
		} ,webServiceOption);
	}
	
	
	/// <summary>
	/// Null or empty input shows the empty-input box, which offers the prompt again. Entering one's
	/// own code is rejected locally without a request.
	/// </summary>
	private void InputOK(){
		Debug.Log("getLabel:"+ UIMessageBox.InputValue );
		if(UIMessageBox.InputValue!=null){
			if(UIMessageBox.InputValue.Length>0){
				if(UIMessageBox.InputValue!=Game.GameApp.Instance.SelfData.MyInviteCode){
					CheckInviteCode(UIMessageBox.InputValue);
				}else{
					Debug.Log("input my invite code");
					ShowInputErrorMessagBox();
				}
			}else{
				Debug.Log("input length 0");
				UIMessageBox.ShowInputNullMessagBox(PagePanel,ShowInputMessageBox,InputCancel);
			}
		}else {
			Debug.Log("input is null");
			UIMessageBox.ShowInputNullMessagBox(PagePanel,ShowInputMessageBox,InputCancel);
		}
	}
	/// <summary>
	/// Clears the prompt flag before the info box, whose close path enters the server.
	/// </summary>
	private void InputCancel(){
		CanShowInviteCode=false;
		UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(506001),CommonData.Instance.TranslatedString(506008),CommonData.Instance.TranslatedString(5001259),InformationCancel);
    }
	
	private void InformationOK(){
		CanShowInviteCode=false;
		RunEnterServer();
	}
	private void InformationCancel(){
		CanShowInviteCode=false;
		RunEnterServer();
	}
	
	
	/// <summary>
	/// ID is used as the serverList key. The pick is saved as the last server, and selectingServer
	/// is cleared so the server button works again.
	/// </summary>
	private void  OnCheck(int ID) {
        serverID = LoginPage.serverList[ID].id;
		LastServerID = serverID;
        SetUpStatusLabel(serverID);
        ServerLabel.text = LoginPage.serverList[ID].id + "." + LoginPage.serverList[ID].name;
		StatusLabelPos();
		selectingServer = false;
	}
	
	/// <summary>
	/// The key is built per account, for example account 42 gives "42_ServerID", and -1 means none.
	/// Writes are skipped while the account id is 0.
	/// </summary>
	private int LastServerID {
		get {
			return PlayerPrefs.GetInt(string.Format("{0}_ServerID", LoginPage.portalAccountId),-1);
		}
		set {
            if(LoginPage.portalAccountId!=0)
			    PlayerPrefs.SetInt(string.Format("{0}_ServerID", LoginPage.portalAccountId), value);
		}
	}

	/// <summary>
	/// Option text overrides status and leaves the color unchanged. A status outside the four cases
	/// leaves the label untouched.
	/// </summary>
	private void SetUpStatusLabel(int ID) {
        if (!string.IsNullOrEmpty(LoginPage.serverList[ID].option))
        {
            StatusLabel.text = LoginPage.serverList[ID].option;
        }
		else if (LoginPage.serverList[ID].status == ServerInfo.Status.New) {
			StatusLabel.text = CommonData.Instance.TranslatedLocalString(301);
			StatusLabel.color = new Color(0, 1f, 0, 1f);
		} else if (LoginPage.serverList[ID].status == ServerInfo.Status.Low) {
			StatusLabel.text = CommonData.Instance.TranslatedLocalString(300);
			StatusLabel.color = new Color(1f, 1f, 1f, 1f);
		} else if (LoginPage.serverList[ID].status == ServerInfo.Status.Normal) {
			StatusLabel.text = CommonData.Instance.TranslatedLocalString(302);
			StatusLabel.color = new Color(220f/255f,150f/255f, 0, 1f);
		} else if (LoginPage.serverList [ID].status == ServerInfo.Status.High) {
			StatusLabel.text = CommonData.Instance.TranslatedLocalString(303);
			StatusLabel.color =new Color(1f, 0, 0, 1f);
		}
    }

	/// <summary>
	/// Places the status label 50 units right of the server label's width: a label at x=100 that is
	/// 180 wide puts the status at x=330.
	/// </summary>
	private void StatusLabelPos(){
		Vector3 pos = ServerLabel.transform.localPosition;
		pos.x += NGUIMath.CalculateRelativeWidgetBounds(ServerLabel.transform.parent, ServerLabel.transform).size.x + 50;
		StatusLabel.transform.localPosition = pos;
	}

	/// <summary>
	/// OK quits the application; cancel does nothing.
	/// </summary>
	private void _ShowQuitGameDialog() {

		UIMessageBoxInfo infobox = new UIMessageBoxInfo();
		infobox.title = string.Empty;
		infobox.infomation = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(203));
		infobox.okString = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(204));
        infobox.cancelBtnstring = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(9));

        UIMessageBox box = UIMessageBox.Show(infobox, PagePanel.gameObject, () => {
			Application.Quit();
        }, () => {
        });
	}

	void Start() {
	}

	#region Update

	private bool selectingServer = false;
	private bool enteringGame = false;

	/// <summary>
	/// Return triggers OK whenever the chooser is closed, with OnBtnClicked's enteringGame guard
	/// still applying. Escape is handled only in debug builds, either opening the quit dialog or
	/// closing the chooser.
	/// </summary>
	void Update() {
		if(!selectingServer && Input.GetKeyDown(KeyCode.Return)) {
			OnBtnClicked(OkBtn);
		} else if(Debug.isDebugBuild && !enteringGame && Input.GetKeyUp(KeyCode.Escape) && !selectingServer) {
			_ShowQuitGameDialog();
        } else if (Debug.isDebugBuild && !enteringGame && Input.GetKeyUp(KeyCode.Escape) && selectingServer)
        {
            this.CloseChooseServer();
        }
    }
    #endregion

    #region ServerList

    private GameObject chooseServer;
    private int serverID;
    /// <summary>
    /// Shrinks the chooser to zero over 0.2 s and destroys it after the same delay. Invoke finds
    /// the method by its name string, so that string must match DestroyChooseSever exactly.
    /// </summary>
    private void CloseChooseServer() {
        selectingServer = false;
        TweenScale.Begin(this.chooseServer, 0.2f, Vector3.zero);
        Invoke("DestroyChooseSever", 0.2f);
    }

    private void DestroyChooseSever() {
        GameObject.Destroy(this.chooseServer);
    }
    #endregion


    private void CleanUp() {
		CleanPart();
        panel = null;
    }
	private void CleanPart(){
		contents = null;
		
		widgetCollector = null;
	}


	/// <summary>
	/// Destroy is deferred to the end of the frame, but the references are cleared now, so the
	/// widget properties return null right away.
	/// </summary>
	private void FakeHiding() {
		GameObject.Destroy(contents);
		CleanPart();
	}

}
