/*
 * Displays a popup about a helper player: name, rank, the reward points for hiring them and the
 * player's total friendship, with OK and Cancel buttons. A caller first calls ShowAddFriendPage or
 * ShowPointResultPage to store the ContactInfo and callbacks and choose the button layout; Start
 * then fills the labels from that info, wires the buttons and scales the page in. A click scales
 * the page out through LeaveFunction with a leave handler that calls the stored OK or Cancel
 * callback with this page. Label texts come from translated strings read when the component is
 * created.
 */
using UnityEngine;
using Game;

public class BattleHelperPage : UIPageControl {

    /// <summary>
    /// Receives the page itself, so the caller can read HelperInfo from it.
    /// </summary>
    public delegate void HelperPageCallBack(BattleHelperPage page);

    //helper player's info
    private ContactInfo _helperInfo = null;
    public ContactInfo HelperInfo
    {
        get { return _helperInfo; }
    }
    //assist value already hire for the friend
    private int AlreadyHirePoint
    {
        // Always 0, so the reward shown for a helper already used today is 0.
        get { return 0; }
    }
    //player's total friendShip
    private int TotalFriendShip
    {
        get
        {
            return GameApp.Instance.SelfData.FriendshipValue;
        }
    }
    //helper player's card
    public GameObject cardBtnPref;

    //all notice words ---start
    public GameObject title;
    //ui
    public GameObject cardBtnPos;
    public GameObject playerName;
    public GameObject playerLV;
    public GameObject rewardPoint;
    public GameObject rewardValue;
    public GameObject totalPoint;
    public GameObject totalValue;
    public GameObject pageInfo;
    //Button
    public GameObject okBtn;
    public GameObject cancelBtn;
    //-- all words end

    public GameObject windows;

    /// <summary>
    /// Set by the Show...Page methods; ShowPointResultPage sets only the OK callback and leaves
    /// OnCancelFN as it was.
    /// </summary>
    private HelperPageCallBack OnOkFN = null;
    private HelperPageCallBack OnCancelFN = null;

    public AnimationClip pageIn;
    public AnimationClip pageOut;

    private string catagory = "BattleHelper";
    /// <summary>
    /// Course button names for okBtn and cancelBtn, registered under the BattleHelper category.
    /// </summary>
    private string[] names = new string[] { "OK", "Cancel" };

    /// <summary>
    /// These are field initializers, so every string is looked up once, when the component is
    /// created.
    /// </summary>
    private string titleAddStr = CommonData.Instance.TranslatedString(5000061);
    private string titleResultStr = CommonData.Instance.TranslatedString(5000065);
    private string rewardStr = CommonData.Instance.TranslatedString(5000062);
    private string totalStr = CommonData.Instance.TranslatedString(5000063);
    private string pageInfoStr = CommonData.Instance.TranslatedString(5000064);
    private string okBtnStr = CommonData.Instance.TranslatedString(5000014);
    private string cancelBtnStr = CommonData.Instance.TranslatedString(5000023);
    /// <summary>
    /// Ends in a space because the level number is appended; level 12 gives this prefix, a space,
    /// then 12.
    /// </summary>
    private string rkStr = CommonData.Instance.TranslatedString(5000071) + " ";

    private string pageInName = "PageIn";
    private string pageOutName = "PageOut";
    /// <summary>
    /// Passed as the duration to StartFunction and LeaveFunction; the scale tweens themselves last
    /// 0.2 s.
    /// </summary>
    private float animationDuration = 0.25f;
    
    /// <summary>
    /// Expects HelperInfo to be set by a Show...Page method before the first frame:
    /// ShowStringContent reads IsFriend without a null check, while the three fill-in calls below
    /// are skipped when it is null.
    /// </summary>
    void Start()
    {
        ShowStringContent();
        AddBtnMsgSender();
        InitializeLabelColor();
        AddMenuBtnSoundPlayer();
        if (HelperInfo != null)
        {
            ShowHelperInforation(HelperInfo);
            ShowRewardPointInfo(HelperInfo);
            ShowHelperCardButton(HelperInfo);
        }

        StartFunction(null, animationDuration);
    }

