/*
 * Shows a popup listing the player's invited friends. It requests their state from the server and,
 * on a successful reply, adds one FBFriendStateItem per inviter to a grid. Opening and closing
 * share one TweenScale whose finish callback is swapped: MsgBoxTweenScale routes it to
 * MsgBoxTweenScaleCallBack, while CloseMsgBox routes it to SelfDestory, which calls the close
 * callback and destroys the popup.
 */
using UnityEngine;
using Game;

public class FBFriendStateBox : MonoBehaviour
{
	
	public GameObject Panel;
	public UILabel Title;
	public UILabel Info;
	public UIScrollView scrollView;
	public UIGrid uiGrid;
	public UIButton CloseBtn;
	public TweenScale ts;
	EventDelegate.Callback CloseBtnCallBack;
	public GameObject Blur;
	public EventDelegate.Callback MsgBoxTweenScaleCallBack;
	
	EventDelegate.Callback OntsFinishCB;
	
	/// <summary>
	/// Instantiates the prefab under parent and calls Init at once, so the server request goes out
	/// before Show returns.
	/// </summary>
	public static FBFriendStateBox Show(
		GameObject parent, 
		GameObject panel,
		EventDelegate.Callback cb = null)
	{
		GameObject newItem = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FBFriendStateBox") as GameObject);
		FBFriendStateBox msgBox = newItem.GetComponent<FBFriendStateBox>();
		msgBox.Init(panel, cb);
		return msgBox;
	}
	
	public void Init(GameObject panel, EventDelegate.Callback cb = null)
	{
		Panel = panel;
		Title.text = CommonData.Instance.TranslatedString(5069101);
		CloseBtnCallBack = cb;
		EventDelegate.Add(CloseBtn.onClick, CloseMsgBox);
		// The listener slot holds one handler, so this assignment replaces any earlier one; it is
		// set before the request below so the reply finds it. A failed result leaves the list and
		// Info untouched.
		GameApp.Instance.MsgHandler.Listener.OnGetFBInviteFriendState = (msg)=>{
			
			GetFBInviteFriendState m = msg as GetFBInviteFriendState;
			if(m._result)
			{
				for(int i = 0; i < m._inviterList.Count; ++i)
				{
					FBFriendStateItem tmpFBFriendStateItem = NGUITools.AddChild(uiGrid.gameObject, Resources.Load("UILocal/Prefabs/FBFriendStateItem") as GameObject).GetComponent<FBFriendStateItem>();
			        
					// Each inviter's leader card is rebuilt from default data, then level, ID and
					// surpass count are copied from the reply entry keyed by that inviter's
					// GameID.
					Card tmp = MainUIGeneral.GenerateDefaultCard(m._LeaderCardDic[m._inviterList[i].GameID].InfoID, false);
					tmp.Level = m._LeaderCardDic[m._inviterList[i].GameID].Level;
					tmp.ID = m._LeaderCardDic[m._inviterList[i].GameID].CardID;
					tmp.SurpassTimes = m._LeaderCardDic[m._inviterList[i].GameID].SurpassTimes;

					tmpFBFriendStateItem.SetItem(Panel, m._inviterList[i], tmp);
	                tmpFBFriendStateItem.SetBtnState();
				}
				uiGrid.arrangement = UIGrid.Arrangement.Vertical;
				uiGrid.Reposition();
				// Scrolling is enabled only past three entries: 3 inviters leave it off, 4 turn it
				// on.
				scrollView.enabled = m._inviterList.Count > 3;
				
				if(m._inviterList.Count == 0)
				{
					Info.text = CommonData.Instance.TranslatedString(5069105);
				}
				else
				{
					// The count replaces the "<$t>" marker, so 5 inviters put "5" there.
					Info.text = CommonData.Instance.TranslatedString(5069102).Replace("<$t>", m._inviterList.Count.ToString());
				}
			}	
		};
		GameApp.Instance.MsgHandler.GetFBInviteFriendState();
	}
	
	public void MsgBoxTweenScale(bool b)
	{
	    OntsFinishCB = OnMsgTSCB;
	    // Set, unlike Add, drops the earlier finish callback, so an opening tween never triggers
	    // the close path.
	    EventDelegate.Set(ts.onFinished, OntsFinishCB);
		if(b)
			ts.PlayForward();
		else
			ts.PlayReverse();
	}
	
	void CloseMsgBox()
    {
        OntsFinishCB = SelfDestory;
        EventDelegate.Set(ts.onFinished, OntsFinishCB);
        ts.PlayReverse();
    }

    void SelfDestory()
    {
        if(CloseBtnCallBack != null)
            CloseBtnCallBack();
        Destroy(gameObject);
    }

    void OnMsgTSCB()
    {
        if(MsgBoxTweenScaleCallBack != null)
            MsgBoxTweenScaleCallBack();
        OntsFinishCB = null; // has finished!
    }
}
