/*
 * Builds one row of a star-reward list. ShowTreasure places the row by its index and fills the
 * title, progress and icon from the row's StarsRewadrTable entry. It sets up the claim button from
 * the star count and claim status, then fills three reward slots through RewardData. Card rewards
 * get a long-press handler that opens card details through OnCardButtonLongPress and
 * pushUICardInfoPage, which pass the card between them in tmpCard. A claim click raises
 * OnTreasureMessage with the values ShowTreasure stored, so ShowTreasure must run before any
 * click.
 */
using UnityEngine;
using System.Collections.Generic;
public class TreasureMessage : MonoBehaviour 
{
    public GameObject CardButton;
    public GameObject RewardOther;
    public UILabel TitleLable;
    public UITexture MainTexture;
   
    public GameObject[] Pos;
    public UILabel[] Info;
    public UILabel ProgressLabel;
    public GameObject OkButton;
    public GameObject BackButton;

    public GameObject BattleRoundObject;  
    public UISprite ProgressSprite;
    public UISprite clearSprite;
    public UILabel InfoLabel;
    public GameObject Check;

    private int DataId;
    private int   levelStar;
    private ABAssetModel assetModel = null;
    private int Positions;
    /// <summary>
    /// Subscribers receive the reward's table ID, the star count and row index given to
    /// ShowTreasure, the row's parent object and the row itself.
    /// </summary>
    public delegate void TreasureMessageCallBack(int ID,int Number, int pos, GameObject parent,GameObject obj);
    public TreasureMessageCallBack OnTreasureMessage;
    /// <summary>
    /// Indexed by the table entry's TextureName, so only values 0 to 3 are valid; any other value
    /// throws IndexOutOfRangeException in ShowTreasure.
    /// </summary>
    private readonly string[] textureID = {
      string.Empty, "starbox_1","starbox_2","starbox_3"
   };
   /// <summary>
   /// Passed to ABAssetModel as the load-complete callback in RewardData; it does nothing, so a
   /// finished load triggers no further work here.
   /// </summary>
   void onLoadComplete(int index)
    {
	
	}

	/// <summary>
	/// Passed to ABAssetModel as the load-error callback; the error is not reported or handled.
	/// </summary>
	void onLoadError(int index, string error)
	{
		
	}
    public void ShowTreasure(int ID, int Number, int prepos)
    {
        // Rows stack 120 units apart, moving down: prepos 0 gives y = 110, prepos 1 gives y = -10,
        // and prepos 2 gives y = -130.
        gameObject.transform.localPosition = new Vector3(4.5f, -120 * prepos + 110, 0);
        DataId = ID;
		levelStar = Number;
      
		Positions = prepos;
        TitleLable.text = CommonData.Instance.TranslatedString(CommonData.Instance.StarsRewadrTable.Data[ID].Tip);
		// Shows current stars over required stars, for example "7 / 10".
		ProgressLabel.text = levelStar+" / " +CommonData.Instance.StarsRewadrTable.Data[DataId].StarNumber.ToString();
		MainTexture.mainTexture = Resources.Load("Texture/Icon/" +textureID[CommonData.Instance.StarsRewadrTable.Data[ID].TextureName]) as Texture;
		
		InfoLabel.text = string.Format(MainUIGeneral.FormatString(506110), CommonData.Instance.StarsRewadrTable.Data[DataId].StarNumber.ToString());

		ProgressSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
		ProgressSprite.spriteName = "kf_title_p19";
		clearSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
		clearSprite.spriteName = "kf_title_p20";
        // SetupBtn reads DataId and levelStar, so it has to come after they are assigned above.
        SetupBtn(OkButton, "OkButton");

        // The three gift slots map to Pos and Info indexes 0, 1 and 2, so both arrays need at
        // least three entries.
        RewardData(CommonData.Instance.StarsRewadrTable.Data[ID].GiftNumber_1, 0,CommonData.Instance.StarsRewadrTable.Data[ID].GiftValue_1);
        RewardData(CommonData.Instance.StarsRewadrTable.Data[ID].GiftNumber_2, 1, CommonData.Instance.StarsRewadrTable.Data[ID].GiftValue_2);
        RewardData(CommonData.Instance.StarsRewadrTable.Data[ID].GiftNumber_3, 2, CommonData.Instance.StarsRewadrTable.Data[ID].GiftValue_3);
    }

