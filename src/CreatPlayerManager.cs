/*
 * Runs character creation. StartCreatPlayer builds one level-1 default card per configured
 * character, then opens the selection page, which reports the typed name and chosen type through
 * ReciveChacterInto. Confirming opens a CreatInfo page for the chosen card; its OK checks the name
 * for spaces and sends a create request, and its Cancel reopens selection. A server refusal opens
 * a single-button message box whose OK also returns to selection. Backing out of selection raises
 * OnCancelCreat and destroys the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using GLib;

public class CreatPlayerManager : MonoBehaviour
{
    public delegate void CallBackDelegate();
    private string _name = string.Empty;
    public string PlayerName { get { return _name; } }

    private int _chacterType;
    public int ChacterType { get { return _chacterType; } }

    private List<int> cardInfoIDs;
    public List<int> CardInfoIDs {
        get
        {
            return cardInfoIDs;
        }
        set
        {
            cardInfoIDs = value;
        }
    }

    private List<Card> creatCards;
    public List<Card> CreatCards
    {
        get
        {
            return creatCards;
        }
        set
        {
            creatCards = value;
        }
    }
 
    /// <summary>
    /// Each Show method compares these with null before creating a page. Unity reports a destroyed
    /// object as null, so a new page of a kind is created only once the previous one is gone.
    /// </summary>
    private GameObject _currentCharSelect;
    private GameObject _currentMsgBox;
    private GameObject _currentCharInfo;

    public GameObject chacterSelectPref;
    public GameObject uiMsgBoxPref;
    public GameObject chacterInfoPref;
    public GameObject background;

    public CallBackDelegate OnCancelCreat;

	void Start () {
	
	}

    public void StartCreatPlayer()
    {
        GetCreatCardInfo();
        ShowChacterSelect();
    }

    private void ShowChacterSelect()
    {
        if (_currentCharSelect == null)
        {
            NGUITools.SetActive(background, true);
            GameObject obj = NGUITools.AddChild(this.gameObject, chacterSelectPref);
            CharacterSelect cSelect = obj.GetComponent<CharacterSelect>();
            cSelect.OnBack = OnCancelCreatWork;
            cSelect.OnSelectOK = EnterChacterConfirm;
            cSelect.OnAcceptPlayerInfo = ReciveChacterInto;
            // The stored name and type are passed back in, so reopening selection receives the
            // last values reported through ReciveChacterInto.
            cSelect.ShowCracterSelect(PlayerName, ChacterType, CreatCards);
            _currentCharSelect = obj;
            
        }
    }

    private void ShowIllegalNameMsgBox(string illegalChar)
    {
        // While any message box is already open, nothing new is shown; the same holds for the
        // other three boxes below.
        if (_currentMsgBox == null)
        {
            UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();
            msgBoxInfo.title = CommonData.Instance.TranslatedString(5001011);
            msgBoxInfo.infomation = string.Format(MainUIGeneral.FormatString(5001012), illegalChar);
            msgBoxInfo.chechInfo = string.Empty;
            msgBoxInfo.warningInfo = string.Empty;
            msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
            UIMessageBox msgBox = obj.GetComponent<UIMessageBox>();
            msgBox.ShowSingleBtnMesageBox(msgBoxInfo, OnMsgBoxOK);
            _currentMsgBox = obj;
        }
    }

    private void ShowIllegalLengthMsgBox(string llegallength)
    {
        if (_currentMsgBox == null)
        {
            UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();
            msgBoxInfo.title = CommonData.Instance.TranslatedString(5001031);
            msgBoxInfo.infomation = string.Format(MainUIGeneral.FormatString(5001032), llegallength);
            msgBoxInfo.chechInfo = string.Empty;
            msgBoxInfo.warningInfo = string.Empty;
            msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
            UIMessageBox msgBox = obj.GetComponent<UIMessageBox>();
            msgBox.ShowSingleBtnMesageBox(msgBoxInfo, OnMsgBoxOK);
            _currentMsgBox = obj;
        }
    }

    private void ShowNameRepeatMsgBox()
    {
        if (_currentMsgBox == null)
        {
            UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();
            msgBoxInfo.title = CommonData.Instance.TranslatedString(5001021);
            string nameRepeatMsg = CommonData.Instance.TranslatedString(5001022);
            msgBoxInfo.infomation = nameRepeatMsg;
            msgBoxInfo.chechInfo = string.Empty;
            msgBoxInfo.warningInfo = string.Empty;
            msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
            UIMessageBox msgBox = obj.GetComponent<UIMessageBox>();
            msgBox.ShowSingleBtnMesageBox(msgBoxInfo, OnMsgBoxOK);
            _currentMsgBox = obj;
        }
    }

    private void ShowNameHaveSpaceMsgBox()
    {
        if (_currentMsgBox == null)
        {
            UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();
            msgBoxInfo.title = CommonData.Instance.TranslatedString(5001041);
            string nameRepeatMsg = CommonData.Instance.TranslatedString(5001042);
            msgBoxInfo.infomation = nameRepeatMsg;
            msgBoxInfo.chechInfo = string.Empty;
            msgBoxInfo.warningInfo = string.Empty;
            msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            GameObject obj = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
            UIMessageBox msgBox = obj.GetComponent<UIMessageBox>();
            msgBox.ShowSingleBtnMesageBox(msgBoxInfo, OnMsgBoxOK);
            _currentMsgBox = obj;
        }
    }

    private void ShowChacterInfo()
    {
        if (_currentCharInfo == null)
        {
            NGUITools.SetActive(background, true);
            GameObject obj = NGUITools.AddChild(this.gameObject, chacterInfoPref);
            CreatInfo cInfo = obj.GetComponent<CreatInfo>();
            cInfo.OnOK = StartCreatPlayerWork;
            cInfo.OnCancel = ShowCurrentCharSelect;
            // ChacterType indexes CreatCards, so the type reported by selection must be a valid
            // position in the list built by GetCreatCardInfo.
            cInfo.ShowCreatChacterInfo(PlayerName, ChacterType, CreatCards[ChacterType]);
            _currentCharInfo = obj;
        }
    }

  	private void OnCancelCreatWork(UIPageAnimation uiPageAnim)
    {
        // Listeners are notified before the manager destroys itself.
        if (OnCancelCreat != null)
            OnCancelCreat();
        GameObject.Destroy(this.gameObject);
    }

    private void EnterChacterConfirm(UIPageAnimation uiPageAnim)
    {
        ShowChacterInfo();
    }

    private void StartCreatPlayerWork(UIPageAnimation uiPageAnim)
    {
        // Rejects names containing an ASCII space or the full-width ideographic space U+3000
        // before anything is sent.
        if (PlayerName.Contains(" ") || PlayerName.Contains("　"))
        {
            ShowNameHaveSpaceMsgBox();
            return;
        }

        NGUITools.SetActive(background, false);
        // The result handler is registered before the request is sent, so the reply reaches
        // CreatPlayerResult.
        GameApp.Instance.MsgHandler.Listener.OnCreatePlayerResult = CreatPlayerResult;
        GameApp.Instance.MsgHandler.CreatePlayer(PlayerName, ChacterType, GameApp.Instance.PlayerInitType);
    }

    private void CreatPlayerResult(WebMsg msg)
    {
        CreatePlayerMsg creatMsg = msg as CreatePlayerMsg;
        // ErrorCode.None means a reply arrived, but a refusal can still be reported in m_Error1.
        // An m_Error1 matching none of the three texts leads to no action here.
        if (msg.ErrorCode == ErrorCode.None)
        {
            if (creatMsg.m_Error1 == "player exist")
            {
                ShowNameRepeatMsgBox();
            }
            else if (creatMsg.m_Error1 == "invalid characters")
            {
                // m_Error2 holds hex-encoded UTF-8 text, decoded before it is placed in the
                // message.
                string illegalChar = GUtJsSerializeRead.HexUTF8Decode(creatMsg.m_Error2);
                ShowIllegalNameMsgBox(illegalChar);
            }
            else if(creatMsg.m_Error1 == "invalid length")
            {
                string illegalLength = GUtJsSerializeRead.HexUTF8Decode(creatMsg.m_Error2);
                ShowIllegalLengthMsgBox(illegalLength);
            }
        }
        else
            GameApp.Instance.MsgHandler.HandleErrors(msg);
    }

    private void ReciveChacterInto(string playerName, int type)
    {
        _name = playerName;
        _chacterType = type;
    }

    private void OnMsgBoxOK()
    {
        // If the box still exists, its LeaveFunction receives ShowCurrentCharSelect; otherwise
        // selection is reopened directly with a null animation argument.
        if (_currentMsgBox != null && _currentMsgBox.GetComponent<UIMessageBox>() != null)
        {
            _currentMsgBox.GetComponent<UIMessageBox>().LeaveFunction(ShowCurrentCharSelect);
        }
        else
            ShowCurrentCharSelect(null);
    }

    private void GetCreatCardInfo()
    {
        // Only the first id of each inner list is used, so every inner list must be non-empty:
        // [[101, 7], [202]] gives ids [101, 202] and two cards.
        List<List<int>> cardIds = CommonData.Instance.GameSettings.GetCreatPlayerCards();
        cardInfoIDs = new List<int>();
        for (int i = 0; i < cardIds.Count; ++i)
        {
            cardInfoIDs.Add(cardIds[i][0]);
        }

        if (cardInfoIDs != null)
        {
            creatCards = new List<Card>();

            for (int i = 0; i < cardInfoIDs.Count; i++)
            {
                creatCards.Add(GenerateDefaultCard(cardInfoIDs[i])); ;
            }
        }
    }

    private Card GenerateDefaultCard(int cardID)
    {
        Card card = new Card();

        // Card data comes from the card table; the card level and every skill level start at 1,
        // and the ID field is set to "-1".
        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;
        for (int i = 0; i < card.SkillLevelList.Length; ++i)
        {
            card.SkillLevelList[i] = 1;
        }

        card.ID = "-1";

        return card;
    }

    private void ShowCurrentCharSelect(UIPageAnimation uiPageAnim)
    {
        ShowChacterSelect();
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
 

}
