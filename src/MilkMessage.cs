/*
 * Runs a Unity popup that shows two milk slots, a countdown to the next refill, and a button that
 * claims stamina. Start sets the texts, moves the popup onto the "PCName" layer, reads the milk
 * count and deadline from player data, and calls ShowData. ShowData credits any refills already
 * earned, paints the slots and the claim button, and stores the remaining seconds in
 * GetCoolDownTime. It then starts the TimeCoolDown coroutine, which reads that string when it
 * begins. After a successful claim, OnGet reloads player data and runs ShowData again; both
 * buttons are guarded by the shared IsClickBtn flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class MilkMessage : MonoBehaviour
{
    public UILabel titlelabel;

    public UILabel infolabel;

    public UILabel cdtime;

    /// <summary>
    /// The two slot sprites: white when filled, grey (120/255 per channel) when empty.
    /// </summary>
    public UISprite milk_1;
    public UISprite milk_2;

    public GameObject backrbtn;
    public GameObject getbtn;

    public UILabel getlabel;

    /// <summary>
    /// Number of drinks ready; ShowData caps it at 2.
    /// </summary>
    int milkAmount;

    /// <summary>
    /// Moment the next drink is due, read from the Milk player attribute.
    /// </summary>
    DateTimeOffset milfdeadline;

    bool isCoolDown;

    /// <summary>
    /// Remaining countdown in whole seconds, kept as a decimal string; ShowData or TimeCoolDown
    /// must set it before TimeCoolDown starts, and "0" means no countdown.
    /// </summary>
    string GetCoolDownTime;

    public void ShowMilkData()
    {
      
    }

    /// <summary>
    /// Prefix for the countdown text, set in ShowData before the coroutine that uses it is started.
    /// </summary>
    string timeLabel;

    void Start()
    {
        titlelabel.text = CommonData.Instance.TranslatedString(5066310);
        
        infolabel.text = string.Format(MainUIGeneral.FormatString(5066311), CommonData.Instance.GameSettings.NewMilkTime, CommonData.Instance.GameSettings.NewMilkStamina);

        this.gameObject.layer = LayerMask.NameToLayer("PCName");
        // The true argument includes inactive children, and the list also holds this object's own
        // transform, so the whole popup ends up on one layer.
        foreach (Transform tempTransform in this.gameObject.GetComponentsInChildren<Transform>(true))
        {
            tempTransform.gameObject.layer = this.gameObject.layer;
        }

        // Both values must be loaded before ShowData, which computes everything from them.
        milkAmount = Game.PlayerData.Instance.GetAttrValue(Game.PlayerData.PlayerAttr.Kind.Milk, 10, 0);
        milfdeadline = Game.PlayerData.Instance.GetAttrDeadline(Game.PlayerData.PlayerAttr.Kind.Milk, 10, null);

        ShowData();

    }

    public void ShowData()
    {
        // This is negative once the deadline has passed.
        TimeSpan ts = milfdeadline - ServerTime.Now;

        // The cast truncates toward zero, so 90.7 s becomes "90" and -0.4 s becomes "0".
        GetCoolDownTime = ((int)ts.TotalSeconds).ToString();

        int Cooltimes = System.Convert.ToInt32(GetCoolDownTime);

        if (Cooltimes <= 0)
        {
            int sameLeg = 0;

            // Converts whole periods of NewMilkTime hours overdue into extra drinks. For example,
            // with NewMilkTime 1 and a deadline 7200 s past: 7200/3600/1 = 2, so 2 + 1 drinks are
            // added, and the total is then capped at 2.
            sameLeg = (-Cooltimes / (60 * 60)) / CommonData.Instance.GameSettings.NewMilkTime;

            // The extra 1 is the drink that fell due at the deadline itself.
            milkAmount = milkAmount + 1 + sameLeg;

            if (milkAmount >= 2)
            {
                milkAmount = 2;
            }

            else
            {
                // While still below 2, the next drink is due one full period after the old
                // deadline. With NewMilkTime 1, 1800 s overdue and milkAmount 0, this gives
                // sameLeg 0, milkAmount 1 and a countdown of -1800 + 3600 = 1800 s.
                GetCoolDownTime = ((int)ts.TotalSeconds + (60 * 60 * CommonData.Instance.GameSettings.NewMilkTime)).ToString();
            }
        }

        timeLabel = CommonData.Instance.TranslatedString(5066312); 
        
        if (milkAmount <= 0)
        {
            milk_1.color = new Color(120F / 255F, 120F / 255F, 120F / 255F, 255F / 255F);
            milk_2.color = new Color(120F / 255F, 120F / 255F, 120F / 255F, 255F / 255F);

            isCoolDown = true;

        }


        else if (milkAmount >= 1 && milkAmount < 2)
        {
            milk_1.color = new Color(255 / 255f, 255F / 255F, 255F / 255F, 255F / 255F);
            milk_2.color = new Color(120F / 255F, 120F / 255F, 120F / 255F, 255F / 255F);

            isCoolDown = true;

          
        }

        else if (milkAmount >= 2)
        {
            milk_1.color = new Color(255F / 255F, 255F / 255F, 255F / 255F, 255F / 255F);
            milk_2.color = new Color(255F / 255F, 255F / 255F, 255F / 255F, 255F / 255F);

            isCoolDown = false;
        }

        // Handlers are cleared before they are added because ShowData runs again after each claim;
        // without the clear, each click would fire several times.
        UIButton closebtn = backrbtn.GetComponent<UIButton>();
        closebtn.onClick.Clear();
        EventDelegate.Add(closebtn.onClick, OnBack);

        UIButton getreward = getbtn.GetComponent<UIButton>();
        getreward.onClick.Clear();
        EventDelegate.Add(getreward.onClick, OnGet);


        // When empty, the collider is turned off so the button can't be clicked, and every sprite
        // state shows the grey sprite.
        if (milkAmount <= 0)
        {
            getbtn.gameObject.GetComponent<BoxCollider>().enabled = false;

            getreward.disabledSprite =
            getreward.pressedSprite =
            getreward.normalSprite = getreward.hoverSprite = "kf_n1_p015_3";

            getlabel.effectColor = Color.black;
            getlabel.text = CommonData.Instance.TranslatedString(506108);
        }

        else
        {
            getreward.disabledSprite =
            getreward.pressedSprite =
            getreward.normalSprite = getreward.hoverSprite = "kf_n1_p013";


            getbtn.gameObject.GetComponent<BoxCollider>().enabled = true;

            getlabel.effectColor = new Color(0f, (101f / 255f), (34f / 255f), 1f);
            getlabel.text = CommonData.Instance.TranslatedString(5066314);
        }

        // The coroutine is started by name because StopCoroutine("TimeCoolDown") in OnGet and
        // returnTimes can only stop coroutines started by that same string.
        StartCoroutine("TimeCoolDown");
    }

    void Update()
    {
    }
    
    void OnBack()
    {
        // Both handlers check and set this shared flag, so a click that arrives while the flag is
        // set does nothing.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();

            // TweenScale.Begin adds or reuses a TweenScale on this object, so GetComponent finds
            // it; the popup shrinks to zero in 0.2 s and is destroyed in Finished.
            TweenScale.Begin(gameObject, 0.2F, Vector3.zero);
            TweenScale tweenScale = gameObject.GetComponent<TweenScale>();
            tweenScale.onFinished.Clear();
            EventDelegate.Add(tweenScale.onFinished, Finished);
        }
    }

    void Finished()
    { 
        Destroy(this.gameObject);
    }

    void OnGet()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();

            // Only sends the request when a drink is ready.
            if (milkAmount > 0)
            {
                Game.GameApp.Instance.MsgHandler.GetMilkStamina(msg =>
                    {
                        var microMsg = msg as Game.GetMilkMsg;

                        // On success, the count and deadline are reloaded from player data.
                        if (microMsg.ErrorCode == ErrorCode.None)
                        {
                            milkAmount = Game.PlayerData.Instance.GetAttrValue(Game.PlayerData.PlayerAttr.Kind.Milk, 10, 0);
                            milfdeadline = Game.PlayerData.Instance.GetAttrDeadline(Game.PlayerData.PlayerAttr.Kind.Milk, 10, null);

                            // The running countdown is stopped first; otherwise the old one and
                            // the one ShowData starts would both tick and both write the label.
                            StopCoroutine("TimeCoolDown");
                            ShowData();

                            UIMessageBoxInfo uiInfo = new UIMessageBoxInfo();
                            uiInfo.title = CommonData.Instance.TranslatedString(5040015);
                            uiInfo.infomation = string.Empty;
                            uiInfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.ShowGLeg(uiInfo, CommonData.Instance.GameSettings.NewMilkStamina, gameObject.GetComponent<UIPanel>(), (System.Action)null);
                            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");

                            // Refreshes the separate MilkItem view so it shows the new count.
                            MilkItem miline = GameObject.Find("MilkItem").GetComponent<MilkItem>();
                            miline.ShowData();
                        }

                        else
                        {
                            UIMessageBoxInfo uiInfo = new UIMessageBoxInfo();
                            uiInfo.title = CommonData.Instance.TranslatedString(5000031);
                            uiInfo.infomation = MainUIGeneral.FormatString(5000081);
                            uiInfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(uiInfo, gameObject.GetComponent<UIPanel>(), (System.Action)null);
                        }
                    });
            }

        }
    }

    IEnumerator TimeCoolDown()
    {
        int CoolTime = 0;

        int times = 0;

        // "0" skips parsing and leaves the loop below unentered.
        if (GetCoolDownTime == "0")
        {
            CoolTime = 0;
        }
        else
        {
            times = System.Convert.ToInt32(GetCoolDownTime);
            CoolTime = times;
        }

        // Ticks once per second and shows the remaining time through TimeFormat.
        while (CoolTime > 0)
        { 
                int timeLeft = CoolTime;
                int seconds = timeLeft % 60;
                int minutes = (timeLeft / 60) % 60;
                int hour = (timeLeft / 60 / 60) % 24;

                
                // If writing the label throws, the coroutine ends quietly and grants nothing.
                try
                {
                    cdtime.text = timeLabel + CommonData.Instance.TimeFormat(timeLeft);
                }
                catch
                {
                    yield break;
                }
               
            yield return new WaitForSeconds(1f);
            CoolTime -= 1;
        }

        // This holds whenever the loop has ended.
        if (CoolTime <= 0)
        {
            // Credits the drink earned when the countdown reaches zero.
            milkAmount++;

            if (milkAmount >= 1 && milkAmount < 2)
            {
                // Starts another full period, for example 7200 s when NewMilkTime is 2, and
                // restarts the coroutine so it reads the new value.
                GetCoolDownTime = (60 * 60 * CommonData.Instance.GameSettings.NewMilkTime).ToString();
                returnTimes();

                milk_1.color = new Color(255 / 255f, 255F / 255F, 255F / 255F, 255F / 255F);

                getbtn.gameObject.GetComponent<BoxCollider>().enabled = true;

                getlabel.effectColor = new Color(0f, (101f / 255f), (34f / 255f), 1f);
                getlabel.text = CommonData.Instance.TranslatedString(5066314);

                UIButton getreward = getbtn.GetComponent<UIButton>();
                getreward.disabledSprite =
                getreward.pressedSprite =
                getreward.normalSprite = getreward.hoverSprite = "kf_n1_p013";
            }

            else if (milkAmount >= 2)
            {

                // Full: "0" stops any later start from counting down, and the label shows the
                // full-state text.
                GetCoolDownTime = "0";
                milk_1.color = new Color(255F / 255F, 255F / 255F, 255F / 255F, 255F / 255F);
                milk_2.color = new Color(255F / 255F, 255F / 255F, 255F / 255F, 255F / 255F);

                cdtime.text = CommonData.Instance.TranslatedString(5066313);

                getbtn.gameObject.GetComponent<BoxCollider>().enabled = true;

                getlabel.effectColor = new Color(0f, (101f / 255f), (34f / 255f), 1f);
                getlabel.text = CommonData.Instance.TranslatedString(5066314);

                UIButton getreward = getbtn.GetComponent<UIButton>();
                getreward.disabledSprite =
                getreward.pressedSprite =
                getreward.normalSprite = getreward.hoverSprite = "kf_n1_p013";
            }
        }
    }

    /// <summary>
    /// Restarts the countdown by name; it is called from inside TimeCoolDown itself.
    /// </summary>
    void returnTimes()
    {
        StopCoroutine("TimeCoolDown");
        StartCoroutine("TimeCoolDown");
    }
}
