using UnityEngine;

/// <summary>
/// Holds references to the widgets of the mode's main page; it only has behaviour for the fade-out,
/// and the widgets are filled in by whichever page drives it.
/// </summary>
public class RealTimePageContents : MonoBehaviour
{
    public UILabel ResultLabel;//結果, 勝利/失敗
    public UIButton StartBtn;// 開始戰鬥
    public UIButton ReFreshBtn;//開始戰鬥
    public UIButton QAInfo; //說明按鈕
    public UIButton Shop;// 商店按鈕
    public UILabel ShopLabel;
    public UILabel BattleTime;//開始時間
    public UISprite[] WinNum;//連勝次數
    public GameObject[] LoseCount;//連敗次數
    public GameObject[] LoseBg;//連敗次數bg
    public UIButton GetRewardBtn; //領取獎勵
    public UILabel GetRewardLabel;
    public UIButton GiveUpBtn;//放棄
    public UILabel GiveUpLabel;
    public UILabel StartBattleLabel;//開始戰鬥label
    public UIButton RewardInfoBtn; //獎勵說明
    public UIButton SeasonRewardInfoBtn;//賽季獎勵
    public UILabel WinCount;//連勝
    public UIButton ShowRankBtn;//查看排名
    public UILabel ShowRankBtnLabel;//查看排名文字
    public UITexture SelfRankText; //自己的排名
    public UILabel SelfRankLabel;//自己的排名 label version
    public UILabel WinPoint;//勝場數
    public UILabel EndTimeTitle;// 結束文字
    public UILabel TimeLabel;// 剩餘時間
    public UISprite WinWordSprie;//勝利or結束圖
    public UIButton WIFIBtn; //無對戰對手的時候，測試Wifi
    public UILabel WIFILabel;
    public UITexture RewardBox;//獎勵
    public TweenPosition[] FadeInPos;
    public TweenScale[] FadeInScale;

    /// <summary>
    /// Plays every position and scale tween backwards so the page animates out; the tweens must
    /// already have played forward for the reverse to have anything to undo.
    /// </summary>
    public void PlayFadeOut()
    {
        for (int i = 0; i < FadeInPos.Length; i++) {
            FadeInPos[i].PlayReverse();
        }
        for (int i = 0; i < FadeInScale.Length; i++) { 
            FadeInScale[i].PlayReverse();
        }
    }
}
