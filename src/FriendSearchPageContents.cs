/*
 * Drives a search box embedded in a FriendsPage. ShowSearchContents stores the parent page, fills
 * the labels and wires the search and back buttons. A search makes the same local checks as the
 * standalone search page before asking the server. A found contact is handed to the parent's list
 * and this object destroys itself, while a miss shows a message on the parent's panel. Back
 * destroys the object five frames later.
 */
using System;
using UnityEngine;


public class FriendSearchPageContents : MonoBehaviour
{
    public GameObject                       SearchBtn;
    public GameObject                       BackBtn;
    
    public UIInput                            InputLabel;
    
    public UILabel                          TitleLabel;

    public UILabel PleaseInputID;

    private FriendsPage friendsPage;
    
    /// <summary>
    /// Must run before any button press, because the message boxes and result handling read
    /// friendsPage.
    /// </summary>
    public void ShowSearchContents(FriendsPage parent)
    {
        friendsPage = parent;
        
        TitleLabel.text = CommonData.Instance.TranslatedString(5000903);
        PleaseInputID.text = CommonData.Instance.TranslatedString(5000922);

        SetupBtn(SearchBtn, "SearchBtn");
        SetupBtn(BackBtn, "BackBtn");
    }

    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton uiButton = button.GetComponent<UIButton>();
        // Clearing first keeps repeated calls from stacking handlers on onClick; the button's
        // identity then picks the handler and sound, and a button matching neither gets no click
        // handler.
        uiButton.onClick.Clear();
        if (button == SearchBtn)
        {
            EventDelegate.Add (uiButton.onClick,OnBtnSearch);
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        }
        else if (button == BackBtn)
        {
            EventDelegate.Add (uiButton.onClick,OnBackBtn);
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
        }
      
        MainUIGeneral.AddCourseButton(button, "FriendSearch", courseNumber);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    
    void OnBtnSearch()
    {
        // UIButton.current is the button whose onClick is firing, used here to report the course
        // step.
        UIButton currentButton = UIButton.current;
        
        CourseManager.Instance.NextStep(currentButton.gameObject.GetComponent<CourseButton>());
        
        var contact = Game.GameApp.Instance.SelfData.Friends.Find(InputLabel.text);

        if (null != contact && contact.IsFriend)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000924);
            info.infomation = CommonData.Instance.TranslatedString(5000930);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            
            UIMessageBox.Show(info, friendsPage.panel.GetComponent<UIPanel>(),
                              new Action(() => { InputLabel.text = string.Empty; })
                              );
            
            return;
        }
        // Empty input goes to CheckSearchResult with a fresh, unsent message instead of a request.
        if (string.IsNullOrEmpty(InputLabel.text))
        {
            Game.GetContactInfoMsg msg = new Game.GetContactInfoMsg();
            CheckSearchResult(msg);
        }
        //自分自身は検索不可能
        else if (Game.GameApp.Instance.SelfData.AccountID == InputLabel.text)
        {
            UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(), 5000924, 5000939, 5000014, new Action(() => { InputLabel.text = string.Empty; }));
        }
        else
        {
            // Set before sending so the reply arrives here; it replaces any handler in that slot.
            Game.GameApp.Instance.MsgHandler.Listener.OnSearchContactInfo = CheckSearchResult;
            
            Game.GameApp.Instance.MsgHandler.SearchContactInfo(InputLabel.text);
        }
    }

    void OnBackBtn()
    {
        CDaemon.CallAfterFrames(5, () => 
        {
            Destroy (gameObject);
        });
    }

    void CheckSearchResult(WebMsg msg)
    {
        Game.GetContactInfoMsg contactMsg = msg as Game.GetContactInfoMsg;
      
        if (!contactMsg.IsFound)
        {
            UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(), 5000924, 5000925, 5000014);
        }
        else
        {    
            // On success the contact is passed to the parent's list, and only then is this search
            // box destroyed.
            friendsPage.aniTopEnabled();
            friendsPage.SearchFriendList (contactMsg.ContactInfo);
            Destroy (this.gameObject);
        }
    }

    void Start()
    {
    }
    
    
    void Update()
    {
    }
    
}
