/*
 * Shows one inbox mail as a list row. SetUp stores the mail and its list position, fills the
 * title, picks the icon sprite and size by read state, and shows the dark mask when the mail is
 * finished with. Clicking the row reports the stored position back through m_EventButtonClick.
 */
using UnityEngine;

public class MailLetterSlot : MonoBehaviour
{
    public delegate void EventButtonClick(int index);
    public UISprite m_IconSprite;
    public UILabel m_TitleLabel;
    public UIButton m_Button;
    public UISprite m_DarkMask;
    public EventButtonClick m_EventButtonClick;

    private Game.Mail m_Mail;
    private int m_ListIndex;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public Game.Mail Mail
    {
        get
        {
            return m_Mail;
        }
    }

    public int ListIndex
    {
        get
        {
            return m_ListIndex;
        }
    }

    public void SetUp(Game.Mail mail,int listIndex)
    {
        m_Mail = mail;
        m_ListIndex = listIndex;

        m_TitleLabel.text = mail.Title;

        if (mail.IsReaded)
        {
            m_IconSprite.spriteName = "kf_n1_p046";
            m_IconSprite.width = 72;
            m_IconSprite.height = 78;
        }else{
            m_IconSprite.spriteName = "kf_n1_p045";
            m_IconSprite.width = 85;
            m_IconSprite.height = 69;
        }

        // Mails with an attachment are masked once the attachment is taken, whatever their read
        // state; mails without one are masked once read.
        if (mail.IsAttached)
        {
            if (mail.AttachmentGot)
            {
                m_DarkMask.gameObject.SetActive(true);
            }else{
                m_DarkMask.gameObject.SetActive(false);
            }
        }else{

            if (mail.IsReaded)
            {
                m_DarkMask.gameObject.SetActive(true);
            }else{
                m_DarkMask.gameObject.SetActive(false);
            }
            

        }


    }

    /// <summary>
    /// Reports only the position given to SetUp, so the listener must map it back to its own list;
    /// nothing is sent when no listener is set.
    /// </summary>
    public void OnButtonClick()
    {
        
        if(m_EventButtonClick!=null)
        {
            m_EventButtonClick.Invoke(m_ListIndex);
        }
    }
}
