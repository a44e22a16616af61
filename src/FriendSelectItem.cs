/*
 * Shows one contact as a row. Assigning ContactInfo hides the row for null; otherwise it fills the
 * name, lays out the labels for the row's type, creates the card head icon once and draws it, and
 * sets a power figure. The four types share labelTopRight and labelBottomLeft but fill them
 * differently, and request and check rows disable the main button. Start sets the accept and
 * decline captions only where those labels exist.
 */
using UnityEngine;

public class FriendSelectItem : MonoBehaviour
{
	public FriendSelectPage.Type type;

	public Vector3 headIconPosition;
	public CardButton headIconPrefab;

	public UILabel labelTitle;
	public UILabel labelPower;
	public UILabel labelTopRight;
	public UILabel labelBottomLeft;

	public UIImageButton button;

	public UIImageButton acceptButton;
	public UIImageButton declineButton;

	public UILabel lableAccept;
	public UILabel lableDecline;

	public UISprite backSprite;

	private Game.ContactInfo contactInfo;
	public CardButton headIcon;
	/// <summary>
	/// Sort index passed to the head icon; -1 means unset.
	/// </summary>
	public int currentSort = -1;

    /// <summary>
    /// Translated format IDs for the last-online text, used by MakeFriendSelect as 0 for days, 1
    /// for hours and 2 for minutes.
    /// </summary>
    private static int[] timeFormat = new int[] {5000821,5000822,5000823};
    
	public Game.ContactInfo ContactInfo
	{
		get
		{
			return contactInfo;
		}
		set
		{
			contactInfo = value;

			// Null hides the row and returns early, leaving the previous head icon and labels in
			// place for the next assignment.
			if (contactInfo == null)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);

			labelTitle.text = contactInfo.Name;

			switch(type)
			{
				case FriendSelectPage.Type.BattleSelect : MakeBattleSelect(); break;
				case FriendSelectPage.Type.FriendSelect     : MakeFriendSelect    (); break;
				case FriendSelectPage.Type.FriendRequest    : MakeFriendRequest   (); break;
				case FriendSelectPage.Type.FriendCheck      : MakeFriendCheck     (); break;
			}

			// The icon is created on the first non-null assignment and reused afterwards, so later
			// assignments only refresh its property.
			if (headIcon == null)
			{
				headIcon = NGUITools.AddChild (gameObject, headIconPrefab.gameObject).GetComponent<CardButton>();
				headIcon.transform.localPosition = headIconPosition;
				headIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1);

				MainUIGeneral.AddCourseButton(headIcon.gameObject, "friendIcon", "Icons");
			}

			// 6 is folded into 5 and unset -1 into 4; for example, currentSort 6 gives SortType 5,
			// -1 gives 4, and 2 stays 2.
			currentSort = currentSort == 6 ? 5 : currentSort;
			SortType sortType = (SortType)(currentSort == -1 ? 4 : currentSort);

			CardButton.Property property = new CardButton.Property ();

			property.card        = contactInfo.CardInfo;
			property.enableState = CardEnable.Normal;
			property.isUsing     = false;
			property.sortType    = sortType;
			property.isLockShow  = false;

			headIcon.ShowCardButton(property);

			// Integer halves are summed after the translated prefix: HP 101, skill 51 and int 30
			// give 50 + 25 + 40 = 115.
			labelPower.text = CommonData.Instance.TranslatedString(5000261) + (contactInfo.CardInfo.HealthPoint/2 + contactInfo.CardInfo.SKillPoint/2 + (contactInfo.CardInfo.SKillPoint + contactInfo.CardInfo.IntPoint)/2);
		}
	}

	public bool IsFriend
	{
		get
		{
			return ContactInfo.IsFriend;
		}
	}

	private void MakeBattleSelect()
	{
		labelTopRight.text = CommonData.Instance.TranslatedString(5000071) +contactInfo.Level.ToString();

		if (IsFriend)
		{
            // NGUI colour tags wrap the text; the reward shown is "0" once IsValueGotToday is set,
            // otherwise the friend or stranger assist reward from the game settings.
            labelBottomLeft.text = "[00D00C]"+CommonData.Instance.TranslatedString(5000323) + " " + string.Format(MainUIGeneral.FormatString(5000325), (contactInfo.IsValueGotToday ? "0" : CommonData.Instance.GameSettings.GetAssistReward("friend").ToString()))+"[-]";
		}
		else
		{
            labelBottomLeft.text = "[FAD000]"+CommonData.Instance.TranslatedString(5000324) + " " + string.Format(MainUIGeneral.FormatString(5000325), (contactInfo.IsValueGotToday ? "0" : CommonData.Instance.GameSettings.GetAssistReward("stranger").ToString()))+"[-]";
		}
        
        backSprite.gameObject.transform.localPosition = new Vector3(-119f,-16f,0);
        backSprite.width = 310;

		NGUITools.SetActive(acceptButton.gameObject, false);
		NGUITools.SetActive(declineButton.gameObject, false);
	}

	private void MakeFriendSelect()
	{
		labelTopRight.text = CommonData.Instance.TranslatedString(5000071) + contactInfo.Level.ToString();

		// Seconds since the contact was last alive, shown truncated in the largest unit it
		// exceeds: 90000 gives 1 day, exactly 86400 gives 24 hours, and 3599 gives 59 minutes.
		long result = ServerTime.TimeStamp - contactInfo.LastAliveTime;

		if (result > 86400)
		{
			result /= 86400;
			
            labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[0]), result);
		}
		else if (result > 3600)
		{
			result /= 3600;
			
            labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[1]), result);
		}
		else
		{
			result /= 60;
			
            labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[2]), result);
		}
        
        backSprite.gameObject.transform.localPosition = new Vector3(-116f,-16f,0);
        backSprite.width = 310;

		NGUITools.SetActive(acceptButton.gameObject, false);
		NGUITools.SetActive(declineButton.gameObject, false);
	}

	private void MakeFriendRequest()
	{
		labelTopRight.text = CommonData.Instance.TranslatedString(5000931);
		// Moves the top-right label onto the bottom-left label's row and blanks the bottom-left
		// text; the accept and decline buttons keep whatever state they had.
		labelTopRight.transform.localPosition = new Vector3(-103f, labelBottomLeft.transform.localPosition.y, -1f);
		labelBottomLeft.text = string.Empty;

		button.isEnabled = false;
	}

	private void MakeFriendCheck()
	{
		// Uses the same labels as a friend-select row, but the row button is disabled.
		MakeFriendSelect();

		button.isEnabled = false;
	}

	void Start()
	{
		if (null != lableAccept)
		{
			lableAccept.text = CommonData.Instance.TranslatedString(5000934);
		}

		if (null != lableDecline)
		{
			lableDecline.text = CommonData.Instance.TranslatedString(5000935);
		}
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
