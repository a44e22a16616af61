/*
 * Shows six level-group slots of an activity, marks which ones the player may enter, and asks for
 * confirmation before reporting the chosen slot. Creted instantiates the prefab. init fills the
 * slot labels and course buttons. SetUp reads six group IDs from the activity parameters, computes
 * pass state through SetPassLevel and fills the title and description. Each slot's click handler
 * checks its pass state: a locked slot shows the required level, while an open one asks for
 * confirmation, raises _EventLevelButtonClick with a 1-based slot number and hides the panel.
 * _IsLevelButtonClick blocks further clicks until ResetButtonLock clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Game;

public class LegendGroupInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Six slot labels, indexed 0 to 5 like every other per-slot list here; init writes each of
    /// them.
    /// </summary>
    public List<UILabel> _LevelLabelList;
    public UILabel _TimesInfoLabel;
    public UILabel _LevelTitleLabel;
    public UILabel _LevelContentLabel;

    /// <summary>
    /// Receives the 1-based slot number, so slot index 0 reports 1 and index 5 reports 6.
    /// </summary>
    public delegate void EventLevelButtonClick(int level);

    /// <summary>
    /// Lock overlay for each slot; SetPassLevel hides entry i when slot i is open and shows it
    /// otherwise, so it needs at least as many entries as computed slots.
    /// </summary>
    public List<UISprite> m_LevelLockSpriteList = new List<UISprite>();
    /// <summary>
    /// Slot objects that receive course buttons in SetBtnCourseBtn; entries 0 to 5 are indexed.
    /// </summary>
    public List<GameObject> _LevelObjList = new List<GameObject>();

    public EventLevelButtonClick _EventLevelButtonClick;

    /// <summary>
    /// Per-slot open state filled by SetPassLevel; the click handlers index it directly, so SetUp
    /// must run before any slot is clicked.
    /// </summary>
    private List<bool> m_PassLevelList = new List<bool>();
    /// <summary>
    /// Per-slot group open level, used in the locked-slot message, or 0 when the group ID is not a
    /// key of the table.
    /// </summary>
    private List<int> m_PassLevelValueList = new List<int>();

    /// <summary>
    /// Set after a confirmed click that has a subscriber; while true, every click handler returns
    /// at once.
    /// </summary>
    private bool _IsLevelButtonClick = false;

    private int activityID;
    /// <summary>
    /// Stays 0 until SelectLevelGroup sets it; ResetButtonLock reads the daily pass count with it.
    /// </summary>
    private int _CurLevelGroupID;

    private string backgroundTexture = "Texture/Icon/";

    /// <summary>
    /// Adds the panel prefab as a child of parent through NGUITools and returns its
    /// LegendGroupInfoPanel component, which the prefab must carry.
    /// </summary>
    public static LegendGroupInfoPanel Creted(GameObject parent)
    {
        GameObject GO = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/LegendGroupInfoPanel") as GameObject);

        return GO.GetComponent<LegendGroupInfoPanel>();
    }

    /// <summary>
    /// Indexes parameters 0 to 5, so the activity needs at least six; parameter 0 must also be a
    /// key of the level group table, because the description lookup does not check it the way
    /// SetPassLevel does.
    /// </summary>
    public void SetUp(Activity ActivityLevelGroup)
    {
        List<int> tempList = new List<int>();

        tempList.Add(ActivityLevelGroup.Info.m_Parameters[0]);
        tempList.Add(ActivityLevelGroup.Info.m_Parameters[1]);
        tempList.Add(ActivityLevelGroup.Info.m_Parameters[2]);
        tempList.Add(ActivityLevelGroup.Info.m_Parameters[3]);
        tempList.Add(ActivityLevelGroup.Info.m_Parameters[4]);
        tempList.Add(ActivityLevelGroup.Info.m_Parameters[5]);

        // Pass state is computed first so the lock sprites match the activity just given.
        SetPassLevel(tempList);

        _LevelTitleLabel.text = ActivityLevelGroup.Info.m_AccessoryInfo.title;
        _LevelContentLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.LevelGroupTable.Data[tempList[0]].m_DescriptionID);
    }

    /// <summary>
    /// Text IDs go to slots 0 to 5 in order; the course buttons are attached afterwards.
    /// </summary>
    public void init()
    {
        _LevelLabelList[0].text = CommonData.Instance.TranslatedString(2600110);
        _LevelLabelList[1].text = CommonData.Instance.TranslatedString(2600120);
        _LevelLabelList[2].text = CommonData.Instance.TranslatedString(2600130);
        _LevelLabelList[3].text = CommonData.Instance.TranslatedString(2600140);
        _LevelLabelList[4].text = CommonData.Instance.TranslatedString(2600150);
        _LevelLabelList[5].text = CommonData.Instance.TranslatedString(2600160);

        SetBtnCourseBtn();
    }

    private void SetBtnCourseBtn()
    {
        // Course button tags follow slot order, btn00 for slot 0 through btn05 for slot 5.
        MainUIGeneral.AddCourseButton(_LevelObjList[0], "activity", "btn00");
        MainUIGeneral.AddCourseButton(_LevelObjList[1], "activity", "btn01");
        MainUIGeneral.AddCourseButton(_LevelObjList[2], "activity", "btn02");
        MainUIGeneral.AddCourseButton(_LevelObjList[3], "activity", "btn03");
        MainUIGeneral.AddCourseButton(_LevelObjList[4], "activity", "btn04");
        MainUIGeneral.AddCourseButton(_LevelObjList[5], "activity", "btn05");
    }

    /// <summary>
    /// Clears both per-slot lists first, so a repeated SetUp replaces earlier state instead of
    /// appending to it.
    /// </summary>
    private void SetPassLevel(List<int> LevelGroupList)
    {
        m_PassLevelList.Clear();
        m_PassLevelValueList.Clear();

        for (int i = 0; i < 6; i++)
        {
            int LevelGroupId = LevelGroupList[i];

            // A group ID absent from the table, such as a 0 parameter, gives a locked slot with
            // open level 0.
            if (!CommonData.Instance.LevelGroupTable.Data.ContainsKey(LevelGroupId))
            {
                m_PassLevelList.Add(false);
                m_PassLevelValueList.Add(0);
            }
            else
            {
                m_PassLevelValueList.Add(CommonData.Instance.LevelGroupTable.Data[LevelGroupId].m_GroupOpenLevel);

                EnterLevelResult result;
                Game.LevelGroup LevelGroup;

                // A temporary group marked Enabled is built only so its Info can be passed to
                // EnterLevelGroupCheck.
                LevelGroup = new Game.LevelGroup()
                {
                    Info = CommonData.Instance.LevelGroupTable.GetInfo(LevelGroupId),
                    Status = LevelStatus.Enabled
                };

                GameApp.Instance.SelfData.EnterLevelGroupCheck(LevelGroup.Info, out result);
                // A slot opens only when both hold: player level at least the group open level,
                // and an OK check result. Example: open level 30 with player level 29 stays locked
                // even when the check returns OK.
                if (GameApp.Instance.SelfData.Level < CommonData.Instance.LevelGroupTable.Data[LevelGroupId].m_GroupOpenLevel || result != EnterLevelResult.OK)
                {
                    m_PassLevelList.Add(false);
                }
                else
                {
                    m_PassLevelList.Add(true);
                }
            }
        }

        // Lock sprites follow the computed list: shown for locked slots, hidden for open ones.
        for (int i = 0; i < m_PassLevelList.Count; i++)
        {
            if (m_PassLevelList[i])
            {
                m_LevelLockSpriteList[i].gameObject.SetActive(false);
            }
            else
            {
                m_LevelLockSpriteList[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Stores the group's activity ID and group ID, then titles and describes the panel from the
    /// table entry at activityID % 10000; for example, activity 123005 reads entry 3005.
    /// </summary>
    private void SelectLevelGroup(LevelGroup LevelGroup)
    {
        activityID = LevelGroup.OpenActivityID;
        _CurLevelGroupID = LevelGroup.Info.m_ID;

        _TimesInfoLabel.text = CommonData.Instance.TranslatedString(5000357);

        _LevelTitleLabel.text = CommonData.Instance.LevelGroupTable.Data[activityID % 10000].Name;

        // The allowed round count comes from the VIP table row for the player's VIP level; the
        // daily pass count of this group is subtracted from it.
        int vipNum = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
        int leftTimes = vipNum - GameApp.Instance.SelfData.dailyActivityPassCount[_CurLevelGroupID];

        _LevelContentLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.LevelGroupTable.Data[activityID % 10000].m_DescriptionID);
        _LevelContentLabel.enabled = true;
    }

    /// <summary>
    /// Slot 0 handler; the other five handlers repeat this flow with their own index, label text ID
    /// and event number.
    /// </summary>
    public void OnLevel0ButtonClick()
    {
        if (_IsLevelButtonClick)
        {
            return;
        }

        // Locked slot: plays the lock sound and shows a one-button box whose <$t> is replaced by
        // the slot's open level, and no event is raised.
        if (!m_PassLevelList[0])
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066535).Replace("<$t>", m_PassLevelValueList[0].ToString()), CommonData.Instance.TranslatedString(5066511), () => 
            {
            });

            return;
        }

        // The course step advances before the confirmation box appears, so it moves on even if the
        // player then cancels.
        CourseManager.Instance.NextStepForSendMessage();

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        // On confirm, the event fires with 1 and the click lock is set only when a subscriber
        // exists; the panel hides either way. The cancel button does nothing.
        UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066517).Replace("<$t>", CommonData.Instance.TranslatedString(2600110)), CommonData.Instance.TranslatedString(5066511), () =>
        {
            if (_EventLevelButtonClick != null)
            {
                _EventLevelButtonClick(1);
                _IsLevelButtonClick = true;
            }

            this.gameObject.SetActive(false);
        }, CommonData.Instance.TranslatedString(5066513), () => 
        {
        });
    }

    /// <summary>
    /// Same flow as slot 0 with index 1; confirming reports 2.
    /// </summary>
    public void OnLevel1ButtonClick()
    {
        if (_IsLevelButtonClick)
        {
            return;
        }

        if (!m_PassLevelList[1])
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066535).Replace("<$t>", m_PassLevelValueList[1].ToString()), CommonData.Instance.TranslatedString(5066511), () =>
            {
            });

            return;
        }

        
        CourseManager.Instance.NextStepForSendMessage();

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066517).Replace("<$t>", CommonData.Instance.TranslatedString(2600120)), CommonData.Instance.TranslatedString(5066511), () =>
        {
            if (_EventLevelButtonClick != null)
            {
                _EventLevelButtonClick(2);
                _IsLevelButtonClick = true;
            }

            this.gameObject.SetActive(false);
        }, CommonData.Instance.TranslatedString(5066513), () =>
        {
        });
    }

    /// <summary>
    /// Same flow with index 2; confirming reports 3.
    /// </summary>
    public void OnLevel2ButtonClick()
    {
        if (_IsLevelButtonClick)
        {
            return;
        }

        if (!m_PassLevelList[2])
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066535).Replace("<$t>", m_PassLevelValueList[2].ToString()), CommonData.Instance.TranslatedString(5066511), () =>
            {
            });

            return;
        }

       
        CourseManager.Instance.NextStepForSendMessage();

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066517).Replace("<$t>", CommonData.Instance.TranslatedString(2600130)), CommonData.Instance.TranslatedString(5066511), () =>
        {
            if (_EventLevelButtonClick != null)
            {
                _EventLevelButtonClick(3);
                _IsLevelButtonClick = true;
            }
            this.gameObject.SetActive(false);
        }, CommonData.Instance.TranslatedString(5066513), () =>
        {
        });
    }

    /// <summary>
    /// Same flow with index 3; confirming reports 4.
    /// </summary>
    public void OnLevel3ButtonClick()
    {
        if (_IsLevelButtonClick)
        {
            return;
        }

        if (!m_PassLevelList[3])
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066535).Replace("<$t>", m_PassLevelValueList[3].ToString()), CommonData.Instance.TranslatedString(5066511), () =>
            {
            });

            return;
        }

        
        CourseManager.Instance.NextStepForSendMessage();

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066517).Replace("<$t>", CommonData.Instance.TranslatedString(2600140)), CommonData.Instance.TranslatedString(5066511), () =>
        {
            if (_EventLevelButtonClick != null)
            {
                _EventLevelButtonClick(4);
                _IsLevelButtonClick = true;
            }
            this.gameObject.SetActive(false);
        }, CommonData.Instance.TranslatedString(5066513), () =>
        {
        });
    }

    /// <summary>
    /// Same flow with index 4; confirming reports 5.
    /// </summary>
    public void OnLevel4ButtonClick()
    {
        if (_IsLevelButtonClick)
        {
            return;
        }

        if (!m_PassLevelList[4])
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066535).Replace("<$t>", m_PassLevelValueList[4].ToString()), CommonData.Instance.TranslatedString(5066511), () =>
            {
            });

            return;
        }

        
        CourseManager.Instance.NextStepForSendMessage();

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066517).Replace("<$t>", CommonData.Instance.TranslatedString(2600150)), CommonData.Instance.TranslatedString(5066511), () =>
        {
            if (_EventLevelButtonClick != null)
            {
                _EventLevelButtonClick(5);
                _IsLevelButtonClick = true;
            }
            this.gameObject.SetActive(false);
        }, CommonData.Instance.TranslatedString(5066513), () =>
        {
        });
    }

    /// <summary>
    /// Same flow with index 5; confirming reports 6.
    /// </summary>
    public void OnLevel5ButtonClick()
    {
        if (_IsLevelButtonClick)
        {
            return;
        }

        if (!m_PassLevelList[5])
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066535).Replace("<$t>", m_PassLevelValueList[5].ToString()), CommonData.Instance.TranslatedString(5066511), () =>
            {
            });

            return;
        }

        
        CourseManager.Instance.NextStepForSendMessage();

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        UIMessageBox.Show(base.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066517).Replace("<$t>", CommonData.Instance.TranslatedString(2600160)), CommonData.Instance.TranslatedString(5066511), () =>
        {
            if (_EventLevelButtonClick != null)
            {
                _EventLevelButtonClick(6);
                _IsLevelButtonClick = true;
            }
            this.gameObject.SetActive(false);
        }, CommonData.Instance.TranslatedString(5066513), () =>
        {
        });
    }

    /// <summary>
    /// Lets the click handlers run again after a confirmed choice. It also reads the VIP round
    /// limit and the pass count for _CurLevelGroupID, which is 0 if SelectLevelGroup never ran.
    /// </summary>
    public void ResetButtonLock()
    {
        _IsLevelButtonClick = false;

        int vipNum = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
        int leftTimes = vipNum - GameApp.Instance.SelfData.dailyActivityPassCount[_CurLevelGroupID];
    }

    /// <summary>
    /// Shows a titled box with a single OK text; the level and index arguments do not change what
    /// it shows.
    /// </summary>
    private void _ShowPlayerLevelFailedPassBox(int level, int index)
    {
        UIMessageBox.Show(new UIMessageBoxInfo() { title = CommonData.Instance.TranslatedString(5000031), okString = CommonData.Instance.TranslatedString(5001259) }, base.gameObject.GetComponent<UIPanel>(), null);
    }
}
