/*
 * Builds and shows a popup that presents one mail attachment as a reward, in either a two-slot
 * layout (base and VIP) or a single-slot layout. ShowDailyMessage instantiates the prefab under a
 * panel at a tiny scale, then calls DailyMessageBox_Double or DailyMessageBox_Single. Each of
 * these wires the OK button, starts loading three icon textures, spawns card or icon children by
 * attachment type, fills the labels, and moves the whole tree to the Default layer. Clicking OK
 * shrinks the box, and Finish later runs the OnBtnOk callback and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;


public class DailyRewardMessageBox : MonoBehaviour
{
	/// <summary>
	/// Callback type with no arguments; Finish invokes it through OnBtnOk.
	/// </summary>
	public delegate void OnClick();
	
	public UILabel title;
	public GameObject titlePos;
	public UILabel infoLabel;
	public UILabel infoLabel_item;
	
	public UILabel infoLabel_vip;
	public UILabel infoLabel_vip_item;
	
	public UISprite BackGround;
	
	public GameObject BtnOk;
	public GameObject CardBtnPos;
	public GameObject CardBtnPos_Vip;
	
	public GameObject SFX_Win;
	
	/// <summary>
	/// Optional; when it is null, Finish only destroys the popup. Callers set it on the component
	/// returned by ShowDailyMessage.
	/// </summary>
	public OnClick OnBtnOk;
	public UILabel BtnLabel;
	
	/// <summary>
	/// Each populate method replaces this with a new model. The GetAsset lookups in those methods
	/// read from it using the same path strings that were queued in loadList.
	/// </summary>
	private ABAssetModel assetModel;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	 /// <summary>
	 /// Passed to the listener for every load task; the empty bodies mean a finished or failed load
	 /// changes nothing in the popup.
	 /// </summary>
	 void OnLoadComplete(int index){}
	
    void OnLoadError(int index, string error){}
	
	/// <summary>
	/// Both branches set the same position and a scale of 0.05; the populate methods then tween the
	/// scale from there to Vector3.one over 0.2s. When vipDouble is true, vipExtra is not used.
	/// </summary>
	public static DailyRewardMessageBox ShowDailyMessage(UIPanel parentPanel, Game.Mail.Attachment giftinfo, bool vipDouble, bool vipExtra) {
        // The prefab is loaded from Resources and parented under parentPanel by
        // NGUITools.AddChild.
        GameObject panel = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/DailyRewardMessageBox") as GameObject);
		if (vipDouble) {
			panel.transform.localPosition = new Vector3(0.0f, 10.0f, -250.0f); 
	        panel.transform.localScale = Vector3.one * 0.05f;
	        panel.GetComponent<DailyRewardMessageBox>().DailyMessageBox_Double(giftinfo);
		} else {
			panel.transform.localPosition = new Vector3(0.0f, 10.0f, -250.0f);
	        panel.transform.localScale = Vector3.one * 0.05f;
	        panel.GetComponent<DailyRewardMessageBox>().DailyMessageBox_Single(giftinfo, vipExtra);
		}
        return panel.GetComponent<DailyRewardMessageBox>();
    }
	
	/// <summary>
	/// Fills both slots with the same reward and amount: the base slot at CardBtnPos is labelled
	/// with string 5062031, and the VIP slot at CardBtnPos_Vip with string 5062032.
	/// </summary>
	public void DailyMessageBox_Double(Game.Mail.Attachment info) {
		TweenScale.Begin(base.gameObject, 0.2f, Vector3.one);
		title.text = CommonData.Instance.TranslatedString(506019);
		
		BtnLabel.text = CommonData.Instance.TranslatedString(5000014);
		
		// Hooks BtnOk so that a click reaches OnBtnClicked on this object.
		DailyMessageBox(BtnOk, "DailyMessage");
		
		GameObject reward1 = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
		GameObject reward3 = Resources.Load("UILocal/Prefabs/reward") as GameObject;
		
		Texture rewardTexture = null;
		
		// The order of this list is relied on by index below: 0 is the friend-point icon, 1 is
		// ICON_money01 (used for SilverCoin), and 2 is the gold texture (used for
		// GoldCoin).
		List<string> loadList = new List<string>();
		loadList.Add("Texture/Icon/ICON_friend");
		loadList.Add("Texture/Icon/ICON_money01");
		loadList.Add("UILocal/Texture/present_gold");
		
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadComplete);
		listener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(OnLoadError);
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadList, listener, false);
		
		// m_Type is an int and is compared against AttachmentKind values cast to int. For None, no
		// reward child is spawned and the labels keep their prefab text.
		switch (info.m_Type) {
		case (int)Game.AttachmentKind.None:
			break;
		case (int)Game.AttachmentKind.Card:
			{
				GameObject pReward1 = NGUITools.AddChild(base.gameObject, reward1);
				pReward1.name = "reward";
				
				// x and y are copied from the anchor object, and z is fixed at -610 for every
				// reward child in this class.
				pReward1.transform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x, CardBtnPos.transform.localPosition.y, -610);
				pReward1.transform.localScale = new Vector3(0.8f, 0.8f);
				CardButton cardButton = pReward1.GetComponent<CardButton>();

                    // Hides the level back and info children of the card button prefab.
                    pReward1.transform.FindChild("LV_back").gameObject.SetActive(false);
                    pReward1.transform.FindChild("LV_Info").gameObject.SetActive(false);
				
				CardButton.Property property = new CardButton.Property();
				property.card = MainUIGeneral.GenerateDefaultCard(info.m_ID, false);
				property.sortType = SortType.Rank;
				property.isBottomShow = false;
				cardButton.ShowCardButton(property, false);
				GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
				cardButton.dontAddCardButtonEvent = true;
				infoLabel.text = (CommonData.Instance.TranslatedString(5062031));
				// GenerateDefaultCard is called again here only to read the name; for a card named
				// "A" and an amount of 3, the label becomes "A X 3".
				infoLabel_item.text = MainUIGeneral.GenerateDefaultCard(info.m_ID, false).Info.Name + " X " + info.m_Amount;
				
				GameObject pReward2 = NGUITools.AddChild(base.gameObject, reward1);
				pReward2.name = "reward";
				Transform pRewardTransform = pReward2.transform;
				pRewardTransform.localPosition = new Vector3(CardBtnPos_Vip.transform.localPosition.x, CardBtnPos_Vip.transform.localPosition.y, -610);
				
				pReward2.transform.localScale = new Vector3(0.8f, 0.8f);
				CardButton cardButton_vip = pReward2.GetComponent<CardButton>();

                    pReward2.transform.FindChild("LV_back").gameObject.SetActive(false);
                    pReward2.transform.FindChild("LV_Info").gameObject.SetActive(false);
				
				CardButton.Property property_vip = new CardButton.Property();
				property_vip.card = MainUIGeneral.GenerateDefaultCard(info.m_ID, false);
				property_vip.sortType = SortType.Rank;
				property_vip.isBottomShow = false;
				cardButton_vip.ShowCardButton(property_vip, false);
				cardButton_vip.dontAddCardButtonEvent = true;
				
				infoLabel_vip.text = (CommonData.Instance.TranslatedString(5062032));
				infoLabel_vip_item.text = MainUIGeneral.GenerateDefaultCard(info.m_ID, false).Info.Name + " X " + info.m_Amount;
			}
			break;
		// This branch covers every type other than None and Card. Both icon slots are spawned
		// before the inner switch runs. If the inner switch matches no case, rewardTexture stays
		// null and the item labels are left unchanged.
		default:
			GameObject pReward3 = NGUITools.AddChild(base.gameObject, reward3);
			pReward3.name = "reward";
			pReward3.transform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x, CardBtnPos.transform.localPosition.y, -610);
			pReward3.transform.localScale = new Vector3(0.8f, 0.8f);
			
			GameObject pReward4 = NGUITools.AddChild(base.gameObject, reward3);
			pReward4.name = "reward_vip";
			pReward4.transform.localPosition = new Vector3(CardBtnPos_Vip.transform.localPosition.x, CardBtnPos_Vip.transform.localPosition.y, -610);
			pReward4.transform.localScale = new Vector3(0.8f, 0.8f);
			switch (info.m_Type) {
			case (int)Game.AttachmentKind.FriendshipValue:
				
				// Index 0 of loadList is the friend icon path, so GetAsset is asked for that same
				// key.
				rewardTexture = assetModel.GetAsset(loadList[0]) as Texture;
				infoLabel.text = (CommonData.Instance.TranslatedString(5062031));
				infoLabel_item.text = (CommonData.Instance.TranslatedString(8000019)) + " X " + info.m_Amount;
				
				infoLabel_vip.text = (CommonData.Instance.TranslatedString(5062032));
				infoLabel_vip_item.text = (CommonData.Instance.TranslatedString(8000019)) + " X " + info.m_Amount;
				break;
			case (int)Game.AttachmentKind.SilverCoin:
				
				rewardTexture = assetModel.GetAsset(loadList[1]) as Texture;
				infoLabel.text = (CommonData.Instance.TranslatedString(5062031));
				infoLabel_item.text = (CommonData.Instance.TranslatedString(8000017)) + " X " + info.m_Amount;
				
				infoLabel_vip.text = (CommonData.Instance.TranslatedString(5062032));
				infoLabel_vip_item.text = (CommonData.Instance.TranslatedString(8000017)) + " X " + info.m_Amount;
				break;
			case (int)Game.AttachmentKind.GoldCoin:
				
				rewardTexture = assetModel.GetAsset(loadList[2]) as Texture;
				infoLabel.text = (CommonData.Instance.TranslatedString(5062031));
				infoLabel_item.text = (CommonData.Instance.TranslatedString(8000018)) + " X " + info.m_Amount;
				
				infoLabel_vip.text = (CommonData.Instance.TranslatedString(5062032));
				infoLabel_vip_item.text = (CommonData.Instance.TranslatedString(8000018)) + " X " + info.m_Amount;
				break;
			}
		
			GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
			// Both slots are given the same texture object.
			pReward3.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = rewardTexture;
			pReward4.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = rewardTexture;
			break;
		}
		
		// Runs after every reward child exists, so the spawned children are moved to Default along
		// with the prefab.
		ChangeLayer(this.gameObject);
	}
	
	/// <summary>
	/// Reuses the two-slot prefab by moving the title, button, anchor and labels, shrinking the
	/// background to 400, and hiding the VIP labels. vipExtra only chooses the heading string:
	/// 5062032 when true, 5062031 otherwise.
	/// </summary>
	public void DailyMessageBox_Single(Game.Mail.Attachment info, bool vipExtra) {
		TweenScale.Begin(base.gameObject, 0.2f, Vector3.one);
		
		title.text = CommonData.Instance.TranslatedString(506019);
		
		BtnLabel.text = CommonData.Instance.TranslatedString(5000014);
		
		DailyMessageBox(BtnOk, "DailyMessage");
		
		titlePos.transform.localPosition = new Vector3(0.0f, 155.0f, 0.0f);
		BtnOk.transform.localPosition = new Vector3(0.0f, -100.0f, 0.0f);
		// The anchor must be moved before the reward child reads its position below; a child
		// spawned first would sit at the prefab's original spot.
		CardBtnPos.transform.localPosition = new Vector3(-135.0f, 0.0f, 0.0f);
		infoLabel.gameObject.transform.localPosition = new Vector3(-190.0f, 60.0f, 0.0f);
		infoLabel_item.gameObject.transform.localPosition = new Vector3(-80.0f, -20.0f, 0.0f);
		BackGround.height = 400;
		infoLabel_vip.gameObject.SetActive(false);
		infoLabel_vip_item.gameObject.SetActive(false);
		
		GameObject reward1 = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
		GameObject reward3 = Resources.Load("UILocal/Prefabs/reward") as GameObject;
		
		Texture rewardTexture = null;
		
		List<string> loadList = new List<string>();
		loadList.Add("Texture/Icon/ICON_friend");
		loadList.Add("Texture/Icon/ICON_money01");
		loadList.Add("UILocal/Texture/present_gold");
		
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadComplete);
		listener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(OnLoadError);
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadList, listener, false);
		
		switch (info.m_Type) {
		case (int)Game.AttachmentKind.None:
			break;
		case (int)Game.AttachmentKind.Card:
			{
				GameObject pReward1 = NGUITools.AddChild(base.gameObject, reward1);
				pReward1.name = "reward";
			   	
			   	Transform pRewardTransform = pReward1.transform;
			   	pRewardTransform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x,CardBtnPos.transform.localPosition.y,-610);
			   	
			   pReward1.transform.localScale = new Vector3(0.8f, 0.8f);
				CardButton cardButton = pReward1.GetComponent<CardButton>();

                    pReward1.transform.FindChild("LV_back").gameObject.SetActive(false);
                    pReward1.transform.FindChild("LV_Info").gameObject.SetActive(false);
				
				CardButton.Property property = new CardButton.Property();
				property.card = MainUIGeneral.GenerateDefaultCard(info.m_ID, false);
				property.sortType = SortType.Rank;
				property.isBottomShow = false;
				cardButton.ShowCardButton(property, false);
				GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
				cardButton.dontAddCardButtonEvent = true;
				// A single card slot still shows the VIP heading when the reward is the VIP extra.
				if (vipExtra == true) {
					infoLabel.text = (CommonData.Instance.TranslatedString(5062032));
				} else {
					infoLabel.text = (CommonData.Instance.TranslatedString(5062031));
				}
				infoLabel_item.text = MainUIGeneral.GenerateDefaultCard(info.m_ID, false).Info.Name + " X " + info.m_Amount;
			}
			break;
		default:
			GameObject pReward3 = NGUITools.AddChild(base.gameObject, reward3);
			pReward3.name = "reward";
			pReward3.transform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x, CardBtnPos.transform.localPosition.y, -610);
			pReward3.transform.localScale = new Vector3(0.8f, 0.8f);
			// The heading is set before the inner switch, so it is filled even when the type
			// matches none of the icon cases.
			if (vipExtra == true) {
				infoLabel.text = (CommonData.Instance.TranslatedString(5062032));
			} else {
				infoLabel.text = (CommonData.Instance.TranslatedString(5062031));
			}
			switch (info.m_Type) {
			case (int)Game.AttachmentKind.FriendshipValue:
				
				// The icon is chosen by loadList index, which matches the path order in which the
				// three textures were queued.
				rewardTexture = assetModel.GetAsset(loadList[0]) as Texture;
				infoLabel_item.text = (CommonData.Instance.TranslatedString(8000019)) + " X " + info.m_Amount;
				break;
			case (int)Game.AttachmentKind.SilverCoin:
				
				rewardTexture = assetModel.GetAsset(loadList[1]) as Texture;
				infoLabel_item.text = (CommonData.Instance.TranslatedString(8000017)) + " X " + info.m_Amount;
				break;
			case (int)Game.AttachmentKind.GoldCoin:
				
				rewardTexture = assetModel.GetAsset(loadList[2]) as Texture;
				infoLabel_item.text = (CommonData.Instance.TranslatedString(8000018)) + " X " + info.m_Amount;
				break;
			}
			GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
			// Only one slot exists in this layout, so only pReward3 gets the texture.
			pReward3.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = rewardTexture;
			break;
		}
		
		ChangeLayer(this.gameObject);
	}

	/// <summary>
	/// The second argument to AddCourseButton is always "DailyMessage", and courseNumber is passed
	/// as the third. The helpers then add a click message that targets OnBtnClicked on this object,
	/// an agree sound, and a double-click preventer.
	/// </summary>
	void DailyMessageBox(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddCourseButton(button, "DailyMessage", courseNumber);
		
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	//圖層變更
	void ChangeLayer(GameObject obj)
    {
        // Moves obj to the Default layer; the loop then copies that layer to the whole hierarchy.
        obj.layer = LayerMask.NameToLayer("Default");
        // Passing true includes inactive children, such as the hidden VIP labels. The returned
        // array also contains obj's own Transform.
        foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = obj.layer;
        }
    }
	
	void OnBtnClicked(GameObject src)
	{
		// Reverses the opening tween by shrinking the box to zero over 0.2s.
		TweenScale.Begin(base.gameObject, 0.2f, Vector3.zero);
		// The 0.25s delay is longer than the 0.2s tween, so the box is destroyed only after it has
		// fully shrunk.
		Invoke("Finish", 0.25f);
	}
	
	void Finish()
	{
		// The callback runs before Destroy, so the caller is notified while the popup still
		// exists; Unity removes the object at the end of the frame.
		if (OnBtnOk != null)
			OnBtnOk();
		Destroy(this.gameObject);
	}
}
