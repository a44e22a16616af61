/*
 * Builds a team-formation view with per-member and per-team power labels, card buttons in the team
 * slots, and a horizontal scroll panel of every General card as draggable entries. Initialize
 * fills the power labels, then the slot buttons, then the scroll panel; the panel's entries are
 * filled one frame later through CDaemon.CallAfterOneFrame. The entry objects created by
 * ScrollPanel.init are kept in martialObjList, and SortMatrialByKind later re-sorts the cards and
 * rewrites those same entries in place. AutoGrouping places the top-sorted cards into the team
 * slots, and SetNewTeam destroys the slot buttons and rebuilds them a frame later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

public class CrossPvpContingenPageContent : MonoBehaviour
{
    /// <summary>
    /// Indexes 0-5 show each slot member's power; 6, 7 and 8 show the forward, rearguard and
    /// combined totals.
    /// </summary>
    [SerializeField]
    private UILabel[] valueLabel;
    /// <summary>
    /// Element 1 hosts the ScrollPanel that lists the General cards.
    /// </summary>
    [SerializeField]
    private GameObject[] gameObjects;
    /// <summary>
    /// One sprite per team slot; slots 0-2 are forward and 3 onward are rearguard, and each spawned
    /// card button is parented to the sprite's parent.
    /// </summary>
    [SerializeField]
    private UISprite[] cardSprite;
    [SerializeField]
    private UIButton[] uiButtons;
    [SerializeField]
    private TweenPosition[] fadeInTweenPos;
    [SerializeField]
    private GameObject CardButtonPrefab;


    /// <summary>
    /// Holds one entry per slot in slot order, with null for an empty slot, so SetNewTeam can match
    /// entries to slots by index.
    /// </summary>
    private List<CardButton> cardButtonList = new List<CardButton>();
    /// <summary>
    /// Scroll entries returned by ScrollPanel.init, one per General card at the time the panel was
    /// built.
    /// </summary>
    private List<GameObject> martialObjList;

    private CrossPvpDragRoleBtn roleBtn;
    /// <summary>
    /// Combined forward plus rearguard power, updated each time SetTeamPower runs.
    /// </summary>
    public long groupPower = 0;

    /// <summary>
    /// A null page leaves the view untouched.
    /// </summary>
    public void Initialize(CrossPvpContingenPage page)
    {
        if (page == null)
        {
            return;
        }
        SetPowerLabel(page.crossPvpPage.GetForwardTeam(), page.crossPvpPage.GetRearguardTeam());
        SetCardButtonList(page.crossPvpPage.GetForwardTeam(), page.crossPvpPage.GetRearguardTeam());
        SetScrollPanel(page);
    }

    /// <summary>
    /// Returns the serialized array itself, so changes made by callers affect this component.
    /// </summary>
    public GameObject[] GetGameObjects()
    {
        return gameObjects;
    }

    public UIButton[] GetUIButtons()
    {
        return uiButtons;
    }
    //---Scroll Panel----
    private void SetScrollPanel(CrossPvpContingenPage page)
    {
        // Places the panel and clips it to the screen width minus 150 and a height of 145.
        GameObject panel = gameObjects[1];
        panel.transform.localPosition = new Vector3(75, 75, 0);
        ScrollPanel scrollPanel = panel.GetComponent<ScrollPanel>();
        scrollPanel.Panel.baseClipRegion = new Vector4(0, 0, Main.Instance.GetGameeScreenSize().x - 150f, 145f);
        // The card list is read now but sorted and shown on the next frame.
        List<Card> cardList = PlayerData.Instance.FindTypeCardList(CardType.General);
        CDaemon.CallAfterOneFrame(()=> {
            SetCardMartial(CardButtonPrefab, cardList, page.GetSortKind());
        });
    }
    private void SetCardMartial(GameObject prefab, List<Card> materialCardList, CrossPvpContingenPage.SortKind sortkind)
    {
        GameObject panel = gameObjects[1];
        // Creates one entry per card before sorting, so entry count matches list count.
        martialObjList = panel.GetComponent<ScrollPanel>().init(materialCardList.Count, prefab, UIScrollView.Movement.Horizontal, UIWidget.Pivot.TopLeft, true);
        GeneralSort(ref materialCardList,sortkind);
        SetScrollPanelCard(materialCardList);
    }
    /// <summary>
    /// Sorts the list in place; an unknown kind only logs and leaves the order unchanged.
    /// </summary>
    private void GeneralSort(ref List<Card> cardList,CrossPvpContingenPage.SortKind kind)
    {
        switch (kind)
        {
            case CrossPvpContingenPage.SortKind.Level:
                cardList.Sort((x, y) =>
                {
                    return LevelGeneralSort(x, y);
                });
                break;
            case CrossPvpContingenPage.SortKind.Star:
                cardList.Sort((x, y) =>
                {
                    return StarGeneralSort(x, y);
                });
                break;
            case CrossPvpContingenPage.SortKind.Class:
                cardList.Sort((x, y) =>
                {
                    return QualityGeneralSort(x, y);
                });
                break;
            case CrossPvpContingenPage.SortKind.Force:
                cardList.Sort((x, y) =>
                {
                    return ForceGeneralSort(x, y);
                });
                break;
            case CrossPvpContingenPage.SortKind.Type:
                cardList.Sort((x, y) =>
                {
                    return TypeGeneralSort(x, y);
                });
                break;
            default:
                Debug.Log(string.Format("Not support such kind of SortKind {0}",kind));
                break;
        }
    }
    /// <summary>
    /// Every comparator returns y minus x, so larger values come first; for example, levels 10 and
    /// 20 return 10, which puts the level-20 card ahead. Here ties on level fall back to quality,
    /// then star.
    /// </summary>
    private int LevelGeneralSort(Card x,Card y)
    {
        if (x.Level == y.Level)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    return 0;
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return y.Level - x.Level;
        }
    }
    /// <summary>
    /// Orders by star, then quality, then level, all descending.
    /// </summary>
    private int StarGeneralSort(Card x,Card y)
    {
        if (x.Star == y.Star)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Level == y.Level)
                {
                    return 0;
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return y.Star - x.Star;
        }
    }
    /// <summary>
    /// Orders by quality, then star, then level, all descending.
    /// </summary>
    private int QualityGeneralSort(Card x,Card y)
    {
        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Star == y.Star)
            {
                if (x.Level == y.Level)
                {
                    return 0;
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return y.Star - x.Star;
            }
        }
        else
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
    }
    private int ForceGeneralSort(Card x,Card y)
    {
        // Force uses integer division; HP 100, skill 30, attack 40 and int 20 give 50 + 10 + 30 =
        // 90. Ties fall back to quality, star and level.
        int forceX = x.HealthPoint / 2 + x.SKillPoint / 3+(x.AttackValue+x.IntPoint)/2;
        int forceY = y.HealthPoint / 2 + y.SKillPoint / 3+(y.AttackValue+y.IntPoint)/2;
        if (forceX == forceY)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    if (x.Level == y.Level)
                    {
                        return 0;
                    }
                    else
                    {
                        return y.Level - x.Level;
                    }
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return forceY - forceX;
        }
    }
    /// <summary>
    /// Groups cards by camp in descending order, then by InfoID descending within a camp.
    /// </summary>
    private int TypeGeneralSort(Card x,Card y)
    {
        if (x.Info.Camp == y.Info.Camp)
        {
            if (x.InfoID == y.InfoID)
            {
                return 0;
            }
            else
            {
                return y.InfoID - x.InfoID;
            }
        }
        else
        {
            return y.Info.Camp - x.Info.Camp;
        }
    }

    /// <summary>
    /// Uses the sorted General cards: forward slot j takes cardList[j] and rearguard slot k takes
    /// cardList[k + 3].
    /// </summary>
    public void AutoGrouping(CrossPvpContingenPage contingenPage,CrossPvpContingenPage.SortKind kind)
    {
        List<Card> cardList = PlayerData.Instance.FindTypeCardList(CardType.General);
        GeneralSort(ref cardList, kind);
        List<Card> forwardTeam = contingenPage.crossPvpPage.GetForwardTeam();
        List<Card> rearguardTeam = contingenPage.crossPvpPage.GetRearguardTeam();
        // Pads with nulls when there are fewer cards than slots; with three forward slots, three
        // rearguard slots and four cards, two nulls are added, so the rearguard gets card 3, null,
        // null.
        if (cardList.Count < forwardTeam.Count + rearguardTeam.Count)
        {
            // The count is captured first because Add grows the list during the loop.
            int offsetValue = cardList.Count;
            for (int i = 0; i < forwardTeam.Count + rearguardTeam.Count - offsetValue; i++)
            {
                cardList.Add(null);
            }
        }
        for (int j = 0; j < forwardTeam.Count; j++)
        {
            // Team index 0 is the forward team and 1 is the rearguard.
            contingenPage.crossPvpPage.SetTeamMember(0, j, cardList[j]);
        }
        for (int k = 0; k < rearguardTeam.Count; k++)
        {
            contingenPage.crossPvpPage.SetTeamMember(1, k, cardList[k + 3]);
        }
        contingenPage.SetNewTeam(forwardTeam, rearguardTeam);
    }

    private void SetCardButtonList(List<Card> forwardTeam,List<Card> rearguardTeam) {
        if (cardSprite == null)
        {
            return;
        }
        // Clearing here keeps list positions aligned with slot indexes after a rebuild.
        cardButtonList.Clear();
        for (int i = 0; i < cardSprite.Length; i++)
        {
            if (i < 3)
            {
                SetCardButton(i, forwardTeam[i]);
            }
            if (i >= 3)
            {
                SetCardButton(i, rearguardTeam[i - 3]);
            }
        }
    }
    /// <summary>
    /// A null card still adds a null entry so later slots keep their indexes.
    /// </summary>
    private void SetCardButton(int index, Card card)
    {
        if (card == null)
        {
            cardButtonList.Add(null);
            return;
        }
        // Instantiates the CardButton prefab from Resources under the slot sprite's parent.
        GameObject cardButtonGameObj = NGUITools.AddChild(cardSprite[index].transform.parent.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
        cardButtonGameObj.transform.localPosition = new Vector3(0, 2.5f, 0);
        CardButton cmpCardBtn = cardButtonGameObj.GetComponent<CardButton>();
        // The component is added before the null check, so the list keeps one entry per slot.
        cardButtonList.Add(cmpCardBtn);
        if (cmpCardBtn == null)
        {
            return;
        }
        SetCardButtonProperty(cmpCardBtn, card);
    }
    /// <summary>
    /// The last three labels hold team totals, so only the first Length - 3 labels get member
    /// values.
    /// </summary>
    public void SetPowerLabel(List<Card> forwardTeam, List<Card> rearguardTeam)
    {
        for (int i = 0; i < valueLabel.Length - 3; i++)
        {
            if (i < 3)
            {
                SetMemberPowerLabel(i, forwardTeam[i]);
            }
            else if (i >= 3)
            {
                SetMemberPowerLabel(i, rearguardTeam[i - 3]);
            }
        }
        SetTeamPower(forwardTeam, rearguardTeam);
    }
    private void SetMemberPowerLabel(int index, Card card)
    {
        // Power is computed with the player's MilitarySaintLevel.
        valueLabel[index].text = FightingFormula.CardPower(card, PlayerData.Instance.MilitarySaintLevel).ToString();
    }
    /// <summary>
    /// Sums member power for each team, writes labels 6-8 and stores the total in groupPower.
    /// </summary>
    private void SetTeamPower(List<Card> forwardTeam,List<Card> rearguardTeam)
    {
        int forward = 0;
        int rearguard = 0;
        int total = 0;
        for (int i = 0; i < forwardTeam.Count; i++)
        {
            forward += FightingFormula.CardPower(forwardTeam[i], PlayerData.Instance.MilitarySaintLevel);
        }
        for (int j = 0; j < rearguardTeam.Count; j++)
        {
            rearguard += FightingFormula.CardPower(rearguardTeam[j], PlayerData.Instance.MilitarySaintLevel);
        }
        total = forward + rearguard;
        valueLabel[6].text = forward.ToString();
        valueLabel[7].text = rearguard.ToString();
        valueLabel[8].text = total.ToString();
        groupPower = total;
    }

    /// <summary>
    /// Reuses the drag components when an entry already has them, so repeated sorts do not stack
    /// duplicates.
    /// </summary>
    private void SetScrollPanelCard(List<Card> materialCardList)
    {
        GameObject panel = gameObjects[1];
        for (int index = 0; index < materialCardList.Count; index++)
        {
            if (martialObjList[index].GetComponent<UIDragScrollView>() == null)
            {
                martialObjList[index].AddComponent<UIDragScrollView>();
            }
            if (martialObjList[index].GetComponent<CrossPvpDragRoleBtn>() == null)
            {
                roleBtn = martialObjList[index].AddComponent<CrossPvpDragRoleBtn>();
            }
            else
            {
                roleBtn = martialObjList[index].GetComponent<CrossPvpDragRoleBtn>();
            }
            GroupCardButton groupButton = martialObjList[index].GetComponent<GroupCardButton>();
            groupButton.ScrapEXP.gameObject.SetActive(false);
            groupButton.Panel = panel;
            groupButton.Parent = panel.GetComponent<ScrollPanel>().ObjParent;
            groupButton.ShowCardData(materialCardList[index]);
            // Each entry is tied to the scene's CrossPvpPage and its own card data.
            roleBtn.crossPvpPage = UnityEngine.Object.FindObjectOfType<CrossPvpPage>();
            roleBtn.groupCardButton = groupButton;
            roleBtn.cardData = materialCardList[index];
            // Dragging clones the entry and restricts movement to the vertical axis, so horizontal
            // gestures still scroll the panel.
            roleBtn.restriction = UIDragDropItem.Restriction.Vertical;
            roleBtn.cloneOnDrag = true;
            martialObjList[index].transform.localScale = Vector3.one * 0.9f;
        }
    }
    /// <summary>
    /// Re-sorts only when the General card count still matches the entries built earlier, because
    /// entries are rewritten by index and never created here.
    /// </summary>
    public void SortMatrialByKind(CrossPvpContingenPage.SortKind kind)
    {
        List<Card> cardList = PlayerData.Instance.FindTypeCardList(CardType.General);
        if (cardList.Count != martialObjList.Count)
        {
            Debug.LogError("scroll object count is NOT equal to general cards count");
            return;
        }
        // Sorting and filling wait one frame, as during the first build.
        CDaemon.CallAfterOneFrame(()=> {
            GeneralSort(ref cardList, kind);
            SetScrollPanelCard(cardList);
        });
    }

    /// <summary>
    /// Slot buttons are display-only: the level badge is shown, and the button and collider are
    /// disabled so they take no clicks.
    /// </summary>
    private void SetCardButtonProperty(CardButton cmpCardBtn, Card card)
    {
        CardButton.Property p = new CardButton.Property();
        p.card = card;
        p.enableState = CardEnable.Normal;
        p.sortType = SortType.Camp;
        p.isUsing = false;
        p.isLockShow = false;
        p.isBottomShow = false;
        cmpCardBtn.ShowCardButton(p, false);
        cmpCardBtn.cardLV.gameObject.SetActive(true);
        cmpCardBtn.cardLVBackGround.gameObject.SetActive(true);
        cmpCardBtn.GetComponent<UIButton>().enabled = false;
        cmpCardBtn.GetComponent<BoxCollider>().enabled = false;
    }
    /// <summary>
    /// Buttons are destroyed immediately so the slot parents are empty before SetCardButtonList
    /// rebuilds them on the next frame.
    /// </summary>
    public void SetNewTeam(List<Card> forwardTeam, List<Card> rearguardTeam)
    {
        if (cardSprite == null)
        {
            return;
        }
        for (int i = 0; i < cardSprite.Length; i++)
        {
            if (cardButtonList[i] != null)
            {
                GameObject.DestroyImmediate(cardButtonList[i].gameObject);
            }
        }
        CDaemon.CallAfterOneFrame(()=> {
            SetCardButtonList(forwardTeam, rearguardTeam);
        });
    }
    /// <summary>
    /// Plays each position tween backward so the elements return to their start positions.
    /// </summary>
    public void PlayFadeOut()
    {
        for (int i = 0; i < fadeInTweenPos.Length; i++)
        {
            fadeInTweenPos[i].PlayReverse();
        }
    }
}
