using Game;
using UnityEngine;

/// <summary>
/// The page shown before a battle once the opponent (PvpSelectPage) or the helper (FriendSelectPage,
/// Main.Instance.HelperInfo) is chosen: its panel and the title bar. Back returns to the choice;
/// home goes to MainPage.
/// </summary>
public class BattleCheckPage : UIPageManager.UIPage
{
	private GameObject panel;

	private GameObject anitop;

	private UIPageManager manager;

	public override string Name => "BattleCheckPage";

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
	}

	public override void Hide()
	{
		UnityEngine.Object.Destroy(panel);
		panel = null;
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
		UIGeneralTopTitle uIGeneralTopTitle = UIGeneralTopTitle.ShowTop(panel, string.Empty, OnBackClicked, OnHomeClick);
		anitop = uIGeneralTopTitle.gameObject;
	}

	private void OnBackClicked()
	{
		manager.PopPage();
	}

	private void OnHomeClick()
	{
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
}
