/*
 * Shows a page that the page manager can push. On the first Show it builds its own UIPanel under
 * the top page's panel and loads the invite contents prefab into it. While the page is open it
 * swaps the TopFrame cameras, and it turns on the reward page's top animation if that page exists.
 * Hide waits briefly, then restores the cameras, destroys the panel and clears both references, so
 * the next Show builds everything again. Initialize must run before LeavePage, because LeavePage
 * uses the stored manager.
 */
using System;
using Game;
using UnityEngine;

public class FBInvitePage : UIPageManager.UIPage
{
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private TopFrame topframe;

    /// <summary>
    /// Serves as the page Name and as the prefix of the panel object's name, for example
    /// "FBInvitePagePanel".
    /// </summary>
    public string pageName;
    GameObject parentobj;
    GameObject aniTop;

    public override string Name
    {
        get
        {
            return pageName;
        }
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Unity's bool conversion treats a destroyed panel as missing too, so a panel destroyed
        // elsewhere is rebuilt here.
        if (!panel)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.transform.localPosition = new Vector3(0, 0, -100);
            panel.name = pageName + "Panel";
            panel.AddComponent<UIPanel>();
        }

        //關掉model3d的攝影機
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;

        
        GameObject rewardComplexPage = GameObject.Find("RewardComplexPage(Clone)");
        // The reward page is optional. Each lookup falls back to null, so aniTop is only activated
        // when both the object and its script exist.
        RewardComplexPage rewardScript = (null != rewardComplexPage) ? rewardComplexPage.GetComponentInParent<RewardComplexPage>() : null;
        aniTop = (null != rewardScript) ? rewardScript.aniTop : null;
        if (null != aniTop){
            aniTop.SetActive(true);
        }


        if (contents == null)
        {
            // Contents are created once per panel. The contents' Panel is set to the object named
            // RewardComplexPagePanel, which the contents later hand to the boxes they open.
            contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/FBInvitePageContents") as GameObject);
            contents.GetComponent<FBInvitePageContents>().Panel = GameObject.Find("RewardComplexPagePanel");
            contents.transform.localScale = Vector3.one;
        }
    }

    private void PushFunction(string page)
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("LeavePush", 0.35f);
    }
    public void Refrash()
    {
        Main.Instance.topFrame.Refresh();
        // The stater values are updated one frame after the top frame refresh, not in the same
        // frame.
        CDaemon.CallAfterFrames(1,()=>{
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.ShareToFBReward });
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail_Friend});
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.MainPage});
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail});
        });

    }
    private void OnBtnClicked(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        // The 0.35 s delay lets the 0.3 s shrink tween finish before the panel is destroyed.
        Invoke("LeavePage", 0.35f);

    }

    private void LeavePage()
    {
        DestroyImmediate(panel);
        // Returns the manager to its first page and then pushes the main page. This needs the
        // manager stored by Initialize.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void GoToStoreCoinPage()
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("StoreCoinPage", 0.35f);
    }

    private void backToGiftPage()
    {
        contents.SetActive(true);
    }

    public override void Hide()
    {
        Invoke("HidePage", 0.15f);
    }

    /// <summary>
    /// Uses the topframe found in Show, so Show must have run before this.
    /// </summary>
    void HidePage()
    {
        StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.ShareToFBReward });
        //打開model3d的攝影機
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;
        DestroyImmediate(panel);
        panel = null;
        contents = null;
    }

    private void LeaveThisPage()
    {
        if (contents != null)
        {
            // Slides the contents 1024 units to the left over 0.1 s. This does nothing once
            // HidePage has cleared contents.
            TweenPosition.Begin(contents, 0.1f, new Vector3(-1024, -15, 0));
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
