/*
 * Shows a three-slot team as card buttons, creating each button the first time TeamCards is
 * assigned and reusing it afterwards. Clicks, drags and presses on those buttons are passed by
 * name through SendMessage to btnFunctionTarget, using memberClicked[slot], memberDragged and
 * memberPressed as method names. A button's not-drag callback is passed on to OnGroupNotDrag.
 * EnableState works on the buttons that TeamCards created, so TeamCards has to be set first. A
 * click also advances the course step and calls DestoryModel on the ModelLoad found on pvpPanel,
 * if there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

public class UITeamGroup : MonoBehaviour
{
    public delegate void GroupNotDrag ();

    /// <summary>
    /// These are method names sent to btnFunctionTarget on a click, indexed by slot: a click on the
    /// second button sends memberClicked[1].
    /// </summary>
    public string[] memberClicked = new string[3];
    public string memberDragged;
    public string memberPressed;
    public GameObject btnFunctionTarget;
    public string catagory = string.Empty;
    public GameObject captainTitle;
    public GameObject memberTitle;
    public GameObject captainBG;
    public GameObject memberBG;
    public GameObject CardGroupSort;
    public GameObject cardButtonPrefab;
    public GroupNotDrag OnGroupNotDrag;

    public int type;//0代表USERTEAMGROUP（PVE,QQ）,1代表USERTEAMNEWGVSGROUP，2代表ARMYTEAMGROUP

    //弱开发PVP运营版本,故意留一个接口在这里,方便放对手队伍model;
    public GameObject pvpPanel;

    /// <summary>
    /// These are the button layout offsets: type 0 uses xShift with yShift, any other type uses
    /// xShiftV2 with yShiftV2, and both share zShift.
    /// </summary>
    private float yShift = -2;
    private float yShiftV2 = -13;
    private float[] xShift = { -133, 46, 169 };
    private float[] xShiftV2 = {-126, 19, 124};
    private float zShift = -1;

    /// <summary>
    /// Slot i holds the button for teamCards[i], and each entry stays null until TeamCards is first
    /// set.
    /// </summary>
    private CardButton[] cardButtons = new CardButton[3];
    private List<CardEnable> _enableState;
    /// <summary>
    /// This is read only while TeamCards is being set, so IsDisplayEquiCard must be assigned before
    /// the cards for it to take effect.
    /// </summary>
    private bool isDisplayEquiCard = false;
    private List<Card> teamCards;

    void Start()
    {
        if (null != captainTitle)
        {
            UILabel title = null;
            if (CGameObjectUtil.FindComponentWithName( captainTitle.transform, "CaptainTitle", typeof(UILabel), ref title, true))
            {
                // Type 0 picks one pair of text ids for the two titles, and any other type picks
                // the other pair.
                title.text = MainUIGeneral.FormatString(type == 0 ? 5000155 : 5000111);
            }
        }

        if (null != memberTitle)
        {
            UILabel title = null;
            if (CGameObjectUtil.FindComponentWithName( memberTitle.transform, "TeamTitle", typeof(UILabel), ref title, true))
            {
                title.text = MainUIGeneral.FormatString(type == 0 ? 5000156 : 5000112);
            }
        }

        // The panel found by name replaces any pvpPanel set beforehand, but only when that object
        // exists.
        GameObject pvpObject = GameObject.Find("FightingPagePanel");
        if (pvpObject != null)
        {
            pvpPanel = pvpObject;
        }
    }

    public List<Card> TeamCards
    {
        set
        {
            teamCards = value;
            // This fills exactly three slots from teamCards[0] to teamCards[2], so the list needs
            // at least three entries.
            for (int i = 0; i < 3; ++i)
            {
                if (null == cardButtons[i])
                {
                    // Each button is created and wired to this group's handlers only once, and
                    // later assignments only refresh its content.
                    CardButton cardBtn = NGUITools.AddChild(this.gameObject, cardButtonPrefab).GetComponent<CardButton>();
                    cardBtn.transform.localPosition = this.type == 0 ? new Vector3(xShift[i], yShift, zShift) : new Vector3(xShiftV2[i], yShiftV2, zShift);
                    cardBtn.OnButtonDrag = new CardButton.DragEvent(OnDrag);
                    cardBtn.OnButtonPress = new CardButton.PressEvent(OnPress);
                    cardBtn.OnNotDrag = new CardButton.NotDrag(NotDrag);
                    MainUIGeneral.AddCourseButton(cardBtn.gameObject, catagory + "teamgroup", i.ToString());
                    MainUIGeneral.AddUIButtonMessage(cardBtn.gameObject, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
					MainUIGeneral.AddDoubleClickPreventer(cardBtn.gameObject);
                    // This removes the button's sound player component.
                    GameObject.Destroy(cardBtn.gameObject.GetComponent<UIButtonSoundPlayer>());
                    cardButtons[i] = cardBtn;
                }

                // The slot is reactivated so that every slot is visible whenever cards are
                // assigned.
                if (!cardButtons[i].gameObject.activeSelf)
                {
                    cardButtons[i].gameObject.SetActive(true);
                }
                CardButton.Property btnProperty = new CardButton.Property();
                btnProperty.card = teamCards[i];
                btnProperty.enableState = CardEnable.Normal;
                btnProperty.isUsing = false;
                btnProperty.sortType = SortType.Rank;
                btnProperty.isLockShow = false;
                cardButtons[i].ShowCardButton(btnProperty,false);
                if (isDisplayEquiCard)
                {
                    cardButtons[i].DisplayEquiCard();
                }
            }
        }
    }

    public List<CardEnable> EnableState
    {
        get
        {
            return _enableState;
        }
        set
        {
            // The list passed in is padded in place with Normal up to the button count. For
            // example, a one-entry list gains two Normal entries, so the caller's own list changes
            // too.
            _enableState = value;
            if (_enableState.Count < cardButtons.Length)
            {
                for (int i = _enableState.Count; i < cardButtons.Length; ++i)
                {
                    _enableState.Add(CardEnable.Normal);
                }
            }

            for (int i = 0; i < cardButtons.Length; ++i)
                cardButtons[i].ShowEnableCardState(_enableState[i]);
        }
    }

    public bool IsDisplayEquiCard
    {
        set
        {
            isDisplayEquiCard = value;
        }
    }


    public CardButton[] CardButtons
    {
        get { return cardButtons; }
    }
    
    /// <summary>
    /// This is reached through the UIButtonMessage added in TeamCards. src is the clicked button's
    /// GameObject, and it is matched against each slot to choose the message name.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if(pvpPanel != null)
        {
            ModelLoad modelLoad = pvpPanel.GetComponent<ModelLoad>();
            if(modelLoad != null)
            {
                modelLoad.DestoryModel();
            }
        }
        
        for (int i = 0; i < cardButtons.Length; ++i)
        {
            if (cardButtons[i] != null && cardButtons[i].gameObject == src)
            {
                // The course step is advanced using the CourseButton that TeamCards added to this
                // button.
                CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
                if (btnFunctionTarget != null)
                {
                    btnFunctionTarget.SendMessage(memberClicked[i], src, SendMessageOptions.DontRequireReceiver);
                }
            }

            if (cardButtons == null) return;
        }
    }

    /// <summary>
    /// Drag and press are forwarded only while TrainingEnable is false, and unlike clicks they use
    /// SendMessage's default options.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if (btnFunctionTarget != null && !CourseManager.Instance.TrainingEnable)
        {
            btnFunctionTarget.SendMessage(memberDragged, delta);
        }
    }

    private void OnPress(bool isDown)
    {
        if (btnFunctionTarget != null && !CourseManager.Instance.TrainingEnable)
        {
            btnFunctionTarget.SendMessage(memberPressed, isDown);
        }
    }

    /// <summary>
    /// A button's not-drag callback is passed on to whoever subscribed to OnGroupNotDrag.
    /// </summary>
    private void NotDrag()
    {
        if (this.OnGroupNotDrag != null)
        {
            this.OnGroupNotDrag();
        }
    }

    void OnDestroy()
    {
        // The card list reference is dropped before MRelease clears the rest of this object's
        // references.
        teamCards = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
