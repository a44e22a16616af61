/*
 * Shows a popup for one shield card: its name, level, up to four stats, an exp bar, its skills
 * coloured by a combo count, and buttons to unload it, level it up or raise its star. Show builds
 * the box and calls Init with ids, while AddSelectShieldInfoBox builds it with the tween, blur and
 * close button turned off and leaves Init(Card, cb) to the caller. Init fills ShieldID and the
 * counts, then SetShieldInfo and UpdateShieldCardValue draw the card, and AddBtnDelegate, which
 * reads ShieldID and UpdateBagItem, must run after them. Button handlers either close the box
 * through the reverse tween and then run an outside callback, or open a ShieldInfoBox or an unload
 * confirm.
 */
using UnityEngine;
using System;
using Game;

public class SelectShieldInfoBox : MonoBehaviour
{
    public UILabel Title;

    public UILabel Name;
    public GameObject IconPos;
    public UILabel Lv;

    public UISprite[] sprite;
    public UILabel[] Value;

    public UILabel Exp;
    public UILabel Skill;


    public UIButton UnloadBtn;
    public UIButton UpBtn;
    public UIButton UpStarBtn;

    public UILabel UnloadBtnLabel;
    public UILabel UpBtnLabel;
    public UILabel UpStarBtnLabel;

    public UIButton CloseBtn;

    public TweenScale ts;
    public GameObject Blur;

    public UIPanel BarPanel;
    public UILabel BarLabel;

    public UIGrid BtnGrid;


    /// <summary>
    /// Holds the callback currently set on ts.onFinished; MsgBoxTweenScale and CloseMsgBox each
    /// replace it.
    /// </summary>
    private EventDelegate.Callback OntsFinishCB = null;
    /// <summary>
    /// Runs after the box destroys itself; the button handlers set it only when their matching
    /// public callback is assigned.
    /// </summary>
    private EventDelegate.Callback OnCloseBoxFinish = null;

    private string GeneralID = string.Empty;
    private string ShieldID = string.Empty;   
    /// <summary>
    /// Slot of this shield in the owner's ShieldList, or -1 when Init(Card) finds no slot.
    /// </summary>
    private int BtnIdx = -1;

    /// <summary>
    /// Parallel to valueUIC and to ValueArr in UpdateShieldCardValue, so index i holds the icon and
    /// format for the same stat.
    /// </summary>
    private string[] valueIconName = { "kf_k02_p17", "kf_k02_p19", "kf_k02_p18", "kf_k02_p20" };
    private int[] valueUIC = { 5000122, 5000123, 5000124, 5000125 };

    /// <summary>
    /// 進度條最大值跟最小值
    /// </summary>
    private int MaxBarValue = 300;
    /// <summary>
    /// The bar offset maps exp linearly from BarValue to MaxBarValue: exp 50 of 100 gives 0 + 0.5 *
    /// 300 = 150.
    /// </summary>
    private int BarValue = 0;

    /// <summary>
    /// Index 0 wraps the skill name and index 1 the description; each part is closed with "[-]".
    /// The disabled pair is used when the combo does not match.
    /// </summary>
    private string[] DisableColorStr = { "[003200]", "[696B69]" };
    private string[] EnableColorStr = { "[00FF00]", "[FFFFFF]" };

    public EventDelegate.Callback OnUnloadBtnClick;
    public EventDelegate.Callback OnUpBtnClick;
    public EventDelegate.Callback OnUpStarBtnClick;

    /// <summary>
    /// Set only by Init(Card, cb); when non-null it hides the unload button, is handed to
    /// ShieldInfoBox and runs after a successful unload.
    /// </summary>
    private EventDelegate.Callback UpdateBagItem;

    private CardButton InfoCard;
    /// <summary>
    /// Count of equipped shields on the same general that share this card's InfoID; compared with
    /// each skill's m_Combo.
    /// </summary>
    private int ShieldCount = 0;

