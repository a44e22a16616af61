/*
 * Bottom page for the UI page manager: named "_ROOT_", it exposes the assigned root panel and does
 * nothing on show, hide or initialize.
 */
using UnityEngine;

public class RootPage : UIPageManager.UIPage
{
    public UIPanel rootPanel;
    public override string Name
    {
        get
        {
            return "_ROOT_";
        }
    }
    public override void Show(UIPageManager.UIPage topPage)
    {
    }
    public override void Hide()
    {
    }
    public override UIPanel PagePanel
    {
        get
        {
            return rootPanel;
        }
    }
    public override void Initialize(UIPageManager manager)
    {
    }
}
