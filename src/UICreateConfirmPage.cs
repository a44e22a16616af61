/*
 * Shows the confirmation step of character creation as a panel under the calling page. Show finds
 * the character select page in the scene to borrow its two cameras and its type flag.
 * SetupUIWidgets loads the confirm prefab, whose WidgetsCollector supplies the background, buttons
 * and labels by index, then creates a clickable character model for UpdatePage.Instance.Character.
 * OK removes the background and, after 0.7 s, pushes "UICreatePlayerProcess"; Back pops the page
 * after the same delay, and clicking the model plays an attack. Hide destroys the panel and clears
 * both references, so the next Show rebuilds everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICreateConfirmPage : UIPageManager.UIPage
{
	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
    private GameObject model;
    private WidgetsCollector widgets;
    public AnimationClip[] PageContentsAni;
    public List<Texture> CampList;
    public List<Texture> CharacterList;
    /// <summary>
    /// ModelID and ModelName are both indexed by UpdatePage.Instance.Character, so they must keep
    /// the same order and have an entry for every character index. With only three entries, an
    /// index of 3 or more throws. For example, index 1 uses card 105703 and loads the name texture
    /// "Texture/UI/MCK".
    /// </summary>
    private int[] ModelID = new int[] { 104703, 105703, 102703 };
    private string[] ModelName = new string[] { "UCK", "MCK", "JK" };
	public UICreateConfirmPage()
	{
	}

	public override string Name
	{
        get { return "UICreateConfirmPage"; }
	}
    private void Start()
    {
    }

    public override void Show(UIPageManager.UIPage p)
	{
		// A non-null contents means the page is already built, and returning here avoids a second
		// widget tree and a second model.
		if (contents != null)
		{
			return;
		}
		// An existing panel is reused, so a new one is only made on the first Show or after Hide
		// has cleared the field.
		if (panel == null)
		{
            this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
            this.panel.AddComponent<UIPanel>();
            this.panel.name = "CreateConfirmPanel";
		}
        this.contents = NGUITools.AddChild(this.panel);
        this.contents.name = "CreateConfirmContents";
        // The lookup uses the exact clone name, so the character select page must already exist in
        // the scene under that name, or GetComponent is called on null.
        CharacterSelectPage = GameObject.Find("UICharacterSelectPage(Clone)").GetComponent<UICharacterSelectPage>();
        // Both cameras are needed by LoadModel to carry the model's on-screen position from UI
        // space into the model camera's space.
        uicamera = CharacterSelectPage.uicamera;
        Modelcamera = CharacterSelectPage.Modelcamera;
        // This must come after contents exists, because the widget prefab is parented under it.
        this.SetupUIWidgets();
    }

	public override void Hide()
	{
		// DestroyImmediate removes the panel and its children at once, and CleanUp then nulls the
		// fields so Show's guards let the page be rebuilt.
		DestroyImmediate(this.panel);
		this.CleanUp();
	}

	public override UIPanel PagePanel
	{
		get
		{
			// This requires Show to have created the panel; it fails before the first Show and
			// after Hide.
			return this.panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public void OnBtnClicked(GameObject src)
	{
		// Only objects wired through SetupButton or SetupModel send clicks here, so the source is
		// compared against those widgets and the model.
		if (src == this.OKButton)
		{
            // The collider is disabled to ignore further clicks during the 0.7 s delay before
            // leaving.
            OKButton.GetComponent<BoxCollider>().enabled = false;
            GameObject bg = GameObject.Find("BackGround(Clone)");
            Destroy(bg);
            // Invoke looks the method up by name, so renaming OnLeaveCompleted would quietly stop
            // the page from advancing.
            this.Invoke("OnLeaveCompleted", 0.7f);
        }
        else if (src == this.BackButton)
        {
            BackButton.GetComponent<BoxCollider>().enabled = false;
            this.Invoke("OnLeaveCompleted2", 0.7f);
        }
        else if ((src == this.model) && (model.GetComponent<UICharacter>()))
        {
            model.GetComponent<UICharacter>().Attack(5, 0f);
        }
	}

	/// <summary>
	/// FakeHiding removes only the contents and keeps the panel, so PagePanel still works while the
	/// next page is pushed.
	/// </summary>
	public void OnLeaveCompleted()
	{
        Destroy(model);
        FakeHiding();
        manager.PushPage("UICreatePlayerProcess");
	}

    /// <summary>
    /// The back path destroys the model and pops the page, and it leaves the panel and contents to
    /// be torn down by Hide.
    /// </summary>
    public void OnLeaveCompleted2()
    {
        Destroy(model);
        manager.PopPage();
    }

    /// <summary>
    /// Indices 0 to 4 follow the order of the prefab's collects list, so reordering that list
    /// breaks these properties. The `as` casts yield null for a wrong type.
    /// </summary>
    private GameObject Background
    {
        get
        {
            return this.widgets.collects[0] as GameObject;
        }
    }

	private GameObject BackButton
	{
		get
		{
            return this.widgets.collects[1] as GameObject;
		}
	}

	private GameObject OKButton
	{
		get
		{
            return this.widgets.collects[2] as GameObject;
		}
	}
    private UILabel ConfirmInfo
    {
        get
        {

            return (this.widgets.collects[3] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel TopTitle
    {
        get
        {
            return (this.widgets.collects[4] as GameObject).GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// The card comes from ModelID for the chosen character. The select page's type flag chooses
    /// LoadModel, which places the model using the cameras, or LoadModel_1, which uses a fixed
    /// position.
    /// </summary>
    private void CreatModel()
    {
        Game.Card card = new Game.Card();

        card = MainUIGeneral.GenerateDefaultCard(ModelID[UpdatePage.Instance.Character], false);

        if (CharacterSelectPage.type)
        {
            LoadModel(card.Info);
        }
        else
        {
            LoadModel_1(card.Info);
        }
    }

    /// <summary>
    /// assetmodel is created in SetupUIWidgets and released in OnDestroy.
    /// </summary>
    private ABAssetModel assetmodel;
    private void LoadModel_1(Game.CardInfo cardInfo)
    {
        // The code after this block reads model and names, so it relies on UICharacter.Create
        // having run its callback before returning.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            AnimationHandler.AnimeID[] ids = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
            };

            UICharacter.Create(
                cardInfo.ID,
                ids,
                (UICharacter uiCharacter) =>
                {
                    model = uiCharacter.gameObject;

                    // The collider lets UIButtonMessage receive clicks on the model.
                    model.AddComponent<BoxCollider>();
                    model.GetComponent<BoxCollider>().center = new Vector3(0f, 0.16f, 0);
                    model.GetComponent<BoxCollider>().size = new Vector3(0.16f, 0.36f, 0f);

                    // SetupModel routes clicks on the model to OnBtnClicked with a sound, but
                    // without the double-click preventer used for buttons.
                    SetupModel(model, string.Empty);
                    // The model is parented to the page object and placed at the world origin; its
                    // local position is overwritten after the block.
                    model.transform.parent = this.gameObject.transform;
                    model.transform.position = new Vector3(0f, 0f, 0f);
                    model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

                    // The name texture is placed under contents, so it goes away with the
                    // contents. MakePixelPerfect sizes the widget to the loaded texture.
                    names = Instantiate(Resources.Load("UILocal/Prefabs/CharacterNameTexture")) as GameObject;
                    names.transform.parent = contents.transform;
                    names.transform.localPosition = Vector3.zero;
                    names.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}", ModelName[UpdatePage.Instance.Character])) as Texture;
                    names.GetComponent<UITexture>().MakePixelPerfect();
                },
                false
            );
        }
        
        // This final placement overrides the zero position set inside the callback.
        names.transform.localPosition = new Vector3(0f, 250, -1.5f);
        model.transform.localPosition = new Vector3(0f, -0.45f, -0.25f);
        
        ConfirmInfo.text = MainUIGeneral.FormatString(5001005);
    }

    private static ABAssetModel.Listener.FnCompleteHandler duf;
    private GameObject names;
    private Camera uicamera;
    private Camera Modelcamera;
    private UICharacterSelectPage CharacterSelectPage;
    /// <summary>
    /// This is the same as LoadModel_1 except for an 8° tilt on X and an X position derived from
    /// the two cameras.
    /// </summary>
    private void LoadModel(Game.CardInfo cardInfo)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            AnimationHandler.AnimeID[] ids = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
            };

            UICharacter.Create(
                cardInfo.ID,
                ids,
                (UICharacter uiCharacter) =>
                {
                    model = uiCharacter.gameObject;

                    model.AddComponent<BoxCollider>();
                    model.GetComponent<BoxCollider>().center = new Vector3(0f, 0.16f, 0);
                    model.GetComponent<BoxCollider>().size = new Vector3(0.16f, 0.36f, 0f);

                    SetupModel(model, string.Empty);
                    model.transform.parent = this.gameObject.transform;
                    model.transform.position = new Vector3(0f, 0f, 0f);
                    model.transform.localEulerAngles = new Vector3(8f, 180f, 0f);

                    names = Instantiate(Resources.Load("UILocal/Prefabs/CharacterNameTexture")) as GameObject;
                    names.transform.parent = contents.transform;
                    names.transform.localPosition = Vector3.zero;
                    names.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}", ModelName[UpdatePage.Instance.Character])) as Texture;
                    names.GetComponent<UITexture>().MakePixelPerfect();
                },
                false
                );
        }

        names.transform.localPosition = new Vector3(0f, 250, -1.5f);

        // The model's world position is projected to the screen by the UI camera, then taken back
        // into world space by the model camera at depth |z|. For example, if the origin projects
        // to (640, 360, 10), ee is the point 10 units ahead of the model camera at pixel (640,
        // 360). Only its x is kept; y and z are fixed.
        Vector3 dd = uicamera.WorldToScreenPoint(model.transform.position);
        Vector3 ee = Modelcamera.ScreenToWorldPoint(new Vector3(dd.x, dd.y, Mathf.Abs(dd.z)));
        model.transform.localPosition = new Vector3(ee.x, -0.25f, -1.5f);        
        ConfirmInfo.text = MainUIGeneral.FormatString(5001005);
    }

	private void SetupUIWidgets()
	{
		// The collector must be assigned before any widget property is read.
		this.widgets = NGUITools.AddChild(this.contents, Resources.Load<GameObject>("UILocal/Prefabs/CharacterConfirmContent")).GetComponent<WidgetsCollector>();
        this.SetupButton(this.BackButton, MainUIGeneral.FormatString(5000011));
        this.SetupButton(this.OKButton, MainUIGeneral.FormatString(5000014));
        // Both colliders are enabled here because OnBtnClicked disables the one that was pressed.
        OKButton.GetComponent<BoxCollider>().enabled = true;
        BackButton.GetComponent<BoxCollider>().enabled = true;
        TopTitle.text = UpdatePage.Instance.PlayerName;
        ABAssetModel.Listener a = new ABAssetModel.Listener();
        a.onLoadComplete = delegate(int index)
        {
        };
        // CreatModel follows directly, and OnDestroy later releases this model's asset map.
        assetmodel = new ABAssetModel();
        CreatModel();
    }

	/// <summary>
	/// The label is set only when the button has a child UILabel. Clicks go to OnBtnClicked on this
	/// object, with a sound and double-click protection.
	/// </summary>
	private void SetupButton(GameObject button, string text)
	{
		if (button.GetComponentInChildren<UILabel>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
	}

    private void SetupModel(GameObject button, string text)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

	/// <summary>
	/// Only contents is cleared, and that is the field Show checks, so a later Show rebuilds the
	/// contents under the existing panel.
	/// </summary>
	private void CleanPart()
	{
        this.contents = null;
	}

	private void CleanUp()
	{
		this.CleanPart();
		this.panel = null;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, unlike the DestroyImmediate used in Hide.
	/// </summary>
	private void FakeHiding()
	{
        GameObject.Destroy(this.contents);

        this.CleanPart();
		
	}
    /// <summary>
    /// The asset map is released and the object references are cleared through MRelease.
    /// </summary>
    private void OnDestroy()
    {
        assetmodel.ReleaseAssetMap();
        assetmodel = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
