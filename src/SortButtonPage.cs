/*
 * Builds and runs a pop-up sort menu. A static Show call instantiates the page prefab under a
 * parent and stores the title and option strings. It then clones one template button per option
 * into a grid and sizes the background to fit. Unity's Start later fills the labels, wires clicks,
 * sounds and the in/out animation, and plays the entry. Picking an option disables the buttons and
 * reports the option's index through OnListBtnSelect, while clicking clickPreventer plays the exit
 * animation and leaves. Layout depends on btnCol and usingButonID being set before
 * ShowSortButtonPage runs, because AddSortButtons reads both.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class SortButtonPage : UIPageControl
{
    
    
    public GameObject All;
    /// <summary>
    /// Receives the position of the clicked button in listBtns, or -1 when the clicked object is
    /// not in that list.
    /// </summary>
    public delegate void ListBtnsDelegate(Int32 btnIndex);
    public GameObject title;
    public GameObject background;
    public GameObject clickPreventer;
    public GameObject backgroundMask;
    /// <summary>
    /// Holds the option buttons. AddSortButtons clears it and refills it with clones when a
    /// template button is available; otherwise the entries assigned in the inspector are used as
    /// they are.
    /// </summary>
    public List<GameObject> listBtns;

    private string sortBtnStr;
    private List<string> listBtnStrs;
    public Action OnBackBtnSelect;
    public ListBtnsDelegate OnListBtnSelect;
    /// <summary>
    /// Vertical span from the first row to the bottom of the last button's collider, set by
    /// AddSortButtons and used by ChangeBackgroundSize.
    /// </summary>
    private int bgHeight;

    public AnimationClip pageIn;
    public AnimationClip pageOut;


    private int _currentIndex;


    public GameObject[] sortButton;
    /// <summary>
    /// Index into sortButton of the template cloned for each option; read through usingSortButton.
    /// </summary>
    public int usingButonID;

    /// <summary>
    /// Only the y component is used as the top row's height; each button's x is recomputed from its
    /// column.
    /// </summary>
    private Vector3 firstBtnPos = new Vector3(-106f, 020f, 0f);
    private float verDis = 75f;
    private float horiDis = 176f;
    private int btnCol = 3;

    /// <summary>
    /// Default title, replaced by whatever ShowSortButtonPage receives.
    /// </summary>
    private string titleStr = CommonData.Instance.TranslatedString(5000012);

    private string btnName = "SortBtn";

    private string catagory = "SortBtnPage";

    private string pageInName = "PageIn";

    private string pageOutName = "PageOut";

    private float animationDuration = 0.25f;

    /// <summary>
    /// Yields the chosen template, or null when usingButonID is past the end of sortButton or that
    /// slot is empty, in which case AddSortButtons creates nothing.
    /// </summary>
    public GameObject usingSortButton
    {
        get
        {
            if (sortButton.Length > usingButonID && sortButton[usingButonID] != null)
            {
                return sortButton[usingButonID];
            }
            return null;
        }
    }



    /// <summary>
    /// Uses the prefab's default column count and template. The callback is assigned after the
    /// layout is built, which is fine because clicks are only wired later in Start.
    /// </summary>
    public static SortButtonPage Show(GameObject parent, Vector3 localPosition, string sortStr,
                                      List<string> listStr, int currentIndex,
                                      ListBtnsDelegate OnBtnClick)
    {
        GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SortButtonPage") as GameObject);
        SortButtonPage page = go.GetComponent<SortButtonPage>();
        page.transform.localPosition = localPosition;

        page.ShowSortButtonPage(sortStr, listStr, currentIndex);
        page.OnListBtnSelect = OnBtnClick;

        return page;
    }

    /// <summary>
    /// Column count and template index must be stored before ShowSortButtonPage, since
    /// AddSortButtons reads them while cloning and placing the buttons.
    /// </summary>
    public static SortButtonPage Show(GameObject parent, Vector3 localPosition, string title, int sortColumn ,int buttonPrefabID, 
                                      List<string> listStr, int currentIndex,
                                      ListBtnsDelegate OnBtnClick)
    {
        GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SortButtonPage") as GameObject);
        SortButtonPage page = go.GetComponent<SortButtonPage>();
        page.transform.localPosition = localPosition;
        page.OnListBtnSelect = OnBtnClick;
        page.btnCol = sortColumn;
        page.usingButonID = buttonPrefabID;
        page.ShowSortButtonPage(title, listStr, currentIndex);
        
        return page;
    }

    /// <summary>
    /// Attaches a KeyBindButton bound to this page's object, so the given key acts on the page;
    /// RemoveKeyBind destroys the first such component found.
    /// </summary>
    public void AddKeyBind(KeyCode code)
    {
        KeyBindButton key = gameObject.AddComponent<KeyBindButton>();
        key.Initialize(gameObject, code);
    }

    public void RemoveKeyBind()
    {
        KeyBindButton key = gameObject.GetComponent<KeyBindButton>();
        Destroy(key);
    }


    /// <summary>
    /// Leaves with no completion handler, using the default animation duration.
    /// </summary>
    void OnClick()
    {
        LeaveFunction(null);
    }

    /// <summary>
    /// Routes the button's clicks to OnBtnClicked and adds the agree sound, a course-step tag and a
    /// double-click guard.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "sortPage", courseNumber);

        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Only clickPreventer is wired to this handler, so a click on it closes the page.
    /// </summary>
    void OnBtnClicked(GameObject src)
    {
        if (src == clickPreventer)
        {
            OnClick();
        }

    }

	/// <summary>
	/// Runs after the Show call that created the page has returned, so the cloned buttons and
	/// strings already exist when the labels and messages are set up.
	/// </summary>
	void Start () {
        ShowStringContent();
        AddButtonMessage();
        InitializeLabelColor();
        AddButtonSoundPlayer();
        AddPageAnimation();
        
        StartFunction(null,animationDuration);
	}

    /// <summary>
    /// Buttons beyond the number of strings are deactivated, so a list of 2 strings with 3 buttons
    /// hides the third.
    /// </summary>
    void ShowStringContent()
    {
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            title.GetComponentInChildren<UILabel>().text = titleStr;
        }
        if (listBtnStrs != null)
        {
            for (int i = 0; i < listBtns.Count; i++)
            {
                if (i < listBtnStrs.Count)
                {
                    if (listBtns[i] != null && listBtns[i].GetComponentInChildren<UILabel>() != null)
                    {
                        listBtns[i].GetComponentInChildren<UILabel>().text = listBtnStrs[i];
                    }
                }
                else
                {
                    if (listBtns[i] != null)
                    {
                        NGUITools.SetActive(listBtns[i], false);
                    }
                    
                }
            }
        }
    }

    void AddButtonMessage()
    {
        for ( int i = 0; i < listBtns.Count; i++)
        {
			if(listBtns[i] != null)
			{
				MainUIGeneral.AddUIButtonMessage(listBtns[i], gameObject, "OnListBtnClick", UIButtonMessage.Trigger.OnClick);
				MainUIGeneral.AddCourseButton(listBtns[i], catagory, i.ToString());
			}
        }
    }

    void AddButtonSoundPlayer()
    {
        for (int i = 0; i < listBtns.Count; i++)
        {
            if (listBtns[i] != null)
            {
                MainUIGeneral.AddUIButtonSoundPlayer(listBtns[i], MainUIGeneral.SoundAgree);
            }
        }
    }

    /// <summary>
    /// Gives every labelled option button the normal colour, before ShowCurrentSortButton's sprite
    /// highlight is seen.
    /// </summary>
    void InitializeLabelColor()
    {
        if (listBtnStrs != null)
        {
            for (int i = 0; i < listBtns.Count; i++)
            {
                if (i < listBtnStrs.Count)
                {
                    if (listBtns[i] != null && listBtns[i].GetComponentInChildren<UILabel>() != null)
                    {
                        listBtns[i].GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the standard outline to the title and to each option label that has a matching string.
    /// </summary>
    void AddLabelEffect()
    {
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(title);
        }
        if (listBtnStrs != null)
        {
            for (int i = 0; i < listBtns.Count; i++)
            {
                if (i < listBtnStrs.Count)
                {
                    if (listBtns[i] != null && listBtns[i].GetComponentInChildren<UILabel>() != null)
                    {
                        MainUIGeneral.AddNomalContentOutline(listBtns[i].GetComponentInChildren<UILabel>().gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The clips are attached only when both are assigned; StartFunction and LeaveFunction skip
    /// playback when All has no Animation.
    /// </summary>
    void AddPageAnimation()
    {
        if (gameObject.animation == null)
        {
            if (pageIn != null && pageOut != null)
            {
                Animation anim = All.AddComponent<Animation>();
                anim.AddClip(pageIn, pageInName);
                anim.AddClip(pageOut, pageOutName);
            }
        }
    }

    /// <summary>
    /// Replaces any earlier mask with a new semi-transparent sprite stretched to 2000 by 1200 units
    /// at depth -11, centred on the page.
    /// </summary>
    void AddPageMask()
    {
        if(backgroundMask!=null)
        {
            GameObject old = backgroundMask;
            UnityEngine.Object.Destroy(old);
        }
        backgroundMask = new GameObject("backgroundMask");
        UISprite sprite=backgroundMask.AddComponent<UISprite>();
        sprite.atlas=Resources.Load("UILocal/AtlasObject/Main",typeof(UIAtlas)) as UIAtlas;
        sprite.spriteName="k02_p58";
        sprite.MakePixelPerfect();
        sprite.depth=-11;
        sprite.alpha=0.6f;
        backgroundMask.transform.parent=this.transform;
        backgroundMask.transform.localPosition=Vector3.zero;
        backgroundMask.transform.localScale=new Vector3(2000,1200,1);
    }

    public void ShowSortButtonPage(string title, List<string> listStr)
    {
        titleStr = title;
        listBtnStrs = listStr;

        AddSortButtons();
        ChangeBackgroundSize();
    }

    public void ShowSortButtonPage(string title, List<string> listStr, int currentIndex)
    {
        titleStr = title;
        listBtnStrs = listStr;
        _currentIndex = currentIndex;

        AddSortButtons();
        ChangeBackgroundSize();
        SetupBtn(clickPreventer, "click");
        ShowCurrentSortButton(_currentIndex);
    }

    public void LeaveSortButtonPage(UIPageEventHandler fn)
    {
        LeaveFunction(fn);
    }

    /// <summary>
    /// Disables both the sortButton templates and every option button, so after a choice no further
    /// button in the menu reacts.
    /// </summary>
    void DisableAllBtn()
    {
        foreach (GameObject go in sortButton)
        {
            if (null != go)
            {
                UIButton bn = go.GetComponent<UIButton>();
                if(null != bn)
                        bn.isEnabled = false;
            }
        }
        for (int i = 0; i < listBtns.Count; i++)
        {
            if (listBtns[i] != null && listBtns[i].GetComponent<UIButton>() != null)
            {
                listBtns[i].GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    /// <summary>
    /// Lays the options out row by row, btnCol per row. For example, 7 options in 3 columns give
    /// Math.Ceiling(7/3f) = 3 rows, with one button in the last row.
    /// </summary>
    void AddSortButtons()
    {
        //需要先设置usingButton,（可以先考虑单选）
        if (null != usingSortButton && listBtnStrs != null)
        {
            listBtns.Clear();
            int rowNum = (int)Math.Ceiling(listBtnStrs.Count / (float)btnCol);
            //对于偶数，取按钮0和那一个按钮的中心点作为向量起点， 奇数，去按钮0的中心点作为向量起点
            float halfNum = btnCol/2;
            halfNum = (btnCol % 2 == 0) ? (halfNum - 0.5f) : halfNum;
            for (int i = 0; i < rowNum; i++)
            {
                for(int j = 0; j < btnCol; j++)
                {
                    if((btnCol * i + j) < listBtnStrs.Count)
                    {
                        GameObject newBtn = NGUITools.AddChild(All, usingSortButton);
                        Vector3 n = new Vector3(0, 0, 0);
                        n = firstBtnPos;
                        // With 3 columns, j = 0, 1, 2 gives offsets -1, 0, 1, so x = -176, 0, 176.
                        // Each row sits 75 lower, so row 2 has y = 20 - 150 = -130.
                        float nHori = j - halfNum;
                        n.x = horiDis * nHori;
                        n.y -= verDis * i;
                        newBtn.transform.localPosition = n;
                        listBtns.Add(newBtn);
                        newBtn.name = btnName + listBtns.Count.ToString();
                        // Only the last option sets bgHeight. For 7 options in 3 columns it is at
                        // y = -130, giving 20 + 130 + collider height.
                        if((btnCol * i + j) == (listBtnStrs.Count-1))
                        {
                            bgHeight = (int)((firstBtnPos  .y - n.y + newBtn.GetComponent<BoxCollider>().size.y));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fixes the width at 570 and adds 120 to the button span; bgHeight stays 0 if no buttons were
    /// built.
    /// </summary>
    void ChangeBackgroundSize()
    {
        if (background != null)
        {
            background.transform.localScale = new Vector3(1f, 1f, 1f);
            background.GetComponent<UISprite>().width = 570;
            background.GetComponent<UISprite>().height = bgHeight + 120;
        }
    }

    /// <summary>
    /// Marks the current option by giving its image button the pressed-style sprites for every
    /// state except pressed. Out-of-range indices change nothing.
    /// </summary>
    void ShowCurrentSortButton(int index)
    {
        if (index >= 0 && index < listBtns.Count && listBtns != null)
        {
            if (listBtns[index] != null)
            {
                    UIImageButton dst = listBtns[index].GetComponent<UIImageButton>();
                    if (dst != null) {
                        dst.normalSprite = "kf_button_p020_normal";
                        dst.disabledSprite = "kf_button_p020_normal";
                        dst.hoverSprite = "kf_button_p020_normal";
                        dst.pressedSprite = "kf_button_p020_pressed";
                        dst.target.spriteName = dst.normalSprite;
                    }
            }
		}
	}

    /// <summary>
    /// Plays the entry clip, if present, before the base page start logic with the given duration.
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (All.animation != null)
        {
            All.animation.Play(pageInName);
        }
        base.StartFunction(fn,durationTime);
        
    }

    /// <summary>
    /// Plays the exit clip and removes any background mask before handing over to the base leave
    /// logic.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (All.animation != null)
        {
            All.animation.Play(pageOutName);
        }
        if (backgroundMask)
        {
            UnityEngine.Object.Destroy(backgroundMask);
        }
        base.LeaveFunction(fn,durationTime);
    }

    /// <summary>
    /// Forwards to the two-argument overload with the 0.25 second default duration.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn = null)
    {
        LeaveFunction(fn, animationDuration);
    }

	/// <summary>
	/// Advances the course step for the clicked button, locks all buttons, then raises
	/// OnBackBtnSelect.
	/// </summary>
	void OnSortBtnClick(GameObject go)
	{
		if (null != CourseManager.Instance)
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		
        DisableAllBtn();
        if (OnBackBtnSelect != null)
        {
            OnBackBtnSelect();
        }
	}

    /// <summary>
    /// Advances the course step, locks the menu against further clicks, then reports the clicked
    /// button's index.
    /// </summary>
    void OnListBtnClick(GameObject go)
	{
		if (null != CourseManager.Instance)
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		
        DisableAllBtn();
        int selected = listBtns.IndexOf(go);
        if (OnListBtnSelect != null)
        {
            OnListBtnSelect(selected);
        }
    }

     void OnDestroy()
     {
         MRelease.ClearAllObjectPoint(this);
     }
}
