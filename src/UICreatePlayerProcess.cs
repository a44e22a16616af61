/*
 * Shown while the server creates the player. Show builds a panel and registers CreatPlayerResult
 * as the result handler. It then sends the create request with the name and character index from
 * UpdatePage and the app's player init type, and sets the card sort to rank. CreatPlayerResult
 * shows a message box for three known error strings, and each box returns through
 * BackToCreatplayer; any other ErrorCode goes to the shared HandleErrors.
 */
using GLib;
using UnityEngine;

public class UICreatePlayerProcess : UIPageManager.UIPage
{
	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
	private GameObject updatePage;
	public AnimationClip[] PageContentsAni;
	public UICreatePlayerProcess()
	{
	}

	public override string Name
	{
        get { return "UICreatePlayerProcess"; }
	}

    public override void Show(UIPageManager.UIPage p)
    {
        if ((this.contents != null))
        {
            return;
        }
        if ((this.panel == null))
        {
            this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
            this.panel.AddComponent<UIPanel>();
            this.panel.name = "CreateProcessPanel";
        }
        this.contents = NGUITools.AddChild(this.panel);
        this.contents.name = "CreateProcessContents";
        // The handler is assigned before the request is sent, so it is in place when the reply
        // arrives.
        Game.GameApp.Instance.MsgHandler.Listener.OnCreatePlayerResult = CreatPlayerResult;
		Game.GameApp.Instance.MsgHandler.CreatePlayer(UpdatePage.Instance.PlayerName, UpdatePage.Instance.Character, Game.GameApp.Instance.PlayerInitType);
		Main.CardSortStatic = SortType.Rank;
    }

	public override void Hide()
	{
		// DestroyImmediate also removes the contents, which are a child of the panel.
		DestroyImmediate(this.panel);
        panel = null;
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
    private void Start()
    {
    }
    private void CreatPlayerResult(WebMsg msg)
    {
        Game.CreatePlayerMsg cp = msg as Game.CreatePlayerMsg;

        // With ErrorCode.None, m_Error1 carries a status string. Only three values are handled
        // here, and any other value leaves this page unchanged.
        if (msg.ErrorCode == ErrorCode.None)
        {
            if (((Game.CreatePlayerMsg)msg).m_Error1== "player exist")
            {
                // This overload takes the string ids directly, while the other branches format the
                // strings first.
                UIMessageBox.Show(PagePanel, 5001021, 5001022, 5000014, BackToCreatplayer);
            }
            else if (((Game.CreatePlayerMsg)msg).m_Error1 == "invalid characters")
            {
                string info;
                // m_Error2 arrives as hex-encoded UTF-8 and is decoded so the rejected text can be
                // inserted into the message.
                string inval = GUtJsSerializeRead.HexUTF8Decode(((Game.CreatePlayerMsg)msg).m_Error2);
                info = string.Format(MainUIGeneral.FormatString(5001012), inval);
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001011), info, MainUIGeneral.FormatString(5000014), BackToCreatplayer);
            }
            else if (((Game.CreatePlayerMsg)msg).m_Error1 == "invalid length")
            {
                string info;
                string inval = GUtJsSerializeRead.HexUTF8Decode(((Game.CreatePlayerMsg)msg).m_Error2);
                info = string.Format(MainUIGeneral.FormatString(5001032), inval);
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001031), info, MainUIGeneral.FormatString(5000014), BackToCreatplayer);
            }
        }
        else
        {
            Game.GameApp.Instance.MsgHandler.HandleErrors(msg);
        }

    }

    /// <summary>
    /// The page is torn down by hand, including contents, so a later Show rebuilds it; the page is
    /// then popped.
    /// </summary>
    private void BackToCreatplayer()
    {
        DestroyImmediate(this.panel);
        panel = null;
        contents = null;
        this.manager.PopPage(); ;
    }
}
