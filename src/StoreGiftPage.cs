/*
 * Runs a gift page built on a contents prefab. Show builds the panel once, scales the contents in
 * and gives them the leave callback. Later Show calls just reactivate the existing container.
 * Leaving and opening the coin store both shrink the contents over 0.3 seconds, then use Invoke by
 * method name to pop to the main page or push the store. A long press on a card keeps it in
 * tmpCard and opens a card info page or a detail box. Hide restores the top frame cameras and
 * destroys the panel.
 */
using UnityEngine;
using Game;
using System;

public class StoreGiftPage : UIPageManager.UIPage 
{	
	public AnimationClip[] contentsAni;

	private GameObject panel;
	private GameObject fix;
	private GameObject contents;

	private UIPageManager manager;

	private TopFrame topframe;
	
	private Card tmpCard;
	
	public StoreGiftPage()
	{
	}
	
	/// <summary>
	/// Stored in PlayerPrefs under a key prefixed with SelfData.AccountID. Writes are skipped while
	/// LoginPage.portalAccountId is 0, and an unset key reads as 0.
	/// </summary>
	public static int storeGift_newFirstTime
	{
		set
		{
			if(LoginPage.portalAccountId != 0)
			PlayerPrefs.SetInt(string.Format("{0}_{1}", GameApp.Instance.SelfData.AccountID, "storeGift_newFirstTime"), value);
		}
		get
		{
			return PlayerPrefs.GetInt(string.Format("{0}_{1}", GameApp.Instance.SelfData.AccountID, "storeGift_newFirstTime"), 0);
		}
	}

	/// <summary>
	/// Same keying and write guard as above; an unset key reads as an empty string.
	/// </summary>
	public static string storeGiftEventID_Last
	{
		set
		{
			if(LoginPage.portalAccountId != 0)
			PlayerPrefs.SetString(string.Format("{0}_{1}", GameApp.Instance.SelfData.AccountID, "storeGiftEventID_Last"), value);
		}
		get
		{
			return PlayerPrefs.GetString(string.Format("{0}_{1}", GameApp.Instance.SelfData.AccountID, "storeGiftEventID_Last"), string.Empty);
		}
	}
	
	#region Override
	
	public override string Name
	{
		get
		{
			return "StoreGiftPage";
		}
	}
	
	public override UIPanel PagePanel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}
	public override void Show(UIPageManager.UIPage topPage)
	{
		storeGift_newFirstTime = 1;
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.PushTopObj();

		// The x target is half the screen width minus 888 minus 17. For example, a width of 1136
		// gives 568 - 888 - 17 = -337.
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((0f) + (Main.Instance.GetGameeScreenSize().x / 2f - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0));

		topframe.infomodelcamera.enabled = true;
		topframe.modelCamera.enabled = false;

		if(!panel)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name = "StoreGiftPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		// An existing fix means the contents were already built. Reactivating it skips the
		// rebuild, the scale-in and SetupAnimations.
		if (fix)
		{
			fix.SetActive(true);
			return;
		}
			
		fix = NGUITools.AddChild(panel);
	
		contents = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/StoreGiftPageContents") as GameObject);
		contents.transform.localPosition = new Vector3(0, 0, -700f);
		// The contents start at zero scale so the tween grows them to full size over 0.3 seconds.
		contents.transform.localScale = Vector3.zero;
		TweenScale.Begin(contents, 0.3f, Vector3.one);
		contents.GetComponent<StoreGiftPageContents>().lastTimeGetReward = false;
		contents.GetComponent<StoreGiftPageContents>().init(gameObject, leave, GameApp.Instance.ActivityData.GetAvailablePrepaidEvent(), 0);
		// The string matches the name of the StoreCoinSelectPage method below.
		contents.GetComponent<StoreGiftPageContents>().setupStore(gameObject, "StoreCoinSelectPage");
		SetupAnimations();
	}
	
	public override void Hide()
	{
		topframe.infomodelcamera.enabled = false;
		topframe.modelCamera.enabled = true;
		
		// Destroying the panel also removes fix and contents as its children. The references are
		// cleared so the next Show rebuilds everything.
		DestroyObject(panel);
		panel = null;
		fix = null;
		contents = null;
	}
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	#endregion
	
	#region Private
	
	void SetupAnimations()
	{
		// The clips are added only once. contentsAni must hold at least two clips.
		if(fix.animation == null)
		{
			fix.AddComponent<Animation>();
	        fix.animation.AddClip(contentsAni[0],"enter");
	        fix.animation.AddClip(contentsAni[1],"leave");
		}
	}
	
    void PlayAnimation(string clipName, string callback)
    {
    	fix.animation.Play(clipName);
    	// Invoke looks the callback up by name after 0.25 seconds, so it must name a method on
    	// this component.
    	if(callback != null)
			Invoke(callback,  0.25f);
    }
	
	void pushUICardInfoPage()
	{
		// For General cards, the container stays hidden here. For other listed types, the box's
		// second action calls backToGiftPage to show it again.
		fix.SetActive(false);
		Debug.Log("Type: " +  tmpCard.Info.Type);
		if(tmpCard.Info.Type == Game.CardType.General)
		{
			UICardInfoPage page = manager.PushPage("UICardInfoPage") as UICardInfoPage;
			page.AtlasCardInfo(tmpCard, false, false);
		}
		else
		if(	tmpCard.Info.Type == Game.CardType.Fragment || 
			tmpCard.Info.Type == Game.CardType.Item || 
			tmpCard.Info.Type == Game.CardType.Equipment)
			{
				UIMessageBoxInfo info = new UIMessageBoxInfo();
				info.title = CommonData.Instance.TranslatedString(5110022);
				info.infomation = tmpCard.Info.Name;
				
				var text = "";
				text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);

				UIMessageBox.ShowCardDetail(info, PagePanel, text, tmpCard.InfoID, new Action[]{
				delegate
				{
				},
				delegate
				{
					backToGiftPage();
				}});
			}
			
		tmpCard = null;
	}
	
	void backToGiftPage()
	{
		fix.SetActive(true);
	}
	
	void pushStoreCoinSelectPage()
	{
		topframe.infomodelcamera.enabled = false;
		topframe.modelCamera.enabled = true;
		
		// Only fix is destroyed and the panel is kept, so a later Show builds a new fix under it.
		DestroyObject(fix);
		fix = null;
		contents = null;
		
		manager.PushPage("StoreCoinSelectPage");
	}
	
	void _leave()
	{
		manager.PopPage();
	    manager.PushPage("MainPage");
	}
	
	void leave() //gotoMainPage
	{
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		// The 0.3 second delay matches the shrink tween, so the page pops only after the contents
		// vanish.
		Invoke("_leave", 0.3f);
	}
	
	void StoreCoinSelectPage()
	{
		// While pleaseReceive is set, a message box is shown and the contents stay put.
		if(contents.GetComponent<StoreGiftPageContents>().pleaseReceive)
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001268), CommonData.Instance.TranslatedString(5001259),
							  delegate{});
		else
		{
			TweenScale.Begin(contents, 0.3f, Vector3.zero);
			Invoke("pushStoreCoinSelectPage",  0.3f);
		}
	}
	
	#endregion
	
	#region EventHandler
	
	void OnCardButtonLongPress(GameObject go) 
	{
		CardButton cardButton = go.GetComponent<CardButton>();
		if(cardButton.ButtonCard != null)
		{
			tmpCard = cardButton.ButtonCard;		
			pushUICardInfoPage();
		}
	}


	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	#endregion
}
