/*
 * Shows the player's VIP level and progress toward the next one when started. It reads the next
 * table entry, vipLv + 1, and a null entry marks the maximum level. Both levels are split into
 * tens and ones digits drawn as sprites. The bar text, the remaining amount and the slider come
 * from the next entry's accumulated gold. At the maximum level the next-level widgets are hidden
 * and a max label is shown.
 */
using UnityEngine;
using Game;

public class VIPLevelBar : MonoBehaviour
{
    public UISprite VIPLevel_1;

    public UISprite VIPLevel_10;

    public UISprite VIPLevelNext_1;

    public UISprite VIPLevelNext_10;

    public UILabel Bar_Crystal;

    public UILabel nextCrystalLabel;

    public UILabel nextCrystalLabel2;

    public UILabel maxVIPLevelLabel;

    public UISprite nextCrystal;

    public UILabel nextCrystalValue;

    public UISlider ScrapEXP;

    public GameObject NextSprite;

    string Next;

    /// <summary>
    /// Sprite names indexed by digit value, 0 to 9.
    /// </summary>
    private string[] NumberID = new string[] { "kf_title_p65_0", // 0
                                               "kf_title_p65_1", // 1
                                               "kf_title_p65_2", // 2
                                               "kf_title_p65_3", // 3
                                               "kf_title_p65_4", // 4
                                               "kf_title_p65_5", // 5
                                               "kf_title_p65_6", // 6
                                               "kf_title_p65_7", // 7
                                               "kf_title_p65_8", // 8
                                               "kf_title_p65_9", // 9
                                               };

    public bool isVIP = true;

    void Start()
    {
        Initialize(GameApp.Instance.SelfData.vipLevel, GameApp.Instance.SelfData.vipExp);
    }

    public void Initialize(int vipLv, long nowCry)
    {
        Game.VipEntry entry = CommonData.Instance.VipTable[vipLv + 1];
        // When the next entry is null, lv stays at vipLv, so the next-level digits repeat the
        // current ones.
        int lv = entry != null ? (vipLv + 1) : vipLv;
        // For vipLv 9 with a next entry, the current tens digit is 0 and hidden, ones shows 9, and
        // the next level 10 shows tens 1 and ones 0.
        int lvPlus_1 = vipLv % 10;
        int lvPlus_10 = vipLv / 10;
        int lv_Plus1 = lv % 10;
        int lv_Plus10 = lv / 10;

        // 设置等级
        if (lvPlus_10 > 0)
        {
            VIPLevel_10.enabled = true;
            VIPLevel_10.spriteName = NumberID[lvPlus_10];
        }
        else
            VIPLevel_10.enabled = false;

        if (lv_Plus10 > 0)
        {
            VIPLevelNext_10.enabled = true;
            VIPLevelNext_10.spriteName = NumberID[lv_Plus10];
        }
        else
            VIPLevelNext_10.enabled = false;


        // 设置这一级的等级
        VIPLevel_1.spriteName = NumberID[lvPlus_1];
        VIPLevelNext_1.spriteName = NumberID[lv_Plus1];

        // Becomes the text MAX at the top level, so the bar reads as the current amount over MAX.
        Next = (entry != null ? entry.accumulatedGold.ToString() : "MAX");

        // 显示
        Bar_Crystal.text = nowCry.ToString() + "/" + Next;
        nextCrystalLabel.text = CommonData.Instance.TranslatedString(8000025);
        nextCrystalLabel2.text = CommonData.Instance.TranslatedString(8000026);
        // With 500 needed and 320 held this shows "180 ", with a trailing space.
        nextCrystalValue.text = (entry != null ? (entry.accumulatedGold - nowCry).ToString() + " " : "MAX");
        maxVIPLevelLabel.enabled = false;
        // With a next entry, 320 / 500 gives a slider value of 0.64. At the top level the fraction
        // uses a fixed divisor of 999 instead.
        ScrapEXP.sliderValue = entry != null ? nowCry / (float)CommonData.Instance.VipTable[vipLv + 1].accumulatedGold : nowCry / (float)999;

        // The max label is disabled just above and switched back on only here, so a call for a
        // lower level turns it off again.
        if (entry == null)
        {
            nextCrystalLabel.enabled = false;
            nextCrystalLabel2.enabled = false;
            nextCrystal.enabled = false;
            nextCrystalValue.enabled = false;
            maxVIPLevelLabel.enabled = true;
            maxVIPLevelLabel.text = CommonData.Instance.TranslatedString(5000665);
            NextSprite.SetActive(false);
        }
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
