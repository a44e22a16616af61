/*
 * Fills one mail row of the paged list. Assigning MailItem builds the row's parts on first use (a
 * card button placed at the marker's position, plus the cached labels). It then writes the sender,
 * a one-line clipped title, a relative send time and a pulsing marker for an unclaimed attachment.
 * Assigning null keeps the parts and leaves the earlier text in place.
 */
using UnityEngine;
using System;

using TimeData = System.Int32;

public class MailPageItem : MonoBehaviour 
{
    public delegate void ItemBtnCallBack();

    public GameObject    cardBtnPref;

    public GameObject    cardBtnPos;
    public GameObject    itemName;
    public GameObject    info;
    public GameObject    time;
    public GameObject    takeBtn;
    public GameObject    newLabel;
    public ItemBtnCallBack OnButtonClick;

    private Game.Mail    _mailItem;

    private CardButton   _cardBtn;
    private UILabel      _nameLabel;
    private UILabel      _infoLabel;
    private UILabel      _timeLabel;
    private UILabel      _takeBtnLabel;
    private UISprite     _newLabel;
    private bool         isUISetup = false;

    private string       takeBtnStr = CommonData.Instance.TranslatedString(5000802);

    /// <summary>
    /// Format string IDs for days, hours and minutes, used in that order by the elapsed-time
    /// branches.
    /// </summary>
    private static TimeData[] timeFormationString = 
    {
        5000816, 
        5000817, 
        5000818
    };

    public Game.Mail MailItem
    {
        get { return _mailItem; }
        set 
        { 
            _mailItem = value;
            // Builds the parts before SetMailInfomation reads the cached labels.
            SetUpUIComponent();

            if (_mailItem != null)
            {
                SetMailInfomation(_mailItem);
            }
        }
    }

    public CardButton CardBtn
    {
        get { return _cardBtn; }
    }

    private int TitleStrLen
    {
        get { return 160; }
    }

    private int InfoStrLen
    {
        get { return 195; }
    }

    private void SetMailInfomation(Game.Mail mail)
    {
        // Set Name
        string clipString = string.Empty;
        Vector2 scale =  _nameLabel.cachedTransform.localScale;

        _nameLabel.text = mail.Sender;

        // Set Title
        clipString = String.Empty;
        scale =  _infoLabel.cachedTransform.localScale;
        NGUIText.fontSize = _infoLabel.fontSize;
        NGUIText.finalSize = _infoLabel.fontSize;
        NGUIText.dynamicFont = _infoLabel.trueTypeFont;
        // Wraps the title into a single line InfoStrLen (195) units wide, divided by the label's x
        // scale; at scale 1 the region is 195 wide and one line high.
        NGUIText.regionWidth = (int)(InfoStrLen / scale.x);
        NGUIText.maxLines = 1;
        NGUIText.regionHeight = (int)(_infoLabel.lineHeight / scale.y); 
        NGUIText.WrapText(mail.Title, out clipString);
        
        // A shorter result means the title was cut, so an ellipsis is appended.
        if (mail.Title.Length > clipString.Length) 
        {
            _infoLabel.text = clipString + "...";
        }
        else 
        {
            _infoLabel.text = mail.Title;
        }
        
        // Set Time
        TimeSpan elapsed = DateTime.Now - mail.SendTime;
        // Picks the largest nonzero unit: 1 day 3 hours shows days = 1, 2 hours 40 minutes shows
        // hours = 2, and 45 minutes shows minutes = 45.
        if (elapsed.Days > 0)
        {
            _timeLabel.text = string.Format(MainUIGeneral.FormatString(timeFormationString[0]), elapsed.Days);
        }
        else if (elapsed.Hours > 0)
        {
            _timeLabel.text = string.Format(MainUIGeneral.FormatString(timeFormationString[1]), elapsed.Hours);
        }
        else
        {
            _timeLabel.text = string.Format(MainUIGeneral.FormatString(timeFormationString[2]), elapsed.Minutes);
        }
        
        // Set New Label
        _SetNewLabel(mail.AttachmentGot);
        
        _cardBtn.ShowISPIconButton();
    }

    private void _SetNewLabel(bool attachmentGot)
    {
        // The marker shows only while the attachment is unclaimed.
        _newLabel.enabled = !attachmentGot;
        
        // Removes any earlier fade so a reused row does not stack tweens before a new one starts.
        TweenAlpha tweenA = newLabel.GetComponent<TweenAlpha>();
        if (tweenA != null)
        {
            Destroy(tweenA);
        }
        
        if (!attachmentGot)
        {
            // Fades the marker's alpha toward 0.3 over 1 s and back, repeating.
            tweenA = TweenAlpha.Begin(newLabel, 1.0f, 0.3f);
            tweenA.method = UITweener.Method.EaseIn;
            tweenA.style = UITweener.Style.PingPong;
        }
    }

    private void SetUpUIComponent()
    {
        // Runs once per row; later assignments only refresh the text.
        if (isUISetup)
        {
            return;
        }

        isUISetup = true;
        _cardBtn = NGUITools.AddChild(gameObject, cardBtnPref).GetComponent<CardButton>();
        Vector3 cardPos = cardBtnPos.transform.localPosition;
        Vector3 cardScale = cardBtnPos.transform.localScale;
        // Copies the marker's position and scale but moves the card button to z -1.
        cardPos.z = -1f;
        _cardBtn.transform.localPosition = cardPos;
        _cardBtn.transform.localScale = cardScale;

        // Setup Others
        _nameLabel = itemName.GetComponent<UILabel>();
        _infoLabel = info.GetComponent<UILabel>();
        _timeLabel = time.GetComponent<UILabel>();
        _takeBtnLabel = takeBtn.GetComponentInChildren<UILabel>();
        _newLabel = newLabel.GetComponent<UISprite>();

        ShowStringContent();
    }

    private void ShowStringContent()
    {
        if (_takeBtnLabel != null)
        {
            _takeBtnLabel.text = takeBtnStr;
        }
    }
    
	// Use this for initialization
	void Start () {
	}

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
