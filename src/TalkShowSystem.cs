/*
 * Plays voice lines picked from the talk-show table and can show the matching text bubble over a
 * target. Instance lazily builds its own GameObject and reads the cooldown length on first access.
 * PlayTalkShow and PlayMonsterTalkShow decide whether a new line may interrupt the current one,
 * ask the table for a random sound and text id, and pass the sound to PlaySound. PlaySound starts
 * the clip and schedules EndSound, which clears IsPlaying and CurrentId. On the fighting page it
 * also schedules EndCD, which lifts the cooldown that blocks further player lines.
 */
using UnityEngine;

public class TalkShowSystem : MonoBehaviour
{
    static TalkShowSystem _pInstance;
    public static TalkShowSystem Instance
    {
        get
        {
            if (_pInstance == null)
            {
                GameObject pGoHUDContainer = new GameObject("TalkShowSystem");
                _pInstance = pGoHUDContainer.AddComponent<TalkShowSystem>();
                // Read only on first access; later settings changes do not reach _CDTime.
                _CDTime = GameSettings.Instance.CDTime("talkshow");
            }
            return _pInstance;
        }
    }

    public TalkShowPage currentPage;
    public GameObject pTalkShowSE;

    public bool IsPlaying=false;
    public int CurrentId = 0;
    public bool IsCD = false;
    public static float _CDTime = 20;

    public ABAssetModel assetModel = new ABAssetModel();

    public enum TalkShowPage
    {
        MainPage,
        FightingPage,
    }


    public void PlayTalkShow(int id, TalkShow.Type type, bool force = true,bool stop = false,Transform target = null)
    {
        if (IsPlaying)
        {
            // While a line plays, a new call returns unless force is set and the id differs;
            // stop=true lets any call through. Example with id 5 playing: id 7 with force passes,
            // id 5 with force returns, and id 5 with stop passes.
            if (!force || id == CurrentId)
            {
                if (!stop)
                {
                    return;
                }
            }
        }
        if (currentPage == TalkShowPage.FightingPage)
        {
            if (IsCD)
                return;
        }

        string sound = string.Empty;
        int content = 0;
        CommonData.Instance.TalkShowTable.GetRandSound(id, type, ref sound, ref content);
        // The bubble lifetime comes from this fixed 3 s, not from the clip length PlaySound
        // measures: 3 + 0.5 = 3.5 s.
        float time = 3;
        PlaySound(sound, id,time,_CDTime);
        if (target != null && content != 0)
        {
            TalkShowDialog.Create(CommonData.Instance.TranslatedString(content), target, time + 0.5f);
        }
    }

    public void PlayMonsterTalkShow(int id, TalkShow.Type type, bool force = true, bool stop = false, Transform target = null)
    {
        if (IsPlaying)
        {
            if (!force || id == CurrentId)
            {
                if (!stop)
                {
                    return;
                }
            }
        }

        string sound = string.Empty;
        int content = 0;
        CommonData.Instance.TalkShowTable.GetMonsterRandSound(id, type, ref sound, ref content);
        float time = 3;
        // Passing -1 makes the fighting-page cooldown end with the clip instead of after _CDTime.
        PlaySound(sound, id, time, -1);
        if (target != null && content != 0)
        {
            TalkShowDialog.Create(CommonData.Instance.TranslatedString(content), target, time<3?3:time);
        }


    }


    void PlaySound(string soundName, int id,float audioLength,float endTime = -1)
    {
        if (GameSettings.LowMemoryMode)
            return;
        if (!string.IsNullOrEmpty(soundName))
        {
            // Cancelling the pending EndSound stops an interrupted line's timer from clearing
            // IsPlaying while the new clip is still playing.
            CancelInvoke("EndSound");
            GameSoundManager.Instance.assetModel = assetModel;
            pTalkShowSE = pTalkShowSE == null ? new GameObject("TalkShowSE") : (pTalkShowSE);
            audioLength = GameSoundManager.Instance.PlayTalkshow(ABAssetModel.MergePath("Sound/voice/", soundName), Vector3.zero, pTalkShowSE);
            IsPlaying = true;
            CurrentId = id;
            if (currentPage == TalkShowPage.FightingPage)
            {
                IsCD = true;
                // A negative endTime falls back to the clip length returned above.
                Invoke("EndCD", endTime<0?audioLength:endTime);

            }
            Invoke("EndSound", audioLength);

        }
    }
    void EndSound()
    {
        IsPlaying = false;
        CurrentId = 0;
    }
    void EndCD()
    {
        IsCD = false;
    }
}
