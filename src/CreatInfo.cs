/*
 * Shows the confirmation page for a new character. CreatPlayerManager calls ShowCreatChacterInfo
 * with the typed name, the character index and a default card. Start then fills the translated
 * labels, wires the OK and Cancel buttons and adds outlines. It also writes the name into its
 * template and shows the card's portrait, stats and skills. OK and Cancel hand OnOK or OnCancel to
 * the inherited LeaveFunction. Because Start reads the stored name, id and card,
 * ShowCreatChacterInfo must run before Start, as it does when the page is added and configured in
 * the same frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CreatInfo : UIPageControl
{    
    private Card _selectCard;
    private Card SelectCard {
        get
        {
            return _selectCard;
        }
        set
        {
            _selectCard = value;
        }
    }

    private string _name;
    private string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    /// <summary>
    /// Character index that selects the portrait from charsTexture, so it must be a valid index
    /// into that list.
    /// </summary>
    private int _id;
   
    public GameObject bodyTexture;
    public GameObject attriTitle;
    public List<GameObject> propertys;
    public List<GameObject> skills;
    public GameObject chacterName;
    public GameObject confirmLabel;
    public GameObject okBtn;
    public GameObject cancelBtn;
    public List<Texture> charsTexture;

    /// <summary>
    /// These field initializers call CommonData when the component instance is created, so
    /// CommonData.Instance must be ready by then.
    /// </summary>
    private string properTitleStr = CommonData.Instance.TranslatedString(5001001);
    /// <summary>
    /// String ids for the stat lines, in the same order as the values built in UpdateCardInfo:
    /// health, attack, skill points, int points.
    /// </summary>
    private int[] propertyStrIDs = { 5000122, 5000124, 5000123, 5000125 };
    private string nameInfoStr = CommonData.Instance.TranslatedString(5001004);
    private string confirmStr = CommonData.Instance.TranslatedString(5001005);
    private string okBtnStr = CommonData.Instance.TranslatedString(5000014);
    private string cancelStr = CommonData.Instance.TranslatedString(5000011);

    public UIPageEventHandler OnOK;
    public UIPageEventHandler OnCancel;

    void Start()
    {
        // Order matters here: ShowStringLabel puts the raw name template into chacterName, and the
        // lines below then replace it with the template whose "<$t>" placeholder holds the player
        // name.
        ShowStringLabel();
        AddButtonMsg();
        AddLabelEffect();
        // A template "Name: <$t>" with Name "Kai" becomes "Name: Kai"; if Name was never set and
        // is null, string.Replace removes the placeholder instead.
        var changeName = nameInfoStr.Replace("<$t>", Name);
        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
            chacterName.GetComponent<UILabel>().text = changeName;
    
        // With no card set, the portrait, stats and skills keep their prefab content.
        if (SelectCard != null)
            UpdateCardInfo(SelectCard);
    }

    public void ShowCreatChacterInfo(string playerName, int id, Card card)
    {
        SelectCard = card;
        Name = playerName;
        _id = id;
    }

    private void ShowStringLabel()
    {
        if (attriTitle != null && attriTitle.GetComponent<UILabel>() != null)
            attriTitle.GetComponent<UILabel>().text = properTitleStr;
   
        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
            chacterName.GetComponent<UILabel>().text = nameInfoStr;
      
        if (confirmLabel != null && confirmLabel.GetComponent<UILabel>() != null)
            confirmLabel.GetComponent<UILabel>().text = confirmStr;
     
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
            okBtn.GetComponentInChildren<UILabel>().text = okBtnStr;
    
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
            cancelBtn.GetComponentInChildren<UILabel>().text = cancelStr;
    }

    private void AddButtonMsg()
    { 
        if (okBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(okBtn, this.gameObject, "OnOKClick", UIButtonMessage.Trigger.OnClick);
        }
     
        if (cancelBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(cancelBtn, this.gameObject,"OnCancelClick", UIButtonMessage.Trigger.OnClick);
            // The cancel button is also bound to the Escape key, initialized with this page
            // object.
            KeyBindButton keyButton = cancelBtn.AddComponent<KeyBindButton>();
            keyButton.Initialize(this.gameObject, KeyCode.Escape);
        }
    }

    /// <summary>
    /// Applies the shared title, content and button colors to each label that exists; null objects
    /// and objects without a label are skipped.
    /// </summary>
    private void InitialLabelColor()
    {
        if (attriTitle != null && attriTitle.GetComponent<UILabel>() != null)
            attriTitle.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
      
        for (int i = 0; i < propertys.Count; ++i)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
                propertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        for (int i = 0; i < skills.Count; ++i)
        {
            // Inside a skill bar, the name and level use the title color and the description uses
            // the content-title color.
            if (skills[i] != null && skills[i].GetComponent<SkillInfoBar>() != null)
            {
                SkillInfoBar skillBar = skills[i].GetComponent<SkillInfoBar>();
                if (skillBar.skillName != null && skillBar.skillName.GetComponent<UILabel>() != null)
                    skillBar.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
             
                if (skillBar.skillLV != null && skillBar.skillLV.GetComponent<UILabel>() != null)
                    skillBar.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
              
                if (skillBar.skillDesc != null && skillBar.skillDesc.GetComponent<UILabel>() != null)
                    skillBar.skillDesc.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
            }
        }

        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
            chacterName.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
     
        if (confirmLabel != null && confirmLabel.GetComponent<UILabel>() != null)
            confirmLabel.GetComponent<UILabel>().color = MainUIGeneral.InputConfirmColor;
      
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
            okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;

        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
            cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
    }

    private void AddLabelEffect()
    {
        if (attriTitle != null && attriTitle.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(attriTitle);
      
        for (int i = 0; i < propertys.Count; ++i)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
                MainUIGeneral.AddNomalContentOutline(propertys[i]);
        }

        if (chacterName != null && chacterName.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(chacterName);

        if (confirmLabel != null && confirmLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(confirmLabel);
     
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
        
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
    }

    private void UpdateCardInfo(Card card)
    {
        if (bodyTexture != null && bodyTexture.GetComponent<UITexture>() != null)
        {
            bodyTexture.GetComponent<UITexture>().mainTexture = charsTexture[_id];
            // MakePixelPerfect resizes the widget to the new texture's pixel size.
            bodyTexture.GetComponent<UITexture>().MakePixelPerfect();
        }

        // Index i pairs propertys[i] with propertyStrIDs[i] and propertyValues[i], so propertys
        // may hold at most four entries; a fifth would index past both arrays.
        int[]  propertyValues = { card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint};
        for (int i = 0; i < propertys.Count; ++i)
        {
            if (propertys[i] != null && propertys[i].GetComponent<UILabel>() != null)
            {
                // FormatString turns the string id into a format pattern, and the stat value fills
                // its placeholder.
                propertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), propertyValues[i]);
            }
        }

        // Walks the card's skills but fills only as many as there are skill bars; extra skills are
        // not shown, and extra bars keep their content.
        for (int i = 0; i < card.SkillLevelList.Length; ++i)
        {
            if (i < skills.Count && skills[i] != null && skills[i].GetComponent<SkillInfoBar>() != null)
            {
                skills[i].GetComponent<SkillInfoBar>().ShowSkillInfomation(card, i);
            }
        }
    }

    private void OnOKClick()
    {
        // When CreatPlayerManager opens this page, OnOK is StartCreatPlayerWork and OnCancel
        // reopens character selection.
        LeaveFunction(OnOK);
    }

    private void OnCancelClick()
    {
        LeaveFunction(OnCancel);
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
