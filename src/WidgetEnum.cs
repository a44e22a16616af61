/// <summary>
/// Indexes of the expedition team page's widgets in its WidgetCollector, after the four window
/// frames of UIEnumTable.Window: buttons first, then panels, then labels.
/// </summary>
public class WidgetEnum
{
    public enum Button
    {
        StartBtn = 4,
        AutoBtn,
        AutoCombat,
        AutoDefense,
        AutoPower,
        AutoSpeed,
        AutoWeapon,
        AtlasBtn,
        GroupInfoBtn,
        QandA_Btn,
        SortBtn,
        ClassSortBtn,
        ForceSortBtn,
        LevelSortBtn,
        StarSortBtn,
        TypeSortBtn,
        GroupBtn_1,
        GroupBtn_2,
        GroupBtn_3,
        GroupBtn_4,
        GroupBtn_5,
    }

    public enum Panel
    {
        AutoContent = 25,
        RuleContent,
        TeamGroupTip,
        InfoScreen_Main,
        InfoScreen_Snd,
        InfoScreen_Trd,
        FettersScrollPanel,
        MartialScrollPanel,
    }

    public enum Label
    {
        Combat = 33,
        SortLabel,
        MainInfo,
        SndInfo,
        TrdInfo,
        FetterLabel,
        MartialLabel,
    }
}
