/*
 * Acts as a page with no visuals of its own: when shown, it adds a panel under the top page's
 * panel and a contents object pushed to z -400 inside it, which UpdatePage uses as the parent for
 * dialogs. Show builds once while contents exists, and Hide destroys the panel and clears both
 * references so a later Show rebuilds them.
 */
using UnityEngine;

public class UpdatePageTopFrame : UIPageManager.UIPage
{
    private GameObject panel = null;
    private GameObject contents = null;

    public override string Name
    {
        get { return "UpdatePageTopFrame"; }
    }

    public override UIPanel PagePanel
    {
        // Valid only after Show has created the panel.
        get { return panel.GetComponent<UIPanel>(); }
    }

    void Start()
    {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // The parent is the panel of the page below this one in the stack.
        SetUIWeiget(topPage.PagePanel.gameObject);
    }

    public override void Hide()
    {
        if (panel != null)
        {
            DestroyImmediate(panel);
        }
        CleanUp();
    }

    public override void Initialize(UIPageManager manager)
    {
    }

    private void SetUIWeiget(GameObject parent)
    {
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "UpdatePageTopFrame";
            panel.AddComponent<UIPanel>();

        }

        contents = NGUITools.AddChild(panel);

        // The z offset of -400 moves dialogs parented here in front of other page content.
        contents.transform.localPosition = new Vector3(0, 0, -400f);
        contents.name = "UpdatePageTopFrameContents";
    }

    private void CleanUp()
    {
        panel = null;
        contents = null;
    }
}
