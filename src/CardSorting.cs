/*
 * Sorts lists of Card in place by a selectable key. For most keys, cards with the higher value
 * come first. The chosen SortType lives in one static field that every caller shares: SortCards
 * with a type stores it, the Type setter changes it, and SortCards without a type reuses whatever
 * was stored last. _CompareCards picks the primary comparison for that key. Ties under most keys
 * then cascade through RankCompare (Star), QualityCompare (Info.Type), CardIDCompare (InfoID) and
 * finally LevelCompare, so two cards compare equal only when all of these match.
 */
using System.Collections.Generic;
using Game;

public class CardSorting
{
	/// <summary>
	/// Because m_type is static, creating any instance resets the sort key to Rank for every
	/// caller, not just for this object.
	/// </summary>
	public CardSorting()
	{
        m_type = SortType.Rank;
	}

	/// <summary>
	/// Shared by all callers, so a SortCards call with a type changes the order that later
	/// type-less SortCards calls produce.
	/// </summary>
	static SortType m_type;

	/// <summary>
	/// The property is write-only; the value takes effect on the next SortCards call.
	/// </summary>
	public static SortType Type
    {
        set
        {
            m_type = value;
        }
    }


	/// 没有返回值，因为它会直接修改传入的参数
	public static void SortCards(List<Card> cardsList)
	{
		// List<T>.Sort is not stable, so cards that compare equal, such as two with the same
		// GotDateTime under GotTime, may swap places between calls.
		cardsList.Sort(_CompareCards);
	}

	/// <summary>
	/// The list is sorted in place and the same instance is returned, so the return value and the
	/// argument are one list.
	/// </summary>
	public static List<Card> SortCards(List<Card> cardsList, SortType type)
    {

        m_type = type;
		cardsList.Sort(_CompareCards);

        return cardsList;
	}

	/// <summary>
	/// 排序函数, 优先顺序：传入排序类型。
	/// </summary>
	/// <returns> 返回1表示前一个card放到后一个card后面，0表示保持原位置，-1表示前一个card放到后一个card前面</returns>
	private static int _CompareCards(Card cardOne, Card cardTwo)
	{
		int compareResult = 0;

		// Returning -1 puts cardOne first. For example, under HP a card with 300 against one with
		// 200 gives -1, so the 300 card leads. A type with no case leaves 0, making every pair
		// equal.
		switch(m_type)
		{
		case SortType.HP:
			if(cardOne.HealthPoint == cardTwo.HealthPoint)
			{
				compareResult = RankCompare(cardOne, cardTwo);
			}
			else
			{
				compareResult = (cardOne.HealthPoint < cardTwo.HealthPoint) ? 1 : -1;
			}
			break;
		case SortType.SP:
			if(cardOne.SKillPoint == cardTwo.SKillPoint)
			{
				compareResult = RankCompare(cardOne, cardTwo);
			}
			else
			{
				compareResult = (cardOne.SKillPoint < cardTwo.SKillPoint) ? 1 : -1;
			}
			break;
		case SortType.STR:
			if(cardOne.AttackValue == cardTwo.AttackValue)
			{
				compareResult = RankCompare(cardOne, cardTwo);
			}
			else
			{
				compareResult = (cardOne.AttackValue < cardTwo.AttackValue) ? 1 : -1;
			}
			break;
		case SortType.INT:
			if(cardOne.IntPoint == cardTwo.IntPoint)
			{
				compareResult = RankCompare(cardOne, cardTwo);
			}
			else
			{
				compareResult = (cardOne.IntPoint < cardTwo.IntPoint) ? 1 : -1;
			}
			break;
		case SortType.Camp:
			compareResult = CampCompare(cardOne, cardTwo);
			break;
        case SortType.Rank:
            // RankCompare checks Star again, so cards with equal Star go straight on to
            // QualityCompare.
            if(cardOne.Star == cardTwo.Star)
            {
                compareResult = RankCompare(cardOne, cardTwo);
            }
            else
            {
                compareResult = cardOne.Star < cardTwo.Star ? 1 : -1;
            }
            break;
        case SortType.GotTime:
            // GotTime has no tie-break, so cards with equal times compare as 0.
            compareResult = GotTimeCompare(cardOne, cardTwo);
            break;
        case SortType.LV:
            compareResult = LevelCompare(cardOne, cardTwo);
            break;
        case SortType.Usage:
            compareResult = UsageCompare(cardOne, cardTwo);
            break;
        default:
			break;
        }

		return compareResult;
	}

    private static int GotTimeCompare(Card cardOne, Card cardTwo)
    {
        // A later GotDateTime returns -1, so the newest cards come first.
        if (cardOne.GotDateTime < cardTwo.GotDateTime)
        {
            return 1;
        }
        else if (cardOne.GotDateTime > cardTwo.GotDateTime)
        {
            return -1;
        }

        return 0;
    }

    static int RankCompare(Card cardOne, Card cardTwo)
    {
        if (cardOne.Star < cardTwo.Star)
        {
            return 1;
        }
        else if (cardOne.Star > cardTwo.Star)
        {
            return -1;
        }
        return QualityCompare(cardOne, cardTwo);
    }

    static int LevelCompare(Card cardOne, Card cardTwo)
    {
        if (cardOne.Level < cardTwo.Level)
        {
            return 1;
        }
        else if (cardOne.Level > cardTwo.Level)
        {
            return -1;
        }
        return 0;
    }


