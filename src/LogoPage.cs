/*
 * Page that plays a sequence of logo images with alpha fades, then replaces itself with the page
 * named "StartPage". Show builds a panel and contents once and instantiates the contents prefab;
 * setting widgetCollector caches the UITexture from its first collected widget. ShowNextLogo then
 * steps fileIndex through fileList, using Invoke to schedule the fade-out and its own next call,
 * until the list runs out. Hide destroys the panel and resets the state so a later Show rebuilds
 * everything.
 */
using System;
using UnityEngine;

public class LogoPage : UIPageManager.UIPage
{
	[Serializable]
	public class TweenValue
	{
		public float start;

		public float end = 1f;

		public float duration = 2f;
	}

	[SerializeField]
	private string[] fileList;

	[SerializeField]
	private LogoPage.TweenValue fadeIn;

	[SerializeField]
	private LogoPage.TweenValue fadeOut;

	private UIPageManager manager;

	private GameObject panel;

	private GameObject contents;

	private WidgetsCollector _widgetCollector;

	private UITexture uiTexture;

	/// <summary>
	/// -1 means no logo has been shown yet; ShowNextLogo increments before use, so the first file
	/// read is index 0.
	/// </summary>
	private int fileIndex = -1;

	/// <summary>
	/// Starts true for the process and becomes false on the first Show.
	/// </summary>
	private static bool neverDisplay = true;

	private WidgetsCollector widgetCollector
	{
		get
		{
			return this._widgetCollector;
		}
		set
		{
			this._widgetCollector = value;
			if (this._widgetCollector != null)
			{
				this.uiTexture = ((GameObject)this._widgetCollector.collects[0]).GetComponent<UITexture>();
			}
		}
	}

	public static bool NeverDisplay
	{
		get
		{
			return LogoPage.neverDisplay;
		}
		set
		{
			LogoPage.neverDisplay = value;
		}
	}

	private void Start()
	{
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public override void Show(UIPageManager.UIPage p)
	{
		this.SetupUIWidgets(p.PagePanel.gameObject);
		LogoPage.NeverDisplay = false;
	}

	public override void Hide()
	{
		UnityEngine.Object.DestroyImmediate(this.panel);
		this.CleanUp();
	}

	public override string Name
	{
		get
		{
			return "LogoPage";
		}
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// Does nothing while contents exist, so a repeated Show does not restart the sequence. The
		// panel is reused if only the contents were removed.
		if (this.contents == null)
		{
			if (this.panel == null)
			{
				this.panel = NGUITools.AddChild(parent);
				this.panel.name = "LogoPagePanel";
				this.panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				this.panel.AddComponent<UIPanel>();
			}
			this.contents = NGUITools.AddChild(this.panel);
			this.contents.name = "LogoPagePanelContents";
			this.contents.transform.localPosition = default(Vector3);
			this.SetupMain();
			this.ShowNextLogo();
		}
	}

	/// <summary>
	/// Removes only the contents and rewinds the index, keeping the panel for the next
	/// SetupUIWidgets call.
	/// </summary>
	private void FakeHiding()
	{
		UnityEngine.Object.Destroy(this.contents);
		this.CleanPart();
	}

	private void CleanPart()
	{
		this.contents = null;
		this.fileIndex = -1;
	}

	private void CleanUp()
	{
		this.CleanPart();
		this.panel = null;
	}

	private void OnDestroy()
	{
		this.fileList = null;
		this.fadeIn = null;
		this.fadeOut = null;
		this.manager = null;
		this.panel = null;
		this.contents = null;
		this._widgetCollector = null;
		this.uiTexture = null;
	}

	private void SetupMain()
	{
		this.widgetCollector = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/LogoPageContents") as GameObject).GetComponent<WidgetsCollector>();
	}

	private bool SetupLogo(UITexture uiTexture, string fileName)
	{
		UITexture component = uiTexture.GetComponent<UITexture>();
		component.mainTexture = (Resources.Load(fileName) as Texture);
		if (component.mainTexture != null)
		{
			component.MakePixelPerfect();
			return true;
		}
		return false;
	}

	private void ShowNextLogo()
	{
		this.fileIndex++;
		// Invoke looks methods up by string, so renaming FadOut or ShowNextLogo stops the
		// sequence. With 2s fade durations, the fade-out starts at 3s and the next logo at 5s.
		if (this.fileIndex < this.fileList.Length)
		{
			if (this.SetupLogo(this.uiTexture, this.fileList[this.fileIndex]))
			{
				this.FadeIn();
				base.Invoke("FadOut", this.fadeIn.duration + 1f);
				base.Invoke("ShowNextLogo", this.fadeIn.duration + this.fadeOut.duration + 1f);
			}
			else
			{
				// A file that fails to load is skipped at once by recursing to the next index.
				this.ShowNextLogo();
			}
		}
		else
		{
			// An empty fileList reaches this branch on the very first call.
			this.manager.PopPage();
			this.manager.PushPage("StartPage");
		}
	}

	private void FadeIn()
	{
		this.uiTexture.alpha = this.fadeIn.start;
		TweenAlpha.Begin(this.uiTexture.gameObject, this.fadeIn.duration, this.fadeIn.end);
	}

	private void FadOut()
	{
		TweenAlpha.Begin(this.uiTexture.gameObject, this.fadeOut.duration, this.fadeOut.end);
	}
}
