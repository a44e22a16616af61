/*
 * Static helpers shared by the NGUI screens. One group attaches input components to buttons, each
 * removing any existing instance first; SetupBtn chains several of these into one call. Other
 * members read the player's card album and card groups from GameApp.Instance.SelfData, or create a
 * default card from its info table. The rest hold fixed label effects, colors and UI sound paths,
 * turn "<$t>" placeholder text into string.Format patterns, total the skill bonuses that apply to
 * a card, show a tip label, and set layers over a whole hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class MainUIGeneral
{
    /// <summary>
    /// Any UIButtonMessage already on the button is destroyed before the new one is added. Because
    /// GameObject.Destroy takes effect at the end of the frame, both instances exist until then,
    /// and GetComponent in the same frame can still return the old one.
    /// </summary>
    public static GameObject AddUIButtonMessage(GameObject button, GameObject msgTarget, string functionName,
                                                UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
    {
        UIButtonMessage umsg = button.GetComponent<UIButtonMessage>();
        if (umsg != null)
        {
            GameObject.Destroy(umsg);
        }
        umsg = button.AddComponent<UIButtonMessage>();
        umsg.trigger = trigger;
        umsg.target = msgTarget;
        umsg.functionName = functionName;
        return button;
    }

    /// <summary>
    /// Same replace-then-configure pattern as AddUIButtonMessage. It also stores userData on the
    /// new UIButtonMessageEx.
    /// </summary>
    public static GameObject AddUIButtonMessageEx(GameObject button, GameObject msgTarget, string functionName,
                                                  UIButtonMessageEx.Trigger trigger = UIButtonMessageEx.Trigger.OnClick,
                                                  object userData = null)
    {
        UIButtonMessageEx umsg = button.GetComponent<UIButtonMessageEx>();
        if (umsg != null)
        {
            GameObject.Destroy(umsg);
        }
        umsg = button.AddComponent<UIButtonMessageEx>();
        umsg.target = msgTarget;
        umsg.functionName = functionName;
        umsg.trigger = trigger;
        umsg.userData = userData;
        return button;
    }

    /// <summary>
    /// Unlike its sibling helpers, this returns the new component rather than the button.
    /// </summary>
    public static DoubleClickPreventer AddDoubleClickPreventer(GameObject button)
    {
        DoubleClickPreventer p = button.GetComponent<DoubleClickPreventer>();
        if (p != null)
        {
            GameObject.Destroy(p);
        }
        p = button.AddComponent<DoubleClickPreventer>();
        return p;
    }

    public static GameObject AddCourseButton(GameObject button, string catagory, string number)
    {
        CourseButton cb = button.GetComponent<CourseButton>();
        if (cb != null)
        {
            GameObject.Destroy(cb);
        }
        cb = button.AddComponent<CourseButton>();
        cb.catagory = catagory;
        cb.number = number;
        return button;
    }

    /// <summary>
    /// Removes both UIButtonSound and any earlier UIButtonSoundPlayer, so a click plays only the
    /// clip set here. clipName is one of the Sound paths below.
    /// </summary>
    public static GameObject AddUIButtonSoundPlayer(GameObject button, string clipName)
    {
        UIButtonSound s = button.GetComponent<UIButtonSound>();
        if (s != null)
        {
            GameObject.Destroy(s);
        }
        UIButtonSoundPlayer p = button.GetComponent<UIButtonSoundPlayer>();
        if (p != null)
        {
            GameObject.Destroy(p);
        }
        p = button.AddComponent<UIButtonSoundPlayer>();
        p.trigger = UIButtonSoundPlayer.Trigger.OnClick;
        p.clipName = clipName;
        return button;
    }

    /// <summary>
    /// The label is only rewritten when the button itself is active and text is non-null. A null
    /// text keeps the current caption. The click, sound and double-click setup in the other
    /// overload runs in every case.
    /// </summary>
    public static GameObject SetupBtn(GameObject button, EventDelegate.Callback cb, string text)
    {
        if (button.activeSelf)
        {
            UILabel labelObj = button.GetComponentInChildren<UILabel>();
            if ((null != labelObj) && (null != text))
            {
                labelObj.text = text;
            }
        }
        GameObject go = SetupBtn(button, cb);
        return go;
    }

    public static GameObject SetupBtn(GameObject button, EventDelegate.Callback cb)
    {
        // A UIButton is added only when missing. This keeps any existing button settings; only its
        // onClick list is rebuilt below.
        if (button.GetComponent<UIButton>() == null)
        {
            button.AddComponent<UIButton>();
        }
        UIButton btn = button.GetComponent<UIButton>();
        // Clearing onClick first means calling SetupBtn again replaces the callback rather than
        // adding a second one. The sound player and double-click preventer are replaced the same
        // way by their helpers.
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, cb);
        AddUIButtonSoundPlayer(button, SoundAgree);
        AddDoubleClickPreventer(button);
        return button;
    }

    /// <summary>
    /// Scans a fresh copy of the album without breaking out of the loop, so if several cards share
    /// the ID, the last one in the album's enumeration order is returned. Returns null when none
    /// matches.
    /// </summary>
    public static Card GetCardbyID(string id)
    {
        Card myCard = null;
        List<Card> myCardList = GetCardAlbumList();
        for (int i = 0; i < myCardList.Count; i++)
        {
            if (id == myCardList[i].ID)
            {
                myCard = myCardList[i];
            }
        }
        return myCard;
    }

    /// <summary>
    /// Returns a new list filled from the CardAlbum dictionary's values. Callers can reorder or
    /// trim it without changing the album, but the Card objects are the same instances.
    /// </summary>
    public static List<Card> GetCardAlbumList()
    {
        List<Card> cardlist = new List<Card>();
        cardlist.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        return cardlist;
    }

    /// <summary>
    /// The result mirrors CardGroupList slot by slot: groupList[i][j] belongs to
    /// CardGroupList[i][j]. An empty ID becomes a null entry so later slots keep their positions.
    /// Other IDs get whatever FindCard returns.
    /// </summary>
    public static List<List<Card>> GetGroupCardList()
    {
        List<List<Card>> groupList = new List<List<Card>>();
        List<List<string>> cardGroupIDList = GameApp.Instance.SelfData.CardGroupList;
        for (int i = 0; i < cardGroupIDList.Count; i++)
        {
            groupList.Add(new List<Card>());
            for (int j = 0; j < cardGroupIDList[i].Count; j++)
            {
                if (cardGroupIDList[i][j] == string.Empty)
                {
                    groupList[i].Add(null);
                    continue;
                }
                Card c = GameApp.Instance.SelfData.FindCard(cardGroupIDList[i][j]);
                groupList[i].Add(c);
            }
        }
        return groupList;
    }

    /// <summary>
    /// Returns null when the card info is missing. The error is logged only for IDs of 0 or more,
    /// so negative IDs return null silently. The card gets level 1, or the info's MaxLevel when
    /// maxLevel is true, and ID "-1".
    /// </summary>
    public static Card GenerateDefaultCard(int cardID, bool maxLevel = false)
    {
        CardInfo ci = CommonData.Instance.FindCardInfo(cardID);
        if (ci == null)
        {
            if (cardID >= 0) Debug.LogError(string.Format("MainUIGeneral.GenerateDefaultCard: cardInfo not found, id = {0}", cardID));
            return null;
        }
        Card card = new Card();
        card.Info = ci;
        card.Level = maxLevel ? card.Info.MaxLevel : 1;
        // Every skill level is cleared, then only the first skill is set to level 1. This needs
        // SkillLevelList to have at least one entry, or index 0 throws.
        for (int i = 0; i < card.SkillLevelList.Length; i++)
        {
            card.SkillLevelList[i] = 0;
        }
        card.SkillLevelList[0] = 1;
        card.ID = "-1";
        return card;
    }

    #region Color Scheme

    /// <summary>
    /// Each of the three label-effect helpers does nothing when the object is null or has no
    /// UILabel. This one gives a 1-pixel dark grey shadow.
    /// </summary>
    public static void AddNomalContentOutline(GameObject labelObj)
    {
        if (labelObj != null && labelObj.GetComponent<UILabel>() != null)
        {
            labelObj.GetComponent<UILabel>().effectStyle = UILabel.Effect.Shadow;
            labelObj.GetComponent<UILabel>().effectColor = new Color(0.19607843f, 0.19607843f, 0.19607843f, 1f);
            labelObj.GetComponent<UILabel>().effectDistance = new Vector2(1f, 1f);
        }
    }

    public static void AddCardBtnContentOutline(GameObject labelObj)
    {
        if (labelObj != null && labelObj.GetComponent<UILabel>() != null)
        {
            labelObj.GetComponent<UILabel>().effectStyle = UILabel.Effect.Outline;
            labelObj.GetComponent<UILabel>().effectColor = Color.black;
            labelObj.GetComponent<UILabel>().effectDistance = new Vector2(1f, 1f);
        }
    }

    /// <summary>
    /// Same as AddCardBtnContentOutline, but with a 2-pixel outline instead of 1.
    /// </summary>
    public static void AddCardBtnUsingContentOutline(GameObject labelObj)
    {
        if (labelObj != null && labelObj.GetComponent<UILabel>() != null)
        {
            labelObj.GetComponent<UILabel>().effectStyle = UILabel.Effect.Outline;
            labelObj.GetComponent<UILabel>().effectColor = Color.black;
            labelObj.GetComponent<UILabel>().effectDistance = new Vector2(2f, 2f);
        }
    }

    /// <summary>
    /// Each color property builds a new Color on every read. ContentColor, ContentTitleColor,
    /// TitleColor and NormalBtnColor use the same value but are separate, so changing one does not
    /// change the others.
    /// </summary>
    public static Color ContentColor
    {
        get
        {
            Color contentColor = new Color(0.15686275f, 0.11372549f, 0.07058824f);
            return contentColor;
        }
    }

    public static Color ContentTitleColor
    {
        get
        {
            Color contentColor = new Color(0.15686275f, 0.11372549f, 0.07058824f);
            return contentColor;
        }
    }

    public static Color SkillInfoColor
    {
        get
        {
            Color contentColor = new Color(0.49019608f, 1.0705882f, 0.95686275f);
            return contentColor;
        }
    }

    public static Color TitleColor
    {
        get
        {
            Color contentColor = new Color(0.15686275f, 0.11372549f, 0.07058824f);
            return contentColor;
        }
    }

    public static Color SubTitleColor
    {
        get
        {
            Color contentColor = new Color(0.9254902f, 0.8235294f, 0.15294118f);
            return contentColor;
        }
    }

    public static Color WarningColor
    {
        get
        {
            Color contentColor = new Color(0.99607843f, 0.003921569f, 0.011764706f);
            return contentColor;
        }
    }

    public static Color ValueableColor
    {
        get
        {
            Color contentColor = new Color(1f, 1f, 1f);
            return contentColor;
        }
    }

    public static Color RemoveColor
    {
        get
        {
            Color contentColor = new Color(0.99215686f, 0.99215686f, 2.75f);
            return contentColor;
        }
    }

    public static Color ButtonColor
    {
        get
        {
            Color contentColor = new Color(0.63529414f, 0.95686275f, 0.99607843f);
            return contentColor;
        }
    }

    public static Color NormalBtnColor
    {
        get
        {
            Color color = new Color(0.15686275f, 0.11372549f, 0.07058824f);
            return color;
        }
    }

    public static Color RewardInfoColor
    {
        get
        {
            Color contentColor = new Color(1f, 1f, 1f);
            return contentColor;
        }
    }

    public static Color InputInfoColor
    {
        get
        {
            Color contentColor = new Color(0.99215686f, 0.94509804f, 0.5372549f);
            return contentColor;
        }
    }

    public static Color InputConfirmColor
    {
        get
        {
            Color contentColor = new Color(0.5529412f, 0.5529412f, 0.5529412f);
            return contentColor;
        }
    }

    public static Color UsingLabelColor
    {
        get
        {
            Color contentColor = new Color(1f, 1f, 0f);
            return contentColor;
        }
    }

    #endregion

    #region Sound

    /// <summary>
    /// These paths are passed to AddUIButtonSoundPlayer as clip names. SetupBtn always uses
    /// SoundAgree.
    /// </summary>
    public static string SoundCharacter
    {
        get { return "Sound/UI/UI_character"; }
    }

    public static string SoundAgree
    {
        get { return "Sound/UI/UI_agree"; }
    }

    public static string SoundCancel
    {
        get { return "Sound/UI/UI_cancel"; }
    }

    public static string SoundQuest
    {
        get { return "Sound/UI/UI_quest"; }
    }

    public static string SoundGear
    {
        get { return "Sound/UI/UI_gear"; }
    }

    public static string SoundSgear
    {
        get { return "Sound/UI/UI_sgear"; }
    }

    #endregion

    /// <summary>
    /// Turns each "&lt;$t&gt;" into a numbered placeholder and each "&lt;br&gt;" into a newline.
    /// For example, "Deal &lt;$t&gt; to &lt;$t&gt;&lt;br&gt;now" becomes "Deal {0} to {1}\nnow",
    /// ready for string.Format.
    /// </summary>
    public static string FormatString(int i)
    {
        string str = CommonData.Instance.TranslatedString(i);
        // StringSplitOptions.None keeps empty pieces. This means adjacent or trailing markers
        // still get their own numbers, and subString[0] always exists even for an empty string.
        string[] subString = str.Split(new string[] {"<$t>"}, System.StringSplitOptions.None);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(subString[0]);
        for (int k = 1; k < subString.Length; k++)
        {
            sb.Append('{');
            sb.Append(k - 1);
            sb.Append('}');
            sb.Append(subString[k]);
        }
        return sb.ToString().Replace("<br>", "\n");
    }

    /// <summary>
    /// Same conversion as FormatString(int), but the source text comes from TranslatedLocalString.
    /// </summary>
    public static string FormatStringL(int i)
    {
        string str = CommonData.Instance.TranslatedLocalString(i);
        string[] subString = str.Split(new string[] {"<$t>"}, System.StringSplitOptions.None);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(subString[0]);
        for (int k = 1; k < subString.Length; k++)
        {
            sb.Append('{');
            sb.Append(k - 1);
            sb.Append('}');
            sb.Append(subString[k]);
        }
        return sb.ToString().Replace("<br>", "\n");
    }

    /// <summary>
    /// Same conversion on a string the caller supplies. A null str throws at Split.
    /// </summary>
    public static string FormatString(string str)
    {
        string[] subString = str.Split(new string[] {"<$t>"}, System.StringSplitOptions.None);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(subString[0]);
        for (int k = 1; k < subString.Length; k++)
        {
            sb.Append('{');
            sb.Append(k - 1);
            sb.Append('}');
            sb.Append(subString[k]);
        }
        return sb.ToString().Replace("<br>", "\n");
    }

    /// <summary>
    /// Gathers every SkillLvInfo that can affect targetCard: team cards other than the target
    /// (matched by ID), then the target's own skills, each group card's eight equipment slots, its
    /// totem, and the player's masteries for its camp. Each is then run through
    /// CaculateSkillUpdrade with AllPass and added to one CardDataUpgrade. A null target returns an
    /// empty result after a warning.
    /// </summary>
    public static CardDataUpgrade CaculateGroupCardUpgrade_1(Card targetCard, List<Card> group, List<Card> team = null)
    {
        CardDataUpgrade influence = new CardDataUpgrade();
        List<SkillLvInfo> slist = new List<SkillLvInfo>();
        if (targetCard == null)
        {
            Debug.LogWarning("Caculate Group Card Upgrade has null target card!!");
            return influence;
        }

        if (team != null)
        {
            for (int i = 0; i < team.Count; i++)
            {
                // The check skips empty team slots and the target itself, matched by ID, so team
                // entries call GetInfluenceSkillList with true and only the target's own call uses
                // false.
                if (team[i] == null || team[i].ID == targetCard.ID) continue;

                slist.AddRange(team[i].GetInfluenceSkillList(true));
            }
        }

        slist.AddRange(targetCard.GetInfluenceSkillList(false));

        if (group != null)
        {
            for (int i = 0; i < group.Count; i++)
            {
                // Null group entries are skipped, but i still advances. Each card therefore passes
                // its real slot index to GetEquipSkillLevelInfo.
                if (group[i] == null) continue;

                // Queries a fixed eight slot indices, 0–7, per group card and adds every returned
                // info to slist.
                for (int j = 0; j < 8; j++)
                {
                    SkillLvInfo info = group[i].GetEquipSkillLevelInfo(j, targetCard.BaseInfoID, i);
                    slist.Add(info);
                }
            }
        }

        //add totem skills
        slist.Add(targetCard.GetTotemSkillLevelInfo());

        //add mastery skills
        foreach (SkillLvInfo info in GameApp.Instance.SelfData.getMasteriesSkillInfluence(targetCard.Info.Camp))
        {
            slist.Add(info);
        }

        foreach (SkillLvInfo info in slist)
        {
            influence.Add(targetCard.CaculateSkillUpdrade(info, SkillLvInfo.CoditionType.AllPass));
        }

        return influence;
    }

    /// <summary>
    /// Loads and instantiates the AllTipLabel prefab under the panel on every call, so repeated
    /// tips create separate objects. The prefab root must carry AllTip.
    /// </summary>
    public static void ShowTip(UIPanel parentPanel, string info)
    {
        GameObject tipGO =
                NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        tipGO.GetComponent<AllTip>().ShowTip(info);
    }

    public static void ShowTip(UIPanel parentPanel, int textID)
    {
        GameObject tipGO =
                NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        string info = CommonData.Instance.TranslatedString(textID);
        tipGO.GetComponent<AllTip>().ShowTip(info);
    }

    /// <summary>
    /// GetComponentsInChildren with true includes inactive objects and obj itself, so the whole
    /// hierarchy ends up on the layer.
    /// </summary>
    public static void SetLayerOnAll(GameObject obj, int layer)
    {
        foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Reaches the same objects as SetLayerOnAll by walking the hierarchy recursively. Enumerating
    /// a Transform lists all direct children, including inactive ones.
    /// </summary>
    public static void SetLayerOnAllRecursive(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerOnAllRecursive(child.gameObject, layer);
        }
    }
}
