/*
 * Fills a guild chapter tile. SetUp stores the level group, loads its background texture and sets
 * the chapter digit sprite. It then computes the progress percentage from the level table and
 * MsgHandler level data, and applies a status. Each SetUp helper ignores out-of-range input
 * without touching the tile. A later SetUpLockStatus(true) hides what SetUpStatus showed.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class BattlePageItemGuild : MonoBehaviour
{
    public UITexture m_BackgroundTexture;
    public UIButton m_Button;


    public UISprite m_ChapterNumberSprite;

    public UILabel m_PassedLabel;
    public UILabel m_NotPassedLabel;
    public UILabel m_ProgressLabel;
    public UISprite m_ProgressSprite;

    public UILabel m_StatusTimeOutLabel;
    public UILabel m_StatusRemainingTimeLabel;

    public GameObject m_Reward;
    public UILabel m_RewardAmountLabel;


    public GameObject m_BlackPlane;
    public GameObject m_Lock;



    private LevelGroup m_LevelGroup;

   public UIButton button
    {
        get { return m_Button;}
    }

    public LevelGroup LevelGroup
    {
        get { return m_LevelGroup; }
    }

    public void LoadBackgroundTexture(string name)
    {
        m_BackgroundTexture.mainTexture = Resources.Load("Texture/UI/" + name) as Texture;
    }


    /// <summary>
    /// Accepts 0 to 9 and uses it as the last character of the sprite name; other values leave the
    /// sprite unchanged.
    /// </summary>
    public void SetUpChapterNumberSprite(int chapterNum)
    {
        //chapterNum = 0 -9
        if (chapterNum < 0 || chapterNum >= 10)
        {
            return;
        }
        m_ChapterNumberSprite.spriteName = "kf_n1_t010_" + chapterNum.ToString();
    }

    /// <summary>
    /// For 45 the label reads 45/100 and the bar is scaled to 0.45 on x; exactly 100 shows the
    /// passed label instead of the not-passed one.
    /// </summary>
    public void SetUpProgessBar(int percent)
    {
        if (percent < 0 || percent > 100)
        {
            return;
        }
        if (percent == 100)
        {
            m_PassedLabel.gameObject.SetActive(true);
            m_NotPassedLabel.gameObject.SetActive(false);
        }
        else
        {
            m_NotPassedLabel.gameObject.SetActive(true);
            m_PassedLabel.gameObject.SetActive(false);
        }

        m_ProgressLabel.text = percent.ToString() + "/100";
        m_ProgressSprite.transform.localScale = new Vector3(0.01f * percent, 1, 1);
    }

    public void SetUpStatus(bool isTimeOut, string RemainingTimeString, int rewardAmount)
    {
        if (isTimeOut)
        {
            m_StatusTimeOutLabel.gameObject.SetActive(true);
            m_StatusRemainingTimeLabel.gameObject.SetActive(false);
            m_Reward.SetActive(false);
        }
        else
        {
            m_StatusTimeOutLabel.gameObject.SetActive(false);
            m_StatusRemainingTimeLabel.gameObject.SetActive(true);
            m_Reward.SetActive(true);

            m_StatusRemainingTimeLabel.text = RemainingTimeString;
            // The reward row sits below the remaining-time text, at the label's y minus its
            // printed height: a label at y 0 with printed height 24 puts the reward at y -24.
            float hgt = m_StatusRemainingTimeLabel.printedSize.y * -1 + m_StatusRemainingTimeLabel.gameObject.transform.localPosition.y;
            m_Reward.transform.localPosition = new Vector3(0, hgt, 0);

            m_RewardAmountLabel.text = rewardAmount.ToString();
        }
    }

    public void SetUpLockStatus(bool isLock)
    {
        // Locking hides the reward and both status labels. Unlocking hides only the plane and lock
        // icon and leaves the status widgets as they were.
        if (isLock)
        {
            m_BlackPlane.SetActive(true);
            m_Lock.SetActive(true);
            m_Reward.SetActive(false);
            m_StatusTimeOutLabel.gameObject.SetActive(false);
            m_StatusRemainingTimeLabel.gameObject.SetActive(false);
        }
        else
        {
            m_BlackPlane.SetActive(false);
            m_Lock.SetActive(false);
        }

    }

    public void SetUp(LevelGroup levelGroup, int chapterNum)
    {
        // The group is stored first because the progress lookup reads its ID.
        m_LevelGroup = levelGroup;
        LoadBackgroundTexture(m_LevelGroup.Info.m_ModelTexture);

        SetUpChapterNumberSprite(chapterNum);
        SetUpProgessBar(_GetLevelGroupProgress(m_LevelGroup.Info.m_ID));
        SetUpStatus(true, "123456789999999999999", 100);
    }

    private int _GetLevelGroupProgress(int levelGroupID) //获取当前公会副本的总进度
    {
        int passNum = 0;
        int total = 0;

        // Level IDs are the group ID times 100 plus 1 to 99. Counting stops at the first missing
        // ID, so any gap ends the total.
        for (int i = 1; i < 100; i++)
        {
            int levelID = levelGroupID * 100 + i;
            if (CommonData.Instance.LevelTable.Data.ContainsKey(levelID))
            {
                total++;
            }
            else
            {
                break;
            }
        }

        if (GameApp.Instance.MsgHandler.levelDataDic.ContainsKey(levelGroupID))
        {
            List<LevelData> l = GameApp.Instance.MsgHandler.levelDataDic[levelGroupID];
            for (int m = 0; m < l.Count; ++m)
            {
                // An entry with StartCount 1 counts as passed.
                if (l[m].StartCount == 1)
                {

                    ++passNum;
                }
            }

        }

        // A group with no levels returns 0 before the division.
        if (total == 0)
        {
            return 0;
        }

        // The result is truncated: 3 passed out of 8 gives 37.5 and then 37.
        float percent = (float)passNum * 100 / total;
        return (int)percent;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
