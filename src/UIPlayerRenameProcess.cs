/*
 * Sends a rename request for the name left in the static newName when shown, then turns the server
 * reply into a message box. Success refreshes the top frame and pops two pages. Known errors
 * explain the problem and pop back to the name input, and missing gold offers a jump to the coin
 * store. Show installs RenameResult as the listener before sending, so the reply is routed here.
 */
using UnityEngine;

public class UIPlayerRenameProcess : UIPageManager.UIPage
{
	// 頁面的動畫片段
	public AnimationClip[] PageContentsAni;
	
	private UIPageManager manager;
	
	private GameObject panel, contents;
	
	private GameObject updatePage;
	
	/// <summary>
	/// Set by the name input page just before it pushes this page; read once per Show.
	/// </summary>
	public static string newName = string.Empty;
	
	public override string Name
	{
		get { return "UIPlayerRenameProcess"; }
	}
	
	public override void Show(UIPageManager.UIPage p)
	{
		// A non-null contents means a request is already in flight, so a repeated Show does not
		// send it again.
		if(contents!=null)
			return;
		
		if (panel == null) {
			panel = NGUITools.AddChild (p.PagePanel.gameObject);
			panel.AddComponent<UIPanel> ();
			panel.name = "CreateProcessPanel";
		}
		contents = NGUITools.AddChild(panel);
		contents.name ="PlayerRenameProcessContents";
		
		// Assigning replaces any earlier listener. It is done before the request so the reply
		// cannot be missed.
		Game.GameApp.Instance.MsgHandler.Listener.OnPlayerRename = RenameResult;
		Game.GameApp.Instance.MsgHandler.PlayerRename(newName);
	}
	
	
	public override void Hide()
	{
		DestroyImmediate (panel);
		panel = null;
	}
	
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	void Start() 
	{}
	
	private void RenameResult(WebMsg msg)
	{
		Game.PlayerRenameMsg result = msg as Game.PlayerRenameMsg;
		
		// Any non-empty m_Error1 counts as failure. Otherwise m_outName holds the name the server
		// applied.
		if(string.Empty != result.m_Error1)
		{
			popError(result.m_Error1,result.m_Error2);
		}
		else
		{
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5131004),
			                  string.Format(MainUIGeneral.FormatString(5131005), result.m_outName),
			                            CommonData.Instance.TranslatedString(5000014), FinishRename);
		}
	}
	/// <summary>
	/// For invalid characters and invalid length, error2 is hex-encoded UTF-8 and is decoded before
	/// it is formatted. Every box returns to the name input, and an unknown error returns there
	/// silently.
	/// </summary>
	private void popError(string error1, string error2)
	{
		if(error1 == "player exist")
		{
			UIMessageBox.Show(PagePanel, 
				              5001021,
			                  5001022,
			                  5000014, BackToRename); 
		}
		else if(error1 == "invalid characters")
		{
			string badName = GLib.GUtJsSerializeRead.HexUTF8Decode(error2);
			UIMessageBox.Show(PagePanel, 
				              CommonData.Instance.TranslatedString(5001011), 
			                  string.Format(MainUIGeneral.FormatString(5001012), badName), 
			                  CommonData.Instance.TranslatedString(5000014), BackToRename);
		}
		else if(error1 == "invalid length")
		{
			string badName = GLib.GUtJsSerializeRead.HexUTF8Decode(error2);
			UIMessageBox.Show(PagePanel, 
				              CommonData.Instance.TranslatedString(5001031), 
			                  string.Format(MainUIGeneral.FormatString(5001032), badName), 
			                  CommonData.Instance.TranslatedString(5000014), BackToRename);
			
		}
		else if(error1 == "golds not enough")
		{
			NotEnoughGolds();
		}
		else
		{
			BackToRename();
		}
	}
	
	private void NotEnoughGolds()
	{
		UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5000031),
		                                      CommonData.Instance.TranslatedString(5001111),
		                                      CommonData.Instance.TranslatedString(8000001),delegate(){
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage,UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
			// Clears the stack down to its first page before opening the store. The other button
			// runs FakeHiding.
			manager.PopPagesTo(0);
			manager.PushPage("StoreCoinSelectPage");
		},
		                                      CommonData.Instance.TranslatedString(5000661),FakeHiding
		                                      );
	}
	
	private void FinishRename()
	{
		Main.Instance.topFrame.Refresh();
		
		
		FakeHiding();
	}
	
	private void BackToRename()
	{
		// Destroys the whole panel immediately and pops once, back to the name input page.
		DestroyImmediate (panel);
        panel = null;
		contents = null;
		manager.PopPage();
	}
	
	private void CleanPart()
	{
        contents = null;
	}
	
	private void FakeHiding()
	{
		GameObject.Destroy (contents);
        CleanPart ();
		// The second pop removes the name input page, which LeavePage left on the stack
		// underneath.
		manager.PopPage();
		manager.PopPage();
	}
	
}
