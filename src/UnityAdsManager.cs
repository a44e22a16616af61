/*
 * Shows a confirmation dialog before playing a rewarded video ad, after logging which entry page
 * opened it. The remaining free count is the configured limit minus the views already recorded on
 * the player data, and it picks the dialog text. Confirming installs a result callback on the ad
 * mediator and only then starts the ad. A finished ad with views left registers a server-reply
 * handler before sending the request, and that handler shows either the reward box or a failure
 * box.
 */
using UnityEngine;
using Game;

public class UnityAdsManager : MonoBehaviour
{
    private static System.Action dle;
    /// <summary>
    /// 顯示確認畫面
    /// </summary>
    public static void Show(int enterPageIdx = 0)
    {
        // 入口:1=主頁/2=系統/3=商店		
        if (enterPageIdx == 1)
        {
            // Only entries 1 to 3 are logged, so the default 0 or any other value logs nothing.
            // The index is still passed to the server after a finished ad.
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterShowUnityAds);
        }
        else if (enterPageIdx == 2)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemPage, UIButtonRecordTable.buttonName.enterShowUnityAds);
        }
        else if (enterPageIdx == 3)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.enterShowUnityAds);
        }

        string message = string.Empty;
        // With a limit of 5 and 5 views already recorded, freeTimes is 0 and the exhausted text is
        // shown. With 3 recorded it is 2, and that value fills both format slots.
        int freeTimes = GameSettings.Instance.FreeGiftSet(2) - GameApp.Instance.SelfData.WatchUnityAdsTimes;
        if (freeTimes <= 0)
        {
            message = CommonData.Instance.TranslatedString(5131108);
        }
        else
        {
            message = string.Format(MainUIGeneral.FormatString(5131106), freeTimes.ToString(), freeTimes.ToString());
        }

        UIMessageBox.Show(
            Main.Instance.topFrame.PagePanel,
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
            message,
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
            delegate
            {

                // Assignment replaces any earlier handler on the mediator rather than adding one.
                // freeTimes is the value captured when the dialog opened, so it is not re-read
                // after the ad.
                CDaemon<UnityAdsMediator>.Instance.OnShowResult = delegate (UnityAdsMediator.AdsShowResult showresult) {
                    // 顯示影片結果回傳
                    if (UnityAdsMediator.AdsShowResult.Finished == showresult && freeTimes > 0)
                    {

                        // 完成影片時通知 server
                        GameApp.Instance.MsgHandler.Listener.OnShowUnityAdsResult = (WebMsg msg) =>
                        {
                            // The reply is cast with as, and its _result flag alone decides
                            // between the reward box and the failure message.
                            Game.ShowUnityAdsResult UnityAdsResult = msg as Game.ShowUnityAdsResult;
                            if (UnityAdsResult._result)
                            {
                                GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_Tacky_prompt", Vector3.zero);
                                DragRewardBox box = DragRewardBox.ShowSingleCardReward();
                                // 判斷是金錢還是卡片
                                if (GameSettings.Instance.FreeGiftSet(0) == 1)
                                {
                                    box.SingleCardInfoLabel.text = CommonData.Instance.TranslatedString(5131104).Replace("<$t>", GameSettings.Instance.FreeGiftSet(1).ToString());
                                    CommonData.Instance.RewardToTexture(box.SingleCardPos, CommonData.RewardType.Gold);
                                }
                                else if (GameSettings.Instance.FreeGiftSet(0) == 2)
                                {
                                    box.SingleCardInfoLabel.text = CommonData.Instance.TranslatedString(5131107);
                                    CommonData.Instance.RewardToTexture(box.SingleCardPos, CommonData.RewardType.Card, GameSettings.Instance.FreeGiftSet(1));
                                }
                            }
                            else
                            {
                                UIMessageBox.Show(
                                    Main.Instance.topFrame.PagePanel,
                                    MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                                    MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(506011)),
                                    MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
                                    delegate
                                    {
                                    });
                            }

                        };

                        // This request is sent only after the listener above is in place, so the
                        // reply cannot arrive before a handler exists.
                        GameApp.Instance.MsgHandler.ShowUnityAdsResult(enterPageIdx);
                    }
                };
                // This call comes after the result callback is set, so the outcome of this ad
                // reaches the handler defined just above.
                CDaemon<UnityAdsMediator>.Instance.Show();

            },
             MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5040277)),
            delegate
            {
                // 取消
            });

    }
}   
