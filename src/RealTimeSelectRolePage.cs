/*
 * Runs the real-time ranked PvP lobby. It finds an opponent over Unity networking, agrees with
 * that peer on who picks first by a coin toss, runs an alternating three-card pick for each side,
 * and then hands the picks to the fighting scene. Show or ShowContent builds the UI through
 * SetContents, which ends in SearchEnemy; that starts two racing coroutines, RealTimePvpRoutine
 * for a real peer and UsingDefultEnemy as a timed fallback, each stopping the other and both
 * leading to OnSearchEnemyFinish. From there a chain of ShowTip/Invoke callbacks reaches
 * SelectMartial and WaitingEnemy, which alternate through the shared selectRound until round five
 * starts the battle. The static IsSelectFail flag, set on app pause, makes every step of that
 * chain a no-op.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class RealTimeSelectRolePage : UIPageManager.UIPage
{
	/// <summary>
	/// Root NGUI panel at depth 15, created on the first Show and kept across hides.
	/// </summary>
	public GameObject panel;
	/// <summary>
	/// Starts as an empty wrapper under panel; SetContents then repoints it to the instantiated
	/// contents prefab, so later children such as the search animation and QA info are parented to
	/// the prefab instance.
	/// </summary>
	private GameObject contents;
	private GameObject anitop;
	
	private UIPageManager manager;

	/// <summary>
	/// Script on the contents prefab holding every widget this page drives; nearly every method
	/// dereferences it, so it must be set by SetContents first.
	/// </summary>
	private RealTimeSelectRolePanelContents contentsScr;

	/// <summary>
	/// Scene lights passed in by ShowContent; both are destroyed as soon as the first selection or
	/// waiting step begins.
	/// </summary>
	public GameObject Light1 = null;
	public GameObject Light2 = null;

	/// <summary>
	/// 2D UI root passed in by ShowContent, deactivated and destroyed when the battle starts.
	/// </summary>
	private GameObject UIRoot2D = null;

	/// <summary>
	/// Ranks pick the pvp_rank textures; both default to 1, are overwritten from the cross-scene
	/// table, and enemyRank is also taken from the peer's "Rank" field.
	/// </summary>
	private int selfRank = 1;
	private int enemyRank = 1;
	
	/// <summary>
	/// Pick round shared by SelectMartial and WaitingEnemy, each incrementing it once per turn: 1
	/// to 4 are picking turns and any value above 4 means all picks are done.
	/// </summary>
	private int selectRound = 0;

	/// <summary>
	/// Player's pickable cards. Entries are removed as picks are committed, and index i is shown on
	/// CardBtnList[i] by ShowMartial, so both lists must shrink together.
	/// </summary>
	private List<Game.Card> martialList = new List<Game.Card>();
	/// <summary>
	/// Second copy of the pickable cards sorted by descending power, used only by the Auto button;
	/// entries already placed in earlier slots are removed from it in later rounds.
	/// </summary>
	private List<Game.Card> AutoList = new List<Game.Card>();
	
	/// <summary>
	/// Card IDs chosen in the current turn; string.Empty marks an unused entry. Rounds 1 and 4 use
	/// only index 0, rounds 2 and 3 use both.
	/// </summary>
	private string[] SelectCardID = new string[] { string.Empty, string.Empty };
	/// <summary>
	/// Enemy picks from the latest SelectRoleFinish message, moved into Pvp.opponent.cards and
	/// cleared at the start of the next SelectMartial turn.
	/// </summary>
	private Game.Card[] EnemySelectCard = new Game.Card[2];

	private List<GameObject> CardBtnList = new List<GameObject>();
	/// <summary>
	/// Three fixed slots per side showing the chosen cards; slot k holds the k-th card of the final
	/// line-up.
	/// </summary>
	private GameObject[] PlayerCardBtn = new GameObject[3];
	private GameObject[] EnemyCardBtn = new GameObject[3];

	/// <summary>
	/// Static so it survives page rebuilds; true means this player picks first and attacks first,
	/// and it is mirrored into Pvp.IsFirstAtk.
	/// </summary>
	private static bool IsFirstAtk = false;
	/// <summary>
	/// Static failure flag set by OnApplicationPause; every chained step checks it and stops, and
	/// Show/ShowContent clear it.
	/// </summary>
	private static bool IsSelectFail = false;
	/// <summary>
	/// Read by the disconnect callback in RealTimePvpRoutine to choose between the in-battle and
	/// lobby disconnect messages.
	/// </summary>
	private bool isStartBattle = false;
	/// <summary>
	/// Guards ShowMartial so the card lists and scroll buttons are built only once per visit.
	/// </summary>
	private bool LoadCardObj = false;
	private bool isAuto = false;
	/// <summary>
	/// Whether the sort drop-down is open; SortBtnClick toggles it.
	/// </summary>
	private bool isSort = false;
	
	/// <summary>
	/// Sort labels indexed by SortType, in the same order as the five sort buttons. They are
	/// resolved when the component is constructed, so CommonData.Instance must already be usable
	/// then.
	/// </summary>
	private string[] sortLabelID = 
	{ 
		CommonData.Instance.TranslatedString(5000178), 
		CommonData.Instance.TranslatedString(5000961),
		CommonData.Instance.TranslatedString(5000960),
		CommonData.Instance.TranslatedString(5000958),
		CommonData.Instance.TranslatedString(5000962),
	};
	
	public int[] TypeID =
	{
		5000958,
		5030014,
		5030013,
		5030012,
		5030016
	};
	
	/// <summary>
	/// Selected sort: 0 level, 1 star, 2 quality, 3 force, 4 camp; any other value leaves
	/// martialList order unchanged.
	/// </summary>
	private int SortType = 0;
	
	private GameObject SearchAniObj = null;
	
	/// <summary>
	/// Static reference to the most recently shown tip; each new tip replaces the reference, and
	/// the countdown updates whichever tip it points to.
	/// </summary>
	private static AllTip allTip = null;
	
	/// <summary>
	/// Seconds left in the current turn, set per round (10, 20, 20, 10) and decremented once per
	/// second by ShowCountDown.
	/// </summary>
	private int selectWaitingTime = 10;
	/// <summary>
	/// Tip text containing a &lt;$t&gt; placeholder that is replaced with selectWaitingTime on
	/// every countdown tick.
	/// </summary>
	private string WaitingTip = string.Empty;
	
	/// <summary>
	/// Delay at the start of the next SelectMartial/WaitingEnemy turn: 1.5 s right after the coin
	/// toss so its tip can show, 0 otherwise.
	/// </summary>
	private float ChangeSelectWaitingTime = 0;
	
	public RealTimeSelectRolePage()
	{
	}
	
	public override string Name 
	{
		// Also used as the prefix of the panel and contents object names.
		get { return "RealTimeSelectRolePage"; }
	}
	

	/// <summary>
	/// The PvpNetworkView events are static, so they are subscribed here and must be removed in
	/// OnDestroy, or a destroyed page would keep receiving them.
	/// </summary>
	private void Start ()
	{
		PvpNetworkView.onRemoteCharacterReady += OnRemoteCharacterReady;
		PvpNetworkView.onRemoteCharacterMessage += OnRemoteCharacterMessage;
	}
	
	private void OnDestroy ()
	{
		PvpNetworkView.onRemoteCharacterReady -= OnRemoteCharacterReady;
		PvpNetworkView.onRemoteCharacterMessage -= OnRemoteCharacterMessage;
	}
	
	/// <summary>
	/// Records each remote player character in TELRIRELMainController.pvpOpponents, filling from
	/// remoteOpponetIdx downward. When the index passes 0 in real-time mode, it raises
	/// RealTimePvp.opponentEntered, which RealTimePvpRoutine is waiting on.
	/// </summary>
	private void OnRemoteCharacterReady (GameObject character)
	{
		// Characters that carry a CharacterAttribute but are not player-controlled are ignored;
		// objects without the component still fall through and are recorded.
		if (character.GetComponent<CharacterAttribute>() && !character.GetComponent<CharacterAttribute>().IsPC)
			return;
		
		TELRIRELMainController controller = TELRIRELMainController.Instance;
		controller.pvpOpponents[controller.remoteOpponetIdx] = character;
		// Only the server places the remote character, using the controller's position and
		// rotation for the "504" entry.
		if (Network.isServer)
		{
			Vector3 pos = controller.ComputerSetPosition("504");
			Vector3 rot = controller.ComputerSetRotation("504");
			character.GetComponent<CharAnimation>().InitPos(pos);
			character.GetComponent<CharController>().CharLookTo(rot);
		}

		// Example: with remoteOpponetIdx at 0, this character fills slot 0, the index becomes -1,
		// and the opponent counts as entered.
		controller.remoteOpponetIdx--;
		if (controller.remoteOpponetIdx == -1 && Pvp.IsRealTime)
			RealTimePvp.opponentEntered = true;
	}

	/// <summary>
	/// Forwards a remote "OnDead" message for a non-summon character to the fighting state, keyed
	/// by that character's _iMonserID.
	/// </summary>
	private void OnRemoteCharacterMessage (GameObject character, string methodName, object value)
	{
		if (methodName == "OnDead" && !character.GetComponent<CharacterAttribute>().IsSummon)
		{
			TELRIRELFightingState.Instance.EnemyDead (character.GetComponent<CharacterAttribute>()._iMonserID);
		}
	}

	/// <summary>
	/// Sets the real-time rank-battle mode globals on every call, even when the contents already
	/// exist, and then builds the contents only once.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		
		Game.GameApp.Instance.SelfData.IsClickBtn = false;
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.RealTime;
		Pvp.IsUsingWifi = RealTimePvp.deathmatch = false;

		
		// contents compares equal to null again after FakeHiding destroys it, so a later Show
		// rebuilds the page instead of duplicating it.
		if (contents != null) return;
		
		if(panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = this.Name + "Panel";
			panel.AddComponent<UIPanel>().depth = 15;
		}
		
		// Each new visit clears a failure left over from an earlier pause.
		RealTimeSelectRolePage.IsSelectFail = false;
		
		contents = NGUITools.AddChild(panel);
		contents.name = Name + "Contents";
		contents.transform.localPosition = Vector3.zero;
		
		SetContents();
		
	}
	
	/// <summary>
	/// Same as Show, but parents the panel under a caller-supplied object and keeps the 2D root and
	/// lights that are torn down later in the flow.
	/// </summary>
	public void ShowContent(GameObject panelObj, GameObject UIRoot2DObj, GameObject GameLight1, GameObject GameLight2)
	{
		Game.GameApp.Instance.SelfData.IsClickBtn = false;
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.RealTime;
		Pvp.IsUsingWifi = RealTimePvp.deathmatch = false;

		
		if (contents != null) return;
		
		if(panel == null)
		{
			panel = NGUITools.AddChild(panelObj);
			panel.name = this.Name + "Panel";
			panel.AddComponent<UIPanel>().depth = 15;
		}
		
		RealTimeSelectRolePage.IsSelectFail = false;
		
		contents = NGUITools.AddChild(panel);
		contents.name = Name + "Contents";
		contents.transform.localPosition = Vector3.zero;
		

		UIRoot2D = UIRoot2DObj;
		Light1 = GameLight1;
		Light2 = GameLight2;
		
		SetContents();
		
	}

	public override void Hide()
	{
		// Hiding tears the page content down rather than just hiding it; panel is kept for reuse.
		FakeHiding();
	}
	
	/// <summary>
	/// Assumes panel has been created by Show or ShowContent.
	/// </summary>
	public override UIPanel PagePanel {  get { return panel.GetComponent<UIPanel>(); } }
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>
	/// Replaces any existing top bar with a new one wired to the back and QA buttons.
	/// </summary>
	private void SetupAniTop()
	{
		if(anitop != null)
			GameObject.DestroyImmediate(anitop);

		UIGeneralTopTitle aniTop = UIGeneralTopTitle.ShowTop(panel, "RealTimeSelectRolePage", OnBackClicked, OnQAInfoBtn, null, null, null, 0, 0, true);
		anitop = aniTop.gameObject;
	}
	
	private void OnQAInfoBtn()
	{
		PageQAInfo qaInfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject).GetComponent<PageQAInfo>();
		qaInfo.GetComponent<PageQAInfo>().ShowInfo(507017, false);
		// Pushed to z = -600 so the QA overlay is placed in front of the contents.
		qaInfo.transform.localPosition = Vector3.back * 600f;
	}
	

	/// <summary>
	/// Builds the selection UI in a fixed order: wire buttons, clear matchup markers, size the card
	/// strip, read the ranks, then ShowMartial, SetIcon and SearchEnemy. SetIcon must run before
	/// any pick round, since the rounds fill PlayerCardBtn and EnemyCardBtn.
	/// </summary>
	private void SetContents()//initial contents
	{
		contents = NGUITools.AddChild(contents, Resources.Load ("UILocal/Prefabs/RealTimeSelectRolePanelContents") as GameObject);		
		contentsScr = contents.GetComponent<RealTimeSelectRolePanelContents>();

		// Each button gets its click handler plus a translated caption on its child label, when
		// one exists.
		SetBtn(contentsScr.AutoBtn, AutoBtnClick, 5000184);
		SetBtn(contentsScr.SortBtn, SortBtnClick, 5000957);
		SetBtn(contentsScr.LevelSortBtn, OnLevelSortBtnClick, 5000178);
		SetBtn(contentsScr.StarSortBtn, OnStarSortBtnClick, 5000961);
		SetBtn(contentsScr.ClassSortBtn, OnClassSortBtnClick, 5000960);
		SetBtn(contentsScr.ForceSortBtn, OnForceSortBtnClick, 5000958);
		SetBtn(contentsScr.TypeSortBtn, OnTypeSortBtnClick, 5000962);
		SetBtn(contentsScr.OkBtn, OKBtnClick, 5000014);

		// Clears the three per-slot matchup markers on each side; ShowState sets them again as
		// pairs of cards are revealed.
		contentsScr.SelfStateIcon[0].SetActive(false);
		contentsScr.SelfStateIcon[1].SetActive(false);
		contentsScr.SelfStateIcon[2].SetActive(false);
		contentsScr.SelfStateLabel[0].text = string.Empty;
		contentsScr.SelfStateLabel[1].text = string.Empty;
		contentsScr.SelfStateLabel[2].text = string.Empty;
		contentsScr.EnemyStateIcon[0].SetActive(false);
		contentsScr.EnemyStateIcon[1].SetActive(false);
		contentsScr.EnemyStateIcon[2].SetActive(false);
		contentsScr.EnemyStateLabel[0].text = string.Empty;
		contentsScr.EnemyStateLabel[1].text = string.Empty;
		contentsScr.EnemyStateLabel[2].text = string.Empty;
		
		contentsScr.CountDown.SetActive(false);
		contentsScr.StartBattleMsgBox.SetActive(false);
		
		// The card strip is offset by 75 units and clipped to the virtual screen width minus 150,
		// 145 units high. Example: a virtual width of 1138 gives a 988-wide clip.
		contentsScr.ScrollPanel.transform.localPosition = new Vector3(75f, 75f, 0f);
		ScrollPanel Scr = contentsScr.ScrollPanel.GetComponent<ScrollPanel>();
		Scr.Panel.baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x - 150f, 145f);
		
		contentsScr.StartBattleSprite.atlas = this.AtlasLanguage();
		
		// Ranks arrive once through the cross-scene table and each key is removed after it is
		// read, so a later visit keeps the previous field value unless the key is set again.
		if (CrossSceneDataModel.Instance.intTable.ContainsKey("RealTimeSelfRank"))
		{
			selfRank = CrossSceneDataModel.Instance.intTable["RealTimeSelfRank"];
			CrossSceneDataModel.Instance.intTable.Remove("RealTimeSelfRank");
		}
		
		if (CrossSceneDataModel.Instance.intTable.ContainsKey("RealTimeEnemySelfRank"))
		{
			enemyRank = CrossSceneDataModel.Instance.intTable["RealTimeEnemySelfRank"];
			CrossSceneDataModel.Instance.intTable.Remove("RealTimeEnemySelfRank");
		}

		ShowMartial();
		SetIcon();
		SearchEnemy();
	}
	
	/// <summary>
	/// Picks the localized name atlas; any language other than TW, CN or EN falls back to the TW
	/// atlas.
	/// </summary>
	public UIAtlas AtlasLanguage()
	{
		UIAtlas atlas;
		if(CommonData.lang == CommonData.Lang.TW)
			atlas = Resources.Load("UILocal/AtlasObject/Name_TW", typeof(UIAtlas)) as UIAtlas;
		else if(CommonData.lang == CommonData.Lang.CN)
			atlas = Resources.Load("UILocal/AtlasObject/Name_CN", typeof(UIAtlas)) as UIAtlas;
		else if(CommonData.lang == CommonData.Lang.EN)
			atlas = Resources.Load("UILocal/AtlasObject/Name_EN", typeof(UIAtlas)) as UIAtlas;
		else
			atlas = Resources.Load("UILocal/AtlasObject/Name_TW", typeof(UIAtlas)) as UIAtlas;
		return atlas;
	}

	/// <summary>
	/// Texture names pad ranks under 10 with one zero: rank 7 loads pvp_rank07 and rank 12 loads
	/// pvp_rank12.
	/// </summary>
	public void SetSelfRankIcon(int _selfRank, int _enemyRank)
	{
		this.selfRank = _selfRank;
		this.enemyRank = _enemyRank;
		contentsScr.SelfRankText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (selfRank < 10 ? "0" : string.Empty) + selfRank.ToString()) as Texture2D;
		contentsScr.EnemySelfRankText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (enemyRank < 10 ? "0" : string.Empty) + enemyRank.ToString()) as Texture2D;
	}

	/// <summary>
	/// Stops every pick timer and pending Invoke, destroys the current tip, and then destroys the
	/// contents and top bar.
	/// </summary>
	public void FakeHiding()
	{
		StopRealTimeCoroutine();
		
		if(allTip != null)
			allTip.GetComponent<AllTip>().DestoryTip();
		
		GameObject.Destroy(contents);
		GameObject.Destroy(anitop);
	}
	
	/// <summary>
	/// Resets all pick state to its initial values so a rebuilt page starts at round 0. Only the
	/// named pick coroutines are stopped here; CancelInvoke also drops any pending tip callbacks,
	/// coin toss or battle start.
	/// </summary>
	private void StopRealTimeCoroutine()
	{
		martialList = new List<Game.Card>();
		AutoList = new List<Game.Card>();
		
		SelectCardID[0] = string.Empty;
		SelectCardID[1] = string.Empty;

		CardBtnList = new List<GameObject>();
		PlayerCardBtn = new GameObject[3];
		EnemyCardBtn = new GameObject[3];

		selectRound = 0;
		IsFirstAtk = false;
		
		Pvp.IsFirstAtk = false;
		LoadCardObj = false;
		isStartBattle = false;
		isAuto = false;
		isSort = false;
		SortType = 0;
		selectWaitingTime = 0;

		// These coroutines were started by name, so they can only be stopped by the same string.
		StopCoroutine("ShowCountDown");
		StopCoroutine("SelectMartial");
		StopCoroutine("WaitingEnemy");
		CancelInvoke();
	}

	/// <summary>
	/// Destroys the top bar immediately and lets the page manager pop this page.
	/// </summary>
	private void OnBackClicked()
	{
		
		GameObject.DestroyImmediate(anitop);
		manager.PopPage();
		
	}
	
	/// <summary>
	/// Converts the pixel screen size to NGUI virtual units by scaling with activeHeight /
	/// Screen.height. Example: activeHeight 640 on a 1280-wide, 720-high screen gives a width of
	/// ceil(1280 × 640 / 720) = 1138. Requires an object named "UI Root (2D)" in the scene.
	/// </summary>
	public Vector2 GetGameeScreenSize()
	{
		UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		float pixelSizeAdjustment = root.activeHeight / (float)Screen.height;
		Vector2 screenSize;
		screenSize.x = Mathf.Ceil(Screen.width * (float)(pixelSizeAdjustment));
		screenSize.y = Mathf.Ceil(Screen.height * (float)(pixelSizeAdjustment));
		return screenSize;
	}

	private void SetIcon()//圖片成與名字
	{
		
		// Creates one hidden CardButton per slot for each side and dims the slot backgrounds to
		// grey (0.2); the pick rounds later turn the active slots white.
		for(int i = 0; i < 3; i++)
		{
			PlayerCardBtn[i] = NGUITools.AddChild(contentsScr.PlayerIcon[i], Resources.Load ("UILocal/Prefabs/CardButton") as GameObject);
			EnemyCardBtn[i] = NGUITools.AddChild(contentsScr.EnemyIcon[i], Resources.Load ("UILocal/Prefabs/CardButton") as GameObject);
			PlayerCardBtn[i].SetActive(false);
			EnemyCardBtn[i].SetActive(false);
			// Slot buttons only display cards; setting this flag keeps them from being wired like
			// the pickable card buttons.
			PlayerCardBtn[i].GetComponent<CardButton>().dontAddCardButtonEvent = true;
			EnemyCardBtn[i].GetComponent<CardButton>().dontAddCardButtonEvent = true;
			
			contentsScr.PlayerIcon[i].GetComponent<UISprite>().color = new Color(0.2f, 0.2f, 0.2f);
			contentsScr.EnemyIcon[i].GetComponent<UISprite>().color = new Color(0.2f, 0.2f, 0.2f);
		}
	}
	
	/// <summary>
	/// Starts matchmaking. JoinGame receives a filter that accepts a host only when it is in the
	/// same opponent group and is not a recently met player, and then both the real-peer routine
	/// and the fallback timer are started.
	/// </summary>
	private void SearchEnemy()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			float tempT = UnityEngine.Random.Range(6,18) + UnityEngine.Random.Range(0,9) / 10f;

			SearchAniObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/search") as GameObject);
			
			JSONObject connectInfo = new JSONObject();
			string wifiIDRecord = string.Empty;
			// Joins earlier opponents' IDs with commas. Example: a record list of 12 and 34 gives
			// "12,34".
			for (int i = 0; i < Pvp.WifiIDRecordList.Count; i++)
			{
				wifiIDRecord += Pvp.WifiIDRecordList[i];
				if (i < Pvp.WifiIDRecordList.Count - 1) wifiIDRecord += ",";
			}
			connectInfo.AddField ("playerid", Game.GameApp.Instance.SelfData.AccountID);
			connectInfo.AddField ("wifiidrecord", wifiIDRecord);
			// Requires the "RealTimeGroup" key in the cross-scene int table; it is read here and
			// removed once the join request has been made.
			connectInfo.AddField ("opponentgroup", CrossSceneDataModel.Instance.intTable["RealTimeGroup"].ToString());
			CDaemon<RealTimePvp>.Instance.JoinGame(
				delegate (HostData server)
				{
				JSONObject selfInfo = connectInfo;
				// The host's comment is parsed as JSON, and its "option" object carries the host's
				// playerid and opponentgroup.
				JSONObject opponentInfo = new JSONObject(server.comment, true).GetField ("option");
				// An empty option list or a different group rejects the host.
				if (opponentInfo.list.Count > 0 && selfInfo.GetField("opponentgroup").str == opponentInfo.GetField("opponentgroup").str)
				{
					string[] str = selfInfo.GetField("wifiidrecord").str.Split(',');
					bool haveidrecord = false;
					// Rejects hosts whose playerid appears in this player's record. Example: with
					// record "12,34" a host with playerid "34" is skipped, while "56" is accepted.
					for (int i = 0; i < str.Length; i++)
					{
						if (str[i] == opponentInfo.GetField ("playerid").str)
						{
							haveidrecord = true;
							break;
						}
					}
					if (!haveidrecord)
					{
						return true;
					}
				}
				return false;
				},
				connectInfo.ToString()
			);

			Pvp.IsUsingWifi = RealTimePvp.deathmatch = false;
			CrossSceneDataModel.Instance.intTable.Remove("RealTimeGroup");
			// Both coroutines race: the fallback fires after 10 to 14 seconds unless
			// RealTimePvpRoutine connects first and stops it, and the fallback likewise stops
			// RealTimePvpRoutine when it fires.
			StartCoroutine("UsingDefultEnemy");
			StartCoroutine("RealTimePvpRoutine");

		}
	}
	
	/// <summary>
	/// Ends the search. If an opponent is known, it shows the names and rank badges and sends the
	/// challenge request whose reply goes to ShowStartCoin; otherwise it shows a message whose OK
	/// returns to the main page.
	/// </summary>
	private void OnSearchEnemyFinish()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			GameObject.Destroy(SearchAniObj);
			
			if (Pvp.opponent != null)
			{
				contentsScr.EnemyNameLabel.text = Pvp.opponent.name;
				//接Rank上show image

				contentsScr.SelfRankText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (selfRank < 10 ? "0" : string.Empty) + selfRank.ToString()) as Texture2D;
				contentsScr.EnemySelfRankText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (enemyRank < 10 ? "0" : string.Empty) + enemyRank.ToString()) as Texture2D;

				// The listener is registered before the request is sent, so the reply cannot
				// arrive without a handler.
				Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_challenge_realtime_player_vs_player = new MsgListener.Callback(ShowStartCoin);
				Game.GameApp.Instance.MsgHandler.rank_battle_challenge_realtime_player_vs_player(Pvp.opponent.accountId);
			}
			else
			{
				UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5002111), CommonData.Instance.TranslatedString(5120012), CommonData.Instance.TranslatedString(5000014), BackRealTimePage);
			}
		}
	}
	
	
	/// <summary>
	/// Handles the challenge reply: it fills the opponent's power, stores BattleInputData for the
	/// fighting scene with the helper from the reply, and starts the coin-toss tip chain after 1.5
	/// seconds.
	/// </summary>
	private void ShowStartCoin(WebMsg msg)
	{
		Game.rank_battle_challenge_realtime_player_vs_player challenge_realtime = msg as Game.rank_battle_challenge_realtime_player_vs_player;
		Pvp.opponent.power = GetOpponentPower();
		BattleInputData battleData = new BattleInputData
		{
			LevelID = PvpRankBattle.RealTimeId
		};

		Game.ContactInfo helper = null;
		helper = new Game.ContactInfo();
		helper.SerializeFromJSON(challenge_realtime._contactInfo);
		
		// A helper ID of "0" or empty means no helper, and helperInfo is left null.
		if (helper.ID != "0" && helper.ID != string.Empty)
		{
			battleData.helperInfo = helper;
		}
		else
		{
			battleData.helperInfo = null;
		}

		CrossSceneDataModel.Instance.objectTable["BattleData"] = battleData;
		
		ShowTip(CommonData.Instance.TranslatedString(5120014).Replace("<$t>", Pvp.opponent.name), 1.5f, "StartTossCoin");
	}

	// 測試用最後沒有對手
	IEnumerator UsingDefultEnemy()
	{
		// Random.Range with int arguments excludes the upper bound, so the wait is 10 to 14 whole
		// seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(10, 15));
		StopCoroutine("RealTimePvpRoutine");
		// Range(1, 10) returns 1 to 9, and four of those nine values (2, 4, 6, 8) are even, so
		// this side picks first with probability 4/9.
		IsFirstAtk = (UnityEngine.Random.Range(1, 10) % 2) == 0 ? true : false;
		Pvp.IsFirstAtk = IsFirstAtk;
		RealTimePvp.opponentEntered = true;
		PvpController.Instance.orgLoadedLevel = -1;
		// Drops any half-open connection so the pick continues in offline mode, where
		// Pvp.IsUsingWifi stays false.
		Network.Disconnect();
		OnSearchEnemyFinish();
	}
	
	/// <summary>
	/// Real-peer flow: it waits for a connection, exchanges player info and the coin toss, relays
	/// card picks, and once both sides report ready starts the battle and keeps the server's timer
	/// in sync until play begins.
	/// </summary>
	IEnumerator RealTimePvpRoutine()
	{
		// An int random delay of 0 to 4 seconds before checking the network state.
		int fakeseverDelay = UnityEngine.Random.Range(0, 5);
		yield return new WaitForSeconds(fakeseverDelay);
		BattleInputData opponentData = null;

		// Waits until JoinGame has made this instance a server or a client.
		while (!Network.isServer && ! Network.isClient)
		{
			yield return null;
		}

		// A server keeps waiting until a client has actually connected.
		while (Network.isServer && Network.connections.Length <= 0)
		{
			yield return null;
		}

		Pvp.IsUsingWifi = true;
		bool bCanStartBattle = false;
		// A peer is connected, so the offline fallback must not fire.
		StopCoroutine("UsingDefultEnemy");

		// Messages are sent with RPCMode.All, so each branch checks the peer role and acts only on
		// the other side's message. The handler is added to PvpController and is never removed in
		// the shown code.
		PvpController.Instance.remoteMessageHandler += (json, networkMessageInfo) =>
		{
			var action = CJsonValue.Parse(json);
			JSONObject jsonObject = new JSONObject(json, true);

			if (action.Get<bool>("ClientConnectSuccess", false))
			{
				if (Network.isServer)
				{
					// The server tosses the coin with the same 4/9 odds as the fallback and
					// records the client as opponent and as a recently met player.
					IsFirstAtk = (UnityEngine.Random.Range(1, 10) % 2) == 0 ? true : false;
					Pvp.IsFirstAtk = IsFirstAtk;
					Pvp.opponent = new Pvp.Player().JsonObjToPlayer (new JSONObject(jsonObject.GetField("Player").ToString(), true));
					Pvp.WifiIDRecordList.Add(Pvp.opponent.accountId.ToString());
					enemyRank = action.Get<int>("Rank");
					Pvp.Player tPlayer = new Pvp.Player();
					tPlayer.name = Game.GameApp.Instance.SelfData.Name;
					tPlayer.accountId = int.Parse(Game.GameApp.Instance.SelfData.AccountID);
					tPlayer.power = 0;
					tPlayer.score = 0;
					tPlayer.militarySaintLevel = Game.GameApp.Instance.SelfData.MilitarySaintLevel;
					tPlayer.rank = Game.GameApp.Instance.SelfData.Level;
					
					// Int overload of Range: the reply is delayed by 3 or 4 seconds.
					float pvptime = UnityEngine.Random.Range(3, 5);
					CDaemon.DelayCall(pvptime,
					                  delegate
					                  {
						// TossCoinResult is sent inverted, so the client's IsFirstAtk is always
						// the opposite of the server's.
						PvpController.Instance.SendRemoteMessage("{\"ServerConnectSuccess\":true,\"Player\":" + new Pvp.Player().PlayerToJsonObj(tPlayer).ToString() + ",\"TossCoinResult\":" + (!IsFirstAtk ? "true" : "false") + ",\"Rank\":" + selfRank + "}", RPCMode.All);
                        OnSearchEnemyFinish();
					});
				}
			}
			else if (action.Get<bool>("ServerConnectSuccess", false))
			{
				// The client adopts the server's player info, rank and the inverted toss, and then
				// ends its search.
				if (Network.isClient)
				{
					Pvp.opponent = new Pvp.Player().JsonObjToPlayer (new JSONObject(jsonObject.GetField("Player").ToString(), true));
					IsFirstAtk = action.Get<bool>("TossCoinResult");
					enemyRank = action.Get<int>("Rank");
					Pvp.WifiIDRecordList.Add(Pvp.opponent.accountId.ToString());
					Pvp.IsFirstAtk = IsFirstAtk;
					OnSearchEnemyFinish();
				}
			}
			else if (jsonObject.HasField("SelectRoleFinish"))
			{
				// The peer finished a turn. Its picks are kept in EnemySelectCard until the next
				// SelectMartial turn, its equipment is stored by ID, and its power is updated.
				JSONObject data = jsonObject.GetField("SelectRoleFinish");
				bool isServer = data.GetField("isserver").b;
				EnemySelectCard[0] = new Game.Card().JsObjToCard(data.GetField("card1"));
				EnemySelectCard[1] = new Game.Card().JsObjToCard(data.GetField("card2"));

				// Acts only on the other peer's message: the client accepts messages flagged
				// isserver, and the server accepts those that are not.
				if ((Network.isClient && isServer) || (Network.isServer && !isServer))
				{
					// Reads the six equipment entries CardAlbum00 to CardAlbum05 written by
					// OnWiFiRoleSelectFinish; entries that do not parse to a card are skipped.
					for (int i = 0 ; i < 6 ; ++i)
					{
						Game.Card tempCard = new Game.Card().JsObjToCard(data.GetField("CardAlbum0" + i.ToString()));
						if (tempCard != null)
						{
							Pvp.OpponentCardAlbums[tempCard.ID] = tempCard;
						}
					}
					
					Pvp.opponent.power = (int)data.GetField("power").l;
					contentsScr.CountDown.SetActive(false);
					selectWaitingTime = 0;
					// Cancels this side's waiting turn and its countdown so the next pick turn
					// starts at once.
					StopCoroutine("ShowCountDown");
					StopCoroutine("SelectMartial");
					StopCoroutine("WaitingEnemy");
					if(allTip != null)
						allTip.GetComponent<AllTip>().DestoryTip();
					// No delay before the next turn, because the peer's pick is already known.
					ChangeSelectWaitingTime = 0;
					StartCoroutine("SelectMartial");
				}
			}
			else if (action.Get<bool>("ServerCanStartBattle", false) && Network.isClient)
			{
				// Each side sets this flag only when it hears the other side's ready message.
				bCanStartBattle = true;
			}
			else if (action.Get<bool>("ClientCanStartBattle", false) && Network.isServer)
			{
				bCanStartBattle = true;
			}
			else if (action.Get<int>("timer", -1) >= 0)
			{
				// 傳送現在開始時計算之時間
				TELRIRELFightingState.Instance.Timer = action.Get<int>("timer");
			}

		};
		
		// The client starts the handshake; the server answers in the ClientConnectSuccess branch
		// above.
		if (Network.isClient)
		{
			Pvp.Player tPlayer = new Pvp.Player();
			tPlayer.name = Game.GameApp.Instance.SelfData.Name;
			tPlayer.accountId = int.Parse(Game.GameApp.Instance.SelfData.AccountID);
			tPlayer.power = 0;
			tPlayer.score = 0;
			tPlayer.militarySaintLevel = Game.GameApp.Instance.SelfData.MilitarySaintLevel;
			tPlayer.rank = Game.GameApp.Instance.SelfData.Level;
			
			PvpController.Instance.SendRemoteMessage("{\"ClientConnectSuccess\":true,\"Player\":" + new Pvp.Player().PlayerToJsonObj(tPlayer).ToString() + ",\"Rank\":" + selfRank + "}", RPCMode.All);
		}

		PvpController.Instance.orgLoadedLevel = -1;
		// Fires once this side is disconnected, or once a server has no connections left. During a
		// battle that has not been won or lost, it reports result 1, pauses the battle and shows a
		// message; before the battle it shows a lobby message. Both messages return to the main
		// page, and the pick state is then reset.
		CDaemon.UntilCall(
			() => Network.peerType == NetworkPeerType.Disconnected || (Network.isServer && !(Network.connections.Length > 0)),
			delegate
			{
				if (isStartBattle)
				{
					TELRIRELFightingState mCurrentState = GameObject.Find("MainController").GetComponent<TELRIRELFightingState>();
					if (mCurrentState.flow != TELRIRELFightingState.Flow.Win && mCurrentState.flow != TELRIRELFightingState.Flow.Lose)
					{

						Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime = delegate(WebMsg msg)
						{
							
							
						};
						Game.GameApp.Instance.MsgHandler.rank_battle_result_realtime(1);
						TELRIRELMainController mCurrentControl = GameObject.Find ("MainController").GetComponent<TELRIRELMainController>();
						mCurrentControl.OnRealTimePvpPause();
						UIMessageBox.Show(GameObject.Find ("HUD_Msg").GetComponent<UIPanel>(), MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5120212), MainUIGeneral.FormatString (5000014), BackRealTimePage);
					}
				}
				else
				{
					UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5120213), MainUIGeneral.FormatString (5000014), BackRealTimePage);
				}
				this.StopRealTimeCoroutine();
			}
		);
		
		// Set by OnRemoteCharacterReady once all remote characters have been placed.
		while (!RealTimePvp.opponentEntered)
		{
			yield return null;
		}
		
		// Each side announces that it is ready and then waits for the other side's announcement
		// before continuing.
		if (Network.isServer)
		{
			PvpController.Instance.SendRemoteMessage ("{\"ServerCanStartBattle\":true}", RPCMode.All);
		}
		else if (Network.isClient)
		{
			PvpController.Instance.SendRemoteMessage ("{\"ClientCanStartBattle\":true}", RPCMode.All);
		}

		while (!bCanStartBattle)
		{
			yield return null;
		}
		
		// Fixed 6 second pause after both sides are ready, before the loading state is released.
		yield return new WaitForSeconds(6.00f);
		
		TELRIRELLoadingState _telrirelLoadingsSate = GameObject.Find("MainController").GetComponent<TELRIRELLoadingState>();
		_telrirelLoadingsSate.pvpReady = true;
		
		TELRIRELFightingState _telrirelFightingSate = GameObject.Find("MainController").GetComponent<TELRIRELFightingState>();
		// When time runs out, the side with the lower HP ratio kills its own player character to
		// lose. Example: opponent at 500/1000 = 0.5 against the player at 300/1000 = 0.3 means the
		// player loses. On an exact tie, the side that did not attack first loses.
		TELRIRELFightingState.Instance.onTimeUp += delegate()
		{
			if (_telrirelFightingSate._bCheckPvpTimer)
			{
				TELRIRELMainController mCurrentControl = GameObject.Find ("MainController").GetComponent<TELRIRELMainController>();
				CharacterAttribute opponent = mCurrentControl.MainPVPOpponent.GetComponent<CharacterAttribute>();
				CharacterAttribute pc = mCurrentControl.MainPC.GetComponent<CharacterAttribute>();
				// Cleared before deciding, so the result is settled only once.
				_telrirelFightingSate._bCheckPvpTimer = false;
				if (opponent.HP / (float)opponent.MaxHP > pc.HP / (float)pc.MaxHP)
				{
					mCurrentControl.MainPC.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
				}
				else if (opponent.HP / (float)opponent.MaxHP == pc.HP / (float)pc.MaxHP)
				{
					if (!Pvp.IsFirstAtk)
					{
						// 輸
						mCurrentControl.MainPC.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		};
		
		// Timer broadcasting runs only until the fight reaches the Playing state.
		StartCoroutine("SetPvpCountDownTime");
		
		// Relies on Flow values being ordered, so that every state from Playing onward compares as
		// greater or equal.
		while ((int)TELRIRELFightingState.Instance.flow < (int)TELRIRELFightingState.Flow.Playing )
		{
			yield return null;
		}
		
		StopCoroutine("SetPvpCountDownTime");
		
		// Once play has started, network syncing is turned off on the root of every remote
		// opponent.
		foreach(GameObject go in TELRIRELMainController.Instance.pvpOpponents)
		{
			go.transform.root.GetComponent<PvpNetworkView>().enabled = false;
		}
	}
	
	/// <summary>
	/// On the server, it broadcasts the fighting state's Timer about every 5 seconds; clients apply
	/// it in the "timer" branch of the message handler. On a client the loop only yields.
	/// </summary>
	IEnumerator SetPvpCountDownTime()
	{
		float timePassed = 0;
		
		while (true)
		{
			if (Network.isServer)
			{
				if ((timePassed += Time.deltaTime) > 5f)
				{
					// Reset to 0 rather than reduced by 5, so any time over 5 seconds is dropped
					// at each send.
					timePassed = 0;
					if (TELRIRELFightingState.Instance)
						PvpController.Instance.SendRemoteMessage(string.Format("{{\"timer\":{0}}}", TELRIRELFightingState.Instance.Timer), RPCMode.All);
				}
			}
			
			yield return null;
		}
	}

	
	/// <summary>
	/// Second step of the toss chain; after the tip's 1.5 seconds it calls TossCoin through Invoke.
	/// </summary>
	private void StartTossCoin()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			ShowTip(CommonData.Instance.TranslatedString(5120015), 1.5f, "TossCoin");
		}
	}
	
	/// <summary>
	/// Plays the coin sound and a localized coin animation (front when this side picks first), then
	/// ends the toss after 3 seconds.
	/// </summary>
	private void TossCoin()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_CoinSpin", Vector3.zero);
			GameObject animation;
			if(CommonData.lang == CommonData.Lang.TW) animation = NGUITools.AddChild(contentsScr.TossCoin, Resources.Load ("UILocal/Prefabs/" + (IsFirstAtk ? "coin_cht_front" : "coin_cht_back")) as GameObject);
			else if(CommonData.lang == CommonData.Lang.CN) animation = NGUITools.AddChild(contentsScr.TossCoin, Resources.Load ("UILocal/Prefabs/" + (IsFirstAtk ? "coin_chs_front" : "coin_chs_back")) as GameObject);
			else animation = NGUITools.AddChild(contentsScr.TossCoin, Resources.Load ("UILocal/Prefabs/" + (IsFirstAtk ? "coin_en_front" : "coin_en_back")) as GameObject);
			animation.transform.localScale = new Vector3(400, 400, 400);
			Invoke ("OnTossCoinFinish", 3f);
		}
	}
	
	/// <summary>
	/// Shows both sides' pick-order badges and starts either the first pick turn or the waiting
	/// turn 0.3 seconds later, according to the toss.
	/// </summary>
	private void OnTossCoinFinish()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			contentsScr.TossCoin.SetActive(false);
			contentsScr.SelectOrder[0].atlas = this.AtlasLanguage();
			contentsScr.SelectOrder[1].atlas = this.AtlasLanguage();
			if(IsFirstAtk)
			{
				contentsScr.SelectOrder[0].spriteName = "coin_front";
				contentsScr.SelectOrder[1].spriteName = "coin_back";
				Invoke ("ShowStartSelect", 0.3f);
			}
			else
			{
				contentsScr.SelectOrder[0].spriteName = "coin_back";
				contentsScr.SelectOrder[1].spriteName = "coin_front";
				Invoke ("ShowWaitingSelect", 0.3f);
			}
			SelectIconFadeIn();
		}
	}
	
	void SelectIconFadeIn()
	{
		this.contentsScr.PlayerIconTween.enabled = true;
		this.contentsScr.PlayerIconTween.PlayForward();
		
		this.contentsScr.EnemyIconTween.enabled = true;
		this.contentsScr.EnemyIconTween.PlayForward();
	}
	
	/// <summary>
	/// Starts the first picker's round 1. The 1.5 s ChangeSelectWaitingTime lets this tip show
	/// before the turn begins.
	/// </summary>
	private void ShowStartSelect()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			ShowTip(CommonData.Instance.TranslatedString(5120016), 1.5f, string.Empty);
			ChangeSelectWaitingTime = 1.5f;
			StartCoroutine("SelectMartial");
			GameObject.Destroy(Light1);
			GameObject.Destroy(Light2);
		}
	}
	
	/// <summary>
	/// Starts the second picker's waiting turn, which becomes round 1 of selectRound.
	/// </summary>
	private void ShowWaitingSelect()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			ShowTip(CommonData.Instance.TranslatedString(5120017), 1.5f, string.Empty);
			ChangeSelectWaitingTime = 1.5f;
			StartCoroutine("WaitingEnemy");
			GameObject.Destroy(Light1);
			GameObject.Destroy(Light2);
		}
	}
	
	/// <summary>
	/// Invoke runs the callback by method name after the tip's duration, which is how the coin-toss
	/// steps chain together; an empty name means no follow-up.
	/// </summary>
	public void ShowTip(string s, float sec, string callBack)
	{
		allTip = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
		Vector3 tempV = new Vector3(0, 70, 0);
		allTip.ShowTip(s, sec, tempV);
		if(callBack != string.Empty)
			Invoke (callBack, sec);
	}

	/// <summary>
	/// Blanks the previous tip's text before replacing the shared reference, so the old tip no
	/// longer shows text once the new one appears.
	/// </summary>
	void ShowTipBottom(string s, float sec, string callBack)
	{
		if(allTip != null)
			allTip.UpdateTipLabel(string.Empty);
		
		allTip = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
		Vector3 tempV = new Vector3(0, 70, 0);
		allTip.ShowTip(s, sec, tempV);
		if(callBack != string.Empty)
			Invoke (callBack, sec);
	}

	/// <summary>
	/// On the first call it builds martialList, the power-sorted AutoList and one scroll button per
	/// card. Every call then re-sorts martialList by SortType, rebinds button i to card i and
	/// re-marks the buttons of the current picks.
	/// </summary>
	private void ShowMartial()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			contentsScr.PlayerNameLabel.text = Game.GameApp.Instance.SelfData.Name;

			if (!LoadCardObj)
			{
				martialList = GetSurpassSelectorList();
				AutoList = GetSurpassSelectorList();
				AutoList.Sort((x, y) => Power(x,y));
				// The button count is fixed here from martialList; later rounds destroy buttons
				// from the end so CardBtnList stays the same length as the shrinking martialList.
				CardBtnList = contentsScr.ScrollPanel.GetComponent<ScrollPanel>().init(martialList.Count, contentsScr.CardButton, UIScrollView.Movement.Horizontal, true, false);
				LoadCardObj = true;
				
				int chkCatLevel = 0;
			}
			
			if(SortType == 0)
			{
				martialList.Sort((x, y) => LevelGeneralSort(x, y));
			}
			else if(SortType == 1)
			{
				martialList.Sort((x, y) => StarGeneralSort(x, y));
			}
			else if(SortType == 2)
			{
				martialList.Sort((x, y) => QualityGeneralSort(x, y));
			}
			else if(SortType == 3)
			{
				martialList.Sort((x, y) => ForceGeneralSort(x, y));
			}
			else if(SortType == 4)
			{
				martialList.Sort((x, y) => TypeGeneralSort(x, y));
			}
			
			// Buttons are matched to cards by position, so this assumes CardBtnList is not longer
			// than martialList.
			for(int i = 0; i < CardBtnList.Count; i++)
			{
				CardBtnList[i].GetComponent<CardButton>().ShowCardButton(martialList[i]);
				CardBtnList[i].GetComponent<CardButton>().dontAddCardButtonEvent = true;
				if(CardBtnList[i].GetComponent<UIDragScrollView>() == null)
				{
					CardBtnList[i].AddComponent<UIDragScrollView>();
				}
				EventDelegate.Add(CardBtnList[i].GetComponent<UIButton>().onClick, OnCardClick);
				// Restores the selected marker after a re-sort, since the buttons now show
				// different cards.
				if(SelectCardID[0] != string.Empty && CardBtnList[i].GetComponent<CardButton>().ButtonCard.ID == SelectCardID[0])
					CardBtnList[i].GetComponent<CardButton>().EnableStater(true);
				if(SelectCardID[1] != string.Empty && CardBtnList[i].GetComponent<CardButton>().ButtonCard.ID == SelectCardID[1])
					CardBtnList[i].GetComponent<CardButton>().EnableStater(true);
			}
		}
	}
	
	/// <summary>
	/// One picking turn for this player. It first moves any picks received from the peer into
	/// Pvp.opponent.cards and reveals them, then opens the card strip with a countdown. On timeout
	/// in online mode it sends default picks, and then it hands over to WaitingEnemy.
	/// </summary>
	IEnumerator SelectMartial()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			contentsScr.EnemySelectIcon[0].SetActive(false);
			contentsScr.EnemySelectIcon[1].SetActive(false);
			contentsScr.EnemySelectIcon[2].SetActive(false);
			// 1.5 s after the coin toss, 0 when started by OK, by a timeout or by a peer message.
			yield return new WaitForSeconds(ChangeSelectWaitingTime);
			
			// Each turn starts with no picks.
			SelectCardID[0] = string.Empty;
			SelectCardID[1] = string.Empty;
			
			// Pick order is 1-2-2-1. The first picker gets rounds 1 and 3 here, and round 5 ends
			// the pick; the second picker gets rounds 2 and 4.
			selectRound++;

			// Removes the input blocker that WaitingEnemy put up.
			if(selectRound <= 4)
				contentsScr.Block.SetActive(false);
			
			// Round 1 means this player picks first: one card for slot 0 within 10 seconds.
			if(selectRound == 1)
			{
				selectWaitingTime = 10;
				WaitingTip = CommonData.Instance.TranslatedString(5120019);
				ShowTipBottom(WaitingTip.Replace("<$t>", selectWaitingTime.ToString()), 10, string.Empty);
				contentsScr.PlayerIcon[0].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.PlayerSelectIcon[0].SetActive(true);
			}
			else if(selectRound == 2)
			{
				// Round 2: the peer picked slot 0 in round 1; this player now picks slots 0 and 1
				// within 20 seconds.
				if(Pvp.IsUsingWifi)
				{ 
					Pvp.opponent.cards[0] = EnemySelectCard[0];
					EnemySelectCard[0] = null;
				}
				EnemyCardBtn[0].SetActive(true);
				EnemyCardBtn[0].GetComponent<CardButton>().ShowCardButton(Pvp.opponent.cards[0]);
				selectWaitingTime = 20;
				WaitingTip = CommonData.Instance.TranslatedString(5120020);
				// The tip lasts one second longer than the 20 second countdown, so the label stays
				// up until the count reaches zero.
				ShowTipBottom(WaitingTip.Replace("<$t>", selectWaitingTime.ToString()), 20 + 1, string.Empty);
				contentsScr.PlayerIcon[0].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.PlayerIcon[1].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.PlayerSelectIcon[0].SetActive(true);
				contentsScr.PlayerSelectIcon[1].SetActive(true);
			}
			else if(selectRound == 3)
			{
				// Round 3: the peer picked slots 0 and 1; this player picks slots 1 and 2. Slot 0
				// is complete on both sides, so its matchup is shown.
				if(Pvp.IsUsingWifi)
				{ 
					Pvp.opponent.cards[0] = EnemySelectCard[0];
					Pvp.opponent.cards[1] = EnemySelectCard[1];
					EnemySelectCard[0] = null;
					EnemySelectCard[1] = null;
				}
				EnemyCardBtn[0].SetActive(true);
				EnemyCardBtn[0].GetComponent<CardButton>().ShowCardButton(Pvp.opponent.cards[0]);
				EnemyCardBtn[1].SetActive(true);
				EnemyCardBtn[1].GetComponent<CardButton>().ShowCardButton(Pvp.opponent.cards[1]);
				ShowState(PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.Info.Camp, EnemyCardBtn[0].GetComponent<CardButton>().ButtonCard.Info.Camp, 0);
				selectWaitingTime = 20;
				WaitingTip = CommonData.Instance.TranslatedString(5120020);
				ShowTipBottom(WaitingTip.Replace("<$t>", selectWaitingTime.ToString()), 20 + 1, string.Empty);
				contentsScr.PlayerIcon[1].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.PlayerIcon[2].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.PlayerSelectIcon[1].SetActive(true);
				contentsScr.PlayerSelectIcon[2].SetActive(true);
			}
			else if(selectRound == 4)
			{
				// Round 4: the peer picked slots 1 and 2 into its two received entries; this
				// player picks the last slot within 10 seconds.
				if(Pvp.IsUsingWifi)
				{ 
					Pvp.opponent.cards[1] = EnemySelectCard[0];
					Pvp.opponent.cards[2] = EnemySelectCard[1];  
					EnemySelectCard[0] = null;
					EnemySelectCard[1] = null;
				}
				EnemyCardBtn[1].SetActive(true);
				EnemyCardBtn[1].GetComponent<CardButton>().ShowCardButton(Pvp.opponent.cards[1]);
				EnemyCardBtn[2].SetActive(true);
				EnemyCardBtn[2].GetComponent<CardButton>().ShowCardButton(Pvp.opponent.cards[2]);
				ShowState(PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard.Info.Camp, EnemyCardBtn[1].GetComponent<CardButton>().ButtonCard.Info.Camp, 1);
				selectWaitingTime = 10;
				WaitingTip = CommonData.Instance.TranslatedString(5120023);
				ShowTipBottom(WaitingTip.Replace("<$t>", selectWaitingTime.ToString()), 10 + 1, string.Empty);
				contentsScr.PlayerIcon[2].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.PlayerSelectIcon[2].SetActive(true);
			}
			// Round 5 reached by the first picker: the peer's last card fills slot 2, the final
			// matchup is shown, and the battle begins 4 seconds later (2 s here plus 2 s in
			// ShowSelectFinish).
			if(selectRound > 4)
			{
				if(Pvp.IsUsingWifi)
				{
					Pvp.opponent.cards[2] = EnemySelectCard[0];
					EnemySelectCard[0] = null;
				}
				EnemyCardBtn[2].SetActive(true);
				EnemyCardBtn[2].GetComponent<CardButton>().ShowCardButton(Pvp.opponent.cards[2]);
				ShowState(PlayerCardBtn[2].GetComponent<CardButton>().ButtonCard.Info.Camp, EnemyCardBtn[2].GetComponent<CardButton>().ButtonCard.Info.Camp, 2);
				Invoke ("ShowSelectFinish", 2f);
				yield return null;
			}
			else
			{ 
				ShowPlayerSelector(true);
				// Every turn after the first waits one more second before its countdown starts.
				if(selectRound > 1)
					yield return new WaitForSeconds(1);
				// Captured before ShowCountDown starts decrementing selectWaitingTime.
				int waitingSelect = selectWaitingTime;
				StopCoroutine("ShowCountDown");
				StartCoroutine("ShowCountDown");
				// Half a second of slack after the countdown ends. OKBtnClick and the peer message
				// handler stop this coroutine early, so reaching the next line means the turn
				// timed out.
				yield return new WaitForSeconds(waitingSelect + 0.5f);
				
				ChangeSelectWaitingTime = 0;
	
				if(Pvp.IsUsingWifi)
				{
					// On timeout, the picks sent to the peer are filled with defaults taken from
					// the first two cards of martialList, and the real picks are restored
					// afterwards so WaitingEnemy fills the empty slots itself.
					string[] preID = new string[2]{SelectCardID[0], SelectCardID[1]};
					string[] DefultMartialID = new string[2] { string.Empty, string.Empty };
					DefultMartialID[0] = martialList.Count >= 1 ? martialList[0].ID : string.Empty;
					DefultMartialID[1] = martialList.Count >= 2 ? martialList[1].ID : string.Empty;
					// Example with defaults A and B: no picks gives [A, B]; a pick of A gives [A,
					// B]; a pick of C gives [C, A]; only A in the second entry gives [B, A].
					SelectCardID[1] = 
						SelectCardID[1] == string.Empty ? 
						(SelectCardID[0] == string.Empty ? DefultMartialID[1] : (SelectCardID[0] == DefultMartialID[0] ? DefultMartialID[1] : DefultMartialID[0])) : SelectCardID[1];
					SelectCardID[0] = SelectCardID[0] == string.Empty ? (SelectCardID[1] == DefultMartialID[0] ? DefultMartialID[1] : DefultMartialID[0]) : SelectCardID[0];
					OnWiFiRoleSelectFinish();
					SelectCardID[0] = preID[0];
					SelectCardID[1] = preID[1];
				}
				
				// Online, WaitingEnemy waits for the peer; offline it fakes the peer's turn.
				StartCoroutine("WaitingEnemy");
			}
		}
	}

	/// <summary>
	/// Shows the remaining seconds, waits one second, decrements, and restarts itself by name until
	/// the count reaches 0. Stopping "ShowCountDown" stops the whole chain. After a failure it only
	/// removes the tip.
	/// </summary>
	IEnumerator ShowCountDown()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			if(selectWaitingTime > 0)
			{
				allTip.UpdateTipLabel(WaitingTip.Replace("<$t>", selectWaitingTime.ToString()));
				yield return new WaitForSeconds(1);
				selectWaitingTime--;
				StartCoroutine("ShowCountDown");
			}
			else
			{
				// Clearing the template ends the countdown text for this turn.
				WaitingTip = string.Empty;
				yield return null;
			}
		}
		else
		{
			if(allTip != null)
				allTip.GetComponent<AllTip>().DestoryTip();
		}
	}
	
	/// <summary>
	/// The opponent's turn. It locks input, commits this player's previous picks into the slot
	/// buttons (filling unpicked slots with the first available cards), removes those cards from
	/// martialList and the strip, and then waits for the peer or a random fake delay.
	/// </summary>
	IEnumerator WaitingEnemy()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			contentsScr.PlayerSelectIcon[0].SetActive(false);
			contentsScr.PlayerSelectIcon[1].SetActive(false);
			contentsScr.PlayerSelectIcon[2].SetActive(false);

			// Blocks card input while the opponent picks; SelectMartial removes the blocker again.
			contentsScr.Block.SetActive(true);
			yield return new WaitForSeconds(ChangeSelectWaitingTime);
			// Shares the round counter with SelectMartial, so the round number tells which side
			// picks and which slots were just filled.
			selectRound++;
			// Round 1: this player picks second, so nothing needs to be committed yet.
			if(selectRound == 1)
			{
				selectWaitingTime = 10;
				contentsScr.EnemyIcon[0].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.EnemySelectIcon[0].SetActive(true);
			}
			else if(selectRound == 2)
			{
				// Round 2 commits this player's round 1 pick: one strip button is removed, and
				// slot 0 falls back to the first card in martialList if nothing was picked.
				selectWaitingTime = 20;
				GameObject.Destroy(CardBtnList[(CardBtnList.Count - 1)]);
				CardBtnList.RemoveAt((CardBtnList.Count - 1));
				
				if(SelectCardID[0] == string.Empty)
				{
					PlayerCardBtn[0].SetActive(true);
					PlayerCardBtn[0].GetComponent<CardButton>().ShowCardButton(martialList[0]);
				}
				// Break right after Remove so the enumeration never continues over the modified
				// list; the same pattern is used in each removal loop below.
				foreach(Game.Card t in martialList)
				{
					if(t.ID == PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID)
					{
						martialList.Remove(t);
						break;
					}
				}
				contentsScr.EnemyIcon[0].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.EnemyIcon[1].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.EnemySelectIcon[0].SetActive(true);
				contentsScr.EnemySelectIcon[1].SetActive(true);
			}
			else if(selectRound == 3)
			{
				// Round 3 commits this player's two round 2 picks into slots 0 and 1 and removes
				// two strip buttons.
				selectWaitingTime = 20;
				GameObject.Destroy(CardBtnList[(CardBtnList.Count - 1)]);
				GameObject.Destroy(CardBtnList[(CardBtnList.Count - 2)]);
				CardBtnList.RemoveAt((CardBtnList.Count - 1));
				CardBtnList.RemoveAt((CardBtnList.Count - 1));
				
				// Fallbacks take the first card that differs from the pick that was made, so the
				// two slots never hold the same card.
				if(SelectCardID[0] == string.Empty)
				{
					PlayerCardBtn[0].SetActive(true);
					foreach(Game.Card t in martialList)
					{
						if(t.ID != SelectCardID[1])
						{
							PlayerCardBtn[0].GetComponent<CardButton>().ShowCardButton(t);
							break;
						}
					}
				}
				if(SelectCardID[1] == string.Empty)
				{
					PlayerCardBtn[1].SetActive(true);
					foreach(Game.Card t in martialList)
					{
						if(t.ID != PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID)
						{
							PlayerCardBtn[1].GetComponent<CardButton>().ShowCardButton(t);
							break;
						}
					}
				}
				foreach(Game.Card t2 in martialList)
				{
					if(t2.ID == PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID)
					{
						martialList.Remove(t2);
						break;
					}
				}
				foreach(Game.Card t2 in martialList)
				{
					if(t2.ID == PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard.ID)
					{
						martialList.Remove(t2);
						break;
					}
				}
				contentsScr.EnemyIcon[1].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.EnemyIcon[2].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.EnemySelectIcon[1].SetActive(true);
				contentsScr.EnemySelectIcon[2].SetActive(true);
			}
			else if(selectRound == 4)
			{
				// Round 4 commits this player's round 3 picks into slots 1 and 2, skipping cards
				// already in earlier slots when filling gaps.
				selectWaitingTime = 10;
				GameObject.Destroy(CardBtnList[(CardBtnList.Count - 1)]);
				GameObject.Destroy(CardBtnList[(CardBtnList.Count - 2)]);
				CardBtnList.RemoveAt((CardBtnList.Count - 1));
				CardBtnList.RemoveAt((CardBtnList.Count - 1));
				
				if(SelectCardID[0] == string.Empty)
				{
					PlayerCardBtn[1].SetActive(true);
					foreach(Game.Card t in martialList)
					{
						if(t.ID != SelectCardID[1] && t.ID != PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID)
						{
							PlayerCardBtn[1].GetComponent<CardButton>().ShowCardButton(t);
							break;
						}
					}
				}
				if(SelectCardID[1] == string.Empty)
				{
					PlayerCardBtn[2].SetActive(true);
					foreach(Game.Card t in martialList)
					{
						if(t.ID != PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID && t.ID != PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard.ID)
						{
							PlayerCardBtn[2].GetComponent<CardButton>().ShowCardButton(t);
							break;
						}
					}
				}
				foreach(Game.Card t2 in martialList)
				{
					if(t2.ID == PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard.ID)
					{
						martialList.Remove(t2);
						break;
					}
				}
				foreach(Game.Card t2 in martialList)
				{
					if(t2.ID == PlayerCardBtn[2].GetComponent<CardButton>().ButtonCard.ID)
					{
						martialList.Remove(t2);
						break;
					}
				}
				contentsScr.EnemyIcon[2].GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
				contentsScr.EnemySelectIcon[2].SetActive(true);
			}
			
			// Slides the OK button away; round 1 is skipped because there has been no pick turn to
			// close yet.
			if(selectRound > 1)
				ShowPlayerSelector(false);
			for(int i = 0; i < CardBtnList.Count; i++)
			{
				CardBtnList[i].GetComponent<CardButton>().EnableStater(false);
			}
			// Round 5 reached by the second picker: its round 4 pick is committed to slot 2 and
			// the battle begins 4 seconds later.
			if(selectRound > 4)
			{
				GameObject.Destroy(CardBtnList[(CardBtnList.Count - 1)]);
				CardBtnList.RemoveAt((CardBtnList.Count - 1));
				if(SelectCardID[0] == string.Empty)
				{
					PlayerCardBtn[2].SetActive(true);
					foreach(Game.Card t in martialList)
					{
						if(t.ID != PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID && t.ID != PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard.ID)
						{
							PlayerCardBtn[2].GetComponent<CardButton>().ShowCardButton(t);
							break;
						}
					}
				}
				foreach(Game.Card t2 in martialList)
				{
					if(t2.ID == PlayerCardBtn[2].GetComponent<CardButton>().ButtonCard.ID)
					{
						martialList.Remove(t2);
						break;
					}
				}
				// Rebinds the remaining buttons to the reduced martialList.
				if(selectRound > 1) 
					ShowMartial();
				Invoke ("ShowSelectFinish", 2);
				yield return null;
			}
			else
			{
				if(selectRound > 1) 
					ShowMartial();
				// Int Range gives a fake opponent pick time of 4 to 8 seconds in offline mode.
				int FakeWaitingSec = UnityEngine.Random.Range(4, 9);
				WaitingTip = CommonData.Instance.TranslatedString(5120018);
				ShowTipBottom(WaitingTip.Replace("<$t>", selectWaitingTime.ToString()), selectWaitingTime, string.Empty);
				StopCoroutine("ShowCountDown");
				StartCoroutine("ShowCountDown");
				// Online, the peer's SelectRoleFinish message normally stops this coroutine before
				// the wait ends, and the next SelectMartial is started from the message handler;
				// offline it is started below.
				yield return new WaitForSeconds(Pvp.IsUsingWifi ? selectWaitingTime : FakeWaitingSec);
				
				selectWaitingTime = 0;
				if(allTip != null)
					allTip.GetComponent<AllTip>().DestoryTip();
				
				if(!Pvp.IsUsingWifi)
				{
					StartCoroutine("SelectMartial");
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the start-battle box and starts the battle 2 seconds later.
	/// </summary>
	private void ShowSelectFinish()
	{
		contentsScr.StartBattleMsgBox.SetActive(true);
		Invoke ("StartBattle", 2);
	}
	
	/// <summary>
	/// Stores the three slot cards under playerMainCard, playerSndCard and playerTrdCard for the
	/// fighting scene, removes the 2D UI root, and starts the scene change. Online only the server
	/// triggers it here; offline this side goes straight to the fighting page.
	/// </summary>
	private void StartBattle()
	{
		if(!RealTimeSelectRolePage.IsSelectFail)
		{
			isStartBattle = true;
			
			Pvp.active = true;
			
			PvpRankBattle.SetStartRoundTime();
			CrossSceneDataModel.Instance.cardTable["playerMainCard"] = PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard;
			CrossSceneDataModel.Instance.cardTable["playerSndCard"] = PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard;
			CrossSceneDataModel.Instance.cardTable["playerTrdCard"] = PlayerCardBtn[2].GetComponent<CardButton>().ButtonCard;
			
			if(UIRoot2D != null)
			{
				UIRoot2D.SetActive(false);
				GameObject.DestroyImmediate(UIRoot2D);
			}
			
			if(Network.isServer && Pvp.IsUsingWifi)
				CommonData.SetLoadingTexture(delegate { CameraFadeInOut.Instance.AddFightingPage(); }, false);
			else if(!Pvp.IsUsingWifi)
				CommonData.SetLoadingTexture(delegate { CameraFadeInOut.Instance.ToFightingPage(); }, false);
			
		}
	}
	
	/// <summary>
	/// Puts the three slot cards into a seven-entry list padded with nulls and sets
	/// FightingFormula's static inputs before asking for the group power; the inputs must be set
	/// before CardGroupPower is called.
	/// </summary>
	private int GetPower()
	{
		List<Game.Card> selfList = new List<Game.Card>();
		selfList.Add(PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard);
		selfList.Add(PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard);
		selfList.Add(PlayerCardBtn[2].GetComponent<CardButton>().ButtonCard);
		selfList.Add(null);
		selfList.Add(null);
		selfList.Add(null);
		selfList.Add(null);
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.RealTime;
		FightingFormula.CalculateCard = selfList;
		FightingFormula.SanitLevel = Game.GameApp.Instance.SelfData.MilitarySaintLevel;
		return(FightingFormula.CardGroupPower(1));
	}
	
	/// <summary>
	/// Same calculation for the opponent's three cards and military saint level.
	/// </summary>
	private int GetOpponentPower()
	{
		List<Game.Card> selfList = new List<Game.Card>();
		selfList.Add(Pvp.opponent.cards[0]);
		selfList.Add(Pvp.opponent.cards[1]);
		selfList.Add(Pvp.opponent.cards[2]);
		selfList.Add(null);
		selfList.Add(null);
		selfList.Add(null);
		selfList.Add(null);
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.RealTime;
		FightingFormula.CalculateCard = selfList;
		FightingFormula.SanitLevel = Pvp.opponent.militarySaintLevel;
		return(FightingFormula.CardGroupPower(1));
	}

	/// <summary>
	/// For each configured summon card info ID, it takes the first owned card whose InfoID rounded
	/// down to a multiple of 100 matches, and otherwise a default card built from the fragment ID.
	/// Fragments are dropped, so the list can be shorter than the ID list. Example: InfoID 123456
	/// matches ID 123400.
	/// </summary>
	private List<Game.Card> GetSurpassSelectorList()
	{
		List<Game.Card> ListPlSelect = new List<Game.Card>();

		// 改版用trunkinfotable的資訊(001-006)
		ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
		for (int i = 0 ; i < SurpassCardList.Count ; ++i)
		{
			Game.Card tempCard = Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault((item)=>
			                                                                                    {
				if (SurpassCardList[i] == (item.InfoID / 100) * 100)// 這個地方是判斷Info的編號
				{return true;}

				return false;
			});
			// Null-coalescing only builds a default card when nothing is owned.
			tempCard = tempCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);
			if (tempCard != null && tempCard.Info.Type != Game.CardType.Fragment)
			{
				ListPlSelect.Add(tempCard);
			}
		}
		
		return ListPlSelect;
	}
	
	private int HaveGeneralSort(Game.Card x, Game.Card y)
	{
		if (x.Info.Quality == y.Info.Quality)
		{
			if (x.Level == y.Level)
			{
				return y.Star - x.Star;
			}
			else
			{
				return y.Level - x.Level;
			}
		}
		else
		{
			return y.Info.Quality - x.Info.Quality;
		}
	}
	
	/// <summary>
	/// All comparers sort in descending order. This one orders by level, then quality, then star.
	/// Example: levels 30 and 25 return 25 - 30 = -5, so the level 30 card comes first.
	/// </summary>
	private int LevelGeneralSort(Game.Card x, Game.Card y)
	{
		if (x.Level == y.Level)
		{
			if (x.Info.Quality == y.Info.Quality)
			{
				return (x.Star == y.Star ? 0 : (y.Star - x.Star));
			}
			else
			{
				return y.Info.Quality - x.Info.Quality;
			}
		}
		else
		{
			return y.Level - x.Level;
		}
	}
	
	/// <summary>
	/// Star first, then quality, then level, all descending.
	/// </summary>
	private int StarGeneralSort(Game.Card x, Game.Card y)
	{
		if (x.Star == y.Star)
		{
			if (x.Info.Quality == y.Info.Quality)
			{
				return (x.Level == y.Level ? 0 : (y.Level - x.Level));
			}
			else
			{
				return y.Info.Quality - x.Info.Quality;
			}
		}
		else
		{
			return y.Star - x.Star;
		}
	}
	
	/// <summary>
	/// Quality first, then star, then level, all descending.
	/// </summary>
	private int QualityGeneralSort(Game.Card x, Game.Card y)
	{
		if (x.Info.Quality == y.Info.Quality)
		{
			if (x.Star == y.Star)
			{
				return (x.Level == y.Level ? 0 : (y.Level - x.Level));
			}
			else
			{
				return y.Star - x.Star;
			}
		}
		else
		{
			return y.Info.Quality - x.Info.Quality;
		}
	}
	
	/// <summary>
	/// Force is each stat divided by its BattlePoint divisor, summed and truncated to int. Example
	/// with divisors 10, 2, 5 and 4: stats 1000, 20, 100 and 40 give 100 + 10 + 20 + 10 = 140. Ties
	/// fall back to quality, star and level, all descending.
	/// </summary>
	private int ForceGeneralSort(Game.Card x, Game.Card y)
	{
		int xPower = (int)(x.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0) + 
		                   x.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1) +
		                   x.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2) +
		                   x.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
		int yPower = (int)(y.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0) +
		                   y.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1) +
		                   y.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2) +
		                   y.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
		if (xPower == yPower)
		{
			if (x.Info.Quality == y.Info.Quality)
			{
				if (x.Star == y.Star)
				{
					return (x.Level == y.Level ? 0 : (y.Level - x.Level));
				}
				else
				{
					return y.Star - x.Star;
				}
			}
			else
			{
				return y.Info.Quality - x.Info.Quality;
			}
		}
		else
		{
			return yPower - xPower;
		}
	}
	
	/// <summary>
	/// Camp value descending, with no tie-breaker.
	/// </summary>
	private int TypeGeneralSort(Game.Card x, Game.Card y)
	{
		return y.Info.Camp - x.Info.Camp;
	}

	/// <summary>
	/// Slides the OK button to x = -75 to show it or to x = 100 to move it aside over 0.2 seconds,
	/// and always disables it; a complete pick enables it again.
	/// </summary>
	private void ShowPlayerSelector(bool b)
	{
		contentsScr.OkBtn.isEnabled = false;
		TweenPosition.Begin(contentsScr.OkBtn.gameObject, 
		                        1.0f/5.0f, 
		                        new Vector3((b ? -75 : 100), 
		                            contentsScr.OkBtn.gameObject.transform.localPosition.y, 
		                            contentsScr.OkBtn.gameObject.transform.localPosition.z));		
	}

	/// <summary>
	/// Fills the current turn's slots with the strongest cards still available from AutoList and
	/// marks their strip buttons. Rounds 3 and 4 first remove cards already placed in earlier slots
	/// from AutoList, so these removals persist.
	/// </summary>
	private void AutoBtnClick()
	{
		for(int i = 0; i < CardBtnList.Count; i++)
		{
			CardBtnList[i].GetComponent<CardButton>().EnableStater(false);
		}

		// Round 1: the strongest card goes to slot 0.
		if(selectRound == 1)
		{
			PlayerCardBtn[0].SetActive(true);		
			PlayerCardBtn[0].GetComponent<CardButton>().ShowCardButton(AutoList[0]);
			foreach(GameObject t in CardBtnList)
			{
				if(t.GetComponent<CardButton>().ButtonCard.ID == AutoList[0].ID)
				{
					t.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[0] = AutoList[0].ID;
					break;
				}
			}
		}
		else if(selectRound == 2)
		{
			foreach(GameObject t in CardBtnList)
			{
				if(t.GetComponent<CardButton>().ButtonCard.ID == AutoList[0].ID)
				{
					t.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[0] = AutoList[0].ID;
					break;
				}
			}
			
			foreach(GameObject t in CardBtnList)
			{
				if(t.GetComponent<CardButton>().ButtonCard.ID == AutoList[1].ID)
				{
					t.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[1] = AutoList[1].ID;
					break;
				}
			}
			
			PlayerCardBtn[0].SetActive(true);		
			PlayerCardBtn[1].SetActive(true);		
			PlayerCardBtn[0].GetComponent<CardButton>().ShowCardButton(AutoList[0]);
			PlayerCardBtn[1].GetComponent<CardButton>().ShowCardButton(AutoList[1]);
		}
		else if(selectRound == 3)
		{
			// Round 3: after the slot 0 card is removed, the two strongest remaining cards go to
			// slots 1 and 2.
			for(int i = AutoList.Count - 1; i >= 0; i--)
			{
				if(AutoList[i].ID == PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID)
				{
					AutoList.RemoveAt(i);
				}
			}
			PlayerCardBtn[1].SetActive(true);	
			PlayerCardBtn[1].GetComponent<CardButton>().ShowCardButton(AutoList[0]);
			PlayerCardBtn[2].SetActive(true);		
			PlayerCardBtn[2].GetComponent<CardButton>().ShowCardButton(AutoList[1]);
			
			foreach(GameObject t in CardBtnList)
			{
				if(t.GetComponent<CardButton>().ButtonCard.ID == AutoList[0].ID)
				{
					t.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[0] = AutoList[0].ID;
					break;
				}
			}
			
			foreach(GameObject t in CardBtnList)
			{
				if(t.GetComponent<CardButton>().ButtonCard.ID == AutoList[1].ID)
				{
					t.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[1] = AutoList[1].ID;
					break;
				}
			}
		}
		else
		{
			// Round 4 or later: after the cards in slots 0 and 1 are removed, the strongest
			// remaining card goes to slot 2.
			for(int i = AutoList.Count - 1; i >= 0; i--)
			{
				if(AutoList[i].ID == PlayerCardBtn[0].GetComponent<CardButton>().ButtonCard.ID || AutoList[i].ID == PlayerCardBtn[1].GetComponent<CardButton>().ButtonCard.ID)
				{
					AutoList.RemoveAt(i);
				}
			}
			foreach(GameObject t in CardBtnList)
			{
				if(t.GetComponent<CardButton>().ButtonCard.ID == AutoList[0].ID)
				{
					t.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[0] = AutoList[0].ID;
					break;
				}
			}
			PlayerCardBtn[2].SetActive(true);	
			PlayerCardBtn[2].GetComponent<CardButton>().ShowCardButton(AutoList[0]);
		}
		contentsScr.OkBtn.isEnabled = true;
	}

	/// <summary>
	/// Toggles the sort drop-down between y = 0 (open) and y = -300 (closed).
	/// </summary>
	private void SortBtnClick()
	{
		TweenPosition.Begin(contentsScr.SortContents, 
		                        1.0f/5.0f, 
		                        new Vector3(contentsScr.SortContents.transform.localPosition.x,
		                            (!isSort ? 0 : -300), 
		                            contentsScr.SortContents.transform.localPosition.z));
		isSort = !isSort;
	}
	
	private void OnLevelSortBtnClick()
	{
		OnSubSortBtnClick(0);
	}

	private void OnStarSortBtnClick()
	{
		OnSubSortBtnClick(1);
	}

	private void OnClassSortBtnClick()
	{
		OnSubSortBtnClick(2);
	}

	private void OnForceSortBtnClick()
	{
		OnSubSortBtnClick(3);
	}

	private void OnTypeSortBtnClick()
	{
		OnSubSortBtnClick(4);
	}

	/// <summary>
	/// Applies the chosen sort, updates the label from sortLabelID at the same index, re-sorts the
	/// strip through ShowMartial and closes the drop-down.
	/// </summary>
	private void OnSubSortBtnClick(int sortType)
	{
		SortType = sortType;
		contentsScr.SortLabel.text = sortLabelID[SortType];
		ShowMartial();
		isSort = false;
		TweenPosition.Begin(contentsScr.SortContents, 
		                    1.0f/5.0f, 
		                    new Vector3(contentsScr.SortContents.transform.localPosition.x,
		            -300.0f, 
		            contentsScr.SortContents.transform.localPosition.z));
	}

	private int Power(Game.Card card)
	{
		return (int)(card.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0) + 
				card.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1) +
				card.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2) +
				card.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));			
	}
	
	/// <summary>
	/// Comparison for a descending power sort. Example: powers 90 and 120 give 120 - 90 = 30, so
	/// the 120 card comes first.
	/// </summary>
	private int Power(Game.Card card1, Game.Card card2)
	{
		return Power(card2) - Power(card1);
	}
	
	/// <summary>
	/// The caption is set only when the button has a child label.
	/// </summary>
	private void SetBtn(UIButton Btn, EventDelegate.Callback btnClick, int textID = 0)
	{
		EventDelegate.Add(Btn.onClick, btnClick);
		if(Btn.gameObject.GetComponentInChildren<UILabel>() != null)
		{
			Btn.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		}
	}
	
	/// <summary>
	/// Toggles a strip card in or out of the current turn's picks and mirrors it into the matching
	/// slot button. Only rounds 1 to 4 react; OK is enabled only when the turn's pick count is
	/// complete.
	/// </summary>
	private void OnCardClick()
	{
		if(UIButton.current.gameObject.GetComponent<CardButton>() != null)
		{
			// Single-pick rounds: round 1 fills slot 0 and round 4 fills slot 2. While a card is
			// picked, other clicks are ignored until it is clicked again to deselect it.
			if(selectRound == 1 || selectRound == 4)
			{
				if(SelectCardID[0] == UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard.ID)
				{
					UIButton.current.gameObject.GetComponent<CardButton>().EnableStater(false);
					SelectCardID[0] = string.Empty;
					PlayerCardBtn[(selectRound == 1 ? 0 : 2)].SetActive(false);
					contentsScr.OkBtn.isEnabled = false;
					if(selectRound == 4)
					{
						// Deselecting re-evaluates that slot's matchup with both camps set to
						// zero.
						ShowState(0, 0, 2);
					}
					return;
				}
				else
				{
					if(SelectCardID[0] != string.Empty)
						return;
					UIButton.current.gameObject.GetComponent<CardButton>().EnableStater(true);
					SelectCardID[0] = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard.ID;
					PlayerCardBtn[(selectRound == 1 ? 0 : 2)].SetActive(true);
					PlayerCardBtn[(selectRound == 1 ? 0 : 2)].GetComponent<CardButton>().ShowCardButton(UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard);
					if(selectRound == 4)
					{
						ShowState(PlayerCardBtn[2].GetComponent<CardButton>().ButtonCard.Info.Camp, EnemyCardBtn[2].GetComponent<CardButton>().ButtonCard.Info.Camp, 2);
					}
					contentsScr.OkBtn.isEnabled = true;
					return;
				}
			}
			else if(selectRound == 2 || selectRound == 3)
			{
				if(SelectCardID[0] == UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard.ID)
				{
					UIButton.current.gameObject.GetComponent<CardButton>().EnableStater(false);
					SelectCardID[0] = string.Empty;
					PlayerCardBtn[(selectRound == 2 ? 0 : 1)].SetActive(false);
					contentsScr.OkBtn.isEnabled = false;
					ShowState(0, 0, (selectRound == 2 ? 0 : 1));
				}
				else if(SelectCardID[1] == UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard.ID)
				{
					UIButton.current.gameObject.GetComponent<CardButton>().EnableStater(false);
					SelectCardID[1] = string.Empty;
					PlayerCardBtn[(selectRound == 2 ? 1 : 2)].SetActive(false);
					contentsScr.OkBtn.isEnabled = false;
					ShowState(0, 0, (selectRound == 2 ? 1 : 2));
				}
				else
				{
					if(SelectCardID[0] != string.Empty && SelectCardID[1] != string.Empty)
						return;
					UIButton.current.gameObject.GetComponent<CardButton>().EnableStater(true);
					// Example: in round 3 with nothing picked, t = 2 - 1 = 1; once entry 0 is
					// used, t = 2. In round 2 the choices are 0 and 1.
					int t = (selectRound == 2 ? 
					         (SelectCardID[0] == string.Empty ? 0 : 1) : 
					         (SelectCardID[0] == string.Empty ? 1 : 2));
					PlayerCardBtn[t].SetActive(true);
					PlayerCardBtn[t].GetComponent<CardButton>().ShowCardButton(UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard);
					// The matchup is shown only for the first slot of the pair, where the
					// opponent's card for that slot has already been revealed.
					if(SelectCardID[0] == string.Empty)
					{ 
						ShowState(PlayerCardBtn[t].GetComponent<CardButton>().ButtonCard.Info.Camp, EnemyCardBtn[t].GetComponent<CardButton>().ButtonCard.Info.Camp, t);
					}
					SelectCardID[(SelectCardID[0] == string.Empty ? 0 : 1)] = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard.ID;
					if(SelectCardID[0] != string.Empty && SelectCardID[1] != string.Empty)
					{ 
						contentsScr.OkBtn.isEnabled = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Confirms the current turn early: it sends the picks online, cancels this turn's timers and
	/// starts the opponent's turn at once.
	/// </summary>
	private void OKBtnClick()
	{
		if(!contentsScr.OkBtn.isEnabled)
			return;
		
		if(Pvp.IsUsingWifi)
		{
			OnWiFiRoleSelectFinish();
		}
		contentsScr.CountDown.SetActive(false);
		selectWaitingTime = 0;
		StopCoroutine("ShowCountDown");
		StopCoroutine("SelectMartial");
		StopCoroutine("WaitingEnemy");
		if(allTip != null)
			allTip.GetComponent<AllTip>().DestoryTip();
		ChangeSelectWaitingTime = 0;
		
		StartCoroutine("WaitingEnemy");
	}

	/// <summary>
	/// Builds the SelectRoleFinish payload: the two picked cards as card1 and card2, with equipment
	/// j of card1 under CardAlbum0j and of card2 under CardAlbum0(j+3), so j = 1 gives CardAlbum01
	/// and CardAlbum04. Equipment missing from the album is sent as an empty string. The sender's
	/// role and total power are added last.
	/// </summary>
	private void OnWiFiRoleSelectFinish()
	{
		JSONObject card1 = null, card2 = null;
		JSONObject tempData = new JSONObject();
		for (int i = 0 ; i < martialList.Count ; ++i)
		{
			if (martialList[i].ID == SelectCardID[0])
			{
				card1 = martialList[i].ToJSONObject();
				tempData.AddField("card1", card1);
				for (int j = 0 ; j < martialList[i].EquipmentList.Length ; j++)
				{
					if(Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(martialList[i].EquipmentList[j]))
						tempData.AddField("CardAlbum0" + j.ToString(), Game.GameApp.Instance.SelfData.CardAlbum[martialList[i].EquipmentList[j]].ToJSONObject());
					else
						tempData.AddField("CardAlbum0" + j.ToString(), string.Empty);
				}
			}
			if (martialList[i].ID == SelectCardID[1])
			{
				card2 = martialList[i].ToJSONObject();
				tempData.AddField("card2", card2);
				for (int j = 0 ; j < martialList[i].EquipmentList.Length ; j++)
				{
					if(Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(martialList[i].EquipmentList[j]))
						tempData.AddField("CardAlbum0" + (j + 3).ToString(), Game.GameApp.Instance.SelfData.CardAlbum[martialList[i].EquipmentList[j]].ToJSONObject());
					else
						tempData.AddField("CardAlbum0" + (j + 3).ToString(), string.Empty);
				}
			}
		}
		// The isserver flag lets the receiver ignore its own echoed message.
		if (Network.isServer)
		{
			tempData.AddField("isserver", true);
			tempData.AddField("power", (long)GetPower());
			string finalData = tempData.ToString();
			PvpController.Instance.SendRemoteMessage ("{\"SelectRoleFinish\":" + finalData + "}", RPCMode.All);
		}
		else if (Network.isClient)
		{
			tempData.AddField("isserver", false);
			tempData.AddField("power", (long)GetPower());
			string finalData = tempData.ToString();
			PvpController.Instance.SendRemoteMessage ("{\"SelectRoleFinish\":" + finalData + "}", RPCMode.All);
		}
	}

	/// <summary>
	/// Separate static entry point that resets the cross-scene data, sets up a real-time
	/// rank-battle BattleInputData and loads FightingPage additively behind the loading texture.
	/// </summary>
	public static void StartRound()
	{
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.RealTime;
		RealTimePvp.deathmatch = false;
		BattleInputData data = new BattleInputData();
		CrossSceneDataModel.Instance.Clear ();
		data.LevelID = PvpRankBattle.RealTimeId;
		CrossSceneDataModel.Instance.objectTable["BattleData"] = data;

		CommonData.SetLoadingTexture(delegate
		                             {
			Application.LoadLevelAdditiveAsync("FightingPage");
		}, false);
	}
	
	/// <summary>
	/// Marks whichever side's camp overcomes the other in slot idx; when neither overcomes the
	/// other, both markers are cleared.
	/// </summary>
	private void ShowState(int playerCamp, int enemyCamp, int idx)
	{
		if(FightingFormula.CampOvercoming((CharacterAttribute.CampType)playerCamp, (CharacterAttribute.CampType)enemyCamp))
		{
			contentsScr.SelfStateIcon[idx].SetActive(true);
			contentsScr.SelfStateLabel[idx].text = CommonData.Instance.TranslatedString(5120039);
			contentsScr.EnemyStateIcon[idx].SetActive(false);
			contentsScr.EnemyStateLabel[idx].text = string.Empty;
		}
		else if(FightingFormula.CampOvercoming((CharacterAttribute.CampType)enemyCamp, (CharacterAttribute.CampType)playerCamp))
		{
			contentsScr.SelfStateIcon[idx].SetActive(false);
			contentsScr.SelfStateLabel[idx].text = string.Empty;
			contentsScr.EnemyStateIcon[idx].SetActive(true);
			contentsScr.EnemyStateLabel[idx].text = CommonData.Instance.TranslatedString(5120039);
		}
		else
		{
			contentsScr.SelfStateIcon[idx].SetActive(false);
			contentsScr.SelfStateLabel[idx].text = string.Empty;
			contentsScr.EnemyStateIcon[idx].SetActive(false);
			contentsScr.EnemyStateLabel[idx].text = string.Empty;
		}
	}
	
	/// <summary>
	/// Pausing the app during a real-time rank battle counts as a loss: it reports result 0 once,
	/// sets the static failure flag that halts every pending step, and shows a message whose OK
	/// returns to the main page.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if(Pvp.type == Pvp.PvpType.RankBattle && Pvp.rule == Pvp.PvpRule.RealTime && pauseStatus && !RealTimeSelectRolePage.IsSelectFail)
		{
			RealTimeSelectRolePage.IsSelectFail = true;
			Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime = delegate (WebMsg msg)
			{
				
			};
			Game.GameApp.Instance.MsgHandler.rank_battle_result_realtime(0);
			UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120109), MainUIGeneral.FormatString (5000014), BackRealTimePage);
		}
	}
	
	/// <summary>
	/// Leaves PvP mode, loads the main page and sets the BackToRealTimePage flag in the cross-scene
	/// table.
	/// </summary>
	private void BackRealTimePage()
	{
		Pvp.type = Pvp.PvpType.None;
		Application.LoadLevel("MainPage");
		CrossSceneDataModel.Instance.intTable["BackToRealTimePage"] = 1;
	}
}
