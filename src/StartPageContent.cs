/*
 * Drives the title screen. Wake-up builds a demo button cloned from the dev button, plus area
 * controls when area login is on. Start fills labels, wires buttons and plays an intro animation
 * that hands over to a looping, clickable one. Each user choice reaches the single callback set by
 * Initialize as a string: "start", "dev", "demo", "area", or an animation event name. Initialize
 * must run before Start for its delay to be used. currentAnimation holds whichever animation
 * object is live, and OnDemo skips the callback to jump straight into a fixed battle scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Game;

public class StartPageContent : MonoBehaviour
{
    /// <summary>
    /// The Dev and Demo buttons and the keyboard shortcuts in Update exist only in debug builds,
    /// and release builds hide them.
    /// </summary>
    public bool DevBtnEnabled { get { return Debug.isDebugBuild; } }

    [SerializeField] private UILabel startLabel;
    [SerializeField] private UILabel devLabel;
    [SerializeField] private UILabel demoLabel;
    [SerializeField] private UILabel pvpLabel;
    [SerializeField] private UIButton devBtn;
    [SerializeField] private UIButton demoBtn;
    [SerializeField] private UIButton pvpBtn;
    [SerializeField] private UIButton areaBtn;
    [SerializeField] private UILabel verLabel;
    [SerializeField] private UILabel areaLabel;
    [SerializeField] private UILabel copyrightLabel;
    [SerializeField] private GameObject startIn;
    [SerializeField] private GameObject startLoop;
    [SerializeField] private GameObject startOut;
    /// <summary>
    /// The intro, loop and outro objects share this local position and scale, so each one replaces
    /// the previous at the same spot.
    /// </summary>
    private Vector3 startPosition = new Vector3(0, -71.4608f, -50f);
    private Vector3 startSize = new Vector3(30f, 30f, 1f);
    /// <summary>
    /// The loop's hit area is 50x50, larger than its 30x30 scale, so taps near it still count.
    /// </summary>
    private Vector3 startCollderSize = new Vector3(50f, 50f, 1f);

    [SerializeField]
    private GameObject topRight = null;
    [SerializeField]
    private UITexture LoginIcon = null;
    [SerializeField]
    private UILabel toplabel = null;
    /// <summary>
    /// Receives every string event; it stays null until Initialize, and most senders skip the call
    /// while it is null.
    /// </summary>
    private Action<string> eventHandler = null;
    /// <summary>
    /// The animation object now on screen; the loop and outro destroy it before taking its place.
    /// </summary>
    private GameObject currentAnimation = null;
    /// <summary>
    /// Seconds before the intro plays: Initialize sets 0.5 or 0, and Start reads it when
    /// scheduling.
    /// </summary>
    private float startAnimationDelay = 1.0f;
    /// <summary>
    /// Set once Demo begins, so later OnDemo calls return at once.
    /// </summary>
    private bool demo = false;
    private bool pvpDemo = false;

    private void Awake()
    {
        // Clones the dev button's parent as its own sibling to make the demo button, so the clone
        // inherits the same look and anchor setup.
        GameObject pvp = NGUITools.AddChild(devBtn.transform.parent.parent.gameObject, devBtn.transform.parent.gameObject);
        // Adds the original parent's local z to the clone so their depth matches.
        pvp.transform.localPosition += devBtn.transform.parent.localPosition.z * Vector3.forward;
        pvp.GetComponent<UIAnchor>().side = UIAnchor.Side.BottomLeft;
        // demoBtn and demoLabel are rebound to the clone, replacing whatever the inspector held.
        demoBtn = pvp.GetComponentInChildren<UIButton>();
        demoLabel = pvp.GetComponentInChildren<UILabel>();
        Vector3 pos = demoBtn.transform.localPosition;
        // Mirrors the x offset to suit the bottom-left anchor, so 120 becomes -120.
        pos.x *= -1f;
        demoBtn.transform.localPosition = pos;

        // Area controls are built only under area login; SetupBtns and Initialize check the same
        // flag before touching them.
        if (GameApp.Instance.UseAreaLogin)
        {
            GameObject btnPrefab = Resources.Load("UILocal/Prefabs/AreaButton") as GameObject;
            btnPrefab = NGUITools.AddChild(topRight.gameObject, btnPrefab);
            btnPrefab.name = "AreaButton";
            btnPrefab.transform.localPosition = new Vector3(-50, -50);
            this.areaBtn = btnPrefab.GetComponent<UIButton>();

            GameObject labelPrefab = Resources.Load("UILocal/Prefabs/AreaLabel") as GameObject;
            // The label is a child of the button, so it moves and hides with it.
            labelPrefab = NGUITools.AddChild(btnPrefab.transform.gameObject, labelPrefab);
            labelPrefab.name = "AreaLabel";
            labelPrefab.transform.localPosition = new Vector3(-35, 0, -10);
            this.areaLabel = labelPrefab.GetComponent<UILabel>();
        }
    }

    private void Start()
    {
        SetupLabels();
        SetupBtns();
        // The intro is created inactive; ActiveAnimation shows it once the delay passes.
        SetupInAnimation();
        // Invoke finds methods by name, so renaming these breaks them without an error. With a
        // delay of 0.5, the animation starts at 0.5 s, the sound at 0.61 s and the music at 0.7 s.
        Invoke("ActiveAnimation", this.startAnimationDelay);
        Invoke("PlaySound", 0.11f + this.startAnimationDelay);
        Invoke("PlayMusic", 0.2f + this.startAnimationDelay);
    }

    private void Update()
    {
        if (DevBtnEnabled)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                // A null target is not devBtn, so Return reports "start".
                OnBtnClicked(null);
            }

            if (Input.GetKeyDown(KeyCode.RightControl)) OnBtnClicked(devBtn.gameObject);
            else if (Input.GetKeyDown(KeyCode.LeftControl)) OnDemoBtnClicked();
        }
    }

    public void Initialize(Action<string> callback, bool startDelay,string areaName) {
        this.eventHandler = callback;
        // Start has already scheduled its calls if Initialize comes later, and then the default
        // 1.0 stays in effect.
        this.startAnimationDelay = startDelay ? 0.5f : 0;
        if (GameApp.Instance.UseAreaLogin && areaLabel != null) {
            this.areaLabel.text = areaName;
        }

        NGUITools.SetActive(devBtn.gameObject, DevBtnEnabled);
        NGUITools.SetActive(demoBtn.gameObject, DevBtnEnabled);

        LoginIcon.mainTexture = Resources.Load("Texture/UI/GoogleSignIn") as Texture2D;
        LoginIcon.MakePixelPerfect();
        // Shrinks the icon to fit a 75x75 box, keeping its aspect and truncating to ints. A
        // 200x100 icon becomes 150x75 by height, then 75x37 by width.
        if (LoginIcon.height > 75)
        {
            float scale = 75f / LoginIcon.height;
            LoginIcon.height = (int)(LoginIcon.height * scale);
            LoginIcon.width = (int)(LoginIcon.width * scale);
        }
        if (LoginIcon.width > 75)
        {
            float scale = 75f / LoginIcon.width;
            LoginIcon.height = (int)(LoginIcon.height * scale);
            LoginIcon.width = (int)(LoginIcon.width * scale);
        }
    }

    /// <summary>
    /// areaLabel exists only when Awake built it under area login or the inspector set it.
    /// </summary>
    public void setAreaName(string areaName) {
        this.areaLabel.text = areaName;
    }

    private void SetupLabels()
    {
        // Hidden until the looping animation starts and fades it in.
        NGUITools.SetActive(startLabel.gameObject, false);
        startLabel.text = CommonData.Instance.TranslatedLocalString(1);

        devLabel.text = "Dev";
        demoLabel.text = "Demo";

        string versionText = string.Empty;
        versionText = string.Format("Ver. {0} Build {1}", ServerInterface.Version(), ServerInterface.Build());
        verLabel.text = versionText;
        // toplabel is optional in the prefab, so each use checks it first.
        if (null != this.toplabel)
        {
            this.toplabel.text = MainUIGeneral.FormatStringL(StringTableData.ID.TouchScreen);
        }
        copyrightLabel.text = CommonData.Instance.TranslatedLocalString(StringTableData.ID.Copyrights);
    }
    private void SetupBtns()
    {
        // UIButtonMessage calls the target method by name, passing the clicked object, which
        // OnBtnClicked uses to tell Dev from Start.
        MainUIGeneral.AddUIButtonMessage(devBtn.gameObject, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonMessage(demoBtn.gameObject, gameObject, "OnDemoBtnClicked", UIButtonMessage.Trigger.OnClick);

        // areaBtn only exists when Awake created it under the same flag.
        if (GameApp.Instance.UseAreaLogin)
            MainUIGeneral.AddUIButtonMessage(areaBtn.gameObject, gameObject, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
    }

    private void OnAreaClicked() {
        if (null != this.eventHandler)
        {
            this.eventHandler("area");
        }
    }

    private void OnBtnClicked(GameObject target)
    {
        if (null != this.eventHandler)
        {
            // Any source other than devBtn reports "start", including null from the Return key and
            // the loop animation's collider.
            this.eventHandler(target == devBtn.gameObject ? "dev" : "start");
        }
    }

    private void OnDemoBtnClicked()
    {
        if (null != this.eventHandler)
        {
            this.eventHandler("demo");
        }
    }

    public void OnDemo()
    {
        StartCoroutine(Demo());
    }

    IEnumerator Demo()
    {
        if (demo)
            yield break;
        demo = true;

        // Loading is started only if needed; the loop below then polls each frame until the flag
        // reports the data as loaded.
        if (!CommonData.Instance.CachedDataLoaded)
        {
            CommonData.Instance.LoadDataFromResource();
            CommonData.Instance.LoadDataFromCache();
        }

        while (!CommonData.Instance.CachedDataLoaded)
            yield return null;

        // A fixed battle setup goes to the next scene through the cross-scene table under
        // "BattleData", and the fourth character slot stays empty.
        CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData
        {
            LevelID = 400101,
            Characters = new Card[] {
                MainUIGeneral.GenerateDefaultCard(100703, false),
                MainUIGeneral.GenerateDefaultCard(101203, false),
                MainUIGeneral.GenerateDefaultCard(117602, false),
                null,
            },
        };

        // Shows the loading texture, then fades the camera out, and only after the fade loads
        // FightingPage.
        CommonData.SetLoadingTexture(() => CameraFadeInOut.Instance.FadeOut(() => Application.LoadLevel("FightingPage")), false);
    }

    public void ShowUI(bool show)
    {
        // The dev button shows only when shown in a debug build; the whole object is toggled last,
        // after its children.
        NGUITools.SetActive(devBtn.gameObject, show && DevBtnEnabled);
        NGUITools.SetActive(verLabel.gameObject, show);
        if (null != this.toplabel)
        {
            NGUITools.SetActive(this.toplabel.gameObject, show);
        }
        NGUITools.SetActive(gameObject, show);
    }

    private void SetupInAnimation()
    {
        GameObject go = NGUITools.AddChild(gameObject, this.startIn);
        Animation ani = go.GetComponentInChildren<Animation>();

        // Routes the intro's animation events by name to OnStartIn on this object.
        AnimationEventMessage message = ani.gameObject.AddComponent<AnimationEventMessage>();
        message.eventReveiver = gameObject;
        message.functionName = "OnStartIn";

        go.transform.localPosition = this.startPosition;
        go.transform.localScale = this.startSize;

        // Kept inactive so nothing appears until ActiveAnimation runs after the delay.
        NGUITools.SetActive(go, false);

        currentAnimation = go;
    }

    /// <summary>
    /// Every animation event name goes to the handler, and only "startInFinished" moves on to the
    /// loop.
    /// </summary>
    private void OnStartIn(string name)
    {
        this.eventHandler(name);
        if (name == "startInFinished")
        {
            PlayLoopAnimation();
        }
    }

    private void PlayLoopAnimation()
    {
        GameObject go = NGUITools.AddChild(gameObject, this.startLoop);

        go.transform.localPosition = this.startPosition;
        go.transform.localScale = this.startSize;

        // The loop gets its own collider, so a tap on it reaches OnBtnClicked and reports "start".
        BoxCollider collider = go.AddComponent<BoxCollider>();
        collider.size = this.startCollderSize;

        Vector3 center = collider.center;
        center.z = -1.0f;
        collider.center = center;

        MainUIGeneral.AddUIButtonMessage(go, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);

        NGUITools.SetActive(startLabel.gameObject, true);
        // Pulses startLabel between 0.3 and 1 alpha, 0.7 s each way, to prompt a tap.
        TweenAlpha alpha = TweenAlpha.Begin(startLabel.gameObject, 0.7f, 1.0f);
        alpha.method = UITweener.Method.EaseIn;
        alpha.style = UITweener.Style.PingPong;
        alpha.from = 0.3f;

        // Destroys the intro once it has reported its finish event, and the loop takes its place.
        if (null != this.currentAnimation)
        {
            Destroy(this.currentAnimation);
            this.currentAnimation = go;
        }
    }

    IEnumerator PlayOutAnimation(string value)
    {
        // Clears whichever animation is live before the outro appears.
        if (null != this.currentAnimation)
        {
            Destroy(this.currentAnimation);
            this.currentAnimation = null;
        }

        GameObject go = NGUITools.AddChild(gameObject, this.startOut);
        go.transform.localPosition = this.startPosition;
        go.transform.localScale = this.startSize;
        // Fades the outro in from 0.25 to 1 alpha over 0.25 s; the wait below matches, so the
        // handler gets value once the fade ends.
        TweenAlpha alpha = TweenAlpha.Begin(go, 0.25f, 1.0f);
        alpha.from = 0.25f;

        yield return new WaitForSeconds(0.25f);

        if (null != this.eventHandler)
        {
            this.eventHandler(value);
        }
    }

    private void ActiveAnimation()
    {
        // Shows the intro object that SetupInAnimation left inactive and plays its clip if it has
        // one.
        NGUITools.SetActive(this.currentAnimation, true);

        Animation animation = currentAnimation.GetComponentInChildren<Animation>();
        if (null != animation)
        {
            animation.Play();
        }
    }

    private void PlaySound()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundQuest);
    }

    private void PlayMusic()
    {
        // Fades in the opening music over one second.
        GameAudioManager.FadeIn(1.0f, "Sound/bgm/KF_opening", true);
    }

    private void OnDestroy()
    {
        // Drops serialized and runtime references when the object is destroyed.
        this.startLabel = null;
        this.devLabel = null;
        this.devBtn = null;
        this.verLabel = null;
        if (null != this.toplabel)
            this.toplabel = null;
        this.startIn = null;
        this.startLoop = null;
        this.startOut = null;
        this.eventHandler = null;
        this.currentAnimation = null;
    }
}
