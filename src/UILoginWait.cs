/*
 * Queue-wait screen. ShowLoaginWait instantiates the prefab and stores the wait length, the
 * callbacks and the server id, and StartWaiting fills the labels and starts a once-per-second
 * Invoke loop. Each tick shows a count and an mm:ss time, decrements waitSeconds, and every few
 * ticks recomputes the shown values from the remaining seconds with small random offsets. At zero,
 * OnFinish runs after 0.5 s: it records the server id, runs waitToDoBack and destroys the screen,
 * while cancelling runs cancelBack instead. In debug builds, the K key or a double click ends the
 * wait early.
 */
using System;
using UnityEngine;
public class UILoginWait : UIPageControl
{
    public UILabel titleLabel;
    public UILabel subTitleLabel;
    public UILabel infomationLabel;
    public GameObject cencelButton;
    public UILabel cencelLabel;

    public static string InputValue;

    private int showSeconds;

    /// <summary>
    /// The default of 30 is overwritten by ShowLoaginWait.
    /// </summary>
    private int waitSeconds = 30;

    private System.Action waitToDoBack;

    private System.Action cancelBack;

    /// <summary>
    /// killed makes the debug shortcut fire only once.
    /// </summary>
    private bool killed = false;

    /// <summary>
    /// This requires the button to have a child UILabel, because the result is not checked for
    /// null.
    /// </summary>
    private void SetupBtn(GameObject button, string text, string courseNumber, string callName)
    {        
        button.GetComponentInChildren<UILabel>().text = text;
        MainUIGeneral.AddCourseButton(button, "uiloginwait", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, callName, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }
    private void setUpDefaultUI()
    {
        // Each label is null-checked, so the prefab may leave any of them out.
        if (null != titleLabel)
        {
            titleLabel.text = CommonData.Instance.TranslatedString(5066060);
        }
        if (null != subTitleLabel)
        {
            subTitleLabel.text = CommonData.Instance.TranslatedString(5066061);
        }
        if (null != infomationLabel)
        {
            infomationLabel.text = CommonData.Instance.TranslatedString(5066062);
        }
        if (null != cencelButton)
        {
            SetupBtn(cencelButton, CommonData.Instance.TranslatedString(5066063), "cancel", "OnCancelClick");
        }
    }

    /// <summary>
    /// For example, 185 gives "03:05" (185 / 60 = 3, 185 % 60 = 5).
    /// </summary>
    private string TimeFormat(int seconds)
    {
		return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
    bool doubleClick = false;

    int showNum = 10000;
    private System.Random rnd = new System.Random();

    private void UpdateInfo()
    {
        // Format string 313 receives showNum as {0} and the mm:ss time as {1}.
        infomationLabel.text = string.Format(MainUIGeneral.FormatStringL(313), showNum, TimeFormat(showSeconds));
    }

    public void StartWaiting()
    {
        // Random.Next excludes its upper bound. With waitSeconds 30, showSeconds is 183 or 184 and
        // showNum is 60 to 62.
        showSeconds = waitSeconds * 6 + rnd.Next(3, 5);
        showNum = waitSeconds * 2 + rnd.Next(0, 3);
        // The threshold starts at waitSeconds, so the first tick (29 remaining, 30 >= 29) already
        // recomputes the shown values.
        this.nextVirtualSeconds = waitSeconds;
        setUpDefaultUI();
        SetWaitingIInfo();
    }

    void OnGUI()
    {
        // A clickCount of 2 marks a double click. The flag is read in Update and is not reset in
        // the code shown.
        if (Event.current.clickCount == 2)
        {
            doubleClick = true;
        }
    }

    void Update()
    {
        if (Debug.isDebugBuild)
        {
            if (!killed)
            {
                if (Input.GetKeyDown(KeyCode.K) || doubleClick)
                {
                    // CancelInvoke stops the pending SetWaitingIInfo call, so the normal countdown
                    // cannot also reach OnFinish.
                    CancelInvoke();
                    Invoke("OnFinish", 0.5f);
                    killed = true;
                    Rect rect = new Rect(Screen.width / 2, Screen.height / 3, 800, 600);
                    const float duration = 1f;
                    float start = Time.realtimeSinceStartup;
                    float end = start + duration;
                    CDaemon.WhileCall(() => Time.realtimeSinceStartup < end, () =>
                    {
                        CDaemon.onGUIOnce += () =>
                        {
                            // t goes from 0 to 1 over one second, so the label rises from a third
                            // to a quarter of the screen height and fades out. A black copy at
                            // size 42 sits under the red one as a shadow.
                            float t = (Time.realtimeSinceStartup - start) / duration;
                            rect.y = Mathf.Lerp(Screen.height / 3, Screen.height / 4, t);
                            float a = Mathf.Lerp(1, 0, t);
                            GUI.color = new Color(0f, 0f, 0f, a);
                            GUI.Label(rect, "<size=42>999999</size>");
                            GUI.color = new Color(1f, 0f, 0f, a);
                            GUI.Label(rect, "<size=40>999999</size>");
                            GUI.color = Color.white;
                        };
                    });
                }
            }
        }
    }

    int nextVirtualSeconds = 30;
    private void VirtualData()
    {
        // The shown values are recomputed from the remaining seconds: 6 × remaining + 0–3 and 2 ×
        // remaining + 0–2. For example, 20 remaining gives 120–123 and 40–42, and at 0 both stay 0
        // with no offset.
        showSeconds = waitSeconds * 6;
        if (0 < showSeconds)
        {
            showSeconds += rnd.Next(0, 4);
        }

        showNum = waitSeconds * 2;
        if (0 < showNum)
        {
            showNum += rnd.Next(0, 3);
        }
    }

    public void SetWaitingIInfo()
    {
        UpdateInfo();

        // Each call shows the current values first and then counts down, so the whole wait takes
        // about waitSeconds seconds plus 0.5 s.
        if (waitSeconds > 0)
        {
            waitSeconds--;
            showSeconds--;

            // The threshold drops by 1 to 4 each time it is reached, so a recompute happens every
            // 1 to 4 ticks. For example, with 30 and 29 remaining, the threshold becomes 26 to 29.
            // Between recomputes, showSeconds only drops by one.
            if (nextVirtualSeconds >= waitSeconds)
            {
                int randomDegree = rnd.Next(1, 5);
                nextVirtualSeconds -= randomDegree;
                VirtualData();
                Debug.Log(string.Format("SetWaitingIInfo : {0}, {1}", nextVirtualSeconds, DateTime.Now.ToString()));
            }

            // Invoke looks the method up by name, so renaming it would stop the loop.
            this.Invoke("SetWaitingIInfo", 1);
        }
        else
        {
            this.Invoke("OnFinish", 0.5f);
        }

    }
    int waitingServerId;
    public static UILoginWait ShowLoaginWait(GameObject parent, int waitSeconds, int serverId,
        System.Action waitToDoBack = null, System.Action cancelBack = null)
    {
        // The shared server id is cleared at the start and set only in OnFinish, so cancelling
        // leaves it at 0.
        Game.GameApp.Instance.ActivityData.WaitServerId = 0;
        GameObject go = NGUITools.AddChild(parent, Resources.Load<GameObject>("UILocal/Prefabs/UILoginWait"));
        UILoginWait loginWaiting = go.GetComponent<UILoginWait>();
        loginWaiting.waitSeconds = waitSeconds;
        loginWaiting.waitToDoBack = waitToDoBack;
        loginWaiting.cancelBack = cancelBack;
        loginWaiting.waitingServerId = serverId;
        loginWaiting.StartWaiting();
        return loginWaiting;
    }
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {

    }
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
    }

    public override void LeaveFunction(UIPageEventHandler fn)
    {

    }

    private void OnCancelClick()
    {
        Debug.Log("UILoginWait -> cancelBack");
        if (null != cancelBack)
        {
            cancelBack();
        }
        Destroy(this.gameObject);
    }

    public void OnFinish()
    {
        // The id is stored before the callback runs, so the callback can read it.
        Game.GameApp.Instance.ActivityData.WaitServerId = waitingServerId;
        if (null != waitToDoBack)
        {
            waitToDoBack();
        }
        Destroy(this.gameObject);
    }
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
