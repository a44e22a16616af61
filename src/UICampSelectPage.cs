/*
 * Shows a selection screen with a back button and three choice buttons. Show builds the panel and
 * contents, loads the widget prefab, wires the buttons and registers animation clips, then plays
 * the enter clip. The two textures are loaded in the background by an ABAssetModel and shown when
 * it reports completion. Back plays the leave clip and pops the page after 0.25 seconds. A choice
 * button locks every button, hides the other two effects, plays its own clip and after one second
 * pushes the character select page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICampSelectPage : UIPageManager.UIPage
{
    public AnimationClip[] PageContentsAni;

    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgets;

    private ABAssetModel assetmodel;
	
    public override string Name
    {
        get
        {
            return "UICampSelectPage";
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // A live contents object means the page is already shown; after FakeHiding it is null
        // again and Show rebuilds it inside the kept panel.
        if (contents != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.AddComponent<UIPanel>();
            panel.name = "CampSelectPanel";
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "CampSelectContents";

        SetupUIWidgets();
        SetupAnimations();

        PlayAnimation("enter",null);
    }

    public override void Hide()
    {
        // The whole panel is destroyed and both references are cleared, so the next Show starts
        // from scratch.
        UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
        if (src == BackButton)
        {
            PlayAnimation("leave", "OnLeaveCompleted2");
        }
		else if (src == WeiButton || src == SuButton || src == WuButton)
		{
			
            if (src == WeiButton)
            {
                // Turning off every collider first blocks further taps during the one second
                // before OnLeaveCompleted runs.
                DisableButtons();
                NGUITools.SetActive(SuSFX, false);
                NGUITools.SetActive(WuSFX, false);
                PlayAnimation("weiLeave", null);
                 // Waits one second, longer than the 0.25 second delay used by PlayAnimation's
                 // callback, before leaving the page.
                 Invoke("OnLeaveCompleted", 1f);
            }
            else if (src == SuButton)
            {
                DisableButtons();
                NGUITools.SetActive(WeiSFX, false);
                NGUITools.SetActive(WuSFX, false);
                PlayAnimation("suLeave", null);
                 Invoke("OnLeaveCompleted", 1f);
            }
            else
            {
                DisableButtons();
                NGUITools.SetActive(WeiSFX, false);
                NGUITools.SetActive(SuSFX, false);
                PlayAnimation("wuLeave", null);
                 Invoke("OnLeaveCompleted", 1f);
            }
		}
    }
    private void PlayLeave(string callBack)
    {
        PlayAnimation("leave");
        Invoke(callBack, 0.25f);
    }

    private void PlayAnimation(string clipName)
    {
    }
    public void OnLeaveCompleted()
    {
        FakeHiding();
        // Contents are removed but the panel is kept, so returning to this page rebuilds only the
        // contents.
        manager.PushPage("UICharacterSelectPage");
    }
    public void OnLeaveCompleted2()
    {
        manager.PopPage();
    }

    void Start()
    {


    }

    #region UI Components
    /// <summary>
    /// Each property reads a fixed slot of the prefab's WidgetsCollector; both prefab variants must
    /// list their widgets in this order.
    /// </summary>
    GameObject BackButton
    {
        get { return ((GameObject)this.widgets.collects[0]); }
    }
    GameObject WeiButton
    {
        get { return ((GameObject)this.widgets.collects[1]); }
    }
    GameObject SuButton
    {
        get { return ((GameObject)this.widgets.collects[2]); }
    }
    GameObject WuButton
    {
        get { return ((GameObject)this.widgets.collects[3]); }
    }
    UILabel TopTitle
    {
        get { return ((GameObject)this.widgets.collects[4]).GetComponent<UILabel>(); }
    }
    UILabel InfoTitle
    {
        get { return ((GameObject)this.widgets.collects[5]).GetComponent<UILabel>(); }
    }
    UILabel InfoContent
    {
        get { return ((GameObject)this.widgets.collects[6]).GetComponent<UILabel>(); }
    }
    UITexture GirlTexture
    {
        get { return ((GameObject)this.widgets.collects[7]).GetComponent<UITexture>(); }
    }

    GameObject WeiSFX
    {
        get { return ((GameObject)this.widgets.collects[8]); }
    }
    GameObject SuSFX
    {
        get { return ((GameObject)this.widgets.collects[9]); }
    }
    GameObject WuSFX
    {
        get { return ((GameObject)this.widgets.collects[10]); }
    }
	
    UITexture mapTex
    {
        get { return ((GameObject)this.widgets.collects[11]).GetComponent<UITexture>(); }
    }
    #endregion

    private void SetupUIWidgets()
    {
        string ResPath = "UILocal/Prefabs/";
        GameObject asset;

        // IsOnNet selects which of the two prefabs is loaded.
        if (Game.GameApp.Instance.IsOnNet == true)
            asset = Resources.Load(ResPath + "CampSelectContentV2_KR") as GameObject;
        else
            asset = Resources.Load(ResPath + "CampSelectContentV2") as GameObject;

        this.widgets = NGUITools.AddChild(contents, asset).GetComponent<WidgetsCollector>();

        // Each button gets click routing to OnBtnClicked, a sound and double-click protection; the
        // three choice buttons get empty labels.
        SetupButton(this.BackButton, MainUIGeneral.FormatString(5000011));

        SetupButton(this.WeiButton, string.Empty);
        SetupButton(this.SuButton, string.Empty);
        SetupButton(this.WuButton, string.Empty);

        TopTitle.text = MainUIGeneral.FormatString(5001009);
        InfoTitle.text = MainUIGeneral.FormatString(5001071);
        InfoContent.text = MainUIGeneral.FormatString(5001072);

        // The texture stays hidden until OnAssetLoadFinish has a texture to show.
        GirlTexture.enabled = false;
        List<string> textures = new List<string>();
        textures.Add("Texture/Figure/k02_p70");
        textures.Add("Texture/UI/landscape_02");

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = OnAssetLoadFinish;

        assetmodel = new ABAssetModel();
        // The texture paths given here must match the ones OnAssetLoadFinish passes to GetAsset.
        assetmodel.InceptTask(textures, listener, false);
    }

    void OnAssetLoadFinish(int index)
    {
        GirlTexture.enabled = true;
        mapTex.enabled = true;
        // Each loaded asset is cast to Texture; the as cast gives null if the asset is of another
        // type.
        GirlTexture.mainTexture = assetmodel.GetAsset("Texture/Figure/k02_p70") as Texture;
        mapTex.mainTexture = assetmodel.GetAsset("Texture/UI/landscape_02") as Texture;
    }

    private void SetupButton(GameObject button, string text)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
            button.GetComponentInChildren<UILabel>().text = text;
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupAnimations()
    {
        // Clips are added only when the widgets object has no Animation yet. PageContentsAni needs
        // at least five clips, in the order enter, weiLeave, suLeave, wuLeave, leave.
        if (widgets.gameObject.animation == null)
        {
            widgets.gameObject.AddComponent<Animation>();
            widgets.gameObject.animation.AddClip(PageContentsAni[0], "enter");
            widgets.gameObject.animation.AddClip(PageContentsAni[1], "weiLeave");
            widgets.gameObject.animation.AddClip(PageContentsAni[2], "suLeave");
            widgets.gameObject.animation.AddClip(PageContentsAni[3], "wuLeave");
            widgets.gameObject.animation.AddClip(PageContentsAni[4], "leave");
        }
    }

    private void PlayAnimation(string clipName, string callback)
    {
        // play anim
        widgets.gameObject.animation.Play(clipName);
        if (callback != null)
            Invoke(callback, 0.25f);
    }

    private void DisableButtons()
    {
        this.BackButton.GetComponent<BoxCollider>().enabled = false;
        this.WeiButton.GetComponent<BoxCollider>().enabled = false;
        this.SuButton.GetComponent<BoxCollider>().enabled = false;
        this.WuButton.GetComponent<BoxCollider>().enabled = false;

        // The texture is hidden along with the button lock, so it is gone while the leave clip
        // plays.
        GirlTexture.enabled = false;
    }

    private void CleanPart()
    {
        contents = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    // NGUI 會用到，不能 DestroyObject
    private void FakeHiding()
    {
        // CleanPart clears the reference at once, so Show's contents check no longer sees the old
        // object.
        GameObject.Destroy(contents);
        CleanPart();
    }

    private void OnDestroy()
    {
        // Releases the textures loaded for this page; assetmodel is null if SetupUIWidgets
        // never ran.
        if (assetmodel != null)
            assetmodel.ReleaseAssetMap();
        assetmodel = null;	
		MRelease.ClearAllObjectPoint(this);
    }
}
