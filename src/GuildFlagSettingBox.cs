/*
 * Runs a guild flag picker with three parts: the flag, the background and the frame. Each part is
 * cycled with left and right buttons over the name arrays held by gPage. Init looks up the widgets
 * by slot in a WidgetsCollector and wires every button. It also seeds gPage.flagIdx, which it
 * shares with GuildPage, from the player's current guild flag, or with zeros when the player has
 * no guild. OK either hands off to gPage.ShowCheckBuild or sends the chosen names to the server
 * and returns to the guild main page when the reply arrives. Init must run before any click,
 * because it fills the texture and label fields that the click handlers use.
 */
using UnityEngine;


public class GuildFlagSettingBox :MonoBehaviour {

	public GuildPage gPage;


	/// <summary>
	/// Every widget property below reads a fixed slot of collects, from 0 for the cancel button to
	/// 19 for the frame icon, so the collector's list must keep that order; each returns null until
	/// Init assigns the collector, or once it is destroyed.
	/// </summary>
	private WidgetsCollector widgetCollector;
	private GameObject CancelBtn {
		get{
			return widgetCollector? widgetCollector.collects[0] as GameObject : null;
		}
	}
	private GameObject CancelLabel {
		get{
			return widgetCollector? widgetCollector.collects[1] as GameObject : null;
		}
	}
	private GameObject OKBtn{
		get{
			return widgetCollector? widgetCollector.collects[2] as GameObject : null;
		}
	}
	private GameObject OKLabel{
		get{
			return widgetCollector? widgetCollector.collects[3] as GameObject : null;
		}
	}
	private GameObject MainTitle{
		get{
			return widgetCollector? widgetCollector.collects[4] as GameObject : null;
		}
	}
	private GameObject FlagTitle{
		get{
			return widgetCollector? widgetCollector.collects[5] as GameObject : null;
		}
	}
	private GameObject FlagLBtn{
		get{
			return widgetCollector? widgetCollector.collects[6] as GameObject : null;
		}
	}
	private GameObject FlagRBtn{
		get{
			return widgetCollector? widgetCollector.collects[7] as GameObject : null;
		}
	}
	private GameObject FlagNum{
		get{
			return widgetCollector? widgetCollector.collects[8] as GameObject : null;
		}
	}
	private GameObject BgTitle{
		get{
			return widgetCollector? widgetCollector.collects[9] as GameObject : null;
		}
	}
	private GameObject BgLBtn{
		get{
			return widgetCollector? widgetCollector.collects[10] as GameObject : null;
		}
	}
	private GameObject BgRBtn{
		get{
			return widgetCollector? widgetCollector.collects[11] as GameObject : null;
		}
	}
	private GameObject BgNum{
		get{
			return widgetCollector? widgetCollector.collects[12] as GameObject : null;
		}
	}
	private GameObject FrameTitle{
		get{
			return widgetCollector? widgetCollector.collects[13] as GameObject : null;
		}
	}
	private GameObject FrameLBtn{
		get{
			return widgetCollector? widgetCollector.collects[14] as GameObject : null;
		}
	}
	private GameObject FrameRBtn{
		get{
			return widgetCollector? widgetCollector.collects[15] as GameObject : null;
		}
	}
	private GameObject FrameNum{
		get{
			return widgetCollector? widgetCollector.collects[16] as GameObject : null;
		}
	}
	private GameObject FlagIcon{
		get{
			return widgetCollector? widgetCollector.collects[17] as GameObject : null;
		}
	}
	private GameObject BgIcon{
		get{
			return widgetCollector? widgetCollector.collects[18] as GameObject : null;
		}
	}
	private GameObject FrameIcon{
		get{
			return widgetCollector? widgetCollector.collects[19] as GameObject : null;
		}
	}
	/// <summary>
	/// These label and texture fields are cached by Init and then reused by every arrow click
	/// through OnBtnClick.
	/// </summary>
	private UILabel FCountLabel;

	private UILabel BCountLabel;

	private UILabel FrCountLabel;

	private UITexture tFlagIcon;

	private UITexture tBgIcon;

	private UITexture tFrameIcon;



