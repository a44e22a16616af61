/*
 * Shows one applicant row in the guild application list. Init fills the labels from the
 * applicant's JSON and wires accept and reject. Accept waits for the server's answer, while reject
 * sends and removes the row at once. The callback tells the owner whenever the row leaves the
 * list.
 */
using UnityEngine;
using Game;

public class GuildMemberApplicationItem : MonoBehaviour 
{
    public UISprite FrameIcon;
    public UITexture HeadIcon;
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel AtkLabel;
    public UILabel LastOnlineTimeLabel;
    public UIButton CancelBtn;
    public UIButton OkButton;
	public GameObject parent = null;
    private long ID;
	private EventDelegate.Callback cb;

    /// <summary>
    /// Reads cardleader.infoID, accountid, playername (hex-encoded UTF-8), level and pvppower. Each
    /// call adds the button handlers again.
    /// </summary>
    public void Init(JSONObject jobj, EventDelegate.Callback clickcb)
    {

		JSONObject json = jobj.GetField("cardleader");
	
		ID = jobj.GetField("accountid").l;		
		// A default card is built from the leader's infoID twice, once for the quality frame and
		// once for the head icon path.
		FrameIcon.spriteName = GameSettings.Instance.QualityFrameIcon(MainUIGeneral.GenerateDefaultCard((int)json.GetField("infoID").l, false).Info.QualityValue);
		HeadIcon.mainTexture = Resources.Load("Texture/Icon/" + MainUIGeneral.GenerateDefaultCard((int)json.GetField("infoID").l, false).Info.Appearance.HeadIcon) as Texture2D;
		NameLabel.text = GLib.GUtJsSerializeRead.HexUTF8Decode(jobj.GetField("playername").str);
		LevelLabel.text = CommonData.Instance.TranslatedString(5000214) + jobj.GetField("level").l;
		AtkLabel.text = CommonData.Instance.TranslatedString(5000261) + jobj.GetField("pvppower").l;
		LastOnlineTimeLabel.text = string.Empty;

	    cb = clickcb;

        EventDelegate.Add(OkButton.onClick, OKBtnClick);
		EventDelegate.Add(CancelBtn.onClick, CancelClick);
    }

    public void OKBtnClick()
    {

        GameApp.Instance.MsgHandler.Listener.OnAgreeApplicationMember = new MsgListener.Callback(OnAgreeApplicationMember);
		GameApp.Instance.MsgHandler.AgreeApplicationMember(ID, true);

    }

    /// <summary>
    /// Reject does not wait for a reply: it sends the refusal, hides the row, notifies the owner
    /// and destroys the row.
    /// </summary>
    public void CancelClick()
    {

		GameApp.Instance.MsgHandler.AgreeApplicationMember(ID, false);
        gameObject.SetActive(false);
		cb();

		GameObject.Destroy(gameObject);

    }

    /// <summary>
    /// On success the row is removed. On TargetHasGuild it is hidden and reported, but destroyed
    /// only when the message box closes, and only if parent is set. On FullMember the row stays so
    /// it can be tried again.
    /// </summary>
    void OnAgreeApplicationMember(WebMsg msg)
    {
        Game.AgreeApplicationMember response = msg as Game.AgreeApplicationMember;
		if (response._result)
		{
			gameObject.SetActive(false);

			cb();

			GameObject.Destroy(gameObject);
		}
		else
		{
			Debug.Log("result false");
			Debug.Log("error:" + response._error);
			GuildError gerror = Guild.GetGuildError(response._error);
			if(gerror == GuildError.TargetHasGuild)
			{
				Debug.Log("GuildError.TargetHasGuild");
				gameObject.SetActive(false);
				cb();
				if(parent != null)
                    UIMessageBox.Show(parent.GetComponent<GuildManagerPage>().PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5060023), MainUIGeneral.FormatString(5000014),
                       delegate
                       {
                            GameObject.Destroy(gameObject);
                       });
			}
			else if(gerror == GuildError.FullMember)
			{
				Debug.Log("GuildError.FullMember");
				if(parent != null)
					UIMessageBox.Show(parent.GetComponent<GuildManagerPage>().PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5061126), MainUIGeneral.FormatString(5000014), null);
			}
		}
    }
}
