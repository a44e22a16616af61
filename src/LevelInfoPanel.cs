/*
 * Shows six level buttons for one level group, with lock icons and remaining daily attempts. It
 * has two setups: SetUp locks levels by the player's level, and SetUpForSTB locks them by cleared
 * levels. Each button handler checks a one-shot click flag, then the level's lock, then the
 * remaining attempts. On success it raises m_EventLevelButtonClick with the button index and hides
 * the panel. ResetButtonLock reopens clicks and refreshes the count when the owner shows the panel
 * again. When attempts are used up, a box offers to buy more, and SendActPlaymore sends that
 * purchase to the server. A setup must run before any click, because it fills the pass lists.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;
using System;

public class LevelInfoPanel : MonoBehaviour {
	public UILabel m_LevelTitleLabel;
	public UILabel m_LevelContentLabel;
	public UILabel m_LevelRetryAmountLabel;
	public UILabel m_TimesInfoLabel;
	/// <summary>
	/// These inspector lists are indexed 0 to 5, one entry per level button.
	/// </summary>
	public List<UITexture> m_ButtonTextureList = new List<UITexture>();
	public List<UILabel> m_LevelLabelList = new List<UILabel>();
	public List<UISprite> m_LevelLockSpriteList = new List<UISprite>();

	/// <summary>
	/// The group id is the key into dailyActivityPassCount and buyPvpchallenge.
	/// </summary>
	private int m_CurLevelGroupID;


	// 脚本通知
	public delegate void EventLevelButtonClick(int level);
	public EventLevelButtonClick m_EventLevelButtonClick;
	public GameObject	levelContentInfo;
	public GameObject	blurPanel;
	public GameObject	levelInfo;
	public GameObject	infoPanel;
	public GameObject	timesPanel;

	public UISprite infoBG,FBG,BBG,BackGround;

	//标记LEVEL按钮是否只能点击一次
	private bool m_IsLevelButtonClick;

	/// <summary>
	/// True means the button at that index is unlocked. The list is rebuilt by each setup.
	/// </summary>
	private List<bool> m_PassLevelList = new List<bool> ();

	private List<int>	m_PassLevelValueList=new List<int>();
	/// <summary>
	/// Text ids for each button's name, the same ids Start uses. Indexed by button when activityID
	/// is 0.
	/// </summary>
	public int[] challengeTag = new int[]{2600110,2600120,2600130,2600140,2600150,2600160};

	private int activityID;
	private bool isUseSTB = false;
	// 处理按钮事件
	public void OnLevel0ButtonClick()
	{
		// Once a click has been accepted, further clicks are ignored until ResetButtonLock.
		if (m_IsLevelButtonClick == true)
		{
			return;
		}
		// A locked level plays the lock sound and shows the requirement box for this index.
		if (m_PassLevelList [0] == false) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			_ShowPlayerLevelFailedPassBox(m_PassLevelValueList[0],0);
			return;
		}
		if (!isUseSTB && _CheckLevelAmount () == false) {
			_ShowAmountFailedPassBox();
			return;
		}
		// The flag is set before raising the event, so clicks arriving during the handoff are
		// ignored.
		m_IsLevelButtonClick = true;
	
		
		GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
		if (m_EventLevelButtonClick != null)
		{
			m_EventLevelButtonClick(0);
		}
		
		// Hiding the panel ends the selection. LevelInfoPage.Show reactivates it.
		this.gameObject.SetActive (false);

	}
	
	/// <summary>
	/// Same flow as index 0. _CheckLevelAmount itself returns true in STB setup, so the result
	/// matches.
	/// </summary>
	public void OnLevel1ButtonClick()
	{
		if (m_IsLevelButtonClick == true)
		{
			return;
		}
		if (m_PassLevelList [1] == false) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			_ShowPlayerLevelFailedPassBox(m_PassLevelValueList[1],1);
			return;
		}
		if (_CheckLevelAmount () == false) {
			_ShowAmountFailedPassBox();
			return;
		}
		m_IsLevelButtonClick = true;
		GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
		if (m_EventLevelButtonClick != null)
		{
			m_EventLevelButtonClick(1);
		}
		
		this.gameObject.SetActive (false);

	}
	
	/// <summary>
	/// Same flow for index 2.
	/// </summary>
	public void OnLevel2ButtonClick()
	{
		if (m_IsLevelButtonClick == true)
		{
			return;
		}
		if (m_PassLevelList [2] == false) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			_ShowPlayerLevelFailedPassBox(m_PassLevelValueList[2],2);
			return;
		}
		if (_CheckLevelAmount () == false) {
			_ShowAmountFailedPassBox();
			return;
		}
		m_IsLevelButtonClick = true;
		GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
		if (m_EventLevelButtonClick != null)
		{
			m_EventLevelButtonClick(2);
		}
		
		this.gameObject.SetActive (false);

		}
	
	
	/// <summary>
	/// Same flow for index 3.
	/// </summary>
	public void OnLevel3ButtonClick()
	{
		if (m_IsLevelButtonClick == true)
		{
			return;
		}
		if (m_PassLevelList [3] == false) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			_ShowPlayerLevelFailedPassBox(m_PassLevelValueList[3],3);
			return;
		}
		if (_CheckLevelAmount () == false) {
			_ShowAmountFailedPassBox();
			return;
		}
		m_IsLevelButtonClick = true;
		GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
		if (m_EventLevelButtonClick != null)
		{
			m_EventLevelButtonClick(3);
		}
		
		this.gameObject.SetActive (false);

		}
	/// <summary>
	/// Same flow for index 4.
	/// </summary>
	public void OnLevel4ButtonClick()
	{
		if (m_IsLevelButtonClick == true)
		{
			return;
		}
		if (m_PassLevelList [4] == false) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			_ShowPlayerLevelFailedPassBox(m_PassLevelValueList[4],4);
			return;
		}
		if (_CheckLevelAmount () == false) {
			_ShowAmountFailedPassBox();
			return;
		}
		m_IsLevelButtonClick = true;
		GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
		if (m_EventLevelButtonClick != null)
		{
			m_EventLevelButtonClick(4);
		}
		
		this.gameObject.SetActive (false);

		}
	
	
	/// <summary>
	/// Same flow for index 5.
	/// </summary>
	public void OnLevel5ButtonClick()
	{
		if (m_IsLevelButtonClick == true)
		{
			return;
		}
		
		if (m_PassLevelList [5] == false) {
			//播放声音
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			_ShowPlayerLevelFailedPassBox(m_PassLevelValueList[5],5);
			return;
		}
		if (_CheckLevelAmount () == false) {
			_ShowAmountFailedPassBox();
			return;
		}
		m_IsLevelButtonClick = true;
		GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
		if (m_EventLevelButtonClick != null)
		{
			m_EventLevelButtonClick(5);
		}
		
		this.gameObject.SetActive (false);
		
	}

	public void ResetButtonLock()
	{
		// Reopens the buttons when the owning page is shown again.
		m_IsLevelButtonClick = false;
		// Remaining attempts are the daily maximum (game settings in the time boss mode, else VIP)
		// minus today's passes for this group, e.g. 5 allowed with 3 passed shows 2; the value can go negative.
		int maxRound = isUseSTB ? GameSettings.Instance.SpecialTimeBossMaxTimes : CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxActivityRound;
		// Indexed by the group stored by the last setup.
		int canplayTimesofRound = maxRound-GameApp.Instance.SelfData.dailyActivityPassCount[m_CurLevelGroupID];
		m_LevelRetryAmountLabel.text = canplayTimesofRound.ToString();
	}
	
	private void SetPassLevelForSTB(int levelGroupID)
	{
		m_PassLevelList.Clear ();
		m_PassLevelValueList.Clear ();
		for (int i = 0; i < 6; i++) {
			// Level ids are derived from the group, e.g. group 12 gives 1201 for i = 0 through
			// 1206 for i = 5.
			int levelId = levelGroupID * 100 + i + 1;
			if (Game.GameApp.Instance.SelfData.IsLevelClear(levelId)) {
				m_PassLevelList.Add (true);
			} else {
				m_PassLevelList.Add (false);

			}
			// This list is cleared at the start of each setup, so index 0 holds this group's first
			// value.
			m_PassLevelValueList.Add (CommonData.Instance.LevelTable.Data[levelId].m_MinPassLevel);
		}
		// Shows the lock sprite for each still-locked index.
		for (int i = 0; i < m_PassLevelList.Count; i++) 
		{
			if(m_PassLevelList[i])
			{
				m_LevelLockSpriteList[i].gameObject.SetActive(false);
			}
			else
			{
				m_LevelLockSpriteList[i].gameObject.SetActive(true);
			}		
		}

		//首次战斗开放首个关卡
		int isCheckPoint = 0;
		// Counts cleared levels only in groups with Type 6, camp 0 and the id held in
		// SpecialTimeBossChoicePage.ShowLevelGroup, not in the levelGroupID argument.
		foreach (LevelGroupInfo info in CommonData.Instance.LevelGroupTable.Data.Values) {
			if(info.Type == 6 && info.m_Camp == 0 && info.m_ID == SpecialTimeBossChoicePage.ShowLevelGroup)
			{
				
				foreach(LevelInfo level in info.m_Levels)
				{
					if(GameApp.Instance.SelfData.IsLevelClear(level.m_ID))
					{
						isCheckPoint++;
					}
				}
			}
		}
		
		// One level past those cleared opens, e.g. 0 cleared opens index 0 and 2 cleared opens
		// indices 0 to 2. At 6, all six stay open.
		int levelMaxIndex = (isCheckPoint < 6)?(isCheckPoint + 1):isCheckPoint;
		
		for(int i = 0;i<levelMaxIndex;i++)
		{
			// This only unlocks: a level opened by clear state above stays open.
			m_PassLevelList[i] = true;
			m_LevelLockSpriteList[i].gameObject.SetActive(false);
		} 
	}

	private void SetPassLevel(int levelGroupID)
	{
		m_PassLevelList.Clear ();
		m_PassLevelValueList.Clear ();
		for (int i = 0; i < 6; i++) {
			int levelId = levelGroupID * 100 + i + 1;
			// A level missing from the table is locked and adds no minimum-level value.
			if(!CommonData.Instance.LevelTable.Data.ContainsKey(levelId))
			{
				m_PassLevelList.Add (false);

			}
			else
			{
				m_PassLevelValueList.Add (CommonData.Instance.LevelTable.Data[levelId].m_MinPassLevel);
				// A level unlocks when the player's level reaches its minimum, e.g. player 30
				// against minimum 35 stays locked.
				if(GameApp.Instance.SelfData.Level < CommonData.Instance.LevelTable.Data[levelId].m_MinPassLevel)
				{
					m_PassLevelList.Add (false);
				}
				else
				{
					m_PassLevelList.Add (true);
				}			

			}
		}
		for (int i = 0; i < m_PassLevelList.Count; i++) 
		{
			if(m_PassLevelList[i])
			{
				m_LevelLockSpriteList[i].gameObject.SetActive(false);
			}
			else
			{
				m_LevelLockSpriteList[i].gameObject.SetActive(true);
			}		
		}
	}
	public void SetUpForSTB(int levelGroupID)
	{
		Debug.Log ("SetUpForSTB levelGroupID:" + levelGroupID);
		// The flag switches the attempt check, the remaining count source and the locked-level
		// message.
		isUseSTB = true;
		// Restyles the background and hides three frame sprites for this setup.
		BackGround.spriteName = "kf_n1_p011_2";
		BackGround.width = 790;
		BackGround.height = 555;
		infoBG.gameObject.SetActive(false);
		FBG.gameObject.SetActive(false);
		BBG.gameObject.SetActive(false);
		timesPanel.transform.localPosition = new Vector3(0,-6,0);
		m_LevelTitleLabel.transform.localPosition = new Vector3(-313,207,0);
		m_LevelTitleLabel.text = CommonData.Instance.TranslatedString (5120500);

		// Remaining attempts use the STB maximum minus today's passes for this group.
		int canplayTimesofRound = GameSettings.Instance.SpecialTimeBossMaxTimes - GameApp.Instance.SelfData.dailyActivityPassCount [levelGroupID];

		m_CurLevelGroupID = levelGroupID;
		m_TimesInfoLabel.text = CommonData.Instance.TranslatedString(5000357);
		m_LevelRetryAmountLabel.text = canplayTimesofRound.ToString();
		// This setup shows no description text.
		m_LevelContentLabel.enabled = false;

		SetPassLevelForSTB (levelGroupID);
	}

	public void	SetUp(int activityID,int levelGroupID)
	{
		this.activityID=activityID;
		// Clearing the flag and restoring the layout lets the panel be reused after an STB setup.
		isUseSTB = false;
		infoBG.gameObject.transform.localPosition = new Vector3(-360,225,0);
		infoBG.width = 281;
		infoBG.gameObject.SetActive(true);
		infoPanel.transform.localPosition = Vector3.zero;
		levelContentInfo.SetActive(true);
		FBG.gameObject.transform.localPosition = new Vector3(-69,225,0);
		FBG.width=407;
		// 设置玩耍次数
		
		

		m_CurLevelGroupID = levelGroupID;
		m_TimesInfoLabel.text = CommonData.Instance.TranslatedString(5000357);
		// The title row is keyed by activityID modulo 10000, e.g. 31205 reads row 1205.
		m_LevelTitleLabel.text = CommonData.Instance.LevelGroupTable.Data[activityID % 10000].Name;
		

		// Remaining attempts are the VIP maximum minus today's passes for this group.
		int canplayTimesofRound =CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxActivityRound-GameApp.Instance.SelfData.dailyActivityPassCount[levelGroupID];
		
		m_LevelRetryAmountLabel.text = canplayTimesofRound.ToString();
		m_LevelContentLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.LevelGroupTable.Data[activityID % 10000].m_DescriptionID);
		m_LevelContentLabel.enabled = true;
		SetPassLevel (levelGroupID);

	}

	bool	_CheckLevelAmount()
	{
		// The STB setup always passes. Otherwise it fails at zero or fewer, e.g. max 3 with 3
		// passes leaves 0.
		int cost=0;
		int canplayTimesofRound = 0;
		if(!isUseSTB)
		{
			cost=CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
			canplayTimesofRound=cost-GameApp.Instance.SelfData.dailyActivityPassCount[m_CurLevelGroupID];
			if(canplayTimesofRound<=0)
			{
				return false;
			}
		}
		
		return true;
	}

	void	_ShowPlayerLevelFailedPassBox(int level,int index)
	{
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		// STB uses a fixed message. A nonzero activityID fills the level into a template. Zero
		// formats the level with the button's challenge name.
		if(isUseSTB)
		{
			info.infomation = CommonData.Instance.TranslatedString(5120520);
		}
		else
		{
			if(activityID!=0)
			{
				info.infomation = CommonData.Instance.TranslatedString(5000396).Replace("<$t>",level.ToString());	//未达到要求
			}
			else
			{
				info.infomation = string.Format(MainUIGeneral.FormatString(5120514),level.ToString(),CommonData.Instance.TranslatedString(challengeTag[index]));	//未达到要求
			}
		}
		info.okString = CommonData.Instance.TranslatedString(5001259);
		UIMessageBox.Show(info, gameObject.GetComponent<UIPanel>(),new Action[]{ null });
	}

	void	_ShowAmountFailedPassBox()
	{
		// This holds the group's purchase count. It is compared against the VIP ActPlaymore cap
		// and selects the price.
		int cost = Game.PlayerData.Instance.buyPvpchallenge[m_CurLevelGroupID];
		// This reads the entry for the next VIP level.
		VipEntry vipinfo = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel+1];
		
		// At the cap, no purchase is offered. A next VIP level leads to a gold prompt; otherwise a
		// tip label is shown.
		if (cost >= CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].ActPlaymore)
		{
			if (vipinfo!=null)
			{
				UIMessageBox.Show (gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031),MainUIGeneral.FormatString(5000361),
				                   CommonData.Instance.TranslatedString(5000660), delegate() {
					Main.Instance.topFrame.BuyGoldMessage(null);
				},
				                   CommonData.Instance.TranslatedString(5000661), delegate() {
				});
			}
			else if(CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel+1]==null)
			{
				GameObject tiplabel = NGUITools.AddChild(gameObject,Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tiplabel.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000368));
			}
			return;
		}
		
		// The price is read at index cost + 1 of table 100013, e.g. 1 bought against a cap of 3
		// reads index 2 and shows "1/3".
		string buyPrompt = string.Format(MainUIGeneral.FormatString (5000369), CommonData.Instance.MoreNumTable.GetMoreNumData(100013)[cost +1], cost+ "/" + CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].ActPlaymore);
		UIMessageBox.Show (gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), buyPrompt,
		                                                    CommonData.Instance.TranslatedString(5000660), delegate
		                                                    {
			//购买活动副本上限
			SendActPlaymore ();
		},                                                    CommonData.Instance.TranslatedString(5000661), delegate { });
	}

	void	SendActPlaymore()
	{
		// The price index matches the prompt. Too little gold redirects to buying gold.
		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(100013)[Game.PlayerData.Instance.buyPvpchallenge[m_CurLevelGroupID] + 1])
		{

			UIMessageBox.Show(gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), 
			                  CommonData.Instance.TranslatedString(5001111), 
			                  CommonData.Instance.TranslatedString (8000001), 
			                  delegate() {
				Main.Instance.topFrame.BuyGoldMessage(null);
			},
			                  CommonData.Instance.TranslatedString(5000661), delegate() {
			});
		}
		else
		{


			// Asks the server to buy an extra attempt for this group. The reply arrives in the
			// callback.
			GameApp.Instance.MsgHandler.GetActPlaymore(m_CurLevelGroupID,
			                                           (msg) => {
				GetActPlaymoreMsg newmsg =msg as GetActPlaymoreMsg;
				if(newmsg.ErrorCode==ErrorCode.None)
				{
					// On success, the top frame is refreshed and the remaining count is recomputed
					// from the VIP maximum.
					Main.Instance.topFrame.Refresh();
					int canplayTimesofRound = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound-GameApp.Instance.SelfData.dailyActivityPassCount[m_CurLevelGroupID];

					m_LevelRetryAmountLabel.text =canplayTimesofRound.ToString();	
				}
				else {
					UIMessageBoxInfo info = new UIMessageBoxInfo();
					info.title = CommonData.Instance.TranslatedString(5000031);
					info.infomation = MainUIGeneral.FormatString (5001121);
					info.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(info, gameObject.GetComponent<UIPanel>(),new Action[]{ null });
				}
			}
			);
		
	}
	}

	/// <summary>
	/// Names the six buttons from the same text ids held in challengeTag.
	/// </summary>
	void Start ()
	{
		m_LevelLabelList [0].text = CommonData.Instance.TranslatedString (2600110);
		m_LevelLabelList [1].text = CommonData.Instance.TranslatedString (2600120);
		m_LevelLabelList [2].text = CommonData.Instance.TranslatedString (2600130);
		m_LevelLabelList [3].text = CommonData.Instance.TranslatedString (2600140);
		m_LevelLabelList [4].text = CommonData.Instance.TranslatedString (2600150);
		m_LevelLabelList [5].text = CommonData.Instance.TranslatedString (2600160);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
