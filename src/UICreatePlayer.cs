/*
 * Hosts the player-creation flow. Show adds a panel under the top page's panel, then a contents
 * object, then instantiates the CreatPlayerManager prefab there and starts it at once. Hide
 * destroys the panel and clears both fields so the next Show rebuilds the page.
 */
using UnityEngine;

public class UICreatePlayer : UIPageManager.UIPage
{
	private GameObject panel;
	private GameObject contents;

	public UICreatePlayer()
	{
	}

	public override string Name
	{
		get
		{
			return "UICreatePlayer";
		}
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}
    private void Start()
    {
        
    }
	public override void Show(UIPageManager.UIPage topPage)
	{
        // The page is already showing, so nothing is added twice.
        if ((this.contents != null))
        {
            return;
        }
		if (this.panel == null)
		{
            this.panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            this.panel.name = "CreatPlayerPanel";
            this.panel.AddComponent<UIPanel>();
		}

		// The contents are pinned to the panel's origin.
		this.contents = NGUITools.AddChild(this.panel);
		this.contents.name = "CreatPlayerContents";
        this.contents.transform.localPosition = new Vector3(0, 0, 0);

        this.SetupUIWidget();
	}

    public override void Hide()
    {
        if ((this.panel != null))
        {
            // Hide checks for null before destroying, so calling it twice is harmless.
            GameObject.DestroyImmediate(this.panel);
        }
        this.CleanUp();
    }

	public override void Initialize(UIPageManager manager)
	{
	}

	private void SetupUIWidget()
	{
		// All of the creation work happens in the instantiated manager; this page only provides
		// its parent.
		CreatPlayerManager crptm = NGUITools.AddChild(this.contents, Resources.Load<GameObject>("UILocal/Prefabs/CreatPlayerManager")).GetComponent<CreatPlayerManager>();
		crptm.StartCreatPlayer();
	}

	private void CleanUp()
	{
		this.panel = null;
        this.contents = null;
	}

	/// <summary>
	/// Only the contents are destroyed and the panel is left in place.
	/// </summary>
	private void FakeHiding()
	{
        GameObject.Destroy(this.contents);     
	}
}
