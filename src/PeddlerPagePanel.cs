/*
 * Builds a shop page with three purchase slots and an Urged button, and routes each of them to
 * OnBtnClicked through SetupBtn. Start places the countdown value, registers the buttons, runs a
 * weighted draw over Type 1 shop entries and then caches the parent UIPanel that every dialog is
 * shown on. Clicking a slot checks bag space before showing a confirm dialog. Clicking Urged shows
 * a confirm dialog whose accept callback runs a weighted draw over Type 2 entries. Both draws
 * share RandomCount and keep separate running totals.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class PeddlerPagePanel:MonoBehaviour
{
	public GameObject btn_01;
	public GameObject btn_02;
    public GameObject btn_03;
    public GameObject Urged;

    public GameObject PedderPanel;

    public UILabel reciprocallabel;

    public UILabel reciprocalvalue;


    private UIPanel PagePanel;

    /// <summary>
    /// Running sums of Probabilit weights for Type 2 and Type 1 entries. Each draw adds to its own
    /// total and zeroes it only when an entry is picked.
    /// </summary>
    private int CoinTotle;
    private int SilveTotle;

    /// <summary>
    /// Remaining draw value shared by EnterPage and PushUrged. Each draw assigns it fresh before
    /// subtracting.
    /// </summary>
    private int RandomCount;

    /// <summary>
    /// SetButtom fills this in slot order: btn_01, btn_02, btn_03.
    /// </summary>
    private List<StoreIntegrateItem> storeIntegrateItem = new List<StoreIntegrateItem>();

	/// <summary>
	/// Read fresh on every access, so a capacity change applies to the next slot click.
	/// </summary>
	private int PlayerBagSize 
	{
		get {
			return GameApp.Instance.SelfData.CardCapacity;
		}
	}

    

    // Use this for initialization
    void Start ()
	{
        // Layout and button wiring run first and PagePanel is assigned last. This works because
        // PagePanel is only read when a click opens a dialog.
        Location();
		SetButtom();

        EnterPage();

        AddMakeItems();

        PagePanel = gameObject.transform.parent.GetComponent<UIPanel>();
    }
	
	// Update is called once per frame
	void Update ()
	{
       
	}

    /// <summary>
    /// Places the value label just right of the caption. x moves by the caption's widget width plus
    /// a 23 gap, and y is fixed at 83. With the caption at x 10 and 100 wide, the value lands at x
    /// 133.
    /// </summary>
    private void Location()
    {
        Vector3 LabelPos = reciprocallabel.transform.localPosition;
        LabelPos.x += NGUIMath.CalculateRelativeWidgetBounds(reciprocallabel.transform.parent, reciprocallabel.transform).size.x + 23;
        LabelPos.y = 83;

        reciprocalvalue.transform.localPosition = LabelPos;
    }

	/// <summary>
	/// OnBtnClicked recognises a slot by comparing the clicked object's parent to btn_0x. Each
	/// slot's BoxCollider must therefore sit on a direct child of the slot. Urged is registered
	/// itself and compared directly.
	/// </summary>
	private void SetButtom()
	{
		SetupBtn (btn_01.transform.GetComponentInChildren<BoxCollider> ().gameObject);
		SetupBtn (btn_02.transform.GetComponentInChildren<BoxCollider> ().gameObject);
        SetupBtn(btn_03.transform.GetComponentInChildren<BoxCollider>().gameObject);
        SetupBtn(Urged);

        storeIntegrateItem.Add(btn_01.GetComponent<StoreIntegrateItem>());
        storeIntegrateItem.Add(btn_02.GetComponent<StoreIntegrateItem>());
        storeIntegrateItem.Add(btn_03.GetComponent<StoreIntegrateItem>());
    }

    private void AddMakeItems()
    {
    }

	/// <summary>
	/// Dispatches on the object that received the click. Urged is tested first, then the collider
	/// object's parent for the three slots. Any other source does nothing.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
        //判断不同购买方案
        if(src == Urged)
        {
            // The dialog body joins three parts: a formatted line filled with 2, a translated
            // line, and a line filled with element 2 of MoreNumTable entry 100011. Only the accept
            // callback has work in it.
            UIMessageBox.Show(
                PagePanel,
                CommonData.Instance.TranslatedString(5000031),
                string.Format(MainUIGeneral.FormatString(8000004), 2) +
                    "\n\n" +
                    CommonData.Instance.TranslatedString(8000002) +
                    string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[2]),
                CommonData.Instance.TranslatedString(5000660),
                delegate
                {
                    // Accepting runs the Type 2 draw and then AddMakeItems, in that order.
                    PushUrged();
                    AddMakeItems();
                },
                CommonData.Instance.TranslatedString(5000661),
                delegate
                {
                }
            );

            Debug.Log("Urged");
        }
        else if(src.transform.parent.gameObject == btn_01)
        {
            Debug.Log("btn_01");

            //先检查背包还能不能装,再弹出确认窗口
            FreeShopCheck(src);
        }
        else if(src.transform.parent.gameObject == btn_02)
        {
            Debug.Log("btn_02");
            FreeShopCheck(src);
        }
        else if(src.transform.parent.gameObject == btn_03)
        {
            Debug.Log("btn_03");
            FreeShopCheck(src);
        }
        
	}

    /// <summary>
    /// Reads the Title and Price labels that sit beside the clicked object under the same slot. The
    /// confirm dialog appears only while the card album holds fewer cards than PlayerBagSize;
    /// otherwise the full-bag message box is shown.
    /// </summary>
    private void FreeShopCheck(GameObject obj)
    {
        var CardName = obj.transform.parent.FindChild("Title").GetComponent<UILabel>();
        var CardPrice = obj.transform.parent.FindChild("Price").GetComponent<UILabel>();

        // The check is strictly less than. With capacity 50, 49 cards allows the dialog and 50
        // shows the full message.
        if (MainUIGeneral.GetCardAlbumList().Count < PlayerBagSize)
        {
            // NGUI colour markup wraps the card name so it shows in red. The price caption and the
            // Price label text follow it.
            UIMessageBox.Show(
            PagePanel,
            CommonData.Instance.TranslatedString(5000031),
            CommonData.Instance.TranslatedString(8000006) + "[FF0000]" + CardName.text + "[-]" + "\n\n" + CommonData.Instance.TranslatedString(5000212) + CardPrice.text,
            CommonData.Instance.TranslatedString(5000660),
            delegate
            {
                
                // Clears the page stack down to index 0 before pushing MainPage, so the new page
                // sits directly on the root page.
                Main.Instance.PageManager.PopPagesTo(0);
                Main.Instance.PageManager.PushPage("MainPage");
            },
            CommonData.Instance.TranslatedString(5000661),
            delegate
            {
            }
        );
        }
        else
        {
            UIMessageBox.Show(PagePanel, 5020006, 5020007, 5000014);
        }
    }

    private void FreeShopAdd(GameObject obj)
    {
    }

	/// <summary>
	/// Each registered button gets three things: a click sound, a click message routed to this
	/// object's OnBtnClicked, and a double-click preventer.
	/// </summary>
	private void SetupBtn(GameObject button)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

    /// <summary>
    /// Weighted draw over silver (Type 1) entries. First the Probabilit weights are summed. Then
    /// RandomCount is taken in [1, SilveTotle] and each weight is subtracted until it reaches zero
    /// or below. With weights 3 and 5 the total is 8, draws 1 to 3 stop at the first entry and 4 to
    /// 8 at the second. Entries of other types subtract nothing, but the check still runs on them.
    /// </summary>
    private void EnterPage()
    {
        List<int> data = CommonData.Instance.FreeShopTable.FreeShopData;
        for (int i = 0; i < data.Count; i++)
        {
            if (CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Type == 1)//Type == 1银票
            {
                SilveTotle += CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Probabilit;
            }
        }

        if (SilveTotle != 0)
        {
            RandomCount = UnityEngine.Random.Range(1, SilveTotle + 1);

            for (int i = 0; i < data.Count; i++)
            {
                if (CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Type == 1)//Type == 1银票
                {
                    RandomCount -= CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Probabilit;
                }
                if(RandomCount <= 0)
                {
                    SilveTotle = 0;
                    return;
                }
            }
            
        }


    }

    /// <summary>
    /// Same weighted draw as EnterPage, but over Type 2 entries and using CoinTotle. With weights 2
    /// and 6 the total is 8. A draw of 3 leaves 1 after the first entry and -5 after the second,
    /// which stops the loop. Entries of other types subtract nothing but are still checked.
    /// </summary>
    private void PushUrged()
    {
        List<int> data = CommonData.Instance.FreeShopTable.FreeShopData;
        for (int i = 0; i < data.Count; i++)
        {
            if (CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Type == 2)//Type == 2金票
            {
                CoinTotle += CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Probabilit;
            }
        }

        if (CoinTotle != 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the + 1 makes CoinTotle
            // itself a possible draw.
            RandomCount = UnityEngine.Random.Range(1, CoinTotle + 1);

            for (int i = 0; i < data.Count; i++)
            {
                if (CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Type == 2)//Type == 2金票
                {
                    RandomCount -= CommonData.Instance.FreeShopTable.GetFreeShopData(data[i]).Probabilit;
                }
                if (RandomCount <= 0)
                {
                    // Zeroing the total before returning lets the next call start its sum from
                    // zero.
                    CoinTotle = 0;
                    return;
                }
            }

        }


    }

    void OnDestroy() { }
}
