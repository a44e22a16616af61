/*
 * Shows one card's fragment progress and a check mark in the album UI. ShowNeedBar reads owned and
 * needed fragment counts, using a different lookup for fragment cards than for other cards, writes
 * them to the label and slider, and then calls ShowCheckPoint. ShowCheckPoint repeats the fragment
 * count and also tests whether the player's bag holds enough rank-up materials, enabling the check
 * if either test passes. The three private helpers build the material list that the material test
 * walks.
 */
using Game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class AtlasItem : MonoBehaviour
{
    public GameObject CardButtonPref;
    public GameObject CardBtn;
    public UILabel totleScrap;
    public UISlider ScrapEXP;
    public UISprite Check;

    /// <summary>
    /// Set only by ShowNeedBar; they keep the values from the last card shown.
    /// </summary>
    private int NeedFragment;
    private int HaveFragment;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void HideNeedBar()
    {
        ScrapEXP.gameObject.SetActive(false);

    }

    public void ShowNeedBar(Card card)
    {
        // A null card leaves the bar, label and check exactly as they were.
        if (card != null)
        {
            ScrapEXP.gameObject.SetActive(true);
            //需要碎片數
            if (card.Info.Type != CardType.Fragment)
            {
                //碎片 = 將要養成的  -1星  昇華 所需碎片數量
                NeedFragment = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
                //擁有碎片
                HaveFragment = Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
            }
            else
            {
                //碎片 = 將要養成碎片 需求數量
                NeedFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false).Star);
                //擁有碎片
                HaveFragment = Game.GameApp.Instance.SelfData.fragment[card.Info.ID];
            }

            // Example: 30 owned and 50 needed gives the label "30/50" and a slider value of 0.6.
            totleScrap.text = string.Format("{0}/{1}", HaveFragment, NeedFragment);
            ScrapEXP.sliderValue = HaveFragment / (float)NeedFragment;

            // At or above the wake-up star limit, the label shows MAX and the slider is scaled
            // against 999, so 333 owned fills one third of the bar.
            if(card.Star >= Game.GameApp.Instance.SelfData.WakeupStarLimit)
            {
                totleScrap.text = string.Format("{0}/{1}", HaveFragment, "MAX");
                ScrapEXP.sliderValue = HaveFragment / 999f;
            }
            ShowCheckPoint(card);
        }


    }

    private void ShowCheckPoint(Card checkcard)
    {
        int haveFragment = 0;

        //「即將進化的卡片對應的碎片數量」及「玩家目前擁有該碎片數量」
        if (checkcard.Info.Type != CardType.Fragment)
        {
            int fragmentID = CommonData.Instance.SurpassDataTable.GetSurpassData(checkcard.InfoID).FragmentID;
            haveFragment = Game.GameApp.Instance.SelfData.fragment[fragmentID];

        }
        else
        {
            haveFragment = Game.GameApp.Instance.SelfData.fragment[checkcard.InfoID];

        }

        int needFragment = 0;
        //碎片 = 將要養成的卡片  -1星  昇華 所需碎片數量
        if (checkcard.Info.Type != CardType.Fragment)
        {
            needFragment = CommonData.Instance.GameSettings.SurpassFragment(checkcard.Star + 1);
        }
        else
        {
            needFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(checkcard.Info.ID), false).Star);
        }

        if (checkcard.Star >= Game.GameApp.Instance.SelfData.WakeupStarLimit)
        {
            // Maxed cards get a need so large that only the material test below can turn the check
            // on.
            needFragment = 99999999;
        }

        bool AlliancePlayerNeed = true;
        //當前要強化的卡面是否有足夠素材
        RankupData rankupData = CommonData.Instance.RankupDataTable.GetFirstRankupData(checkcard.InfoID);
        // Keyed by material info ID. Each list holds the bag's cards with that ID, sorted by
        // SortType.LV and then reversed.
        Dictionary<int, List<Card>> materialInBag = new Dictionary<int, List<Card>>();
        if (rankupData != null && checkcard.Info.Type != CardType.Fragment)
        {
            for (int i = 0; i < rankupData.Materials.Count; i++)
            {
                // A material ID listed twice is collected once and shares one list.
                if (!materialInBag.ContainsKey(rankupData.Materials[i]))
                {
                    List<Card> cardList = GetMatrialListInBag(rankupData.Materials[i]);
                    CardSorting.SortCards(cardList, SortType.LV);
                    cardList.Reverse();
                    materialInBag.Add(rankupData.Materials[i], cardList);
                }
            }
            List<Card> CardInMaterialPN = GenerateMaterialList(rankupData, materialInBag);
            for (int i = 0; i < CardInMaterialPN.Count; i++)
            {
                int amountInMaterialAlbum = 0;
                // Compares the album entry's Amount, not the number of bag cards. A card missing
                // from the album counts as zero.
                Card findCard = (from X in GameApp.Instance.SelfData.CardAlbum.Values
                                 where X.InfoID == CardInMaterialPN[i].InfoID
                                 select X).FirstOrDefault();
                if (findCard != null)
                {
                    amountInMaterialAlbum = findCard.Amount;
                }
                // A single material short of its required amount fails the whole material test.
                if (amountInMaterialAlbum < rankupData.Amount[i])
                {
                    AlliancePlayerNeed = false;
                    break;
                }
            }
        }
        else
        {
            // Fragment cards and cards without rank-up data can earn the check only through
            // fragments.
            AlliancePlayerNeed = false;
        }

        if (haveFragment >= needFragment || AlliancePlayerNeed)
        {
            Check.enabled = true;
        }
        else
        {
            Check.enabled = false;
        }
    }

    private List<Card> GetMatrialListInBag(int id)
    {
        List<Card> listInBag = new List<Card>();
        listInBag = MainUIGeneral.GetCardAlbumList();
        List<Card> MetrailList = new List<Card>();
        // Keeps only the album cards whose info ID matches the requested material.
        for (int i = 0; i < listInBag.Count; i++)
        {
            if (listInBag[i].InfoID == id)
            {
                MetrailList.Add(listInBag[i]);
            }
        }
        return MetrailList;
    }

    private List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
    {
        List<Card> list = new List<Card>();
        // Each list is copied so that removing cards below leaves the caller's materialInBag
        // untouched.
        Dictionary<int, List<Card>> copyOfMaterilaInBag = new Dictionary<int, List<Card>>();
        //Deep Copy 代替 shallow Copy
        foreach (int key in materialInBag.Keys)
        {
            List<Card> listInCard = new List<Card>();
            listInCard.AddRange(materialInBag[key]);
            copyOfMaterilaInBag.Add(key, listInCard);
        }
        for (int i = 0; i < rankUpData.Materials.Count; i++)
        {
            // Entries with ID zero are skipped and add nothing to the result.
            if (rankUpData.Materials[i] != 0)
            {
                Card card = GenerateDefaultCard(rankUpData.Materials[i]);
                if (copyOfMaterilaInBag.ContainsKey(rankUpData.Materials[i]))
                {
                    //ignore sorting
                    List<Card> cards = copyOfMaterilaInBag[rankUpData.Materials[i]];
                    // Each slot takes the first remaining bag card and removes it, so repeated IDs
                    // use distinct cards. Example: two slots for ID 5 with one matching bag card
                    // gives the bag card for the first slot and a default card for the second.
                    if (cards.Count > 0)
                    {
                        card = cards[0];
                        cards.Remove(card);
                    }
                }
                list.Add(card);
            }
        }
        return list;
    }


    /// <summary>
    /// Builds a placeholder card with level 1, every skill level set to 1 and ID "-1". It fills
    /// slots the bag cannot supply.
    /// </summary>
    private Card GenerateDefaultCard(int cardID)
    {
        Card card = new Card();
        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;
        for (int i = 0; i < card.SkillLevelList.Length; i++)
        {
            card.SkillLevelList[i] = 1;
        }
        card.ID = "-1";
        return card;
    }

}
