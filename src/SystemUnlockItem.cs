/*
 * Drives one row of the unlock list. Init reads the table row, dims the icon and hides Tip when
 * the level is too low, and hides Tip when the claim flag is already 1. A click scales the owning
 * UIDragMsgBox down and then opens a SystemUnlockInfoBox under it. When that box closes,
 * OnInfoBoxClose scales the list back up.
 */
using UnityEngine;
using Game;

public class SystemUnlockItem : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Title;
    public UILabel OpenLevel;
    public UIButton Btn;
    public GameObject Tip;
    
    private GameObject Parent;
    private GameObject Blur;

    private int InfoID;
    private UIDragMsgBox DBox;
    

    /// <summary>
    /// dBox provides the parent object, its Blur and the tween calls; infoID must be a key of
    /// SystemUnlockTable.Data.
    /// </summary>
    public void Init(UIDragMsgBox dBox, int infoID)
    {
        InfoID = infoID;
        Parent = dBox.gameObject;
        Blur = dBox.Blur;
        DBox = dBox;
        EventDelegate.Add(Btn.onClick, new EventDelegate.Callback(OnBtnClick));
        Icon.spriteName = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_IconName;
        Title.text = CommonData.Instance.TranslatedString(CommonData.Instance.SystemUnlockTable.Data[InfoID].m_TitleUIC);
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.SystemUnlockTable.Data[InfoID].m_OpenLevel)
        {
            // RGB 35/255 darkens the icon of a row that is still locked.
            Icon.color = new Color(35 / 255f, 35 / 255f, 35 / 255f);
            Tip.SetActive(false);
        }
        else if (GameApp.Instance.SelfData.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, infoID * 100 + 1) == 1)
            Tip.SetActive(false);

        // The <$t> placeholder in the text is replaced with the open level.
        OpenLevel.text = CommonData.Instance.TranslatedString(5066200).Replace("<$t>", CommonData.Instance.SystemUnlockTable.Data[InfoID].m_OpenLevel.ToString());
        MainUIGeneral.AddUIButtonSoundPlayer(gameObject, MainUIGeneral.SoundAgree);
    }

    private void OnBtnClick()
    {
        // ShowInfoBox is set as the box's tween callback right after the scale-down starts.
        DBox.MsgBoxTweenScale(false);
        DBox.MsgBoxTweenScaleCallBack = ShowInfoBox;
    }

    /// <summary>
    /// Passed to the info box as its close callback; clearing the field stops it pointing at
    /// ShowInfoBox.
    /// </summary>
    private void OnInfoBoxClose()
    {
        DBox.MsgBoxTweenScale(true);
        DBox.MsgBoxTweenScaleCallBack = null;
    }
    private void ShowInfoBox()
    {
        // The blur is hidden while the info box is open; the info box turns it back on when it
        // closes.
        Blur.SetActive(false);
        SystemUnlockInfoBox box = NGUITools.AddChild(Parent,Resources.Load("UILocal/Prefabs/SystemUnlockInfoBox") as GameObject).GetComponent<SystemUnlockInfoBox>();
        box.Init(InfoID,Blur,Tip,OnInfoBoxClose);
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemUnLockBox, UIButtonRecordTable.buttonName.enterSystemUnlockInfoBox);
    }
}
