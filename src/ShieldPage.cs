using Game;
using UnityEngine;

/// <summary>
/// The page of the home screen's eight-trigram (shield) button: its panel, the title bar and its
/// contents view (ShieldPageContents). MainPage clears the page stack before pushing it, so back and
/// home both go to MainPage.
/// </summary>
public class ShieldPage : UIPageManager.UIPage
{
	private GameObject panel;

	private GameObject contents;

	private GameObject anitop;

	private UIPageManager manager;

	private ShieldPageContents contentsScr;

	public override string Name => "ShieldPage";

	public override UIPanel PagePanel => panel.GetComponent<UIPanel>();

	public override void Show(UIPageManager.UIPage p)
	{
		GameApp.Instance.SelfData.IsClickBtn = false;
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = Name + "Panel";
			panel.AddComponent<UIPanel>();
		}
		SetupAniTop();
		if (contents == null)
		{
			contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ShieldPageContents") as GameObject);
			contents.name = "ShieldPageContents";
			contents.transform.localPosition = Vector3.zero;
			contentsScr = contents.GetComponent<ShieldPageContents>();
		}
	}

	public override void Hide()
	{
		UnityEngine.Object.Destroy(panel);
		panel = null;
		contents = null;
		contentsScr = null;
		anitop = null;
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	private void SetupAniTop()
	{
		if (anitop != null)
		{
			UnityEngine.Object.DestroyImmediate(anitop);
		}
		// The title is the button's own caption.
		UIGeneralTopTitle uIGeneralTopTitle = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5063601), OnHomeClick, OnHomeClick);
		anitop = uIGeneralTopTitle.gameObject;
	}

	private void OnHomeClick()
	{
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
}