    /// <summary>
    /// Sets the fixed texts and clears name, level and values, which the later calls fill. Friends
    /// get the result title and an empty info line, others the add title and the info text.
    /// </summary>
    private void ShowStringContent()
    {
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            if (HelperInfo.IsFriend)
            {
                title.GetComponent<UILabel>().text = titleResultStr;
            }
            else
            {
                title.GetComponent<UILabel>().text = titleAddStr;
            }
        }

        if (playerName != null && playerName.GetComponent<UILabel>() != null)
        {
            playerName.GetComponent<UILabel>().text = string.Empty;
        }

        if (playerLV != null && playerLV.GetComponent<UILabel>() != null)
        {
            playerLV.GetComponent<UILabel>().text = string.Empty;
        }

        if (rewardPoint != null && rewardPoint.GetComponent<UILabel>() != null)
        {
            rewardPoint.GetComponent<UILabel>().text = rewardStr;
        }

        if (rewardValue != null && rewardValue.GetComponent<UILabel>() != null)
        {
            rewardValue.GetComponent<UILabel>().text = string.Empty;
        }

        if (totalPoint != null && totalPoint.GetComponent<UILabel>() != null)
        {
            totalPoint.GetComponent<UILabel>().text = totalStr;
        }

        if (totalValue != null && totalValue.GetComponent<UILabel>() != null)
        {
            totalValue.GetComponent<UILabel>().text = string.Empty;
        }

