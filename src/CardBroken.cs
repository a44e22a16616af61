/*
 * Shows a popup with a broken card beside the fragment card it turns into, labelled with the
 * fragment count. Pressing OK dequeues the next card from the top frame's brokenCards queue and
 * opens a fresh popup for it, passing the end callback along, so the popups chain. Once the queue
 * is empty, the end callback runs instead. Each popup destroys itself on click.
 */
using UnityEngine;
using System;

public class CardBroken : MonoBehaviour {

    TopFrame topframe;

    public UILabel titleLabel;

    public UILabel cardLabel;
    public UILabel infoLabel;
    public UILabel fragLabel;

    public GameObject cardPos;
    public GameObject fragPos;
    public GameObject okButton;

    public CardButton cardButton;
    public CardButton cardButton_f;
    public AnimationClip[] cardBrokenContentsAni;
    public GameObject cardBroken;
    public GameObject Parent;
    public EventCardBrokenEnd m_EventCardBrokenEnd;
    public delegate void EventCardBrokenEnd();

    public void show(GameObject parent, Game.Card card, bool isChange = false)
    {
        Parent = parent;
        // Places and scales the popup itself. The card buttons below are then moved onto their
        // marker positions.
        gameObject.transform.localPosition = new Vector3(0f, -30f, -40f);
        gameObject.transform.localScale = new Vector3(.9f, .9f, .9f);

        this.titleLabel.text = CommonData.Instance.TranslatedString(5020030);
        cardButton.ShowCardButton(card);
        cardButton.transform.localScale = new Vector3(.9f, .9f, .9f);
        cardButton.transform.localPosition = cardPos.transform.localPosition;

        // Colliders are turned off so the two displayed cards do not react to clicks.
        cardButton.GetComponent<BoxCollider>().enabled = false;
        cardLabel.text = card.Info.Name;
        infoLabel.text = MainUIGeneral.FormatString(5020031);
        cardButton_f.ShowCardButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID).FragmentID, false));
        cardButton_f.transform.localScale = new Vector3(.9f, .9f, .9f);
        cardButton_f.transform.localPosition = fragPos.transform.localPosition;

        cardButton_f.GetComponent<BoxCollider>().enabled = false;
        // The count is BreakToFragment(rank - 1) times at least 1. For example, if that returns 5,
        // an Amount of 0 shows "x 5" and an Amount of 3 shows "x 15".
        fragLabel.text = "x " + CommonData.Instance.GameSettings.BreakToFragment(card.Info.Rank - 1) * Math.Max(1, card.Amount);
        SetupBtn(okButton, 5000014, "CardBroken", gameObject);
        if (isChange)
        {
            ChangeLayer();
        }
    }

    private void SetupBtn(GameObject button, int textID, string courseNumber, GameObject parent)
    {
        button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddCourseButton(button, "AllPage", courseNumber);
        MainUIGeneral.AddDoubleClickPreventer(button);
        UIButton btn = button.GetComponent<UIButton>();

        // Clearing first means OnBtnClicked is the only click handler, even if the button was set
        // up before.
        btn.onClick.Clear();
        EventDelegate ed = new EventDelegate(OnBtnClicked);
        EventDelegate.Add(btn.onClick, ed);
    }

    //改变卡牌与特效图层 使其显示在遮罩之上
    public void ChangeLayer()
    {
        gameObject.layer = LayerMask.NameToLayer("Default");
        // Passing true includes inactive children, so hidden parts also move to the new layer.
        foreach (Transform a in gameObject.GetComponentsInChildren<Transform>(true))
        {
            a.gameObject.layer = gameObject.layer;
        }
    }

    void SetupAnimations()
    {
        // Clips are only added when there is no Animation component yet. An existing component is
        // left unchanged.
        if (gameObject.animation == null)
        {
            gameObject.AddComponent<Animation>();
            gameObject.animation.AddClip(cardBrokenContentsAni[0], "enter");
            gameObject.animation.AddClip(cardBrokenContentsAni[1], "leave");
        }
    }

    public void PlayEnter()
    {
    }

    public void PlayLeave()
    {
        // The string must match the DestoryObj method name, or Invoke finds nothing to call.
        Invoke("DestoryObj", 0.3f);
    }

    private void OnBtnClicked()
    {
        if (Main.Instance.topFrame.brokenCards.Count > 0)
        {
            GameObject popup = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
            CardBroken scp = popup.GetComponent<CardBroken>();
            // Chained popups are opened with isChange false, so they keep their prefab layer.
            scp.show(Parent, Main.Instance.topFrame.brokenCards.Dequeue(), false);
            // The callback is passed on, so it fires once, from the last popup in the chain.
            scp.m_EventCardBrokenEnd = this.m_EventCardBrokenEnd;
        }
        else if (m_EventCardBrokenEnd !=null)
        {
            m_EventCardBrokenEnd();
        }
        Destroy(gameObject);
    }

    private void DestoryObj()
    {
        Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        SetupAnimations();
        PlayEnter();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