    static int UsageCompare(Card cardOne, Card cardTwo)
    {
        // Cards are ordered by their translated weights, not by the raw usage codes.
        var usage1 = translateUsage(cardOne.Info.Usage);
        var usage2 = translateUsage(cardTwo.Info.Usage);
        if (usage1 < usage2)
        {
            return 1;
        }
        else if (usage1 > usage2)
        {
            return -1;
        }
        return QualityCompare(cardOne, cardTwo);
    }

    private static int translateUsage(int Usage)
    {
        // Integer division takes the code's group, e.g. 900101 / 100 = 9001, which the second
        // switch weights to 900101 * 22 = 19802222; 900001 is in group 9000 and becomes 900001 *
        // 18 = 16200018, so the 9001 card sorts first.
        int group = Usage / 100;
        if (group == 9000)
        {
            switch(Usage)
            {
		    case 900001: //戰斗
                return Usage * 18;
            case 900002: //經驗
                return Usage * 17;
            case 900006: //夢魔
                return Usage * 16;
            case 900008: //指導
                return Usage * 15;
            case 900014: //樂園
                return Usage * 14;
            case 900003: //材料
                return Usage * 13;
            case 900004: //素材
                return Usage * 12;
            case 900005: //圖鑒
                return Usage * 11;
            case 900010: //仙跡
                return Usage * 10;
            case 900011: //記憶
                return Usage * 9;
            case 900012: //仙卡
                return Usage * 8;
            case 900013: //仙劍
                return Usage * 7;
            case 900007: //關卡劇情
                return Usage * 2;
            case 900009: //記憶
                return Usage * 1;
            default:
                break;
            }
            // Codes in group 9000 that are not listed keep their raw value, which puts them after
            // every weighted code.
            return Usage;
        }
        switch(group)
        {
        case 9001: //同伴
            return Usage * 22;
        case 9002: //式神
            return Usage * 21;
        case 9003: //妖魔
            return Usage * 20;
        case 9004: //聖獸
            return Usage * 19;
        case 9011: //寶箱
            return Usage * 6;
        case 9012: //寶箱
            return Usage * 5;
        case 9013: //寶箱
            return Usage * 4;
        case 9014: //图片
            return Usage * 3;
        default:
            break;
        }
        // Codes outside every listed group stay unweighted, so, for example, a usage of 5 sorts
        // after all weighted codes.
        return Usage;
    }

    static int CampCompare(Card cardOne, Card cardTwo)
    {
        int compareResult = 0;

        // When either camp is 0, the higher camp returns -1 and goes first, which pushes camp 0
        // behind the others. For camps 0 and 3, cardOne at 0 gets 1 and moves after the camp-3
        // card.
        if (cardOne.Info.Camp == 0 || cardTwo.Info.Camp == 0)
        {
            if (cardOne.Info.Camp > cardTwo.Info.Camp)
            {
                compareResult = -1;
            }
            else if (cardOne.Info.Camp < cardTwo.Info.Camp)
            {
                compareResult = 1;
            }
            else
            {
                compareResult = RankCompare(cardOne, cardTwo);
            }
        }
        else if (cardOne.Info.Camp > cardTwo.Info.Camp)
        {
            compareResult = 1;
        }
        else if (cardOne.Info.Camp < cardTwo.Info.Camp)
        {
            compareResult = -1;
        }
        else
        {
            compareResult = RankCompare(cardOne, cardTwo);
        }

        return compareResult;
    }

    static int LVGeneralCompare(Card cardOne, Card cardTwo)
    {
        // The order here is ascending by Info.Type, the reverse of QualityCompare.
        if (cardOne.Info.Type < cardTwo.Info.Type)
        {
            return -1;
        }
        else if (cardOne.Info.Type > cardTwo.Info.Type)
        {
            return 1;
        }
        return CardIDCompare(cardOne, cardTwo);
    }

    /// <summary>
    /// 按照物品品质排序
    /// </summary>
    static int QualityCompare(Card cardOne, Card cardTwo)
    {
        // A higher Info.Type goes first; equal types fall through to CardIDCompare.
        if (cardOne.Info.Type < cardTwo.Info.Type)
        {
            return 1;
        }
        else if (cardOne.Info.Type > cardTwo.Info.Type)
        {
            return -1;
        }
        return CardIDCompare(cardOne, cardTwo);
    }

    /// <summary>
    /// 物品比较
    /// </summary>
    static int CardIDCompare(Card cardOne, Card cardTwo)
    {
        int compareResult = 0;
        // Cards with the same InfoID are ordered by Level, highest first.
        if (cardOne.InfoID == cardTwo.InfoID)
        {
            return LevelCompare(cardOne, cardTwo);
        }

        // When one InfoID is 0, the larger one returns 1 and moves back, so the zero-ID card comes
        // first.
        if (cardOne.InfoID == 0 || cardTwo.InfoID == 0)
        {
            if (cardOne.InfoID > cardTwo.InfoID)
            {
                compareResult = 1;
            }
            else if (cardOne.InfoID < cardTwo.InfoID)
            {
                compareResult = -1;
            }
            else
            {
                return LevelCompare(cardOne, cardTwo);
            }
        }
        else if (cardOne.InfoID > cardTwo.InfoID)
        {
            // When both IDs are non-zero, the larger InfoID is placed first.
            compareResult = -1;
        }
        else if (cardOne.InfoID < cardTwo.InfoID)
        {
            compareResult = 1;
        }
        else
        {
            return LevelCompare(cardOne, cardTwo);;
        }

        return compareResult;
    }
}
