/*
 * Fills one row of the guild list from a server JSON object and handles that row's join request.
 * SetItem decodes the names, keeps the IDs, the level limit and the flag part names, loads the
 * three icon textures, sets the labels and wires AddBtn. A click checks the player's level
 * locally, then registers AddFinish and sends the application. AddFinish builds a local Guild
 * record and switches to GuildMainPage only when the request succeeds and NewAddRestriction is 0;
 * every other outcome shows a message box chosen by the result and the error code.
 */
using UnityEngine;
using System;
using GLib;

public class GuildItem : MonoBehaviour 
{
	#region public

	public UITexture MainIcon;
	public UITexture BGIcon;
	public UITexture FrameIcon;
	
	public UILabel GuildName;	

	public UILabel PresidentName;	

	public UILabel AnnouncementLabel;
	
	public UILabel MemberNum;

	public UILabel LimitLevel;
	
	public UIButton AddBtn;
	public UILabel AddBtnLabel;

	public UILabel GuildLevel;
	#endregion
	
	#region private

	private string m_guildName = string.Empty;
	private string m_masterName = string.Empty;
	private string m_announcementInfo = string.Empty;
	private string mIconName =string.Empty;
	private string bIconName =string.Empty;
	private string frIconName =string.Empty;
	private long levelLimit;
	private long m_guildIID;
	private long m_masterID;
	private long m_newAddRestriction;
	private UIPanel MsgPanel;
	private GuildNewAddType  gType;

	#endregion

	#region Function
	public void SetItem(JSONObject jobj,UIPanel panel)
	{	
		Debug.Log("jobj:"+ jobj.ToString());
		// The name, master name and public message arrive hex-encoded UTF-8 and are decoded; the
		// flag part names are used raw as resource paths.
		m_guildName = GUtJsSerializeRead.HexUTF8Decode(jobj.GetField("Name").str);  
		m_masterName = GUtJsSerializeRead.HexUTF8Decode(jobj.GetField("MasterName").str);
		m_announcementInfo= GUtJsSerializeRead.HexUTF8Decode(jobj.GetField("PublicMessage").str);
		mIconName = jobj.GetField("FlagMid").str;
		bIconName = jobj.GetField("FlagDown").str;
		frIconName = jobj.GetField("FlagUp").str;
		m_guildIID = 0;
		m_masterID = 0;
		m_guildIID = jobj.GetField("ID").l;
		m_masterID = jobj.GetField("Master").l;

		levelLimit = jobj.GetField("LvRestriction").l;
		m_newAddRestriction = jobj.GetField("NewAddRestriction").l;
		FrameIcon.mainTexture =  Resources.Load("Texture/UI/"+ frIconName) as Texture2D;
		MainIcon.mainTexture =  Resources.Load("Texture/UI/"+ mIconName) as Texture2D;
		BGIcon.mainTexture =  Resources.Load("Texture/UI/"+ bIconName) as Texture2D;		

		GuildName.text = m_guildName;
		PresidentName.text = CommonData.Instance.TranslatedString(5060018) +  m_masterName;
		AnnouncementLabel.text =CommonData.Instance.TranslatedString(5060019) +  m_announcementInfo;
		MemberNum.text =CommonData.Instance.TranslatedString(5061002)+ jobj.GetField("MemberQuantity").n.ToString();
		// A limit of 0 or less leaves the label empty; with a limit of 30, "<$t>" in the template
		// is replaced by "30".
		LimitLevel.text = levelLimit>0? CommonData.Instance.TranslatedString(5061069).Replace("<$t>",levelLimit.ToString()):string.Empty;
		AddBtnLabel.text = CommonData.Instance.TranslatedString(5061146);
		GuildLevel.text = CommonData.Instance.TranslatedString(5061113) + jobj.GetField("GuildLevel").l.ToString();
		// The panel is kept so that later message boxes open on it.
		MsgPanel = panel;
		EventDelegate.Add(AddBtn.onClick,new EventDelegate.Callback(OnAddBtnClick));
	}
	
	public void OnAddBtnClick()
	{
			// This local check can skip the request; the server can still refuse the application
			// through AddFinish's error codes.
			if(Game.GameApp.Instance.SelfData.Level >= levelLimit)
			{
					Game.GameApp.Instance.MsgHandler.Listener.OnApplicationMember = new MsgListener.Callback(AddFinish);
					Game.GameApp.Instance.MsgHandler.ApplicationMember(m_guildIID);
			}else{
				UIMessageBox.Show(MsgPanel, MainUIGeneral.FormatString(5000031),MainUIGeneral.FormatString(5061070),MainUIGeneral.FormatString(5000014));
			}
	}	
	
	private void AddFinish(WebMsg msg)
	{
		Game.ApplicationMember getMsg = msg as Game.ApplicationMember;
		Debug.Log("getMsg._result:" + getMsg._result);
		Debug.Log("getMsg._error:" + getMsg._error);
		// A success with restriction 0 is treated as instant membership: the guild is built with
		// the master's ID and the flag parts in frame, middle, background order, and only the
		// master is added as a member.
		if(getMsg._result && m_newAddRestriction == 0)
		{
			GuildMemberState master =new GuildMemberState(m_masterID,m_masterName,m_guildName,GuildJob.Master);
			Game.GameApp.Instance.SelfData.GuildData =new Guild(master.GetAccountID,m_guildIID,m_guildName,frIconName,mIconName,bIconName);
			Game.GameApp.Instance.SelfData.GuildData.AddNewMember(master);
			// The level limit is narrowed from long to int here.
			Game.GameApp.Instance.SelfData.GuildData.LvRestriction = (int) levelLimit;
			// The current page is popped before GuildMainPage is pushed, so the list page does not
			// stay beneath it.
			Main.Instance.PageManager.PopPage();
			Main.Instance.PageManager.PushPage("GuildMainPage");
		}
		else if(getMsg._result && m_newAddRestriction != 0)
		{
			// A success under a nonzero restriction does not create a local guild and only shows a
			// message.
			UIMessageBox.Show(MsgPanel, MainUIGeneral.FormatString(5000031),MainUIGeneral.FormatString(5061071),MainUIGeneral.FormatString(5000014));	
		}
		else if(!getMsg._result &&getMsg._error == 18)
		{
			// Error codes 18, 10 and 12 each pick their own text; code 18 and any unlisted failure
			// reuse the same text as the level check.
			UIMessageBox.Show(MsgPanel, MainUIGeneral.FormatString(5000031),MainUIGeneral.FormatString(5061070),MainUIGeneral.FormatString(5000014));	
		}else if(!getMsg._result && getMsg._error == 10)
		{
			UIMessageBox.Show(MsgPanel, MainUIGeneral.FormatString(5000031),MainUIGeneral.FormatString(5061132),MainUIGeneral.FormatString(5000014));	
		}else if(!getMsg._result && getMsg._error == 12){
			UIMessageBox.Show(MsgPanel, MainUIGeneral.FormatString(5000031),MainUIGeneral.FormatString(5061126),MainUIGeneral.FormatString(5000014));	
		}else
		{
			UIMessageBox.Show(MsgPanel, MainUIGeneral.FormatString(5000031),MainUIGeneral.FormatString(5061070),MainUIGeneral.FormatString(5000014));	
			}
	}
	
	
	#endregion
}
