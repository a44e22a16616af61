/*
 * Holds inspector-assigned references to the roulette screen's buttons, labels, icons, lights and
 * info panels, with no methods or behavior of its own. Whatever shows costs, bonuses, winners or
 * time left must write to these fields from outside, and any field left unassigned in the scene
 * stays null.
 */
using UnityEngine;

public class RouletteContent : MonoBehaviour
{
    /// <summary>
    /// IconTransform, RewardIcon and RewardButtons are separate arrays sized in the inspector;
    /// nothing here keeps their lengths equal.
    /// </summary>
    public Transform[] IconTransform;
    public GameObject[] RewardIcon;
    public GameObject FrameLight;
    public GameObject RewardLight;

    public UIButton BackButton;
    public UIButton ExchangeButton;
    public UIButton RankingButton;               // 查看排行按鈕
    public UIButton RankingRewardButton;         // 獎勵排行
    public UIButton TurnTenButton;
    public UIButton TurnOneButton;
    public UIButton StopButton;

    public UILabel TenTimeCost;
    public UILabel OneTimeCost;

    public GameObject CenterArea;   //NowBonus區域
    public GameObject bonusInfo;    // 獎金資訊牌
    public GameObject RewardInfo;   // 獎勵資訊牌

    public UILabel RewardInfoLabel;
    public UILabel RewardNameLabel;
    public UILabel NowBonus;        // 目前獎金
    public UILabel WinnerLabel;     // 中獎者
    public UILabel Winner;          // 上一位中獎者
    public UILabel Winnerbonus;     // 上一位中獎獎金
    public UILabel NoWinnerYet;     // 尚無人獲獎

    public GameObject TimeLeftArea;
    public UILabel TimeLeft;
    public UILabel GoldNumber;

    public UIButton[] RewardButtons;    // 獎勵牌button
    public GameObject SkipTurnTenButton; //略過十轉按鈕
    public GameObject StopTurnOneButton; //停止十連轉按鈕
    public GameObject LastWinner;       // 最後中獎者
    public GameObject RouletteScoreInfo;// 獎券數量資訊牌
    public UILabel RouletteScoreLabel;  // 獎券數量
    public UIButton RouletteCenterButton; // 搖搖樂抽取按鈕
    public UIButton HelpButton;           // 幫助按鈕

    public UILabel RouletteCoin;    // 中間金錢資訊
}
