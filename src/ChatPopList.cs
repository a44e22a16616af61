/*
 * Shows a small popup for a player clicked in chat. Show fills the rank and name labels, sets the
 * friend and ban button captions, and disables the friend button for existing friends. Adding a
 * friend registers InviteFriendResult as the listener before sending the invite, and the result is
 * reported on the panel passed to Show. OnLeave resets the stored player and hides the popup so it
 * can be shown again.
 */
using UnityEngine;
using Game;

public class ChatPopList : MonoBehaviour {
	
	public UILabel lRank;
	public UILabel lPlayerName;
    public UIButton btnFriend;
    public UIButton btnBan;

	/// <summary>
	/// The account, friend and ban state of the player shown are kept here for the button handlers.
	/// </summary>
	long accountID{set;get;}
	bool isFriend{set;get;}
	bool isBan{set;get;}
	//UI物件容器
	GameObject panel;

	//diagram
	//									└──ChatPopList
	//										├──lRank : UILabel
	//										├──lPlayerName : UILabel
	//										├──btnFriend : UIButton
	//										└──btnBan : UIButton

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Show(GameObject panel, long accountID, string name, int rank, bool friend , bool ban)
        {
		this.gameObject.SetActive(true);
		this.accountID = accountID;
		this.isFriend = friend;
		this.isBan = ban;
        // panel is the caller's page panel and serves as the parent for tips and message boxes.
        this.panel = panel;
        
		if (null != lRank)
		{
			lRank.text = string.Format("Rank {0}", rank.ToString());
		}
		
		if (null != lPlayerName)
		{
			lPlayerName.text = name;
		}
		
		if (null != btnFriend)
		{
			var mLable = btnFriend.GetComponentInChildren<UILabel>();
			if(null != mLable)
			{
			    int stringID = (friend)? 5064010: 5064009;
                            mLable.text = CommonData.Instance.TranslatedString(stringID);// 加為好友:  刪除好友
                            // For a friend the button gets the other caption, is set to the
                            // disabled state and has its collider turned off, so it takes no
                            // clicks.
                            if (friend)
                               btnFriend.SetState(UIButtonColor.State.Disabled, true);
                            else
                               btnFriend.SetState(UIButtonColor.State.Normal, true);
				var collider = (BoxCollider)null;
				if (null != (collider = btnFriend.GetComponent<BoxCollider>()))
				{
					collider.enabled = !friend;
				}
			}
		}
		
		if (null != btnBan)
		{
			var mLable = btnBan.GetComponentInChildren<UILabel>();
			if(null != mLable)
			{
			    int stringID = (ban)? 5064012: 5064011;
				mLable.text = CommonData.Instance.TranslatedString(stringID);// 禁止此人說話:  解除禁止說話
			}
		}

		
	}
	
	void OnAddFriend()
        {
		Debug.Log ("OnAddFriend " + accountID);
        // The listener is set before the request so the reply reaches this popup.
        Game.GameApp.Instance.MsgHandler.Listener.OnInviteFriend = InviteFriendResult;
        Game.GameApp.Instance.MsgHandler.InviteFriend(accountID.ToString());
	}
#region fbfriend event handler
    private void InviteFriendResult(WebMsg msg)
    {
        InviteFriendMsg result = msg as InviteFriendMsg;
        // Only success shows a tip and closes the popup. Every failure keeps it open and shows a
        // message box with the same title and button strings but a different body, and any result
        // not listed falls to the last branch.
        if (result.m_Result == InviteResult.Success)
        {
            MainUIGeneral.ShowTip(panel.GetComponent<UIPanel>(), 5000927);
            OnLeave();

        }
        else if (result.m_Result == InviteResult.InviterTooManyFriend)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(),5000924, 5000929, 5000014);//"傳送邀請失敗", "您的好友數量已達上限",
        }
        else if (result.m_Result == InviteResult.InviteeTooManyFriend)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(),5000924, 5000928, 5000014);//"傳送邀請失敗", "對方的好友數量已達上限",
        }
        else if (result.m_Result == InviteResult.InviterTooManyInvitation)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000924, 5000941, 5000014);//"傳送邀請失敗", "您發送交友請求的數量過多，請清理",
        }
        else if (result.m_Result == InviteResult.InviteeTooManyInvitation)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000924, 5000942, 5000014);//"傳送邀請失敗", "對方發送交友請求的數量過多，我們已通知對方清理",
        }
        else if (result.m_Result == InviteResult.IsFriend)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000924, 5000930, 5000014);//"傳送邀請失敗", "已經是好友"
        }
        else
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000924, 5000943, 5000014);//"傳送邀請失敗", "目前客服忙線中，若有任何問題，請至官方討論區提出詢問"
        }
    }
#endregion
	void OnBandSet()
	{
		Debug.Log ("OnBandSet " + accountID + isBan.ToString());
	}
	
	void OnLeave()
	{
		this.accountID = 0;
		this.isFriend = false;
		this.isBan = false;
        // The object is only deactivated, so the next Show reuses the same popup.
        this.gameObject.SetActive(false);
	}
	
	void DestoryTip()
	{
		Destroy(this.gameObject);
	}
}
