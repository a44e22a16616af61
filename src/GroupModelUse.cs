/*
 * Attached to a group model. Start offsets the first child's animation by a random time. A click,
 * once slot 0 of the active card group is filled, waits 5 frames, then plays a sound and passes
 * CardNumber to OnShowInfoPage.
 */
using System;
using UnityEngine;
public class GroupModelUse : MonoBehaviour
{
    public int CardNumber;
    public delegate void ShowCardInfoPage(int number);
    public ShowCardInfoPage OnShowInfoPage;

    void Start()
    {
        var group = transform.GetChild(0).gameObject;
        // Sets the clip's playback position to a random time of 0 to 1 seconds, so copies of the
        // model don't move in step.
        group.animation[group.animation.clip.name].time = UnityEngine.Random.Range(0f, 1f);
    }
    void ShowNoMainGereralChoose()
    {
        UIMessageBoxInfo infoAfter = new UIMessageBoxInfo();
        infoAfter.title = string.Empty;
        infoAfter.infomation = CommonData.Instance.TranslatedString(5000163);
        infoAfter.okString = CommonData.Instance.TranslatedString(5000014);
        infoAfter.infoPivot = UIWidget.Pivot.Center;
        // The single button gets a null action.
        UIMessageBox.Show(infoAfter, Main.Instance.topFrame.PagePanel, new Action[1]);
    }
    public void OnBtnClicked()
    {
        //如果没有选主将   

        if (Pvp.IsOneByOne)
        {
            if (Game.GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
            {
                ShowNoMainGereralChoose();
                return;
            }
        }
        else if (Pvp.IsMoneyMoney)
        {
            if (Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] == string.Empty)
            {
                ShowNoMainGereralChoose();
                return;
            }
        }
        else
        {
            if (Game.GameApp.Instance.SelfData.CardGroupList[Game.GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
            {
                ShowNoMainGereralChoose();
                return;
            }
        }
        if (OnShowInfoPage != null)
        {
            CDaemon.CallAfterFrames(5, delegate ()
            {
                GameAudioManager.PlaySound("Sound/UI/UI_info");
                OnShowInfoPage(CardNumber);
            });
        }
        
    }
}
