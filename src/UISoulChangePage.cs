/*
 * Builds a scrollable list of the player's General cards, where the player spends a stackable soul
 * item on the selected card's fragment progress. Start gathers and sorts the cards, then
 * InitCardItem fills one row per card with its name, stars, level, fragment progress bar and head
 * icon, which loads asynchronously through a shared asset model with retries. Each add click only
 * changes local counters and row text. The total added to a card is kept in PrevSoulTotalAddAmount
 * and sent to the server in one CardToFragment call when another card is picked or the page is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Game;


public class UISoulChangePage : MonoBehaviour {
    /// <summary>
    /// Static, so the delegate stored by SetCloseDelegate is shared by every instance of this page
    /// and outlives any one of them.
    /// </summary>
    private static Action Close;
    public ScrollPanel sPanel;
    public GameObject CloseButton;
    public UILabel SoulItemLabel;
    public GameObject[] Buttons;
    public GameObject SelectCharacterFirstPref;

    /// <summary>
    /// Both maps are keyed by card ID, which InitCardItem also uses as each row's GameObject name;
    /// click handlers look rows up by that name.
    /// </summary>
    private Dictionary<string, GameObject> ItemMap = new Dictionary<string, GameObject>();
    private Dictionary<string, UISoulChangeItem> SoulChangeItemMap = new Dictionary<string, UISoulChangeItem>();
    private List<Card> CardList;
    /// <summary>
    /// Public so a caller can preset it through ShowLevelUpPage before Start runs; if set, that
    /// card is put first in the list and preselected.
    /// </summary>
    public Card InfoCard;
    private bool HaveDefaultCard;
    /// <summary>
    /// SelectedCard is the highlighted row that add clicks apply to. PrevSelectedCard is the row
    /// that PrevSoulTotalAddAmount's pending, unsent total belongs to.
    /// </summary>
    private GameObject SelectedCard;
    private GameObject PrevSelectedCard;
    private UITexture cardIcon;
    private int PrevSoulTotalAddAmount;
    /// <summary>
    /// Local count of soul items still available on this page; it falls with each add click and is
    /// not reloaded until the page reopens.
    /// </summary>
    private int SoulItemAmount;

    //角色头像显示
    string nameTemp;
    /// <summary>
    /// _getError, _timeRetry and nameTemp are shared by every icon request on the page, so the
    /// retry budget is spread across all rows rather than kept per icon.
    /// </summary>
    private bool _getError;
    private string[] FrameSpriteName = new string[] {"k02_p7", "k02_p8", "k02_p9", "k02_p10", "k02_p11"};
    private Color[] nameColors = new Color[] { new Color(1, 1, 1), new Color(0, 230f / 255f, 0), new Color(0, 150f / 255f, 1), new Color(210f / 255f, 0, 1), new Color(250f / 255f, 1, 0), new Color(1, 180f / 255f, 0) };
    private string[] TypeSpriteName = new string[] { "k02_p19_1", "k02_p20_1", "k02_p21_1", "k02_p18_1" };
    private int _timeRetry = 3;
    private static ABAssetModel assetModel = new ABAssetModel();

    private GameObject goSelectCharacterFirst;


    // Use this for initialization
    void Start() {
        CardList = new List<Card>();

        // The page starts at 1% scale and tweens to full size over 0.2 seconds.
        gameObject.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);

        
        PlayerData data = GameApp.Instance.SelfData;
        foreach(KeyValuePair<string, Card> pair in data.CardAlbum){
            Card item = pair.Value;
            if(item.Info.Type == CardType.General)//所有同伴
            {
                String name = item.Info.Name;
                if (InfoCard == null)
                {
                    CardList.Add(item);
                }
                else if (item.InfoID != InfoCard.InfoID)//从角色详细页面传递过来，显示此角色的信息
                {
                    CardList.Add(item);
                }
            }
        }
        // 让此时面板显示出但是看不见
        sPanel.Panel.alpha = 0.01f;

        CardList.Sort(new System.Comparison<Card>(
            (Card x, Card y) => {
                return this.LevelGeneralSort(x, y);
            }
        ));
        if (InfoCard != null) {
            CardList.Insert(0, InfoCard);
            HaveDefaultCard = true;
        }
        else
        {
            HaveDefaultCard = false;
        }
        
        InitCardItem(CardList);
        Invoke("LateShowPanel", 0.1f);
        
        KeyBindButton clostButton = CloseButton.AddComponent<KeyBindButton>();
        // Binds the Escape key to the close button.
        clostButton.Initialize(gameObject, KeyCode.Escape);

        // The soul item count comes from the album entry whose InfoID is 810000; without that
        // entry the count is 0, which also disables both add buttons.
        Card soulItem = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == 810000);
        if (soulItem != null) {
            SoulItemAmount = soulItem.Amount;
        }
        else {
            SoulItemAmount = 0;
        }
        SetSoulItemLabel(SoulItemAmount);
    }

    private void LateShowPanel() {
        sPanel.Panel.alpha = 1f;
    }
    
    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// Refreshes the count label and both add buttons. At 0 both are disabled and dimmed to 60%
    /// alpha. Otherwise button 1's text gets min(amount, 10) in place of "&lt;$t&gt;", so 7 items
    /// shows 7 and 25 shows 10, matching what OnAddTenClick will spend.
    /// </summary>
    private void SetSoulItemLabel(int amount) {
        SoulItemLabel.text = amount.ToString();
        Buttons[0].transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066301);
        if (amount == 0) {
            Buttons[0].GetComponent<UIButton>().isEnabled = false;
            Buttons[1].GetComponent<UIButton>().isEnabled = false;
            Buttons[0].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 0.6f);
            Buttons[1].transform.FindChild("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 0.6f);
            Buttons[0].transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066304);
            Buttons[1].transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066304);
        }
        else if (amount < 10) {
            Buttons[1].transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066302).Replace("<$t>", amount.ToString());
        }
        else {
            Buttons[1].transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066302).Replace("<$t>", 10.ToString());
        }
    }

    /// <summary>
    /// Only has effect if called before Start, because Start reads InfoCard once to build the list.
    /// </summary>
    public void ShowLevelUpPage(Card cards) {
        InfoCard = cards;
    }

    /// <summary>
    /// Orders cards by level, then quality, then star, all descending. For levels 30 and 25, it
    /// returns 25 - 30 = -5, so the level 30 card sorts first. Ties on all three return 0.
    /// </summary>
    int LevelGeneralSort(Card x, Card y){
        if(x.Level == y.Level){
            if(x.Info.Quality == y.Info.Quality){
                if(x.Star == y.Star)
                    return 0;
                else{
                    return y.Star - x.Star;
                }
            }
            else{
                return y.Info.Quality - x.Info.Quality;
            }
        }
        else{
            return y.Level - x.Level;
        }
    }

    /// <summary>
    /// Asks the scroll panel for one row per card, then fills row i from CardList[i]. Row order
    /// therefore matches list order.
    /// </summary>
    void InitCardItem(List<Card> CardList) {
        GameObject prefab = Resources.Load("UILocal/Prefabs/SoulChangeItem") as GameObject;
        List<GameObject> list = sPanel.init(CardList.Count, prefab, UIScrollView.Movement.Vertical, true);                                  
        int i = 0;
        foreach(GameObject go in list){
            go.name = CardList[i].ID;
            // Dictionary.Add throws on a repeated key, so each card ID must appear only once in
            // the list.
            ItemMap.Add(go.name, go);
            if (!SoulChangeItemMap.ContainsKey(CardList[i].ID)) {
                SoulChangeItemMap.Add(CardList[i].ID, go.GetComponent<UISoulChangeItem>());
            }
                go.GetComponent<UISoulChangeItem>().Name.text = CardList[i].Info.Name;
                go.GetComponent<UISoulChangeItem>().Name.color = nameColors[CardList[i].Info.Quality];
                go.GetComponent<UISoulChangeItem>().RankBar.ShowNewRankBar(CardList[i].Star, GameApp.Instance.SelfData.WakeupStarLimit, 40);
                go.GetComponent<UISoulChangeItem>().Level.text = CommonData.Instance.TranslatedString(5000173) + CardList[i].Level.ToString();
            // HaveDefaultCard is cleared after the first row, so only row 0, the passed-in card,
            // starts checked and selected.
            if (HaveDefaultCard) {
                go.GetComponent<UISoulChangeItem>().Checked.SetActive(true);
                SelectedCard = go;
                PrevSelectedCard = go;
                HaveDefaultCard = false;
            }

            // Each row is tagged with its list index. When CourseManager.Step is non-empty, the
            // row's drag-scrolling is switched off.
            go.AddComponent<CourseButton>().catagory = "SoulChange";
            go.GetComponent<CourseButton>().number = i.ToString();
            if (CourseManager.Step != string.Empty)
            {
                go.GetComponent<UIDragScrollView>().enabled = false;
            }

            //===========处理碎片精华进度条显示=========
            int fragmentAmount = 0;
            int totalAmount = 0;
       
            // The fragment count is read by the FragmentID of the card's surpass data.
            fragmentAmount = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(CardList[i].Info.ID).FragmentID];
            // Below the star limit, the target is the fragment cost of the next star.
            if (CardList[i].Star < CommonData.Instance.GameSettings.StarLimit) {
                totalAmount = CommonData.Instance.GameSettings.SurpassFragment(CardList[i].Star + 1);
                go.GetComponent<UISoulChangeItem>().SoulPercentage.text = fragmentAmount.ToString() + "/" + totalAmount.ToString();
            }
            else {
                // A card counts as maxed when the wake-up limit doesn't exceed the star limit, or
                // the card has reached the wake-up limit. It then gets the mask and SoulMax
                // marker, and its text becomes "n/Max". OnAddOnceClick and OnAddTenClick check
                // that marker before parsing this text.
                if (GameApp.Instance.SelfData.WakeupStarLimit <= CommonData.Instance.GameSettings.StarLimit || CardList[i].Star >= GameApp.Instance.SelfData.WakeupStarLimit) {
                    SoulChangeItemMap[CardList[i].ID].Mask.GetComponent<UISprite>().enabled = true;
                    SoulChangeItemMap[CardList[i].ID].SoulMax.SetActive(true);
                    go.GetComponent<UISoulChangeItem>().SoulPercentage.text = fragmentAmount.ToString()+"/Max";
                    go.GetComponent<UISoulChangeItem>().SoulForeground.value = 1;
                }
                else {
                    // The wake-up row is keyed by the InfoID rounded down to a hundred plus the
                    // current wake-up level. For example, InfoID 123456 with Wakeup 3 gives 123400
                    // + 3 = 123403.
                    WakeupData data = CommonData.Instance.WakeupDataTable.GetWakeupData(CardList[i].InfoID / 100 * 100 + CardList[i].Wakeup);
                    totalAmount = data.Amount[0];
                    go.GetComponent<UISoulChangeItem>().SoulPercentage.text = fragmentAmount.ToString() + "/" + totalAmount.ToString();
                }
            }

            // The progress bar is clamped to at most 1. For example, 30 of 20 fragments gives 1.5,
            // which is shown as a full bar.
            float foreground = (float)fragmentAmount / totalAmount;
            if (foreground == 0) {
                go.GetComponent<UISoulChangeItem>().SoulForeground.value = 0f;
            }
            else if (foreground > 1) {
                go.GetComponent<UISoulChangeItem>().SoulForeground.value = 1f;
            }
            else {
                go.GetComponent<UISoulChangeItem>().SoulForeground.value = foreground;
            }
            
            // 显示头像
            go.GetComponent<UISoulChangeItem>().Frame.spriteName = FrameSpriteName[CardList[i].Info.Quality];
            go.GetComponent<UISoulChangeItem>().Background.spriteName = GameSettings.Instance.QualityBackground(CardList[i].Info.QualityValue);
            // Camp values 1 to 4 pick the four type sprites in order.
            go.GetComponent<UISoulChangeItem>().Type.spriteName = TypeSpriteName[CardList[i].Info.Camp - 1];
            // cardIcon is a single field, so it always points at the row whose icon was requested
            // most recently.
            cardIcon = go.GetComponent<UISoulChangeItem>().Icon;
            _GetCardIconAsset(CardList[i].Info.Appearance.HeadIcon);


            

            // Routes the row's button messages, such as the OnItemClick handler, to this page.
            UIButtonMessage[] btnMsgs = go.GetComponents<UIButtonMessage>();
            foreach (UIButtonMessage msg in btnMsgs)
            {
                msg.target = this.gameObject;
            }
            i++;
        }
    }


    /// <summary>
    /// Hides the icon until a load finishes, stores the full path in nameTemp for the retry and
    /// lookup in _LoadIconTextureComplete, and queues a single-path load on the static asset model.
    /// </summary>
    private void _GetCardIconAsset(string iconName)
    {
        if (cardIcon != null)
        {
            cardIcon.enabled = false;
        }

        string path = "Texture/Icon/";
        nameTemp = path + iconName;
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = this._LoadIconTextureComplete;
        listener.onLoadError = this._LoadIconTextureError;
        List<string> path2 = new List<string>();
        path2.Add(nameTemp);
        assetModel.InceptTask(path2, listener, false);
    }

    /// <summary>
    /// After an error, the next completion retries the load up to three times, counted by
    /// _timeRetry. _getError is cleared when a retry starts, so later good loads are not retried.
    /// </summary>
    private void _LoadIconTextureComplete(int index)
    {
        if (_getError && _timeRetry > 0)
        {
            _timeRetry--;
            _getError = false;
            _GetCardIconAsset(nameTemp.Substring("Texture/Icon/".Length));
            return;
        }
        _OnCardIconGet(assetModel.GetAsset(nameTemp));
    }

    /// <summary>
    /// A non-Texture asset becomes null, which clears the icon but still re-enables it.
    /// </summary>
    private void _OnCardIconGet(object asset)
    {
        Texture tex = asset as Texture;
        if (cardIcon != null)
        {
            cardIcon.mainTexture = tex;
            cardIcon.enabled = true;
        }
    }


    /// <summary>
    /// Only flags the failure; the retry itself starts from the next completion callback. Once the
    /// retry budget is used up, the icon is made visible again with whatever texture it already
    /// holds.
    /// </summary>
    private void _LoadIconTextureError(int index, string error)
    {
        _getError = true;
        Debug.LogWarning(nameTemp + "is Load error :" + error);
        //重试次数用完，就显示个默认
        if (_timeRetry <= 0 && cardIcon != null)
        {
            cardIcon.enabled = true;
        }
    }

    public void SetCloseDelegate(Action closeDelegate) {
        Close = closeDelegate;
    }

    /// <summary>
    /// IsClickBtn blocks repeated clicks while set. If a card has an unsent total, the page sends
    /// it and leaves only when the server reports success, with no closing tween. Otherwise it
    /// shrinks over 0.2 seconds and calls Leave at 0.22 seconds, after the tween ends.
    /// </summary>
    public void OnCloseClick() {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (PrevSelectedCard != null)
            {
                if (PrevSoulTotalAddAmount != 0)
                {
                    MessageHandler server = GameApp.Instance.MsgHandler;
                    server.CardToFragment(PrevSelectedCard.name, PrevSoulTotalAddAmount, (result, msg) =>
                    {
                        if (result)
                        {
                            //向服务器提交了数据才调,与OnAddTenClick 、OnAddOnceClick相配（在那里判断是否提交数据）
                            CourseManager.Instance.NextStepForSendMessage();
                            this.Leave();
                        }
                    });
                    // The pending total is cleared as soon as the request is sent, before any
                    // reply arrives.
                    PrevSoulTotalAddAmount = 0;
                }
                else
                {
                    TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
                    Invoke("Leave", 0.22f);
                }
               
                PrevSelectedCard = null;        
            }
            else
            {
                TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
                Invoke("Leave", 0.22f);
            }
           
        }
    }

    /// <summary>
    /// Runs the shared close delegate, if set, before destroying the page object.
    /// </summary>
    void Leave() {
        if (Close != null) {
            Close();
        }
      
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Moves the check mark to the clicked row. If the player switches away from a card with a
    /// pending total, that total is sent without a callback and the counter restarts at 0 for the
    /// new card.
    /// </summary>
    public void OnItemClick(GameObject src) {
        CourseManager.Instance.NextStepForSendMessage();
        if (src != SelectedCard) {
            Card item = GameApp.Instance.SelfData.CardAlbum[src.name];
            if (SelectedCard != null)
            {
                ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().Checked.SetActive(false);
            }
            ItemMap[src.name].GetComponent<UISoulChangeItem>().Checked.SetActive(true);
            SelectedCard = src;
        }
        if (PrevSelectedCard == null) {
            PrevSelectedCard = src;
        }
        else if (PrevSelectedCard != src) {
            if (PrevSoulTotalAddAmount != 0) {
                MessageHandler server = GameApp.Instance.MsgHandler;
                server.CardToFragment(PrevSelectedCard.name, PrevSoulTotalAddAmount, null);
                PrevSoulTotalAddAmount = 0;
            }
            PrevSelectedCard = src;
        }
        
    }

    /// <summary>
    /// Destroys any earlier tip first, so at most one tip exists.
    /// </summary>
    void ShowSelectCharacterFirst()
    {
        DestroyAllTips();
        goSelectCharacterFirst = NGUITools.AddChild(gameObject, SelectCharacterFirstPref);
    }

    void DestroyAllTips()
    {
        DestroyImmediate(goSelectCharacterFirst);
        goSelectCharacterFirst = null;
    }

    /// <summary>
    /// Spends one soul item on the selected card. It does nothing with no items or a maxed card,
    /// and shows the tip if no card is selected. The new progress comes from parsing the row's own
    /// "a/b" text: "8/20" becomes 9/20, and the bar is set to 0.45.
    /// </summary>
    public void OnAddOnceClick() {
        if (SoulItemAmount <= 0) {
            return;
        }
        if (SelectedCard == null)
        {
            ShowSelectCharacterFirst();
            return;
        }

        if (SelectedCard.transform.FindChild("SoulMax").gameObject.activeSelf) {
            return;
        }


        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect", Vector3.zero);
        GameObject jumpUpLabel = NGUITools.AddChild(SoulChangeItemMap[SelectedCard.name].JumpUpSoulPoint, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        jumpUpLabel.GetComponent<JumpUpLabel>().Label.text = "+1";
        PrevSoulTotalAddAmount++;
        SoulItemAmount--;
        SetSoulItemLabel(SoulItemAmount);
        int fragmentAmount = 0;
        int totalAmount = 0;
        string p = ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulPercentage.text;
        fragmentAmount = System.Convert.ToInt32(p.Substring(0, p.IndexOf("/")));
        totalAmount = System.Convert.ToInt32(p.Substring(p.IndexOf("/") + 1));
        fragmentAmount++;
        float foreground = (float)fragmentAmount / totalAmount;
        ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulPercentage.text = fragmentAmount.ToString() + "/" + totalAmount.ToString();
        if (foreground == 0) {
            ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulForeground.value = 0f;
        }
        else if (foreground > 1) {
            ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulForeground.value = 1f;
        }
        else {
            ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulForeground.value = foreground;
        }
    }

    /// <summary>
    /// Spends min(10, SoulItemAmount) items at once. With 7 left, amount is 7, the count drops to 0
    /// and SetSoulItemLabel disables both buttons. The same amount is added to the pending total
    /// and to the parsed progress text.
    /// </summary>
    public void OnAddTenClick() {
        if (SoulItemAmount <= 0) {
            return;
        }
        if (SelectedCard == null)
        {
            ShowSelectCharacterFirst();
            return;
        }
        if (SelectedCard.transform.FindChild("SoulMax").gameObject.activeSelf) {
            return;
        }
        int amount = 0;
        if (SoulItemAmount >= 10) {
            amount = 10;
            PrevSoulTotalAddAmount += 10;
            SoulItemAmount -= 10;
        }
        else {
            amount = SoulItemAmount;
            PrevSoulTotalAddAmount += SoulItemAmount;
            SoulItemAmount -= SoulItemAmount;
        }
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect", Vector3.zero);
        GameObject jumpUpLabel = NGUITools.AddChild(SoulChangeItemMap[SelectedCard.name].JumpUpSoulPoint, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        jumpUpLabel.GetComponent<JumpUpLabel>().Label.text = "+" + amount.ToString();
        SetSoulItemLabel(SoulItemAmount);
        int fragmentAmount = 0;
        int totalAmount = 0;
        string p = ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulPercentage.text;
        fragmentAmount = System.Convert.ToInt32(p.Substring(0, p.IndexOf("/")));
        totalAmount = System.Convert.ToInt32(p.Substring(p.IndexOf("/") + 1));
        // The same clamp as in InitCardItem applies, so going past the target shows a full bar
        // while the text still shows the real count, such as 25/20.
        fragmentAmount += amount;
        float foreground = (float)fragmentAmount / totalAmount;
        ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulPercentage.text = fragmentAmount.ToString() + "/" + totalAmount.ToString();
        if (foreground == 0) {
            ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulForeground.value = 0f;
        }
        else if (foreground > 1) {
            ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulForeground.value = 1f;
        }
        else {
            ItemMap[SelectedCard.name].GetComponent<UISoulChangeItem>().SoulForeground.value = foreground;
        }
    }
}
