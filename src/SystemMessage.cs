/*
 * Scrolls marquee text across a background strip; player messages in lMsgs always play before
 * server bulletins in lBulletins. When nothing is playing and either list has items, Update starts
 * a run: ShowMessage fades the background in, and AlphaFinish then takes one string and tweens the
 * label across. AlphaFinish chains itself while items remain and ends with PosFinish, which hides
 * the label, fades the background out and clears IsRunning. Bulletins reload every
 * bulletinsSeconds, and player messages are pulled from MarqueeBox when m_doAddMessage is set.
 * Marquee sync in SyncOnlineTimes is switched on after the marquee ID reply and off when this
 * object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class SystemMessage : MonoBehaviour {
    public UISprite backGround;
    public UILabel infoLabel;
    private List<string> lBulletins = new List<string>();
    private List<string> lMsgs = new List<string>();
    private TweenAlpha alpha;
    private TweenPosition twpos;
    private bool IsRunning;
    private float bulletinsSeconds = 300.0f;
    private bool m_doAddBulletin = false;
    public bool m_doAddMessage = false;
    private static Action<WebMsg> dfu;

    public void ShowMessage() {
        TweenAlpha.Begin(backGround.gameObject, 0.1f, 2f / 3f);
        alpha = backGround.GetComponent<TweenAlpha>();
        alpha.onFinished.Clear();
        EventDelegate.Add(alpha.onFinished, new EventDelegate.Callback(this.AlphaFinish));
    }
    void AlphaFinish() {
        // Chooses player messages first; for example, with no messages and 3 bulletins, the
        // bulletins list is used.
        List<string> played = 0 < lMsgs.Count ? lMsgs : 0 < lBulletins.Count ? lBulletins : null;
        if(played != null) {
            infoLabel.enabled = true;
            infoLabel.text = played[0];
            played.RemoveAt(0);
            // The label starts just past the right edge and ends just past the left edge; with a
            // background 400 wide and a label 200 wide it moves from x 300 to x -300 in
            // (400+200)/100 = 6 s, about 100 units per second.
            infoLabel.gameObject.transform.localPosition = new Vector3(backGround.width / 2 + infoLabel.width / 2, -1, 0);
            float time = (backGround.width + infoLabel.width) / 100;
            TweenPosition.Begin(infoLabel.gameObject, time, new Vector3(-(backGround.width / 2 + infoLabel.width / 2), -1, 0));
            twpos = infoLabel.gameObject.GetComponent<TweenPosition>();
            twpos.onFinished.Clear();
            // Checked after the removal, so the last item ends the chain with PosFinish.
            if(0 < lMsgs.Count || 0 < lBulletins.Count) {
                EventDelegate.Add(twpos.onFinished, new EventDelegate.Callback(this.AlphaFinish));
            } else {
                EventDelegate.Add(twpos.onFinished, new EventDelegate.Callback(this.PosFinish));
            }
        } else {
            PosFinish();
        }
    }
    void PosFinish() {
        infoLabel.enabled = false;
        // Fades the background almost fully transparent over 0.1 s.
        TweenAlpha.Begin(backGround.gameObject, 0.1f, 1f / 255f);
        if(alpha != null) alpha.onFinished.Clear();
        IsRunning = false;
    }
    void _addBulletin() {
        // Refills only when empty, so a reload never duplicates bulletins still waiting to play.
        if(lBulletins.Count == 0) {
            List<Bulletin> marquee = GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.Marquee, true);
            foreach(Bulletin msg in marquee) {
                lBulletins.Add(msg.m_Content);
            }
        }
    }
    void _addMessage() {
        if (null != PlayerData.Instance.MarqueeBox && 0 < PlayerData.Instance.MarqueeBox.Count) {
            foreach (Marquee msg in PlayerData.Instance.MarqueeBox) {
                // Player marquee messages join lMsgs so they play ahead of bulletins, and MarqueeBox is
                // emptied so they are not added again.
                lMsgs.Add(msg.message);
            }
            PlayerData.Instance.MarqueeBox.Clear();
        }
    }

    void Start() {
        // After the marquee ID reply, the marquee is fetched once and periodic marquee sync is
        // switched on.
        GameApp.Instance.MsgHandler.GetMarqueeId(msg => {
            GameApp.Instance.MsgHandler.GetMarquee();
            CDaemon<SyncOnlineTimes>.Instance.syncMarquee = true;
        });
        _addBulletin();
        StartCoroutine("_doAddBulletin");
   }
    private IEnumerator _doAddBulletin() {
        yield return new WaitForSeconds(bulletinsSeconds);
        _addBulletin();
        Debug.Log("_doAddBulletin " + DateTime.Now.ToString());
        // Setting the flag lets Update start the next wait, so bulletins reload every 300 s.
        m_doAddBulletin = true;
    }
    void Update() {
        if(m_doAddBulletin) {
            StartCoroutine("_doAddBulletin");
            m_doAddBulletin = false;
        }
        if(!IsRunning) {
            if(0 < lMsgs.Count || 0 < lBulletins.Count) {
                IsRunning = true;
                ShowMessage();
            }
        }
        if(m_doAddMessage) {
            _addMessage();
            m_doAddMessage = false;
        }
    }
    void OnDestroy() {
        // Skipped once the daemon is already destroyed, which can happen during teardown.
        if(!CDaemon<SyncOnlineTimes>.destroyed) {
            CDaemon<SyncOnlineTimes>.Instance.syncMarquee = false;
        }
        StopCoroutine("_doAddBulletin");
        lBulletins.Clear();
        lMsgs.Clear();
        IsRunning = false;
    }
}
