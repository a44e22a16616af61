/*
 * Page wrapper that, on Show, loads the EditGroupManager prefab under the top page's panel and
 * gives it a card group. It uses the PvP rank group when a PvpRankBattlePage is second or third
 * from the top of the page manager's stack, and the player's current group otherwise. When
 * CardButton.ShowBlood is set, leaving the editor starts the expedition battle and going back pops
 * the page; otherwise leaving pops the page. Hide destroys the editor and clears ShowBlood.
 * Initialize must run before Show, because Show reads the manager's page stack.
 */
using UnityEngine;
using Game;

public class ExpeditionEditGroup : UIPageManager.UIPage {
    private UIPageManager mainPageManager;

    public GameObject thisCardObj;

    #region override properties

    public override string Name { get {return "ExpeditionEditGroup";} }

    public override UIPanel PagePanel { get { return editGroup.GetComponent<UIPanel>(); } }

    #endregion

    #region private members

    private GameObject editGroup;
    private int _currentGroup;

    #endregion

    public int CurrentGroup
    {
        get { return _currentGroup; }
        set { _currentGroup = value; }
    }
    void Start () {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // A second Show while the editor exists does nothing.
        if (editGroup != null)
        {
            return;
        }
        int typeChangeRank;
        // Pages are matched by their Unity ToString text, the object name followed by the
        // component type, so the clone name must match exactly.
        if (mainPageManager.spritePage[mainPageManager.spritePage.Count - 3].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || mainPageManager.spritePage[mainPageManager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            CurrentGroup = Pvp.cardGroupId;
            // typeChangeRank tells the editor which group kind it gets: 1 for the PvP rank group,
            // 0 for the normal one.
            typeChangeRank = 1;
        }
        else
        {
            CurrentGroup = GameApp.Instance.SelfData.CurrentGroupID;
            typeChangeRank = 0;
        }

        GameObject editGroupManager = Resources.Load("UILocal/Prefabs/EditGroupManager") as GameObject;
        editGroup = NGUITools.AddChild(topPage.PagePanel.gameObject,editGroupManager);
        EditGroupManager temp = editGroup.GetComponent<EditGroupManager>();
        temp.typeChange = typeChangeRank;
        temp.CurrentGroup = CurrentGroup;
        if (CardButton.ShowBlood)
        {
            temp.OnEditGroupLeaveFinish = new EditGroupManager.CallBackDelegate(OnPageLeave);
            temp.OnBackToTopPage = new EditGroupManager.CallBackDelegate(ShowTopPage);
        }
        else
        {
            temp.OnEditGroupLeaveFinish = new EditGroupManager.CallBackDelegate(ShowTopPage);
        }
    }

    /// <summary>
    /// When ok is false, shows a one-button message box whose button runs no action.
    /// </summary>
    private void CheckBattle(bool ok, string opponent = "opponent")
    {
        if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5000265);

            info.okString = CommonData.Instance.TranslatedString(5000014);

            UIMessageBox.Show(info, this.PagePanel, new System.Action[] { null });
        }
    }

    public override void Hide()
    {
        if (editGroup != null)
        {
            DestroyImmediate(editGroup);
            editGroup = null;
            // ShowBlood is reset only when an editor was really shown.
            CardButton.ShowBlood = false;
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        mainPageManager = manager;
    }

    private void ShowTopPage()
    {
        mainPageManager.PopPage();
    }

    private void OnPageLeave()
    {
        // Finds the expedition page by its clone name, so it must be in the scene when the editor
        // leaves.
        GameObject.Find("ExpeditionPage(Clone)").GetComponent<ExpeditionPage>().StartExpeditionBattle();
        CardButton.ShowBlood = false;
    }
}
