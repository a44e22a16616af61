/*
 * Plays the feed-result animation: DisplayAnimation unpacks the main card, the materials and a
 * ratio, maps the ratio to one of three result tiers, adds a tap target that speeds playback, and
 * starts loading a tier-specific prefab through ABAssetModel. When loading completes, StartDisplay
 * instantiates the prefab, fills its slots with card buttons, and schedules the sounds and the
 * finish call with Invoke using per-tier timings. OnAnimationFinish advances the course step,
 * raises OnFinishAnimation, restores the bottom buttons and time scale, and destroys the object,
 * whose OnDestroy releases the loaded assets. The sfxNames, timing and interval arrays each hold
 * three entries and are indexed by the result tier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class FeedCardAnimation : CardPageAnimation
{
    Card mainCard;
    List<Card> materials;

    FeedResult result;
    ABAssetModel assetModel;
    /// <summary>
    /// Prefab base names per tier, loaded from UILocal/SFX with "_en" appended when the language is
    /// English.
    /// </summary>
    string[] sfxNames = new string[]
    {
        "care_lvup_background",
        "care_lvup_background_big",
        "care_lvup_background_max"
    };
    /// <summary>
    /// Per-tier Invoke delays in seconds; for Succes (1) the take-card sound plays at 2.3, the
    /// finish sound at 3.5 - 0.8 = 2.7, and the finish call runs at 3.8.
    /// </summary>
    float[] sfxTime = new float[] { 1.6f, 2.3f, 3.5f };
    float[] wordTime = new float[] { 2.8f, 3.5f, 4.9f };
    float[] animFinishTime = new float[] { 2.8f, 3.8f, 5.5f };
    Vector3 centerCBPos = new Vector3(10.0f, -59.0f, -1.0f);
    int depthAdd = 5;

    /// <summary>
    /// The value is the position of the given ratio in the GetFeedCardRatio list.
    /// </summary>
    enum FeedResult
    {
        Normal = 0,
        Succes = 1,
        VerySucces = 2
    }

    void Start()
    {
    }

    public override void DisplayAnimation(object data)
    {
        Main.Instance.HideBottomButtons(true);

        // The caller must pass an ArrayList laid out as [Card, List<Card>, float]; any other
        // layout makes these casts throw.
        var param = (ArrayList)data;
        mainCard = (Card)param[0];
        materials = (List<Card>)param[1];
        float ratio = (float)param[2];

        List<float> ratios = CommonData.Instance.GameSettings.GetFeedCardRatio();
        // Matching uses exact float equality, so if the ratio equals the second list entry the
        // tier is Succes.
        result = (FeedResult)ratios.IndexOf(ratio);

        List<string> assetNames = new List<string>();
        string unitAssetPath = "UILocal/SFX/" + sfxNames[(int)result];
        unitAssetPath = CommonData.lang == CommonData.Lang.EN ? unitAssetPath + "_en" : unitAssetPath;
        assetNames.Add(unitAssetPath);

        // ボタンの登録
        var go = NGUITools.AddChild(gameObject);
        // The tap target sits at z = -750, in front of the animation content.
        go.transform.localPosition = Vector3.back * 750;

        MainUIGeneral.AddUIButtonMessage(go, gameObject, "OnPushClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(go, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(go, "gachaAnimation", "play");

        ABAssetModel.Listener assetListener = new ABAssetModel.Listener();
        assetListener.onLoadComplete = OnLoadAssetFinish;

        assetModel = new ABAssetModel();
        // Nothing is shown until the bundle finishes loading and OnLoadAssetFinish calls
        // StartDisplay.
        assetModel.InceptTask(assetNames, assetListener, false);
    }

    void OnPushClick()
    {
        // Invoke timers run on scaled time, so a tap shortens every pending sound and the finish
        // call; OnAnimationFinish resets the scale to 1.
        Time.timeScale = 2.0f;
    }

    void StartDisplay()
    {
        // The path is rebuilt the same way as in DisplayAnimation so it matches the key used for
        // loading.
        string unitAssetPath = "UILocal/SFX/" + sfxNames[(int)result];
        unitAssetPath = CommonData.lang == CommonData.Lang.EN ? unitAssetPath + "_en" : unitAssetPath;
        GameObject prefab = assetModel.GetAsset(unitAssetPath) as GameObject;
        GameObject anim = NGUITools.AddChild(gameObject, prefab);
        // CardButton追加
        AddCardButton(anim);

        // 各カードをアニメーションがあるのでそれにあわせて
        float[] materialCardAnimInterval = new float[] { 0.25f, 0.33f, 0.5f };
        // カードアニメーションが開始するまでのインターバル
        float animDelay = 0.1f;

        // 素材にnullがあるので，一時的な配列に詰める
        List<Card> validMaterials = new List<Card>();
        for (int i = 0; i < materials.Count; i++) {
            if (materials[i] != null) {
                validMaterials.Add(materials[i]);
            }
        }
        // Each non-null material gets one pop sound, spaced by the tier interval; at tier 2 with
        // three materials they play at 0.1, 0.6 and 1.1 seconds.
        for (int i = 0; i < validMaterials.Count; i++) {
            Invoke("PlaySound", materialCardAnimInterval[(int)result] * i + animDelay);
        }

        Invoke("PlayTakeCardSound", sfxTime[(int)result]);
        // The finish sound starts 0.8 seconds before the tier's word time.
        Invoke("PlayFinishSound", wordTime[(int)result] - 0.8f);
        Invoke("OnAnimationFinish", animFinishTime[(int)result]);
    }

    void AddCardButton(GameObject target)
    {
        GameObject cardButtonPrefab = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;

        // センター部分にカード追加
        GameObject cardContainer = target.transform.FindChild("care_show").FindChild("care01").gameObject;

        var panel = cardContainer.AddComponent<UIPanel>();
        panel.depth = 1;

        var cardButton = NGUITools.AddChild(cardContainer, cardButtonPrefab).GetComponent<CardButton>();
        cardButton.transform.localPosition = centerCBPos;
        cardButton.isEnabled = false;
        cardButton.ShowNonLabelButton(mainCard, string.Empty, false, 0);

        foreach (var widget in cardButton.gameObject.GetComponentsInChildren<UIWidget>()) {
            widget.depth += depthAdd;
        }

        // CardButton追加
        GameObject insertsContainter = target.transform.FindChild("care_show").FindChild("care_food").gameObject;

        string[] containerNames = new string[] { "care02", "care06", "care03", "care05", "care04", "care07" };
        string[] widgetNames = new string[] { "CardTexture", "Camp", "Quality", "Weapond", "Sprite", "starIcon", "LV_Info", "LV_back" };

        // 素材にnullがあるので，一時的な配列に詰める
        List<Card> validMaterials = new List<Card>();
        for (int i = 0; i < materials.Count; i++) {
            if (materials[i] != null) {
                validMaterials.Add(materials[i]);
            }
        }

        // Materials fill the six slots in containerNames order; a seventh material gets no button,
        // and unused slots are deactivated.
        for (int i = 0; i < containerNames.Length; i++) {
            var container = insertsContainter.transform.FindChild(containerNames[i]).gameObject;
            if (i < validMaterials.Count && validMaterials[i] != null) {
                cardButton = NGUITools.AddChild(container, cardButtonPrefab).GetComponent<CardButton>();
                cardButton.gameObject.name = "CardButton";
                cardButton.isEnabled = false;
                cardButton.ShowNonLabelButton(validMaterials[i], string.Empty, false, 0);
                cardButton.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

                var animator = cardButton.gameObject.AddComponent<UIWidgetAnimator>();
                animator.Widgets = new UIWidget[widgetNames.Length];
                for (int j = 0; j < widgetNames.Length; j++) {
                    // Every name in widgetNames must exist as a child of the CardButton prefab.
                    animator.Widgets[j] = cardButton.transform.FindChild(widgetNames[j]).GetComponent<UIWidget>();
                }
            }
            else {
                NGUITools.SetActive(container, false);
            }
        }
    }

    void PlaySound()
    {
        GameAudioManager.PlayMultiSound("Sound/UI/UI_ponpon");
    }

    void PlayTakeCardSound()
    {
        GameAudioManager.PlayMultiSound("Sound/UI/UI_success_0");
    }

    void PlayFinishSound()
    {
        // This local array hides the prefab-name field of the same name and holds the per-tier
        // finish sounds.
        string[] sfxNames = { "Sound/UI/UI_success_1", "Sound/UI/UI_success_2", "Sound/UI/UI_success_3" };
        GameAudioManager.PlayMultiSound(sfxNames[(int)result]);
    }

    void OnAnimationFinish()
    {
        CourseManager.Instance.NextStepForAnimationFinish();

        if (OnFinishAnimation != null) {
            OnFinishAnimation(this);
        }
        Main.Instance.HideBottomButtons(false);
        Time.timeScale = 1.0f;
        // Destroying the object triggers OnDestroy, which releases the loaded bundle.
        Destroy(gameObject);
    }

    // アセットバンドルをロードしたら
    void OnLoadAssetFinish(int index)
    {
        StartDisplay();
    }

    void UnloadAsset()
    {
        assetModel.ReleaseAssetMap();
        assetModel = null;
    }

    void OnDestroy()
    {
        UnloadAsset();
        MRelease.ClearAllObjectPoint(this);
    }
}