	// Use this for initialization
	public void Init () {
		widgetCollector = GetComponent<WidgetsCollector>();
		EventDelegate.Add(OKBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnOkClick));
		// The cancel target is chosen once, at Init time, from IsHaveGuild, and it does not follow
		// later changes.
		if(gPage.IsHaveGuild){
		EventDelegate.Add(CancelBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(gPage.BackToGuildMainPage));
		}else {
			EventDelegate.Add(CancelBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(gPage.OnBuildBtnClick));
		}
		EventDelegate.Add(FlagLBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnFLBtnClick));
		EventDelegate.Add(FlagRBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnFRBtnClick));
		EventDelegate.Add(BgLBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnBLBtnClick));
		EventDelegate.Add(BgRBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnBRBtnClick));
		EventDelegate.Add(FrameLBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnFrLBtnClick));
		EventDelegate.Add(FrameRBtn.GetComponent<UIButton>().onClick,new EventDelegate.Callback(OnFrRBtnClick));
		tFlagIcon =FlagIcon.GetComponent<UITexture>();
		tBgIcon =BgIcon.GetComponent<UITexture>();
		tFrameIcon = FrameIcon.GetComponent<UITexture>();
		// Every index starts at 0 and stays there when the guild's flag part name matches no entry
		// of its array.
		gPage.flagIdx[0] = 0;
		gPage.flagIdx[1] = 0;
		gPage.flagIdx[2] = 0;
		// With no guild, the first entry of each array is shown; otherwise the guild's own part
		// names are loaded straight as resource paths.
		if(Game.GameApp.Instance.SelfData.GuildData == null){
			tFlagIcon.mainTexture = Resources.Load("Texture/UI/" + gPage.flagString[0]) as Texture2D;
			tBgIcon.mainTexture = Resources.Load("Texture/UI/" + gPage.BgString[0]) as Texture2D;
			tFrameIcon.mainTexture = Resources.Load("Texture/UI/" + gPage.FrameString[0]) as Texture2D;
		}else {
		tFlagIcon.mainTexture = Resources.Load("Texture/UI/" + Game.GameApp.Instance.SelfData.GuildData.GetFlagMID) as Texture2D;
		tBgIcon.mainTexture = Resources.Load("Texture/UI/" + Game.GameApp.Instance.SelfData.GuildData.GetFlagDOWN) as Texture2D;
		tFrameIcon.mainTexture = Resources.Load ("Texture/UI/" + Game.GameApp.Instance.SelfData.GuildData.GetFlagUP) as Texture2D;
		// Each loop keeps the last match, so with flagString {"a","b","a"} and a current middle
		// part of "a", flagIdx[0] ends at 2.
		for (int i =0;i<gPage.flagString.Length;i++) {
			if (Game.GameApp.Instance.SelfData.GuildData.GetFlagMID == gPage.flagString[i]) {
				gPage.flagIdx[0] = i;
			}
		}
		for (int i =0;i<gPage.BgString.Length;i++) {
			if (Game.GameApp.Instance.SelfData.GuildData.GetFlagDOWN == gPage.BgString[i]) {
				gPage.flagIdx[1] = i;
			}
		}
		for (int i =0;i<gPage.FrameString.Length;i++) {
			if (Game.GameApp.Instance.SelfData.GuildData.GetFlagUP == gPage.FrameString[i]) {
				gPage.flagIdx[2] = i;
			}
		}

		}
		
		FCountLabel = FlagNum.GetComponent<UILabel>();
		BCountLabel = BgNum.GetComponent<UILabel>();
		FrCountLabel = FrameNum.GetComponent<UILabel>();
		CancelLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
		OKLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001259);
		MainTitle.GetComponent<UILabel>().text =CommonData.Instance.TranslatedString(5060009);
		FlagTitle.GetComponent<UILabel>().text =CommonData.Instance.TranslatedString(5060010);
		BgTitle.GetComponent<UILabel>().text =CommonData.Instance.TranslatedString(5060011);
		FrameTitle.GetComponent<UILabel>().text =CommonData.Instance.TranslatedString(5060012);
		// The counters show the zero-based index, so the first design reads "0".
		FCountLabel.text = gPage.flagIdx[0].ToString();
		BCountLabel.text = gPage.flagIdx[1].ToString();
		FrCountLabel.text = gPage.flagIdx[2].ToString();

	}
	
	void OnOkClick () {
		if (Game.GameApp.Instance.SelfData.GuildData == null) {
						gPage.ShowCheckBuild ();
				} else {
				
					// The listener is set before the request so that the reply reaches
					// OnSetFlagFinish; it replaces any callback stored in that slot.
					Game.GameApp.Instance.MsgHandler.Listener.OnSetGuildFlage = new MsgListener.Callback (OnSetFlagFinish);
					// Arguments go frame, flag, background, each looked up by its index in
					// flagIdx, so every index must lie inside its array.
					Game.GameApp.Instance.MsgHandler.SetGuildFlage (gPage.FrameString [gPage.flagIdx [2]], gPage.flagString [gPage.flagIdx [0]], gPage.BgString [gPage.flagIdx [1]]);
						}
		
	}

	private void OnSetFlagFinish(WebMsg msg){
			gPage.BackToGuildMainPage ();
	}


	/// <summary>
	/// Moves an index one step with wrap-around, loads that entry's texture, updates the counter
	/// and returns the new index for the caller to store. With a length of 5, left from 0 gives 4
	/// and right from 4 gives 0. The array must not be empty.
	/// </summary>
	private int OnBtnClick(bool IsLBtn ,int idx ,string[] sArray,UITexture texture,UILabel uilabel) {
		if (IsLBtn) {
			idx= idx > 0? idx -1 :sArray.Length -1;

		}else{
			idx= idx < sArray.Length -1? idx +1 :0;
		}
		texture.mainTexture =Resources.Load("Texture/UI/" + sArray[idx]) as Texture2D;
		uilabel.text = idx.ToString ();
		return idx;
	
	}



	/// <summary>
	/// Each handler pair owns one flagIdx slot: 0 for the flag, 1 for the background and 2 for the
	/// frame, and writes the returned index back into it.
	/// </summary>
	private void OnFLBtnClick(){  

		gPage.flagIdx[0] = OnBtnClick(true , gPage.flagIdx[0], gPage.flagString, tFlagIcon,FCountLabel);
	}
	private void OnFRBtnClick(){
		
		gPage.flagIdx[0] = OnBtnClick(false , gPage.flagIdx[0], gPage.flagString, tFlagIcon,FCountLabel);
	}
	private void OnBLBtnClick(){
		gPage.flagIdx[1] = OnBtnClick(true , gPage.flagIdx[1], gPage.BgString, tBgIcon,BCountLabel);
	}
	private void OnBRBtnClick(){
		gPage.flagIdx[1] = OnBtnClick(false , gPage.flagIdx[1], gPage.BgString, tBgIcon,BCountLabel);
	}
	private void OnFrLBtnClick(){
		gPage.flagIdx[2] = OnBtnClick (true, gPage.flagIdx[2], gPage.FrameString, tFrameIcon, FrCountLabel);
	}
	private void OnFrRBtnClick(){
		gPage.flagIdx[2] = OnBtnClick (false, gPage.flagIdx[2], gPage.FrameString, tFrameIcon, FrCountLabel);
	}








}