        if (pageInfo != null && pageInfo.GetComponent<UILabel>() != null)
        {
            if (HelperInfo.IsFriend)
            {
                pageInfo.GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                pageInfo.GetComponent<UILabel>().text = pageInfoStr;
            }
        }

        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().text = okBtnStr;
        }

        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            cancelBtn.GetComponentInChildren<UILabel>().text = cancelBtnStr;
        }
    }

    /// <summary>
    /// OK and Cancel send OnOkClick and OnCancelClick to this object and register as course buttons
    /// named OK and Cancel.
    /// </summary>
    private void AddBtnMsgSender()
    {
        if (okBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(okBtn, this.gameObject, "OnOkClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(okBtn, catagory, names[0]);
        }

        if (cancelBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(cancelBtn, this.gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[1]);
        }
    }

    private void InitializeLabelColor()
    {
        //no need to do anything
    }

    private void AddMenuBtnSoundPlayer()
    {
        if (okBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
        }

        if (cancelBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn, MainUIGeneral.SoundCancel);
        }
    }

    private void AddLabelEffect()
    {
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(title);
        }

        if (playerName != null && playerName.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(playerName);
        }

        if (playerLV != null && playerLV.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(playerLV);
        }

        if (rewardPoint != null && rewardPoint.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(rewardPoint);
        }

        if (rewardValue != null && rewardValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(rewardValue);
        }

        if (totalPoint != null && totalPoint.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(totalPoint);
        }

        if (totalValue != null && totalValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(totalValue);
        }

        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
        }

        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
        }
    }

    /// <summary>
    /// show a mix ok & cancel button
    /// </summary>
    public void ShowAddFriendPage(ContactInfo info, HelperPageCallBack okFN, HelperPageCallBack cancelFN)
    {
        // Must run before Start, since Start reads the stored info; both buttons keep their prefab
        // positions.
        _helperInfo = info;
        OnOkFN = okFN;
        OnCancelFN = cancelFN;

        EnableButtonsState(true);
    }

    /// <summary>
    /// show a ok button while ok button center
    /// </summary>
    public void ShowPointResultPage(ContactInfo info, HelperPageCallBack okFN)
    {
        // Cancel is hidden and OK moved to x = 0, and OnCancelFN keeps whatever it held.
        _helperInfo = info;
        OnOkFN = okFN;

        EnableButtonsState(false);
    }

    /// <summary>
    /// setup friend name and LV
    /// </summary>
    void ShowHelperInforation(ContactInfo helper)
    {
        if (playerName != null && playerName.GetComponent<UILabel>() != null)
        {
            playerName.GetComponent<UILabel>().text = helper.Name;
        }

        if (playerLV != null && playerLV.GetComponent<UILabel>() != null)
        {
            playerLV.GetComponent<UILabel>().text = rkStr + helper.Level.ToString();
        }
    }

    /// <summary>
    /// setup assist point and total friend ship
    /// </summary>
    void ShowRewardPointInfo(ContactInfo helper)
    {
        // The value is chosen in order: the friend reward for friends, the name-card reward
        // otherwise, then AlreadyHirePoint (0) if the helper's value was already got today. A
        // friend with friendReward 10 shows 10, or 0 when IsValueGotToday is set.
        int showValue;

        int friendReward = 0;
        int nameCardReward = 0;

        // Both are initialized to 0 because ref arguments must be assigned before the call.
        CommonData.Instance.GetAssitReward(ref friendReward,ref nameCardReward);


        if (helper.IsFriend)
        {
            showValue = friendReward;
        }
        else
        {
            showValue = nameCardReward;
        }

        if (helper.IsValueGotToday)
        {
            showValue = AlreadyHirePoint;
        }

        if (rewardValue != null && rewardValue.GetComponent<UILabel>() != null)
        {
            rewardValue.GetComponent<UILabel>().text = showValue.ToString();
        }

        if (totalValue != null && totalValue.GetComponent<UILabel>() != null)
        {
            totalValue.GetComponent<UILabel>().text = TotalFriendShip.ToString();
        }
    }

    /// <summary>
    /// true shows both buttons; false hides Cancel and centres OK horizontally, keeping its y and
    /// z.
    /// </summary>
    private void EnableButtonsState(bool enable)
    {
        if (enable)
        {
            NGUITools.SetActive(okBtn, true);
            NGUITools.SetActive(cancelBtn, true);
        }
        else
        {
            NGUITools.SetActive(okBtn, true);
            NGUITools.SetActive(cancelBtn, false);

            Vector3 pos = okBtn.transform.localPosition;
            pos.x = 0;
            okBtn.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Changes only the UIImageButton enabled state; the buttons stay visible.
    /// </summary>
    public void EnableAllButton(bool enable)
    {
        if(okBtn != null && okBtn.GetComponent<UIImageButton>() != null)
        {
            okBtn.GetComponent<UIImageButton>().isEnabled =  enable;
        }

        if(cancelBtn != null && cancelBtn.GetComponent<UIImageButton>() != null)
        {
            cancelBtn.GetComponent<UIImageButton>().isEnabled = enable;
        }
    }

    /// <summary>
    /// Nothing is created when cardBtnPref is null. cardBtnPos only supplies a local position,
    /// applied in windows' space with z set to -1, and the card is shown only if the prefab carries
    /// a CardButton.
    /// </summary>
    void ShowHelperCardButton(ContactInfo helper)
    {
        if (cardBtnPref != null)
        {
            GameObject cardBtn = NGUITools.AddChild(windows, cardBtnPref);
            Vector3 pos = cardBtnPos.transform.localPosition;
            pos.z = -1;
            cardBtn.transform.localPosition = pos;

            CardButton btnLogic = cardBtn.GetComponent<CardButton>();

            if (btnLogic != null)
            {
                btnLogic.ShowCardButton(helper.CardInfo);
            }
        }
    }

    /// <summary>
    ///  scale-in animation for this page
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        // Starts from zero scale at (0, 30, -50) and grows to full size in 0.2 s, then the base
        // page handling runs with the given callback.
        gameObject.transform.localPosition = new Vector3(0, 30, -50);
        gameObject.transform.localScale = Vector3.zero;
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);

        base.StartFunction(fn, durationTime);
    }
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        // Shrinks to zero over 0.2 s; fn, the OK or Cancel leave handler, is handed to the base
        // LeaveFunction.
        TweenScale.Begin(gameObject, 0.2f, Vector3.zero);

        base.LeaveFunction(fn, durationTime);
    }

    /// <summary>
    /// Runs as the leave handler after OK; the callback gets this page, not the UIPageAnimation
    /// argument.
    /// </summary>
    void OnOKLeaveFN(UIPageAnimation page)
    {
        if (OnOkFN != null)
        {
            OnOkFN(this);
        }
    }

    void OnCancelLeaveFN(UIPageAnimation page)
    {
        if (OnCancelFN != null)
        {
            OnCancelFN(this);
        }
    }

    /// <summary>
    /// Both click handlers only start the leave animation; the stored callback runs through the
    /// leave handler, not from here.
    /// </summary>
    void OnOkClick(GameObject go)
    {
        LeaveFunction(OnOKLeaveFN, animationDuration);
    }

    void OnCancelClick(GameObject go)
    {
        LeaveFunction(OnCancelLeaveFN, animationDuration);
    }
}