    /// <summary>
    /// ID selects the reward kind, Number is the slot index into Pos and Info, and Value is the
    /// amount shown as "X" plus the value. Every call creates a new ABAssetModel, starts loading
    /// all three icon files and overwrites assetModel.
    /// </summary>
    void RewardData(int ID,int Number,int Value)
    {
        Texture texObj = null;
        List<string> FileList = new List<string>(); 

        FileList.Add("Texture/Icon/ICON_friend");
        FileList.Add("Texture/Icon/ICON_money01");
        FileList.Add("UILocal/Texture/present_gold");

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = onLoadComplete;
        listener.onLoadError = onLoadError;


        assetModel = new ABAssetModel();
        assetModel.InceptTask(FileList, listener, false);

        // IDs above 10 are treated as card IDs and everything else as item kinds. For example, 11
        // builds a card button and 3 builds a friend-point icon.
        if (ID > 10) //卡
        {
            GameObject go = NGUITools.AddChild(gameObject, this.CardButton);
            CardButton CardObj = go.GetComponent<CardButton>();
            // The card is re-parented to the slot, so a zero local position centres it on that
            // slot.
            CardObj.gameObject.transform.parent = Pos[Number].transform;
            CardObj.gameObject.transform.localPosition = Vector3.zero;
            CardObj.gameObject.transform.localScale = Vector3.one * 0.35f;

            CardButton.Property property = new CardButton.Property();
            property.card = MainUIGeneral.GenerateDefaultCard(ID, false);
            property.enableState = CardEnable.Normal;
            property.isUsing = false;
            property.sortType = SortType.Rank;
            property.isLockShow = false;
            CardObj.ShowCardButton(property, false);
            CardObj.EnableSurpassPoint(false);
            Info[Number].text = "X" + Value.ToString();
            // The card's own button event is turned off. Instead, UIButtonMessageEx sends a
            // release after a 0.5 s press to OnCardButtonLongPress on this row, and dragging
            // cancels the press.
            CardObj.dontAddCardButtonEvent = true;
            UIButtonMessageEx uibmex = go.AddComponent<UIButtonMessageEx>();
            MainUIGeneral.AddDoubleClickPreventer(go);
            uibmex.trigger = UIButtonMessageEx.Trigger.OnRelease;
            uibmex.cancelPressWhenDragging = true;
            uibmex.target = gameObject;
            uibmex.longPressDuration = 0.5f;
            uibmex.functionName = "OnCardButtonLongPress";
        }
        else //道具奖励
        {
            GameObject go = NGUITools.AddChild(gameObject, RewardOther);
            go.name = "reward";
            // The icon stays a child of the row and copies the slot's local position instead of
            // being re-parented to the slot.
            go.transform.localPosition = Pos[Number].transform.localPosition;
            go.gameObject.transform.localScale = Vector3.one * 0.35f;
            // IDs 0 and 1 share the FileList[1] icon. IDs 4 to 10 match no case, so texObj stays
            // null and the Info label is not changed.
            switch (ID)
            {
                case 0:
                case 1://钻石
                    texObj = assetModel.GetAsset(FileList[1]) as Texture;
                    Info[Number].text = "X" + Value.ToString();
                    break;
                case 2://金币
                    texObj = assetModel.GetAsset(FileList[2]) as Texture;
                    Info[Number].text = "X" + Value.ToString();
                    break;
                case 3://好友点
                    texObj = assetModel.GetAsset(FileList[0]) as Texture;
                    Info[Number].text = "X" + Value.ToString();
                    break;
            }
            // The RewardOther prefab needs a child named "CardTexture" with a UITexture; without
            // it this line throws a NullReferenceException.
            go.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = texObj;
        }

    }
    /// <summary>
    /// Set by OnCardButtonLongPress and read and then cleared by pushUICardInfoPage.
    /// </summary>
    private Game.Card tmpCard = null;
    private void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }
        // General cards open the full info page. Fragment, Item and Equipment cards open a detail
        // message box on BattleRoundObject's panel, with the introduction text from
        // CardAppearanceTable. Any other type shows nothing, but tmpCard is still cleared.
        if (tmpCard.Info.Type == Game.CardType.General)
        {
            UICardInfoPage cardinfopage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
            cardinfopage.DisplayCardInfoForEnemy(tmpCard, 0);
        }
        else if (tmpCard.Info.Type == Game.CardType.Fragment || tmpCard.Info.Type == Game.CardType.Item || tmpCard.Info.Type == Game.CardType.Equipment)
        {
            UIMessageBoxInfo messinfo = new UIMessageBoxInfo();
            messinfo.title = CommonData.Instance.TranslatedString(5110022);
            messinfo.infomation = tmpCard.Info.Name;
            string infostr = null;
            UIPanel Page = BattleRoundObject.GetComponent<BattleRoundPage>().PagePanel;
            infostr = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
            // The first action returns at once; the second calls backToGiftPage.
            UIMessageBox.ShowCardDetail(messinfo, Page, infostr, tmpCard.InfoID, new System.Action[]{() =>
            {
                return;
            }          
            ,
            ()=>
            {
               backToGiftPage();
            }});
        }
        tmpCard = null;
    }
    void backToGiftPage()//回到赠送page
    {
        
    }
    void OnCardButtonLongPress(GameObject go)
    {
        CardButton selectCard = go.GetComponent<CardButton>();
        if (selectCard.ButtonCard != null)
        {
            tmpCard = selectCard.ButtonCard;
            pushUICardInfoPage();
        }
    }

    void SetupBtn(GameObject button,string courseNumber)
	{
        if (button.GetComponentInChildren<UILabel>() != null)
        {

            // There are three outcomes. With enough stars and status 0, the check mark shows and
            // the button gets its label. With enough stars and any other status, the button is
            // hidden and clearSprite is shown. With too few stars (for example 5 of 10), the
            // button is hidden and ProgressSprite is shown.
            if (levelStar >= CommonData.Instance.StarsRewadrTable.Data[DataId].StarNumber)//星数足够
            {

                if (CommonData.Instance.StarsRewadrTable.Data[DataId].status == 0)//未领取
                {
                    Check.GetComponent<UISprite>().enabled = true;
                    button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5001250);
                  
                }
                else
                {
                     button.SetActive(false);
                     clearSprite.enabled = true;
                }
            }
            else
            {
                button.SetActive(false);
                ProgressSprite.enabled = true;
               
            }
        }

        if (button.GetComponent<UIButton>() != null)
        {
            UIButton ub = button.GetComponent<UIButton>();
            // Clearing first stops repeated SetupBtn calls from adding OnBtnClick more than once.
            ub.onClick.Clear();
            EventDelegate.Add(ub.onClick, OnBtnClick);
        }
        MainUIGeneral.AddCourseButton(button, "TreasureMessage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
        
	}
    private void OnBtnClick()
    {
        if (OnTreasureMessage != null)
        {
            // Passes the parent object, so the row must have a parent when clicked.
            OnTreasureMessage(DataId, levelStar, Positions, gameObject.transform.parent.gameObject, gameObject);
        }
    }

    private void DestoyObj()
    {
        Object.Destroy(gameObject);
    }
	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
