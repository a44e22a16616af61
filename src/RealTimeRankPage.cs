/*
 * Ranking page run by UIPageManager. Show builds a panel and a holder object, and SetContents adds
 * a top title bar with two tabs and loads the contents prefab. Each tab handler rebuilds a shared
 * list of ten row instances under the prefab's scroll object. The rows, the top bar and contents
 * are kept in fields shared by these methods. The tabs and PagePanel depend on the objects Show
 * creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class RealTimeRankPage : UIPageManager.UIPage {
	public GameObject panel;
	private GameObject contents;
	private RealTimeRanKPageContents contentsScr;
	private GameObject anitop;
	private UIPageManager manager;
    private List<GameObject> RealTimeRankItemList;


	public override string Name {
		get{ return "RealTimeRankPage"; }
	}

	public override void Show (UIPageManager.UIPage p)
	{
		// Returns early when contents already exist, so a second Show does not build a duplicate
		// page.
		if(contents!=null)
			return;
		if(panel==null)
		{
			// The panel is created only once, under the calling page's panel, and later Shows
			// reuse it.
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = Name+"Panel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = Name + "Contents";
		contents.transform.localPosition = new Vector3 (0, 0, 0);
        SetContents();
	}

	public override void Hide ()
	{
		FakeHiding();
	}

	public override UIPanel PagePanel {
		get {
			// Depends on panel having been created by Show or assigned in the inspector.
			return panel.GetComponent<UIPanel> ();
		}
	}
	
	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}

    private void SetupAniTop()
    {
        // Destroys any earlier top bar first, so repeated setup leaves only one.
        if (anitop != null)
        {
            DestroyImmediate(anitop);
        }
        string[] titlenames = new string[]{ "排名","公會排名" };
        string[] functogo = new string[]{ "ShowSelfRank","ShowGuildRank"};
        List<EventDelegate.Callback> list = new List<EventDelegate.Callback>(){
            delegate {
                ShowSelfRank();
            },delegate {
                ShowGuildRank();
            }
        };

        UIGeneralTopTitle topObj = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5060001), new UIGeneralTopTitle.btnCallBack(OnBackClicked), new UIGeneralTopTitle.btnCallBack(GotoMainPage), titlenames, functogo, list, 2, 0, false);
        anitop = topObj.gameObject;
        // Marks the first tab, the own-rank tab, as selected when the bar is built.
        anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
    }

    private void GotoMainPage() {
        CourseManager.Instance.NextStepForSendMessage();
        // Pops the page stack with PopPagesTo(0) and then pushes MainPage on top.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void SetContents()
    {
        SetupAniTop();
		// After this line, contents refers to the loaded prefab instance, which sits inside the
		// holder object created in Show.
		contents = NGUITools.AddChild (contents, Resources.Load ("UILocal/Prefabs/RealTimeRankPageContents") as GameObject);
		contentsScr = contents.GetComponent<RealTimeRanKPageContents> ();
    }

    private void ShowSelfRank()
    {
        anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        if (RealTimeRankItemList!=null)
        {
            // Walks backwards so RemoveAt never shifts an index still to be visited, and Destroy
            // itself takes effect at the end of the frame.
            for (int i = RealTimeRankItemList.Count-1; i >=0; i--)
            {
                Destroy (RealTimeRankItemList [i]);
                RealTimeRankItemList.RemoveAt(i);
            }
        }
        else {
            RealTimeRankItemList = new List<GameObject> ();
        }
        // Always adds ten rows, and no data is set on them here.
        for (int i = 0; i < 10; i++)
        {
            GameObject tempObj = NGUITools.AddChild (contentsScr.ScrollObj, Resources.Load (("UILocal/Prefabs/RealTimeSelfRankItem")) as GameObject);
            RealTimeRankItemList.Add (tempObj);
        }
        // Enabling the grid lets it lay out the newly added rows.
        contentsScr.ScrollObj.GetComponent<UIGrid>().enabled=true;
    }

    private void ShowGuildRank()
    {
        anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        if (RealTimeRankItemList!=null)
        {
            for (int i = RealTimeRankItemList.Count-1; i >=0; i--)
            {
                Destroy (RealTimeRankItemList [i]);
                RealTimeRankItemList.RemoveAt(i);
            }
        }
        else {
            RealTimeRankItemList = new List<GameObject> ();
        }
        // Same ten-row rebuild as ShowSelfRank, but it uses the guild item prefab.
        for (int i = 0; i < 10; i++)
        {
            GameObject tempObj = NGUITools.AddChild (contentsScr.ScrollObj, Resources.Load (("UILocal/Prefabs/RealTimeGuildRankItem")) as GameObject);
            RealTimeRankItemList.Add (tempObj);
        }

        contentsScr.ScrollObj.GetComponent<UIGrid>().enabled=true;
    }

    void OnBackClicked()
    {
        // Removes the top bar immediately, before the page is popped.
        DestroyImmediate (anitop);
        manager.PopPage();
    }

    /// <summary>
    /// 立即刪除自己不經過manager
    /// </summary>
    public void FakeHiding()
    {
        // Only the prefab instance and the top bar are destroyed, and panel and the holder made in
        // Show stay in place.
        Destroy (contents);	
        Destroy (anitop);
    }
}
