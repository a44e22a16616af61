/*
 * Computes the text of notification badges for the game's menus and sends it to registered UI
 * components. A component registers with a set of Type values and receives the current badge
 * string at once. Later, callers report which types changed through SetTypeStaterValue, and each
 * registered component that accepts those types is recomputed. Every badge string comes from
 * _GetTypevalue, which reads player and table data through GameApp, PlayerData and CommonData and
 * returns an empty string when nothing needs attention. The component list exists only between
 * initialize and OnDestroy, so registering or refreshing outside that span throws a
 * NullReferenceException.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game;

public class StaterManager : MonoBehaviour 
{
    #region PUBLIC Variables

    /// <summary>
    /// Badge categories. Each member is tested by its own block in _GetTypevalue. A member with no
    /// block there, such as RankBoard, VIPShopPage or FBInvite, never produces a badge value.
    /// </summary>
    public enum Type
    {
        NewCard,
        Surpass,
        RankUp,
        DailyQuest,
        Quest,
        Mail,
        Friend,
        Mail_Friend,
        MainPage,
        Fight,
        Battle,
        Elite,
        ActBattle,
        AllGacha,
        GeneralGacha,
        EquipmentGacha,
        FriendGacha,
        DailyReward,
        StoreActivity,
        Gleg,
        LevelReward,
        StartReward,
        OnlineTimesReward,
        RankBoard,
        ComplexActivity,
        OpeningCarnival,
        VIPShopPage,
        GrowthFund,
        IAPGiftBag,
        SilverGacha,
        SystemUnlockReward,
        SpecialTimeBoss,
        RedPacket,
        ShareToFBReward,
        FBInvite,
        Num
    }

    /// <summary>
    /// Contract for a UI element that shows a badge. StaterType lists the types whose checks are
    /// combined into its value. CheckState tells SetTypeStaterValue whether a change to the given
    /// types concerns this element. SetValue receives the string from _GetTypevalue, which is empty
    /// when no badge should show.
    /// </summary>
    public interface StaterComponent
    {
        Type[] StaterType {get;}
        bool CheckState(Type[] type);
        void SetValue(string value);
    }

    #endregion

    #region IN class Variables

    /// <summary>
    /// Static reference returned by Instance. Nothing in this class assigns it, so it holds
    /// whatever was last passed to the Instance setter.
    /// </summary>
    static  StaterManager                       m_instance;
    /// <summary>
    /// Registered components. This is null until initialize runs and null again after OnDestroy,
    /// and registration or refresh in either state throws.
    /// </summary>
    List<StaterComponent>                       components;

    #endregion

    #region Properties

    #endregion

    #region PUBLIC methods

    void Start () 
    {
    }
    public static StaterManager                 Instance{get{return m_instance;}set{m_instance = value;}}
    /// <summary>
    /// Creates a fresh empty list. Calling it again drops every earlier registration without
    /// notifying those components.
    /// </summary>
    public void initialize()
    {
        components = new List<StaterComponent>();
    }
    /// <summary>
    /// Registers the components.
    /// </summary>
    /// <param name="component">Component.</param>
    public void RegisterComponents(StaterComponent component)
    {
        // List.Add accepts duplicates, so registering the same component twice makes it refresh
        // twice on each matching call.
        components.Add(component);
        // Sends the current value right away, computed from the component's own StaterType, so the
        // element shows the right badge without waiting for the next SetTypeStaterValue call.
        component.SetValue(_GetTypevalue(component.StaterType));
    }
    public void RemoveComponents(StaterComponent component)
    {
        // List.Remove drops only the first occurrence and does nothing when the component is not
        // registered.
        components.Remove(component);
    }
    /// <summary>
    /// Reports whether any of the given types currently has a badge. Any non-empty string counts,
    /// including "0" from MainPage and the gacha checks and "NEW" from the level checks.
    /// </summary>
    public bool GetHomeStater(params Type[] type)
    {
        return _GetTypevalue(type)!= string.Empty;
    }
    /// <summary>
    /// The passed types only select which components refresh. Each selected component's value is
    /// recomputed from its own StaterType, so a component watching {Mail, Friend} gets the combined
    /// result even when only Friend changed. SetValue must not register or remove components,
    /// because changing the list during this foreach throws an InvalidOperationException.
    /// </summary>
    public void SetTypeStaterValue( params Type[] type)
    {
        foreach (StaterComponent component in components) 
        {

            if (component.CheckState(type))
            {
                component.SetValue(_GetTypevalue(component.StaterType));
            }
        }
    }
    /// <summary>
    /// Comparison that orders cards by ascending InfoID, returning 1, -1 or 0 as List.Sort expects.
    /// Cards with equal InfoIDs compare as equal, and List.Sort is unstable, so their relative
    /// order is not fixed.
    /// </summary>
    int  AllCardsSort(Game.Card card1,Game.Card card2)
    {
        if (card1.InfoID > card2.InfoID)
        {
            return 1;
        }
        else if (card1.InfoID < card2.InfoID)
        {
            return -1;
        }
        else{
            return 0;
        }
    }
    /// <summary>
    /// Returns, in album order, every card from MainUIGeneral.GetCardAlbumList whose InfoID equals
    /// id. The result is an empty list when none match.
    /// </summary>
    List<Game.Card> GetMatrialListInBag( int id)
    {
        List<Game.Card> result = new List<Game.Card>();
        result = MainUIGeneral.GetCardAlbumList();
        List<Game.Card> newResult = new List<Game.Card> ();
        for (int i = 0; i<result.Count; i++) 
        {
            if (result [i].InfoID == id) 
            {
                newResult.Add (result[i]);
            }
        }
        return newResult;
    }
    /// <summary>
    /// Builds a card from table data alone: level 1, every skill level 1, and ID "-1".
    /// GenerateMaterialList uses it when the bag has no copy left of a required material.
    /// </summary>
    Game.Card GenerateDefaultCard( int cardID )
    {
        Game.Card card = new Card();
        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;

        for( int i=0; i<card.SkillLevelList.Length; i++ )
            card.SkillLevelList[i] = 1;

        card.ID = "-1";
        return card;
    }
    /// <summary>
    /// Picks one card for each summonable entry of SurpassDataTable. A card matches when its InfoID
    /// rounded down to a multiple of 100 equals the table ID; for example, InfoID 123456 gives
    /// 123456 / 100 * 100 = 123400. The first match in album order wins. When no card is owned, a
    /// default card is generated from the entry's FragmentID instead, and a null result is skipped.
    /// </summary>
    List<Game.Card> GetSurpassSelectorList()
    {
        List<Game.Card> generalList = new List<Game.Card>();
        List<Game.Card> allCardDic = new List<Game.Card>();
        allCardDic.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
                    
            Game.Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100);
            card = card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);
			if(card != null)
				generalList.Add(card);
            
            
        }
        return generalList;
    }
    /// <summary>
    /// Same selection as GetSurpassSelectorList, with cards of type Fragment removed. The Surpass
    /// check sums the power of these cards.
    /// </summary>
    public List<Game.Card> GetGeneralList()
    {
        List<Game.Card> generalList = new List<Game.Card>();
        foreach (Game.Card card in GetSurpassSelectorList())
        {
			if(card.Info.Type != CardType.Fragment)
            generalList.Add(card);
        }
        return generalList;
    }
    /// <summary>
    /// Generates the material list.
    /// </summary>
    /// <returns>The material list.</returns>
    /// <param name="rankUpData">Rank up data.</param>
    /// <param name="materialInBag">Material in bag.</param>
    List<Game.Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Game.Card>> materialInBag)
    {
        // Builds one card per non-zero entry of rankUpData.Materials. The bag lists are copied
        // first, so taking cards out here leaves the caller's dictionary lists unchanged. Each
        // entry takes the first remaining bag card with that ID, or a default card when none is
        // left. For Materials [A, A, 0] with one A in the bag, the result is [that A, default A].
        List<Game.Card> cardMaterialRaterU = new List<Game.Card>();
        Dictionary<int, List<Game.Card>> sameQualityMaterial = new Dictionary<int, List<Game.Card>>();

        foreach (int materialKey in materialInBag.Keys)
        {
            List<Card> a = new List<Card>();
            a.AddRange(materialInBag[materialKey]);
            sameQualityMaterial.Add(materialKey, a);
        }

        for (int i = 0; i < rankUpData.Materials.Count; i++)
        {
            // Zero entries are empty slots and produce no card, so the result can be shorter than
            // Materials.
            if (rankUpData.Materials[i] != 0)
            {
                Card card = GenerateDefaultCard(rankUpData.Materials[i]);
                if (sameQualityMaterial.ContainsKey(rankUpData.Materials[i]))
                {
                    List<Card> tempCardList = sameQualityMaterial[rankUpData.Materials[i]];
                    if (tempCardList.Count > 0)
                    {
                        card = tempCardList[0];
                        tempCardList.Remove(card);                                               
                    }
                }
                cardMaterialRaterU.Add(card);                                                   
            }
        }                 
        return cardMaterialRaterU;
    }
    /// <summary>
    /// Checks run in a fixed order, and the first one that finds something returns at once. The
    /// order of the blocks here, not the order of the types argument, therefore decides which value
    /// wins: for {Mail, Friend} with 3 pending mails and 2 inviters, the result is "3". Formats
    /// differ by check and can be "1", a count capped at 999, "NEW", "0", "True" or formatted text.
    /// </summary>
    string _GetTypevalue(Type[] types)
    {

        // NewCard: any album card flagged NewGot whose type is not General.
        if (Array.Exists(types, t => t == StaterManager.Type.NewCard))
        {
            foreach (Game.Card card in GameApp.Instance.SelfData.CardAlbum.Values)
            {
                if (card.NewGot && card.Info.Type != CardType.General)
                {

                    return "1";
                }
            }
        }




        // Surpass has three independent tests, and any of them returns "1". The first compares the
        // total power of GetGeneralList with the current MilitarySaint level. The second looks for
        // enough fragments for a summon or a star-up. The third looks for a General card whose
        // first rank-up materials are all in stock.
        if (Array.Exists(types, t => t == StaterManager.Type.Surpass))
        {


            int value = 0;
            List<Game.Card> cardList = new List<Game.Card>() ;
            cardList = GetGeneralList();
            for (int i = 0; i < cardList.Count; i++) 
            {
                value +=  FightingFormula.CardMilitarySaintPower(cardList[i]);
            }
            // Both the player level and the summed power must pass. The table row is chosen by the
            // player's current MilitarySaintLevel, so at level 3 the sum is compared with
            // Data[3].CompatExp.
            if ( GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.AllHeroOpenLevel 
                && value >= CommonData.Instance.MilitarySaintTable.Data[GameApp.Instance.SelfData.MilitarySaintLevel].CompatExp)
            {
                return "1";
            }

            foreach (int cardInfoId in CommonData.Instance.SurpassDataTable.summonCardInfoIds)
            {
                int fragmentId = CommonData.Instance.SurpassDataTable.GetSurpassData(cardInfoId).FragmentID;
                // Fragments owned for this summon entry, read from the player's fragment table by
                // the entry's FragmentID.
                int ownFragment = GameApp.Instance.SelfData.fragment[fragmentId];
                int needFragment = 0;

                // Same base-ID match as GetSurpassSelectorList: InfoID / 100 * 100 must equal the
                // table ID.
                Game.Card surpassCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => item.InfoID / 100 * 100 == cardInfoId);

                if (surpassCard != null)
                {
                    // For an owned card, the test applies only while its Star is below
                    // GetSurpassLevelPerTimes. Owned fragments are then compared with the cost of
                    // the next star, SurpassFragment(Star + 1). A card at or above that star value
                    // never triggers this test.
                    if (surpassCard.Star < CommonData.Instance.GameSettings.GetSurpassLevelPerTimes())
                    {
                        needFragment = CommonData.Instance.GameSettings.SurpassFragment(surpassCard.Star + 1);

                        if (ownFragment >= needFragment)
                        {
                            return "1";
                        }
                    }
                }
                else
                {
                    // For an unowned card, owned fragments are compared with the summon cost for
                    // the card's Rank.
                    needFragment = CommonData.Instance.GameSettings.SummonFragment(CommonData.Instance.FindCardInfo(cardInfoId).Rank);

                    if (ownFragment >= needFragment)
                    {
                        return "1";
                    }
                }
            }


            // Third test. Material lists are grouped by ID, and each is ordered as the reverse of
            // CardSorting's SortType.LV order. GenerateMaterialList then turns them into one card
            // per slot.
            foreach (Game.Card card in MainUIGeneral.GetCardAlbumList())
            {
                bool isAllMatireral = true;
                List<Game.Card> CardInMaterialPN = new List<Game.Card>();
                // Cards that are not General, and General cards without rank-up data, are marked
                // incomplete and never trigger the badge.
                if (card.Info.Type == CardType.General)
                {
                    CardInMaterialPN.Clear();
                    Game.RankupData rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
                    Dictionary<int, List<Game.Card>> materialInBag = new Dictionary<int, List<Game.Card>>();
                    if (rankUpData != null)
                    {
                        for (int i = 0; i < rankUpData.Materials.Count; i++)
                        {
                            // Each material ID is loaded once, even when it fills several slots.
                            // GenerateMaterialList then hands out one bag card per slot.
                            if (!materialInBag.ContainsKey(rankUpData.Materials[i]))
                            {
                                List<Card> sameKindCardsInBag = GetMatrialListInBag(rankUpData.Materials[i]);
                                CardSorting.SortCards(sameKindCardsInBag, SortType.LV);
                                sameKindCardsInBag.Reverse();
                                materialInBag.Add(rankUpData.Materials[i], sameKindCardsInBag);
                            }
                        }
                        CardInMaterialPN = GenerateMaterialList(rankUpData, materialInBag);
                        for (int tempCardCount = 0; tempCardCount < CardInMaterialPN.Count; tempCardCount++)
                        {
                            int ownMaterial = 0;

                            // Stock is the Amount of the first album card with the slot card's
                            // InfoID, or zero when there is none. It is compared with the required
                            // Amount at the same index, and the first shortfall stops the check
                            // for this card.
                            Card tempCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == CardInMaterialPN[tempCardCount].InfoID);
                            if (tempCard != null)
                            {
                                ownMaterial = tempCard.Amount;
                            }
                            if (ownMaterial < rankUpData.Amount[tempCardCount])
                            {
                                isAllMatireral = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isAllMatireral = false;
                    }
                }
                else
                {
                    isAllMatireral = false;
                }
                if (isAllMatireral)
                {
                    return "1";
                }
            }
        }

        // RankUp builds three pools of default cards from every album card whose Usage is 900005
        // or 900007. It then tests other non-General cards against their first rank-up recipe.
        if (Array.Exists(types, t => t == StaterManager.Type.RankUp))
        {

            List<Game.Card> m_PrecisionMatirial = new List<Game.Card>();
            List<Game.Card> m_DarwinMatirial = new List<Game.Card>();
            List<Game.Card> surpassMatirial = new List<Game.Card>();

            List<Game.Card> weapon = new List<Game.Card>();
            foreach (Game.Card card in MainUIGeneral.GetCardAlbumList())
            {
                // Each such card is sorted by its ExtraMaterialTable entry. An entry with
                // m_Dismantle 0 adds its needed cards to surpassMatirial, and any other entry adds
                // them to m_DarwinMatirial. A card with no entry adds a default copy of itself to
                // m_PrecisionMatirial.
                if ((card.Info.Usage == 900005) || (card.Info.Usage == 900007))
                {
                    if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID) &&
                        CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_Dismantle == 0)
                    {
                        List<int> cardList = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                        // m_NeedCardList holds (card ID, count) pairs. For [501, 2, 0, 3], the
                        // loop adds two default cards of ID 501 and skips the pair whose ID is 0.
                        // An odd trailing element is ignored, since the loop runs Count / 2 times.
                        for (int i = 0; i < cardList.Count / 2; i++)
                        {
                            if (cardList[i * 2] != 0)
                            {
                                for (int j = 0; j < cardList[i * 2 + 1]; j++)
                                {
                                    surpassMatirial.Add(MainUIGeneral.GenerateDefaultCard(cardList[i * 2], false));
                                }
                            }
                        }

                    }
                    else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID))
                    {
                        List<int> cardList = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                        for (int i = 0; i < cardList.Count / 2; i++)
                        {
                            if (cardList[i * 2] != 0)
                            {
                                for (int j = 0; j < cardList[i * 2 + 1]; j++)
                                {
                                    m_DarwinMatirial.Add(MainUIGeneral.GenerateDefaultCard(cardList[i * 2], false));
                                }
                            }
                        }
                    }
                    else
                    {
                        m_PrecisionMatirial.Add(MainUIGeneral.GenerateDefaultCard(card.InfoID, false));
                    }
                }
                else if ((card.Info.Type != CardType.General)
                            && (card.Info.Usage != 900005)
                            && (card.Info.Usage != 900004))
                {
                    // Candidates are non-General cards whose Usage is neither 900005 nor 900004.
                    // Only those with rank-up data and WeaponType Weapon are tested below.
                    weapon.Add(card);
                }
            }


            foreach (Game.Card cards in weapon)
            {
                // The recipe is split into ID lists that mirror the three pools. MaterialSID takes
                // entries with m_Dismantle 0, MaterialDID takes other ExtraMaterialTable entries,
                // and MaterialPID takes IDs without an entry. A requirement with count n appears n
                // times.
                List<int> MaterialPID = new List<int>();
                List<int> MaterialDID = new List<int>();
                List<int> MaterialSID = new List<int>();
                bool isallmat = false;
                Game.RankupData rankupdata = CommonData.Instance.RankupDataTable.GetFirstRankupData(cards.InfoID);
                if (rankupdata != null && cards.Info.WeaponType == Weapontype.Weapon)
                {
                    #region 图鉴材料
                    for (int j = 0; j < rankupdata.m_Materials.Count; j++)
                    {
                        if (rankupdata.m_Materials[j] != 0)
                        {
                            if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankupdata.m_Materials[j]) &&
                            CommonData.Instance.ExtraMaterialTable.Data[rankupdata.m_Materials[j]].m_Dismantle == 0)
                            {
                                List<int> cardList = CommonData.Instance.ExtraMaterialTable.Data[rankupdata.m_Materials[j]].m_NeedCardList;
                                for (int i = 0; i < cardList.Count / 2; i++)
                                {
                                    if (cardList[i * 2] != 0)
                                    {
                                        for (int k = 0; k < cardList[i * 2 + 1]; k++)
                                        {
                                            MaterialSID.Add(cardList[i * 2]);
                                        }
                                    }
                                }
                            }
                            else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankupdata.m_Materials[j]))
                            {
                                List<int> tempcardid = CommonData.Instance.ExtraMaterialTable.Data[rankupdata.m_Materials[j]].m_NeedCardList;
                                for (int i = 0; i < tempcardid.Count / 2; i++)
                                {
                                    if (tempcardid[i * 2] != 0)
                                    {
                                        for (int k = 0; k < tempcardid[i * 2 + 1]; k++)
                                        {
                                            MaterialDID.Add(tempcardid[i * 2]);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                MaterialPID.Add(rankupdata.m_Materials[j]);
                            }
                            #endregion
                        }

                    }
                    // The pools are copied for each weapon, so one weapon's matches do not use up
                    // cards needed by the next.
                    List<Game.Card> cardMaterialPN = new List<Game.Card>();
                    cardMaterialPN.AddRange(m_PrecisionMatirial);
                    List<Game.Card> cardMaterialRaterD = new List<Game.Card>();
                    cardMaterialRaterD.AddRange(m_DarwinMatirial);
                    List<Game.Card> cardMaterialRaterS = new List<Game.Card>();
                    cardMaterialRaterS.AddRange(surpassMatirial);
                    bool isListpenough = true;
                    bool isListdenough = true;

                    // Each required ID removes one matching card from its pool. The removal inside
                    // the foreach is followed at once by break, so the enumeration never continues
                    // over a changed list. The first ID without a match stops this stage.
                    for (int i = 0; i < MaterialPID.Count; i++)
                    {
                        isallmat = false;
                        foreach (Game.Card cardsP in cardMaterialPN)
                        {
                            if (cardsP.InfoID == MaterialPID[i])
                            {
                                cardMaterialPN.Remove(cardsP);
                                isallmat = true;
                                break;
                            }
                            isallmat = false;
                        }
                        if (isallmat == false)
                        {
                            isListpenough = false;
                            break;
                        }
                    }
                    if (isListpenough)
                    {
                        // Precision cards left unused join the next pool, and at the last stage
                        // the leftovers of both earlier pools join the surpass pool. A later
                        // requirement can therefore be met by a card from an earlier pool.
                        cardMaterialRaterD.AddRange(cardMaterialPN);
                        for (int i = 0; i < MaterialDID.Count; i++)
                        {
                            isallmat = false;
                            foreach (Game.Card cardD in cardMaterialRaterD)
                            {
                                if (cardD.InfoID == MaterialDID[i])
                                {
                                    cardMaterialRaterD.Remove(cardD);
                                    isallmat = true;
                                    break;
                                }
                                isallmat = false;
                            }
                            if (isallmat == false)
                            {
                                isListdenough = false;
                                break;
                            }
                        }
                        if (isListdenough)
                        {
                            cardMaterialRaterS.AddRange(cardMaterialRaterD);
                            for (int i = 0; i < MaterialSID.Count; i++)
                            {
                                isallmat = false;
                                foreach (Game.Card cardS in cardMaterialRaterS)
                                {
                                    if (cardS.InfoID == MaterialSID[i])
                                    {
                                        cardMaterialRaterS.Remove(cardS);
                                        isallmat = true;
                                        break;
                                    }
                                    isallmat = false;
                                }
                                if (isallmat == false)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // isallmat holds the result of the last match tried. It is true only if every
                    // stage that ran succeeded and at least one ID was required, so a recipe with
                    // all three ID lists empty gives no badge.
                    if (isallmat)
                    {
                        return "1";
                    }
                }
            }
        }

        // This and the following quest checks return "1" when at least one quest on the matching
        // UI page has status Complete.
        if (Array.Exists(types, t => t == StaterManager.Type.DailyQuest))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.DailyQuest && x.status == Quest.Status.Complete).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.LevelReward))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.LevelReward && x.status == Quest.Status.Complete).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.StartReward))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.StartReward && x.status == Quest.Status.Complete).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.OnlineTimesReward))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.OnlineReward && x.status == Quest.Status.Complete).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.Quest))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.Achievement && x.status == Quest.Status.Complete).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.ComplexActivity))
        {
            // Activity quests are those with uiPage 0 and type ActivityAchievement or
            // ActivityDailyQuest.
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == 0 && ((x.type == Quest.Type.ActivityAchievement && x.status == Quest.Status.Complete) || (x.type == Quest.Type.ActivityDailyQuest && x.status == Quest.Status.Complete)) ).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.GrowthFund))
        {
            // Counts only quests of type GrowthFund on the GrowthFund page.
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.GrowthFund && ((x.type == Quest.Type.GrowthFund && x.status == Quest.Status.Complete) || (x.type == Quest.Type.GrowthFund && x.status == Quest.Status.Complete)) ).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.SpecialTimeBoss))
        {
        }

        if (Array.Exists(types, t => t == StaterManager.Type.SystemUnlockReward))
        {
            // Keys are copied to a list so the table can be walked by position.
            List<int> id = new List<int>(CommonData.Instance.SystemUnlockTable.Data.Keys);

            for (int i = 0; i < id.Count; i++)
            {
                if (CommonData.Instance.SystemUnlockTable.Data[id[i]].m_OpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    // For each system already open at the player's level, the attribute key is
                    // m_ID * 100 + 1; for example, m_ID 12 gives 1201. An attribute value of 0 for
                    // that key gives the badge.
                    int value = CommonData.Instance.SystemUnlockTable.Data[id[i]].m_ID * 100 + 1;
                    if (GameApp.Instance.SelfData.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, value, 0) == 0)
                    {
                        return "1";
                    }
                }
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.IAPGiftBag))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.IAPGiftBag && ((x.type == Quest.Type.IAPGiftBag && x.status == Quest.Status.Complete) || (x.type == Quest.Type.IAPGiftBag && x.status == Quest.Status.Complete)) ).ToList().Count > 0)
            {
                return "1";
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.OpeningCarnival))
        {
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.NewServerGift && x.status == Quest.Status.Complete).ToList().Count > 0)
            {
                return "1";
            }
        }

        // Counts pending mail. Mail with sender ID 0 counts while its attachment is uncollected.
        // Other mail counts while unread, and once read only if it has an attachment still
        // uncollected. The count is capped at 999, so 1200 pending mails show "999".
        if (Array.Exists(types, t => t == StaterManager.Type.Mail))
        {
            int typevalue = 0;
            foreach (Mail mail in GameApp.Instance.SelfData.Inbox.Values)
            {
                if (mail.m_SenderID == 0)
                {
                    if(!mail.AttachmentGot)
                        typevalue++;
                }
                else
                {
                    if (mail.IsReaded)
                    {
                        if (mail.IsAttached)
                        {
                            if (!mail.AttachmentGot)
                                typevalue++;
                        }
                    }
                    else
                        typevalue++;
                }
            }

            typevalue = typevalue > 999 ? 999 : typevalue;
            if (typevalue > 0)
                return typevalue.ToString();
        }

        if (Array.Exists(types, t => t == StaterManager.Type.Gleg))
        {
            int valueNum = 0;

            // Gleg gives "1" when a current entry exists and the player's daily count for it is
            // zero. With no current entry, it gives nothing.
            GlegEntry data = CommonData.Instance.GlegTable.GetCurrentGleg();
            if (data != null && PlayerData.Instance.dailyGlegCount[data.id] == 0)
            {
                valueNum++;
            }

            if (valueNum > 0)
                return valueNum.ToString();
        }

        if (Array.Exists(types, t => t == StaterManager.Type.Friend))
        {
            // Friend: the number of inviters, capped at 999.
            int typevalue = GameApp.Instance.SelfData.Inviters.ToList().Count;
            typevalue = typevalue > 999 ? 999 : typevalue;
            if (typevalue > 0)
                return typevalue.ToString();
        }





        // MainPage returns on the first condition met, and valueNum stays 0, so any hit yields
        // "0", which GetHomeStater still counts as a badge. The conditions, in order, are: the
        // Gleg test, any complete available quest, any complete achievement except the NextDayGift
        // one, an expired daily reward, any mail with an uncollected attachment, and any inviter.
        if (Array.Exists(types, t => t == StaterManager.Type.MainPage))
        {
            int valueNum = 0;
            // 神兵
            GlegEntry data = CommonData.Instance.GlegTable.GetCurrentGleg();
            if (data != null && PlayerData.Instance.dailyGlegCount[data.id] == 0)
            {
                return valueNum.ToString();
            }

            // 任务
            int questCount = 0;
            List<Quest.QuestEntry> questlist = new List<Quest.QuestEntry>();
            questlist = CommonData.Instance.QuestTable.availableQuests;
            foreach (Quest.QuestEntry mail in questlist)
            {
                if (mail.status == Quest.Status.Complete)
                {
                    return valueNum.ToString();
                }
            }


            // 成就
            int achieveCount = 0;
            List<Quest.QuestEntry> aclist = new List<Quest.QuestEntry>();
            aclist = CommonData.Instance.QuestTable.availableAchievements;
            foreach (Quest.QuestEntry ach in aclist)
            {
                if (ach.id == CommonData.Instance.GameSettings.NextDayGift)
                    continue;
                if (ach.status == Quest.Status.Complete)
                {
                    return valueNum.ToString();
                }
            }


            //每日奖励
            int dailyCount = 0;
            bool dailyreward = DailyRewardPage.Expired;
            if (dailyreward)
            {
                return valueNum.ToString();
            }

            //邮件
            int mailCount = 0;
            foreach (Mail mail in GameApp.Instance.SelfData.Inbox.Values)
            {
                if (!mail.AttachmentGot)
                {
                    return valueNum.ToString();
                }
            }

            // 邀請的朋友
            int typevalue = GameApp.Instance.SelfData.Inviters.ToList().Count;
            if (typevalue > 0)
            {
                return valueNum.ToString();
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.Mail_Friend))
        {
            // Mail_Friend adds mails with uncollected attachments to the number of inviters,
            // capped at 999, so 2 mails and 4 inviters give "6". Unlike the Mail check, it does
            // not count unread mail that has no attachment.
            int mailNum = 0;
            foreach (Mail mail in GameApp.Instance.SelfData.Inbox.Values)
            {
                if (!mail.AttachmentGot)
                {
                    mailNum++;
                }
            }

            int friendNum = GameApp.Instance.SelfData.Inviters.ToList().Count;
            int totalNum = mailNum + friendNum;

            totalNum = totalNum > 999 ? 999 : totalNum;
            if (totalNum > 0)
                return totalNum.ToString();
        }

        // Fight gives "NEW" when any available Campaign, Story or SpecialBattle group is new. The
        // later lists are scanned only when the earlier ones had no new group.
        if (Array.Exists(types, t => t == StaterManager.Type.Fight))
        {
            bool hasNew = false;
            List<LevelGroup> campaignGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelGroupKind.Campaign);
            List<LevelGroup> storyGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelGroupKind.Story);
            List<LevelGroup> specialGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelGroupKind.SpecialBattle);
            for (int i = 0; i < campaignGroups.Count; i++)
            {
                if (GameApp.Instance.SelfData.IsNewLevelGroup(campaignGroups[i].Info.m_ID))
                {
                    hasNew = true;
                    break;
                }
            }
            if (!hasNew)
            {
                for (int w = 0; w < storyGroups.Count; w++)
                {
                    if (GameApp.Instance.SelfData.IsNewLevelGroup(storyGroups[w].Info.m_ID))
                    {
                        hasNew = true;
                        break;
                    }
                }
            }

            if (!hasNew)
            {
                for (int l = 0; l < specialGroups.Count; l++)
                {
                    if (GameApp.Instance.SelfData.IsNewLevelGroup(specialGroups[l].Info.m_ID))
                    {
                        hasNew = true;
                        break;
                    }
                }
            }

            if (hasNew)
            {
                return "NEW";
            }
        }

        // Battle covers only Campaign groups and is stricter than Fight. A new group counts only
        // if its open level is strictly below the player level and both the group named by
        // m_GroupOpenTypeID and the one named by m_ConditionValue are cleared. A player exactly at
        // m_GroupOpenLevel gets no badge from that group.
        if (Array.Exists(types, t => t == StaterManager.Type.Battle))
        {
            bool hasNew = false;
            List<LevelGroup> campaignGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelGroupKind.Campaign);
            List<LevelGroup> storyGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelGroupKind.Story);
            for (int i = 0; i < campaignGroups.Count; i++)
            {
                if (GameApp.Instance.SelfData.IsNewLevelGroup(campaignGroups[i].Info.m_ID)
                    && campaignGroups[i].Info.m_GroupOpenLevel < GameApp.Instance.SelfData.Level
                    && GameApp.Instance.SelfData.IsLevelGroupClear(campaignGroups[i].Info.m_GroupOpenTypeID)
                    && GameApp.Instance.SelfData.IsLevelGroupClear(campaignGroups[i].Info.m_ConditionValue))
                {
                    hasNew = true;
                    break;
                }
            }

            if (hasNew)
            {
                return "NEW";
            }
        }

        // Elite applies the same test as Battle to SpecialBattle groups.
        if (Array.Exists(types, t => t == StaterManager.Type.Elite))
        {
            bool hasNew = false;
            List<LevelGroup> specialGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelGroupKind.SpecialBattle);
            for (int i = 0; i < specialGroups.Count; i++)
            {
                if (GameApp.Instance.SelfData.IsNewLevelGroup(specialGroups[i].Info.m_ID)
                    && specialGroups[i].Info.m_GroupOpenLevel < GameApp.Instance.SelfData.Level
                    && GameApp.Instance.SelfData.IsLevelGroupClear(specialGroups[i].Info.m_GroupOpenTypeID)
                    && GameApp.Instance.SelfData.IsLevelGroupClear(specialGroups[i].Info.m_ConditionValue))
                {
                    hasNew = true;
                    break;
                }
            }

            if (hasNew)
            {
                return "NEW";
            }
        }

        // Below ActivityOpenLevel, ActBattle checks nothing. Otherwise, the first non-closed
        // LevelGroup activity whose first parameter names a new level group gives "NEW".
        if (Array.Exists(types, t => t == StaterManager.Type.ActBattle))
        {
            if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActivityOpenLevel)
            {
                List<Activity> list = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup);
                foreach (Activity activity in list)
                {
                    if (activity.CheckStatus == Activity.StatusKind.Closed)
                        continue;
                    if (GameApp.Instance.SelfData.IsNewLevelGroup(activity.Info.m_Parameters[0]) == true)
                    {
                        return "NEW";
                    }
                }
            }
        }

        // AllGacha gives "1" when either the Equipment or the Friendship cooldown has run out and
        // NewbieGachaRecord is set.
        if (Array.Exists(types, t => t == StaterManager.Type.AllGacha))
        {

            int badgeCount = 1;
            int equipmentCooldown = (int)PlayerData.Instance.gachaCooldown[GachaType.Equipment].TotalSeconds;
            int friendshipCooldown = (int)PlayerData.Instance.gachaCooldown[GachaType.Friendship].TotalSeconds;
            int friendshipValue = GameApp.Instance.SelfData.FriendshipValue;
            if (equipmentCooldown <= 0 || friendshipCooldown <= 0)
            {
                if (GameApp.Instance.SelfData.NewbieGachaRecord)
                {
                    return badgeCount.ToString();
                }
            }
        }
        // The cooldown checks return the non-positive remaining seconds as text, such as "0" or
        // "-5", which counts as a badge. The int cast truncates toward zero, so 0.7 seconds left
        // already gives 0 and reads as ready. Equipment and Friendship gacha also require
        // NewbieGachaRecord.
        if (Array.Exists(types, t => t == StaterManager.Type.GeneralGacha))
        {
            int cooldownSeconds = (int)PlayerData.Instance.gachaCooldown[GachaType.General].TotalSeconds;
            if (cooldownSeconds <= 0)
            {
                return cooldownSeconds.ToString();
            }
        }
        if (Array.Exists(types, t => t == StaterManager.Type.EquipmentGacha))
        {
            int cooldownSeconds = (int)PlayerData.Instance.gachaCooldown[GachaType.Equipment].TotalSeconds;
            if (cooldownSeconds <= 0 && GameApp.Instance.SelfData.NewbieGachaRecord)
            {
                return cooldownSeconds.ToString();
            }
        }

        if (Array.Exists(types, t => t == StaterManager.Type.FriendGacha))
        {
            int cooldownSeconds = (int)PlayerData.Instance.gachaCooldown[GachaType.Friendship].TotalSeconds;
            int friendshipValue = GameApp.Instance.SelfData.FriendshipValue;
            if (cooldownSeconds <= 0 && GameApp.Instance.SelfData.NewbieGachaRecord)
            {
                return cooldownSeconds.ToString();
            }

        }
        if(Array.Exists(types, t => t == StaterManager.Type.SilverGacha))
        {
            int cooldownSeconds = (int)PlayerData.Instance.gachaCooldown[GachaType.SilverCoin].TotalSeconds;
            int friendshipValue = GameApp.Instance.SelfData.FriendshipValue;
            if (cooldownSeconds <= 0)
            {
                return cooldownSeconds.ToString();
            }
        }

        // DailyReward returns "True", from bool.ToString, while DailyRewardPage.Expired is set.
        if (Array.Exists(types, t => t == StaterManager.Type.DailyReward))
        {
            bool expired = DailyRewardPage.Expired;
            if (expired)
            {
                return expired.ToString();

            }
        }
        if (Array.Exists(types, t => t == StaterManager.Type.StoreActivity))
        {
            // When a store event is available, the badge text is
            // MainUIGeneral.FormatString(5010001).
            StoreEvent storeEvent =  GameApp.Instance.ActivityData.GetAvailableStoreEvent();
            if (storeEvent != null)
            {
                return   MainUIGeneral.FormatString(5010001);  
            }
        }
            
        if (Array.Exists(types, t => t == StaterManager.Type.RedPacket))
        {
            DateTimeOffset tempDeadLine = GameApp.Instance.SelfData.setRedPackets.GetDeadline((int)Game.ActivityType.Qhongbao_New);
            // Remaining time until the Qhongbao_New deadline. Once it reaches zero or below the
            // badge is "1"; for example, a deadline 10 seconds past gives -10.
            TimeSpan timeSpan = GameApp.Instance.SelfData.setRedPackets.GetDeadline((int)Game.ActivityType.Qhongbao_New) - ServerTime.Now;
            if ((int)timeSpan.TotalSeconds <= 0)
            {
                return "1";
            }
        }
        if(Array.Exists(types, t => t == StaterManager.Type.ShareToFBReward))
        {
            // Quests on the ShareToFBReward page count when their status is Complete or NeedShare.
            if (CommonData.Instance.QuestTable.list.Where(x => x.uiPage == Quest.UIPage.ShareToFBReward && (x.status == Quest.Status.Complete || x.status == Quest.Status.NeedShare)).ToList().Count > 0)
            {
                return "1";
            }
        }
        // No check found anything, so no badge is shown.
        return string.Empty;
    }
    #endregion

    #region IN class methods

    /// <summary>
    /// Unity calls this when the object is destroyed. The list is cleared and dropped, so later
    /// registrations throw until initialize runs again, and then this object is passed to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        if (components != null)
        {
            components.Clear();
        }
        components = null;
		MRelease.ClearAllObjectPoint (this);
    }
    #endregion
}
