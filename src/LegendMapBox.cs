/*
 * A reward box button that passes its RewardID to Buy_Reward and picks one of two icons from the
 * player's daily count and clear state for a level.
 */
using UnityEngine;

public class LegendMapBox : MonoBehaviour
{
    public int RewardID;//箱子ID
    public UISprite Icon;
    public UITexture _Icon;
    public delegate void Click(int RewardID);
    public Click Buy_Reward;
    public void OnBtnClick()
    {
        if (Buy_Reward != null)
        {
            Buy_Reward(RewardID);
        }
    }
    /// <summary>
    /// A nonzero daily count wins over a cleared level; if neither holds, the icon is left as it
    /// was.
    /// </summary>
    public void SetIcon(int Levelid)
    {
        if (Game.GameApp.Instance.SelfData.dailyMiscCount[Levelid] >0)
        {
            Icon.spriteName = "kf_n1_p113";
        }
        else if(Game.GameApp.Instance.SelfData.IsLevelClear(Levelid))
        {
            Icon.spriteName = "kf_n1_p112";
        }
    }
    public void Set_Icon(int Levelid)
    {
        if (Game.GameApp.Instance.SelfData.dailyMiscCount[Levelid] > 0)
        {
            _Icon.mainTexture = Resources.Load("Texture/UI/box3_take") as Texture;
        }
        else if (Game.GameApp.Instance.SelfData.IsLevelClear(Levelid))
        {
            _Icon.mainTexture = Resources.Load("Texture/UI/box3_open") as Texture;
        }
    }
}