    /// <summary>
    /// Loads a different prefab than Show and does not call Init, so the caller must call Init
    /// before the labels and buttons are filled.
    /// </summary>
    public static SelectShieldInfoBox AddSelectShieldInfoBox(GameObject parent)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCharacter);
        SelectShieldInfoBox info = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/BagSelectShieldInfoBox") as GameObject).GetComponent<SelectShieldInfoBox>();
        info.ts.enabled = false;
        info.Blur.SetActive(false);
        info.CloseBtn.gameObject.SetActive(false);
        return info;
    }

    public static SelectShieldInfoBox Show(GameObject parent, string generalID, string shieldID, int btnIdx,int count)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCharacter);
        SelectShieldInfoBox info = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SelectShieldInfoBox") as GameObject).GetComponent<SelectShieldInfoBox>();
        info.Init(generalID,shieldID,btnIdx,count);
        return info;
    }

    /// <summary>
    /// 外部呼叫
    /// </summary>
    /// <param name="generalID"></param>
    /// <param name="shieldID"></param>
    /// <param name="btnIdx"></param>
    public void Init(string generalID, string shieldID, int btnIdx, int count)
    {
        GeneralID = generalID;
        BtnIdx = btnIdx;
        ShieldID = shieldID;
        ShieldCount = count;
        SetShieldInfo(GameApp.Instance.SelfData.CardAlbum[ShieldID]);
        InitText();
        AddBtnDelegate();
    }

    public void Init(Game.Card shieldCard, EventDelegate.Callback cb = null)
    {
        // Derives BtnIdx and ShieldCount by scanning the owner's ShieldList. Example: list
        // ["12","0","15"] where 12 and 15 share an InfoID and the card is 15 gives ShieldCount 2
        // and BtnIdx 2. An empty OwnerID leaves 0 and -1.
        GeneralID = shieldCard.OwnerID;
        BtnIdx = -1;
        ShieldID = shieldCard.ID;

        ShieldCount = 0;
        if (GeneralID != string.Empty)
        {
            for (int i = 0; i < GameApp.Instance.SelfData.CardAlbum[GeneralID].ShieldList.Length; i++)
            {
                string tmpShiledID = GameApp.Instance.SelfData.CardAlbum[GeneralID].ShieldList[i];
                if (tmpShiledID == string.Empty || tmpShiledID == "0")
                    continue;

                Game.Card tmpShieldCard = GameApp.Instance.SelfData.CardAlbum[tmpShiledID];
                // The card itself is counted here when it is equipped.
                if (tmpShieldCard.InfoID == shieldCard.InfoID)
                    ++ShieldCount;

                if (tmpShiledID == shieldCard.ID)
                    BtnIdx = i;
            }
        }


        // Stored before AddBtnDelegate, which reads it to decide whether the unload button shows.
        UpdateBagItem = cb;
        SetShieldInfo(shieldCard);
        InitText();
        AddBtnDelegate();
    }



    private void InitText()
    {
        Title.text = CommonData.Instance.TranslatedString(5063616);
        UnloadBtnLabel.text = CommonData.Instance.TranslatedString(5063607);
        UpBtnLabel.text = CommonData.Instance.TranslatedString(5063605);
        UpStarBtnLabel.text = CommonData.Instance.TranslatedString(5063606);
    }


    private void AddBtnDelegate()
    {
        // Cleared first so that calling Init again does not stack a second handler on each button.
        CloseBtn.onClick.Clear();
        UnloadBtn.onClick.Clear();
        UpBtn.onClick.Clear();
        UpStarBtn.onClick.Clear();

        EventDelegate.Add(UnloadBtn.onClick, Unload);
        EventDelegate.Add(UpBtn.onClick, UpShield);
        EventDelegate.Add(UpStarBtn.onClick, UpStar);
        EventDelegate.Add(CloseBtn.onClick, CloseMsgBox);

        // Below MaxLv only level-up is enabled; at MaxLv the up label changes and star-up is
        // enabled, though the star check below can disable it again.
        if (GameApp.Instance.SelfData.CardAlbum[ShieldID].Level < CommonData.Instance.BGBasicTable.MaxLv)
        {
            UpBtn.isEnabled = true;
            UpStarBtn.isEnabled = false;
        }
        else
        {
            UpBtnLabel.text = CommonData.Instance.TranslatedString(5063617);
            UpStarBtn.isEnabled = true;
            UpBtn.isEnabled = false;
        }

        // The star cap is whichever of the two limits is reached first.
        if (GameApp.Instance.SelfData.CardAlbum[ShieldID].Star >= CommonData.Instance.BGBasicTable.MaxStar
            || GameApp.Instance.SelfData.CardAlbum[ShieldID].Star >= GameSettings.Instance.EquipStarLimit)
        {
            UpStarBtnLabel.text = CommonData.Instance.TranslatedString(5063618);
            UpStarBtn.isEnabled = false;
        }

        // Unload shows only for an equipped shield (non-empty OwnerID) and only when no bag
        // callback was given.
        if (UpdateBagItem == null)
            UnloadBtn.gameObject.SetActive(GameApp.Instance.SelfData.CardAlbum[ShieldID].OwnerID != string.Empty);
        else
            UnloadBtn.gameObject.SetActive(false);
            

        // Repositions after the unload button may have been hidden, so the remaining buttons close
        // the gap.
        BtnGrid.enabled = true;
        BtnGrid.Reposition();
    }

    private void SetShieldInfo(Card card)
    {
        // Shows level as a "+N" suffix with N = Level - 1: level 3 gives "+2", level 1 gives no
        // suffix.
        Name.text = card.Info.Name + (card.Level > 1 ? ("+" + (card.Level - 1).ToString()) : string.Empty);
        Lv.text = CommonData.Instance.TranslatedString(5000173) + card.Level.ToString();
        // The card icon is created once and reused on later calls.
        if (InfoCard == null)
        {
            InfoCard = NGUITools.AddChild(IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            InfoCard.dontAddCardButtonEvent = true;
        }
        InfoCard.ShowCardButton(card);

        ShieldID = card.ID;
        UpdateShieldCardValue(card);
    }

    private void UpdateShieldCardValue(Card card = null)
    {
        int[] ValueArr = new int[4] { 0, 0, 0, 0 };
        int valueCount = 0;
        int needExp = 0;

        if (card != null)
        {
            // Takes the first row for the card's star whose m_Lv equals its level. Each stat is
            // the card's percentage times the row value, truncated: HealthPoint 150 and m_HP 200
            // give 300. With no matching row, every stat and needExp stay 0.
            for (int i = 0; i < CommonData.Instance.BGBasicTable.Data[card.Star].Count; i++)
            {
                if (CommonData.Instance.BGBasicTable.Data[card.Star][i].m_Lv == card.Level)
                {
                    ValueArr[0] += (int)((float)card.HealthPoint / 100 * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_HP);
                    ValueArr[1] += (int)((float)card.IntPoint / 100 * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_MP);
                    ValueArr[2] += (int)((float)card.AttackValue / 100 * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_ATK);
                    ValueArr[3] += (int)((float)card.SKillPoint / 100 * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_Skill);

                    needExp = CommonData.Instance.BGBasicTable.Data[card.Star][i].m_NeedExp;

                    break;

                }
            }
        }

        // All icon slots and value labels are blanked before refilling.
        for (int i = 0; i < sprite.Length; i++)
            sprite[i].spriteName = string.Empty;
        for (int i = 0; i < Value.Length; i++)
            Value[i].text = string.Empty;

        // Nonzero stats are packed into the front slots in table order, so slot k holds the k-th
        // positive stat, not stat k. Slots past valueCount stay blank.
        for (int i = 0; i < 4; i++)
        {
            if (ValueArr[i] > 0)
            {
                sprite[valueCount].spriteName = valueIconName[i];
                Value[valueCount].text = string.Format(MainUIGeneral.FormatString(valueUIC[i]), ValueArr[i].ToString());
                valueCount += 1;
            }
        }

        // Bar offset scales exp against needExp between BarValue and MaxBarValue; the label shows
        // the raw "exp/need".
        int finalValue = (int)(BarValue + (card.Exp / (float)needExp) * (MaxBarValue - BarValue));
        BarPanel.clipOffset = new Vector2(finalValue, 0);
        BarLabel.text = card.Exp.ToString() + "/" + needExp.ToString();

        #region Skill ColorUpdate
        string prefix = string.Empty;
        string suffix = string.Empty;
        string sName = string.Empty;
        string sDesc = string.Empty;

        Skill.text = string.Empty;

        // One line per skill entry for the card's info ID, using the max-level name and tip. A
        // skill is coloured as enabled only when ShieldCount equals its m_Combo exactly, so combo
        // 2 lights only with exactly two matching shields.
        for (int i = 0; i < CommonData.Instance.BGSkillTable.Data[card.Info.ID].Count; ++i)
        {
            sName = CommonData.Instance.TranslatedString(CommonData.Instance.SkillLvTable.GetMaxLvInfo(CommonData.Instance.BGSkillTable.Data[card.Info.ID][i].m_SkillID).m_NameID);
            sDesc = CommonData.Instance.TranslatedSkillTip(CommonData.Instance.SkillLvTable.GetMaxLvInfo(CommonData.Instance.BGSkillTable.Data[card.Info.ID][i].m_SkillID));

            if (ShieldCount != CommonData.Instance.BGSkillTable.Data[card.Info.ID][i].m_Combo)
            {
                prefix = DisableColorStr[0];
                suffix = DisableColorStr[1];
            }
            else
            {
                prefix = EnableColorStr[0];
                suffix = EnableColorStr[1];
            }

            // Newline goes between entries, not before the first.
            if (i != 0)
                Skill.text += "\n";

            Skill.text += prefix + sName + ":[-]" + suffix + sDesc + "[-]";
        }

        #endregion

    }

    /// <summary>
    /// Three paths: close and run the outside callback, confirm an unload when tickets remain, or
    /// show a message when none remain.
    /// </summary>
    private void Unload()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ShieldPage, UIButtonRecordTable.buttonName.unloadShied, false);
        if (OnUnloadBtnClick != null)
        {
            // Deferred until the close tween finishes and SelfDestory runs.
            OnCloseBoxFinish = delegate() { OnUnloadBtnClick(); };
            CloseMsgBox();
        }
        else if (GameApp.Instance.SelfData.UnShieldTicket > 0)
        {
            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)), CommonData.Instance.TranslatedString(5063608).Replace("<$t>", GameApp.Instance.SelfData.UnShieldTicket.ToString()), MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)), delegate()
            {
                // The listener is set before the request is sent so the reply is handled; the bag
                // refresh runs only on a true result.
                GameApp.Instance.MsgHandler.Listener.OnUnloadGeneralShield = delegate(WebMsg msg)
                {
                    UnloadGeneralShield ugs = msg as UnloadGeneralShield;
                    if (ugs._result)
                    {
                        if (UpdateBagItem != null)
                            UpdateBagItem();

                    }
                };

                GameApp.Instance.MsgHandler.UnloadGeneralShield(GeneralID, ShieldID, BtnIdx);
            }, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000661)), delegate() { });
        }
        else
        {
            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)), MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063622)), MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)), delegate() { });
        }
    }

    /// <summary>
    /// With no outside callback, the Up box opens on the page panel and this box stays open beneath
    /// it.
    /// </summary>
    private void UpShield()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ShieldPage, UIButtonRecordTable.buttonName.enterUpShieldBox, false);
        if (OnUpBtnClick != null)
        {
            OnCloseBoxFinish = delegate() { OnUpBtnClick(); };
            CloseMsgBox();
        }
        else
        {
            ShieldInfoBox.Show(Main.Instance.topFrame.PagePanel.gameObject, ShieldInfoBox.Type.Up, GeneralID, ShieldID, BtnIdx, UpdateBagItem);
        }
    }

    /// <summary>
    /// Same flow as UpShield, but opens ShieldInfoBox in UpStar mode.
    /// </summary>
    private void UpStar()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ShieldPage, UIButtonRecordTable.buttonName.enterUpStarShieldBox, false);
        if (OnUpStarBtnClick != null)
        {
            OnCloseBoxFinish = delegate() { OnUpStarBtnClick(); };
            CloseMsgBox();
        }
        else
        {
            ShieldInfoBox.Show(Main.Instance.topFrame.PagePanel.gameObject, ShieldInfoBox.Type.UpStar, GeneralID, ShieldID, BtnIdx, UpdateBagItem);
        }
    }


    /// <summary>
    /// Plays the open (forward) or close (reverse) tween without destroying the box.
    /// EventDelegate.Set replaces any earlier finish callback, including the one set by
    /// CloseMsgBox.
    /// </summary>
    public void MsgBoxTweenScale(bool b)
    {
        OntsFinishCB = new EventDelegate.Callback(OnMsgTSCB);
        EventDelegate.Set(ts.onFinished, OntsFinishCB);

        if (b)
            ts.PlayForward();
        else
            ts.PlayReverse();
    }



    /// <summary>
    /// Reverse tween first, destruction on its finish, so the box animates out before it is
    /// removed.
    /// </summary>
    private void CloseMsgBox()
    {
        OntsFinishCB = new EventDelegate.Callback(SelfDestory);
        EventDelegate.Set(ts.onFinished, OntsFinishCB);
        ts.PlayReverse();
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the callback still runs on a live
    /// object.
    /// </summary>
    private void SelfDestory()
    {
        GameObject.Destroy(gameObject);
        if (OnCloseBoxFinish != null)
            OnCloseBoxFinish();
    }

    /// <summary>
    /// Finish handler for MsgBoxTweenScale; it only clears the stored callback.
    /// </summary>
    private void OnMsgTSCB()
    {
        OntsFinishCB = null;
    }


}
