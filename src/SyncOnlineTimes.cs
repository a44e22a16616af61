/*
 * Runs the periodic server syncs through flags and named coroutines: Update starts the coroutine
 * for each flag that is set and clears the flag, and the coroutine sets the flag again when it
 * finishes, so every loop reschedules itself. Online time syncs every syncSeconds, while the chat
 * and marquee fetches run only while syncChat or syncMarquee is on. The player's cumulative time
 * goes up once a second while Account is at least 0. Stop clears the flags and stops the
 * coroutines, and ReStart calls Stop and then init.
 */
using UnityEngine;
using System;
using System.Collections;

public class SyncOnlineTimes : CDaemon<SyncOnlineTimes> {
    public enum SyncRate { tight, normal, slow };

    public bool loopSync = false;
    public float syncSeconds = 120.0f;
    public float syncChatSeconds = 10.0f;
    public float syncMarqueeSeconds = 300.0f;

    private bool m_doAdd = false;
    private bool m_doSyncChat = false;
    private bool m_syncChat = false;
    private bool m_doSyncMarquee = false;
    private bool m_syncMarquee = false;

    public bool syncChat {
        // Setting true arms the loop; setting false gates it off in Update. Both stop any running
        // wait, so setting true again starts a fresh full interval.
        set {
            m_syncChat = value;
            if(m_syncChat)
                m_doSyncChat = value;
            StopCoroutine("syncChatInfo");
        }
    }
    // 外部暫時修改chat的sync頻率
    public SyncRate SyncChatRate {
        // Only the next wait uses the new value; a WaitForSeconds already running keeps the
        // interval it was created with.
        set {
            switch(value) {
                case SyncRate.tight:
                    syncChatSeconds = 10.0f;
                    break;
                case SyncRate.normal:
                    syncChatSeconds = 15.0f;
                    break;
                case SyncRate.slow:
                    syncChatSeconds = 20.0f;
                    break;
                default:
                    break;
            }
        }
    }

    public bool syncMarquee {
        set {
            m_syncMarquee = value;
            if(m_syncMarquee)
                m_doSyncMarquee = value;
            StopCoroutine("syncMarqueeInfo");
            Debug.Log("syncMarquee : " + value);
        }
    }
    // 讓marquee立即sync
    public void syncMarqueeNow() {
        // The fetch happens now, and setting syncMarquee restarts the wait, so the next automatic
        // fetch comes a full syncMarqueeSeconds later.
        syncMarquee = true;
        Game.GameApp.Instance.MsgHandler.GetMarquee();
        Debug.Log("syncMarqueeNow : " + DateTime.Now.ToString());
    }

    void Start() {
        init();
    }

    /// <summary>
    /// Clearing each flag right after starting its coroutine makes every arming start exactly one
    /// run.
    /// </summary>
    void Update() {
        if (loopSync) {
            StartCoroutine("SyncTimes");
            loopSync = false;
        }

        if (m_doAdd) {
            StartCoroutine("addOnlineTimesOneSec");
            m_doAdd = false;
        }

        if(m_syncChat && m_doSyncChat) {
            StartCoroutine("syncChatInfo");
            m_doSyncChat = false;
        }

        if(m_syncMarquee && m_doSyncMarquee) {
            StartCoroutine("syncMarqueeInfo");
            m_doSyncMarquee = false;
        }
    }

    void OnDestroy() {
    }

    void init() {
        loopSync = true;
        m_doAdd = true;
        doSyncTimes();
    }

    public void doSyncTimes(Action<WebMsg> callback = null) {
        Game.GameApp.Instance.MsgHandler.OnSyncOnlineTimes(msg => {
            if(callback != null) {
                callback(msg);
                // Cleared after the first call, so the callback runs at most once.
                callback = null;
            }
            if(null != StaterManager.Instance) {
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.OnlineTimesReward);
            }
        });

        // A manual call stops the pending countdown and re-arms it, so the timer resets instead of
        // a second loop running.
        StopCoroutine("SyncTimes");
        loopSync = true;
    }

    public void ReStart() {
        Stop();
        init();
    }

    public void Stop() {
        loopSync = false;
        m_doAdd = false;

        StopCoroutine("SyncTimes");
        StopCoroutine("addOnlineTimesOneSec");
        syncChat = false;
        syncMarquee = false;
    }

    IEnumerator SyncTimes() {
        yield return new WaitForSeconds(syncSeconds);
        doSyncTimes();
    }
    bool needAdd {
        get { return Game.PlayerData.Instance.Account >= 0; }
    }

    IEnumerator addOnlineTimesOneSec() {
        yield return new WaitForSeconds(1.0f);
        // Once Account drops below 0 the counting chain stops, and it only starts again when init
        // sets m_doAdd.
        m_doAdd = needAdd;
        if(m_doAdd) {
            ++Game.PlayerData.Instance.CumulativeTimes;
        }
    }

    IEnumerator syncChatInfo() {
        yield return new WaitForSeconds(syncChatSeconds);
        Game.GameApp.Instance.MsgHandler.GetChatInfo();
        m_doSyncChat = true;
    }
    
    IEnumerator syncMarqueeInfo() {
        yield return new WaitForSeconds(syncMarqueeSeconds);
        Debug.Log("syncMarqueeInfo : " + DateTime.Now.ToString());
        Game.GameApp.Instance.MsgHandler.GetMarquee();
        m_doSyncMarquee = true;
    }
}
