/*
 * Shows an object array as fixed-size pages of NGUI items while only ever building two pages of
 * item slots, which it reuses. Data and Page fill those slots through MakeItems and the supplied
 * callbacks. When the parent has a CardSelector, a Scroller child moves the pages and a per-frame
 * loop swaps the two pages between roles. Otherwise Update reads touches and drags the pages, and
 * DragEnd picks PrevPage, NextPage or ResetPage. Each page change tweens with iTween and finishes
 * in SwitchPage. The shared GameApp.Instance.SelfData flags OnChangePage, IsClickBtn and
 * IsDragging keep page changes from overlapping.
 */
using UnityEngine;
using Game;
using System;
using System.Collections.Generic;
using System.Linq;

public class TouchScrollPanel : MonoBehaviour {
	
	/// <summary>
	/// Configuration handed to Initialize; most accessors read through it, and OnDestroy sets it to
	/// null.
	/// </summary>
	[SerializeField]
	private Properties prop;

	/// <summary>
	/// Set only in scroller mode, to the panel's clip width; when set it overrides
	/// prop.pageDistance in the pageDistance getter.
	/// </summary>
	private float? _pageDistance = null;

	private Comparison<object> sortFunction = null;

	/// <summary>
	/// Copied from prop in Initialize; it is the divisor in the lastPageIdx formula, so it must be
	/// non-zero before Data is assigned.
	/// </summary>
	private int itemsPerPage = 0;
	/// <summary>
	/// Slot containers under pageFirst and pageNext; every slot holds exactly one item instance as
	/// child 0, which MakeItems fills and SwitchPage moves between the two groups.
	/// </summary>
	private GameObject[] itemGroupFirst = null;
	private GameObject[] itemGroupNext = null;

	/// <summary>
	/// pageFirst rests at x 0 and shows the current page; pageNext sits one pageDistance to the
	/// right or left with a neighbouring page.
	/// </summary>
	public GameObject pageFirst = null;
	public GameObject pageNext = null;

	private BoxCollider touchCollider = null;
	/// <summary>
	/// Non-null only while a change started by PvpNextPage or PvpPrevPage is running, so that
	/// SwitchPage also clears IsPvpPageClickBtn.
	/// </summary>
	private GameObject pvptarget = null;

    /// <summary>
    /// Stops Update from starting a new press, and each frame the scroller loop copies it into
    /// scroller.locked.
    /// </summary>
    public bool LockScroller = false;
	public UILabel pageIdxLabel = null;
	
	/// <summary>
	/// Created only in scroller mode; when present, the page-change methods call scroller.Move and
	/// skip the tween path.
	/// </summary>
	Scroller scroller = null;

	public delegate void BtnClicked(GameObject src);
	public delegate void LayoutPage(GameObject[] items);
	public delegate void MakeItem(GameObject item, object data, string callbackAdapter);
	public delegate void PageChanged(TouchScrollPanel src);

	[Serializable]
	public class Properties {
		public GameObject itemPrefab = null;
		public GameObject pageIdxLabelPrefab = null;
		public float pageDistance = 0;
		public int itemsPerPage = 0;
		public object[] Data = null;
		public Vector3 pageIdxPosition = new Vector3(0, 0, 0);

		public LayoutPage layoutCallback = null;
		public MakeItem makeItemCallback = null;
		public BtnClicked btnClickedCallback = null;
		public PageChanged scrollPageChanged = null;
	}

	public int ItemsPerPage {
		get { return prop.itemsPerPage; }
	}
    public PageChanged ScrollPageChanged { set { prop.scrollPageChanged = value; } }
	private GameObject itemPrefab { get { return prop.itemPrefab; } }
    private float pageDistance { get { return this._pageDistance ?? prop.pageDistance; } }
	/// <summary>
	/// Sorts the current Data at once, so Data must already be set. It resets both cached page
	/// indices so the next MakeItems redraws; the page count is unchanged, so lastPageIdx is left
	/// as is.
	/// </summary>
	public Comparison<object> SortFunction {
		set {
            sortFunction = value;
			List<object> ldata = new List<object>(this.Data);
			ldata.Sort(this.sortFunction);
			prop.Data = ldata.ToArray();
            idxFirst = idxNext = -1;
		}
	}
	/// <summary>
	/// Copies and, if a sort is set, sorts the input, then works out the last page index. With 4
	/// per page, 10 items give 10/4 = 2 with remainder 2, so pages 0..2; 8 items give 2 - 1 = 1; 0
	/// items give -1. Nothing is redrawn until Page or MakeItems runs.
	/// </summary>
	public object[] Data {
		get { return prop.Data; }
		set {
			List<object> ldata = new List<object>(value);
			if (null != sortFunction) {
				ldata.Sort(this.sortFunction);
			}
			prop.Data = ldata.ToArray();
            lastPageIdx = Data.Length / itemsPerPage + (Data.Length % itemsPerPage == 0 ? -1 : 0);
            idxFirst = idxNext = -1;
		}
	}
	private LayoutPage layoutCallback { get { return prop.layoutCallback; } }
	private MakeItem makeItemCallback { get { return prop.makeItemCallback; } }

    public UIPanel MainPanel { get { return GetComponent<UIPanel>(); } }

	private int _page = 0;
	private int lastPageIdx = 0;
	/// <summary>
	/// Get and set current page. Valid: [0 ... page_0 ... lastpage]
	/// </summary>
	private int page {
		get {
			return _page;
		}
		set {
			_page = Math.Max (0, Math.Min (lastPageIdx, value));

			if (null != pageIdxLabel) {
                NGUITools.SetActive(pageIdxLabel.gameObject, lastPageIdx > -1);
				pageIdxLabel.text = (_page + 1).ToString() + '/' + (lastPageIdx + 1).ToString();
			}
		}
	}
	/// <summary>
	/// Get and set current page.
	/// </summary>
	public int Page {
		get {
			return page;
		}
		set {
			int reqPage = value;

			if (reqPage <= lastPageIdx && reqPage > 0) {
				page = reqPage;
			} else {
				page = 0;
			}

			MakeItems(page, itemGroupFirst);
			if (page < lastPageIdx) {
                MakeItems(page + 1, itemGroupNext);
				pageNext.transform.localPosition = new Vector3(pageDistance, 0, 0);
			} else if (page > 0) {
				MakeItems(page - 1, itemGroupNext);
				pageNext.transform.localPosition = new Vector3(-pageDistance, 0, 0);
			}

			if(null != prop.scrollPageChanged) {
				prop.scrollPageChanged(this);
			}
		}
	}

	/// <summary>
	/// The page index drawn into each group, or -1 when none is; MakeItems compares against idxNext
	/// to skip redrawing the next group.
	/// </summary>
	int idxFirst = -1;
	int idxNext = -1;

	/// <summary>
	/// Drag starts after 20 pixels of horizontal travel or 0.5 seconds of holding; a flick faster
	/// than 500 pixels per second changes the page.
	/// </summary>
	float dragSensibility = 20;
	float dragReactionTime = .5f;
	float shiftSpeed = 500;

	bool pressed = false;
    bool onDragging = false;
	bool _isEnableDrag = true;

	/// <summary>
	/// Set by Pressed at touch-down; lastPos is updated by OnDragging and read by DragEnd.
	/// </summary>
	float timeBegin;
	Vector3 posBegin;
	Vector3 lastPos;

    public bool IsEnableDrag { get { return _isEnableDrag; } set { _isEnableDrag = value; } }
	Camera uiCamera;
	

	public GameObject[] GetItemGroupFirst() {
		return itemGroupFirst;
	}

	/// <summary>
	/// Initialize is private, so this is the shown way to get a configured panel: instantiate the
	/// prefab under parent, add the component and initialize it.
	/// </summary>
	public static TouchScrollPanel CreatePanel(GameObject parent, GameObject panelPrefab, Properties properties) {
		GameObject panel = NGUITools.AddChild(parent, panelPrefab);
		TouchScrollPanel leftPanel = panel.AddComponent<TouchScrollPanel>();
		leftPanel.Initialize (properties);

		return leftPanel;
	}

	/// <summary>
	/// Moves the first group's slots to the panel's parent, leaving pageFirst with no children;
	/// CompactItems puts them back.
	/// </summary>
	public void ExtractItems() {
		foreach(var item in itemGroupFirst) {
			item.transform.parent = gameObject.transform.parent;
		}
	}

	/// <summary>
	/// Reattaches only when a page has no children, so Update can call it every frame at little
	/// cost. ParentHasChanged tells each NGUI widget that its hierarchy moved.
	/// </summary>
	public void CompactItems() {
		if(0 == pageFirst.transform.childCount) {
			foreach(var item in itemGroupFirst) {
				item.transform.parent = pageFirst.transform;
			}
			
			var widgetsF = pageFirst.GetComponentsInChildren<UIWidget>();
			foreach (var w in widgetsF) {
				w.ParentHasChanged();
			}
		}

		if(0 == pageNext.transform.childCount) {
			foreach(var item in itemGroupNext) {
				item.transform.parent = pageNext.transform;
			}
			
			var widgetsN = pageNext.GetComponentsInChildren<UIWidget>();
			foreach (var w in widgetsN) {
				w.ParentHasChanged();
			}
		}
	}

	/// <summary>
	/// Same flow as NextPage but also records go in pvptarget, and it raises IsClickBtn before the
	/// OnChangePage guard flag.
	/// </summary>
	public void PvpNextPage(GameObject go) {
		if(!GameApp.Instance.SelfData.OnChangePage) {
            GameApp.Instance.SelfData.IsClickBtn = true;
            BtnClickCD();
            pvptarget = go;
			GameApp.Instance.SelfData.OnChangePage = true;

			if(scroller) {
				// C# % keeps the dividend's sign. With pageDistance 100, x -130 gives xMod -30 and
				// an argument of -130. x -170 gives xMod -70, so the term is -100 + 70 = -30 and
				// the argument is again -130. OnChangePage is cleared at once because no
				// SwitchPage follows.
				float xMod = scroller.transform.localPosition.x % pageDistance;
				scroller.Move(-pageDistance + (xMod > -0.5f * pageDistance ? xMod : -pageDistance - xMod));
				GameApp.Instance.SelfData.OnChangePage = false;

				return;
			}

            CompactItems();
			
			// A negative x means pageNext was holding the previous page; it is moved to the right
			// side before being reused.
			if(pageNext.transform.localPosition.x < 0) {
				pageNext.transform.localPosition = new Vector3(pageDistance, 0, 0);
			}
			
			if(idxNext != page + 1) {
                MakeItems(page + 1, itemGroupNext);
			}
			
			// Both pages tween for 0.5s, but only pageNext's tween calls SwitchPage when it
			// completes. page is advanced right away, before the animation ends.
			iTween.MoveTo(pageFirst, iTween.Hash(new object[]{"position", new Vector3(-pageDistance,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f}));
			iTween.MoveTo(pageNext, iTween.Hash(new object[]{"position", new Vector3(0,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f, "onCompleteTarget", this.gameObject, "onComplete", "SwitchPage"}));

			page++;

			if(null != prop.scrollPageChanged) {
				prop.scrollPageChanged(this);
			}
		}
	}

    /// <summary>
    /// Clears IsClickBtn after 0.6s, except in the "MainPage" scene when CourseManager.StepRecord
    /// is non-empty, where it is cleared at once.
    /// </summary>
    public void BtnClickCD()
    {
        if("MainPage" == Application.loadedLevelName)
        {
            if(CourseManager.Instance.StepRecord == string.Empty)
            {
                CDaemon.DelayCall(0.6f, () => { GameApp.Instance.SelfData.IsClickBtn = false;});
            }
            else
                GameApp.Instance.SelfData.IsClickBtn = false;
        }
        else
            CDaemon.DelayCall(0.6f, () => { GameApp.Instance.SelfData.IsClickBtn = false;});
    }

	/// <summary>
	/// Raises the guard flag first, so further calls do nothing until SwitchPage or the scroller
	/// branch clears it.
	/// </summary>
	public void NextPage() {
		if(!GameApp.Instance.SelfData.OnChangePage) {
			GameApp.Instance.SelfData.OnChangePage = true;
            GameApp.Instance.SelfData.IsClickBtn = true;
            BtnClickCD();


			if(scroller) {
				float xMod = scroller.transform.localPosition.x % pageDistance;
				scroller.Move(-pageDistance + (xMod > -0.5f * pageDistance ? xMod : -pageDistance - xMod));
				GameApp.Instance.SelfData.OnChangePage = false;

				return;
			}

            CompactItems();
			
			if(pageNext.transform.localPosition.x < 0) {
				pageNext.transform.localPosition = new Vector3(pageDistance, 0, 0);
			}
			
			if(idxNext != page + 1) {
                MakeItems(page + 1, itemGroupNext);
			}

			iTween.MoveTo(pageFirst, iTween.Hash(new object[]{"position", new Vector3(-pageDistance,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f}));
			iTween.MoveTo(pageNext, iTween.Hash(new object[]{"position", new Vector3(0,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f, "onCompleteTarget", this.gameObject, "onComplete", "SwitchPage"}));

			page++;

			if(null != prop.scrollPageChanged) {
				prop.scrollPageChanged(this);
			}
		}
	}

    public void PvpPrevPage(GameObject go) {
        if (!GameApp.Instance.SelfData.OnChangePage)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            BtnClickCD();
            pvptarget = go;
            GameApp.Instance.SelfData.OnChangePage = true;

            if (scroller)
            {
                // Example with pageDistance 100: x -230 gives -230 % 100 = -30, so the argument is
                // 100 + 30 = 130.
                scroller.Move(pageDistance - scroller.transform.localPosition.x % pageDistance);
                GameApp.Instance.SelfData.OnChangePage = false;
                return;
            }

            CompactItems();

            // A positive x means pageNext holds the following page; it is moved to the left to
            // hold page - 1.
            if (pageNext.transform.localPosition.x > 0)
            {
                pageNext.transform.localPosition = new Vector3(-pageDistance, 0, 0);
            }

            if (idxNext != page - 1)
            {
                MakeItems(page - 1, itemGroupNext);
            }

            iTween.MoveTo(pageFirst, iTween.Hash(new object[] { "position", new Vector3(pageDistance, 0, 0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f }));
            iTween.MoveTo(pageNext, iTween.Hash(new object[] { "position", new Vector3(0, 0, 0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f, "onCompleteTarget", this.gameObject, "onComplete", "SwitchPage" }));

            page--;

            if (null != prop.scrollPageChanged)
            {
                prop.scrollPageChanged(this);
            }
        }
    }

	/// <summary>
	/// Mirror of NextPage: pageFirst slides right and pageNext, holding page - 1, slides in from
	/// the left.
	/// </summary>
	public void PrevPage() {
		if(!GameApp.Instance.SelfData.OnChangePage) {
			GameApp.Instance.SelfData.OnChangePage = true;
            GameApp.Instance.SelfData.IsClickBtn = true;
            BtnClickCD();

			if(scroller) {
				scroller.Move(pageDistance - scroller.transform.localPosition.x % pageDistance);
				GameApp.Instance.SelfData.OnChangePage = false;
				return;
			}

            CompactItems();

			if(pageNext.transform.localPosition.x > 0) {
				pageNext.transform.localPosition = new Vector3(-pageDistance, 0, 0);
			}
            if (idxNext != page - 1)
            {
                MakeItems(page - 1, itemGroupNext);
            }
			
			iTween.MoveTo(pageFirst, iTween.Hash(new object[]{"position", new Vector3(pageDistance,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f}));
			iTween.MoveTo(pageNext, iTween.Hash(new object[]{"position", new Vector3(0,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f, "onCompleteTarget", this.gameObject, "onComplete", "SwitchPage"}));

			page--;

			if(null != prop.scrollPageChanged) {
				prop.scrollPageChanged(this);
			}
		}
	}

	/// <summary>
	/// Tweens both pages back with no completion callback, so SwitchPage does not run and the
	/// contents stay put; pageNext returns to whichever side it is on.
	/// </summary>
	public void ResetPage() {
        CompactItems();

		iTween.MoveTo(pageFirst, iTween.Hash(new object[]{"position", new Vector3(0,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f}));
		iTween.MoveTo(pageNext, iTween.Hash(new object[]{"position", new Vector3(pageNext.transform.localPosition.x > 0 ? pageDistance : -pageDistance,0,0), "isLocal", true, "easeType", iTween.EaseType.easeOutExpo, "time", 0.5f}));
	}

	/// <summary>
	/// Ignored while dragging or while pageFirst has a running tween. It advances the course step
	/// for a CourseButton, then calls btnClickedCallback without a null check, so that callback
	/// must be set.
	/// </summary>
	public void OnBtnClicked(GameObject src) {
		CourseButton btn = src.GetComponent<CourseButton>();
		if(onDragging || iTween.Count(pageFirst) > 0)
			return;

		if(null != btn && null != CourseManager.Instance) {
			CourseManager.Instance.NextStep(btn);
		}
		prop.btnClickedCallback(src);
	}

	/// <summary>
	/// The new page is already drawn in pageNext's slots, so child 0 of each slot pair is swapped
	/// and the idx bookkeeping with it. pageFirst then snaps back to x 0 showing the new page, with
	/// no redraw.
	/// </summary>
	void SwitchPage() {
		iTween.Stop(pageFirst);
		iTween.Stop(pageNext);
		
		for(int i = 0; i < itemsPerPage; ++i) {
			Transform titem = itemGroupFirst[i].transform.GetChild(0);
			Transform titemN = itemGroupNext[i].transform.GetChild(0);

			titem.parent = itemGroupNext[i].transform;
			titem.localPosition = new Vector3(0, 0, 0);

			titemN.parent = itemGroupFirst[i].transform;
			titemN.localPosition = new Vector3(0, 0, 0);
		}
		int tmpIdxf = idxFirst;
		idxFirst = idxNext;
		idxNext = tmpIdxf;

		// pageFirst.x is now 0, so pageNext goes one page to the left if its x is positive and one
		// page to the right otherwise.
		pageFirst.transform.localPosition = new Vector3(0, 0, -100);
		if(pageFirst.transform.localPosition.x < pageNext.transform.localPosition.x) {
			pageNext.transform.localPosition = new Vector3(-pageDistance, 0, -100);
		} else {
			pageNext.transform.localPosition = new Vector3(pageDistance, 0, -100);
		}
        GameApp.Instance.SelfData.OnChangePage = false;
        GameApp.Instance.SelfData.IsDragging = false;
        GameApp.Instance.SelfData.IsClickBtn = false;
		if(null != pvptarget) {
			GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
			pvptarget = null;
		}
	}

	/// <summary>
	/// Needs prop.itemsPerPage &gt; 0, Data set and layoutCallback set. It builds the two pages,
	/// their slots and the touch collider.
	/// </summary>
	void Initialize(Properties properties) {
		prop = properties;
		int itemCount = prop.itemsPerPage;
		itemGroupFirst = new GameObject[itemCount];
		itemGroupNext = new GameObject[itemCount];
		itemsPerPage = itemCount;
        lastPageIdx = Data.Length / itemsPerPage + (Data.Length % itemsPerPage == 0 ? -1 : 0);

		pageFirst = NGUITools.AddChild(gameObject);
		pageNext = NGUITools.AddChild(gameObject);
		pageFirst.name = "FirstPage";
		pageNext.name = "NextPage";

		// Scroller mode: the scroller starts locked while a course step is set.
		if(transform.parent.GetComponent<CardSelector>())
        {
            if(CourseManager.Step != string.Empty) {
                LockScroller = true;

            }else {
                LockScroller = false;
            }

			scroller = NGUITools.AddChild<Scroller>(gameObject);
			
			// Page width becomes the clip width and the scroller spans every page: a width of 800
			// with 3 pages gives 2400.
			_pageDistance = scroller.frame.width = scroller.segment = MainPanel.clipRange.z;
			scroller.width = pageDistance * (lastPageIdx + 1);
			scroller.frame.height = MainPanel.clipRange.w;
			scroller.horizontal = true;
            var visibleRect = scroller.boundary;

			// Deferred one frame so the slots built below exist. The first item's BoxCollider
			// width, or 0 if the lookup throws, widens the visible rect by that much on the left
			// and half of it on the right.
			CDaemon.CallAfterOneFrame(() => {
				int idnex = page;
				int lastIndex = page;
				int lastPage = page;
				int offset = 0;
				try {
					offset = (int)(itemGroupFirst[0].GetComponentInChildren<BoxCollider>().size.x);
				} catch {
				}
				visibleRect = (new RectOffset(offset, offset/2, 0, 0)).Add(visibleRect);

				// In this mode the collider and this component are disabled, so Update stops and
				// the Scroller takes input; without a collider the loop never starts.
				if(null != touchCollider) {
					touchCollider.enabled = this.enabled = false;
				} else {
					return;
				}

				// Holds both slot arrays as they are now, so later field swaps do not change which
				// items it walks.
				var itemGroup = itemGroupFirst.Concat(itemGroupNext);
                // Runs at the end of every frame until this component is destroyed.
                CDaemon.WhileCallOnFrameEnd(() => (bool)this, () => {
                    scroller.locked = LockScroller;
                    
                    onDragging = scroller.dragged || scroller.sliding;
                    Vector3 pos = scroller.gameObject.transform.localPosition;
                    if(pos.x == 0 && page != 0) {
                        // Fix Position.
                        idnex = page;
                        pos = new Vector3(-940 * page, 0, 0);
                        scroller.gameObject.transform.localPosition = pos;
                    } else {
                        // Index of the page at the left edge: width 800 and x -1000 give 1.
                        idnex = Math.Max(0, (int)(-pos.x / pageDistance));
                    }
						
                    // On crossing a page boundary the two pages swap roles so pageFirst holds
                    // idnex. Moving forward draws idnex + 1 into the new next page, which is
                    // hidden past the last page; moving back redraws idnex into pageFirst.
                    if(idnex != lastIndex) {
                        Util.Swap(ref pageFirst, ref pageNext);
                        Util.Swap(ref itemGroupFirst, ref itemGroupNext);
                        if(idnex > lastIndex) {
                            pageNext.SetActive((idnex + 1) <= lastPageIdx);
                            if(pageNext.activeSelf)
                                MakeItems(idnex + 1, itemGroupNext);
                        }else {
                            pageFirst.SetActive(true);
                            MakeItems(idnex, itemGroupFirst);
                        }
                        lastIndex = idxNext = idnex;
                    }
                    { // Reobtain page index from scroller current position.
                        var oldFstPos = pageFirst.transform.localPosition;
                        
                        // Keeps both pages within one width of the origin: x -1000 with width 800
                        // puts pageFirst at -200 and pageNext at 600.
                        pageFirst.transform.localPosition = (pos.x % pageDistance) * Vector3.right ;
                        pageNext.transform.localPosition = pageFirst.transform.localPosition + Vector3.right * pageDistance;
                        
                        // When the layout moved, each item is active only if its screen point,
                        // with y flipped to a top-left origin, lies inside visibleRect.
                        if(pageFirst.transform.localPosition != oldFstPos) {
                            foreach(var item in itemGroup) {
                                var posScreenSpace = uiCamera.WorldToScreenPoint(item.transform.position);
                                var posScreen = new Vector2(posScreenSpace.x, Screen.height - posScreenSpace.y);
                                item.SetActive(visibleRect.Contains(posScreen));
                            }
                        }
                        // Rounds to the nearest page: x -1000 with width 800 gives (400 +
                        // 1000)/800 = 1.75, so 1; x -1300 gives 2.125, so 2.
                        page = (int)((0.5f * pageDistance - pos.x)/pageDistance);
                        
                        if(page != lastPage) {
                            int idx;
                            lastPage = idx = page;
                            if(idx >= 0 && null != prop.scrollPageChanged) {
                                prop.scrollPageChanged(this);
                            }
                        }
                    }
                });
			});
		}
		
		// Default layout: the next page waits one width to the right.
		pageNext.transform.localPosition = new Vector3(pageDistance, 0, 0);

        // Make Item Group //
        for(int i = 0; i < itemCount; ++i)
        {
            // Each slot is an empty container holding one inactive item instance as child 0.
            itemGroupFirst[i] = NGUITools.AddChild(pageFirst);
            itemGroupFirst[i].name = "Ani_Item_" + i;
            NGUITools.AddChild(itemGroupFirst[i], itemPrefab).SetActive(false);

            itemGroupNext[i] = NGUITools.AddChild(pageNext);
            itemGroupNext[i].name = "Ani_Item_" + i + "n";
            NGUITools.AddChild(itemGroupNext[i], itemPrefab).SetActive(false);
        }
		
		// Layout Items //
        layoutCallback(itemGroupFirst);
        layoutCallback(itemGroupNext);
        SetupCourseButton(itemGroupFirst);


		// Used both for the touch raycast in Update and for the visibility test in scroller mode.
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
		touchCollider = NGUITools.AddChild<BoxCollider>(gameObject);
		touchCollider.size = new Vector3(MainPanel.clipRange.z, MainPanel.clipRange.w, 0);

        var scrollPanel = touchCollider.gameObject.AddComponent<CourseScrollPanel>();
        scrollPanel.catagory = "TouchScrollPanel";
        scrollPanel.name = "ScrollPanel";

		// Set Page Idx Label //
		if (prop.pageIdxLabelPrefab) {
			pageIdxLabel = NGUITools.AddChild(gameObject, prop.pageIdxLabelPrefab).GetComponent<UILabel>();
			var anchor = pageIdxLabel.gameObject.AddComponent<UIAnchor>();
			anchor.side = UIAnchor.Side.Bottom;
            NGUITools.SetActive(pageIdxLabel.gameObject, lastPageIdx > -1);
			pageIdxLabel.text = (_page + 1).ToString() + '/' + (lastPageIdx + 1).ToString();
			pageIdxLabel.transform.localPosition = prop.pageIdxPosition;
			pageIdxLabel.transform.localScale = prop.pageIdxLabelPrefab.transform.localScale;
			var alpha = pageIdxLabel.gameObject.AddComponent<TweenAlpha>();
			alpha.duration = 0.75f;
			alpha.from = 0;

            // After 0.1s, pageIdxLabelPos turns the anchor off and moves the label up by 15, so
            // the anchor only sets its first position.
            Invoke("pageIdxLabelPos", 0.1f);
		}
	}

    private void pageIdxLabelPos() {
		pageIdxLabel.gameObject.GetComponent<UIAnchor>().enabled = false;
        pageIdxLabel.gameObject.transform.localPosition = new Vector3(0, pageIdxLabel.gameObject.transform.localPosition.y + 15, -1);
    }
	/// <summary>
	/// The first group is always redrawn; the next group is skipped when it already holds page.
	/// With 4 per page, page 2 uses items 8..11, and with 10 items slots 2 and 3 are hidden. The
	/// callback also receives "OnBtnClicked" as a method name.
	/// </summary>
	void MakeItems(int page, GameObject[] itemGroup) {
        if(itemGroup == itemGroupFirst)
        {
            idxFirst = page;
        }
		else if(page == idxNext) {
		    return;
        } else {
            idxNext = page;
        }

		for(int i = 0; i < itemsPerPage; ++i) {
			int itemIdx = page * itemsPerPage + i;

			if(itemIdx < Data.Length) {
				itemGroup[i].transform.GetChild (0).gameObject.SetActive (true);
                makeItemCallback(itemGroup[i].transform.GetChild(0).gameObject, Data[itemIdx], "OnBtnClicked");
			} else {
				itemGroup[i].transform.GetChild (0).gameObject.SetActive (false);
			}
		}
	}

    /// <summary>
    /// Registers each slot's button under the list "TouchScrollPanel" as Button_i; FriendSelectItem
    /// slots also get _accept and _decline entries.
    /// </summary>
    void SetupCourseButton(GameObject[] itemGroup)
    {
        const string ScrollList = "TouchScrollPanel";
        const string BtnName = "Button_";
        for (int i = 0; i < itemsPerPage; ++i)
        {
            GameObject goItem;
            goItem = itemGroup[i].transform.GetChild(0).gameObject;
            if(null != goItem.GetComponent<BattlePageItem>())
            {
                goItem = goItem.GetComponent<BattlePageItem>().button.gameObject;
            }
            else if(null != goItem.GetComponent<FriendSelectItem>())
            {
                FriendSelectItem fsitem = goItem.GetComponent<FriendSelectItem>();
				goItem = fsitem.button.gameObject;
				MainUIGeneral.AddCourseButton(fsitem.acceptButton.gameObject, ScrollList, BtnName + i.ToString() + "_accept");
				MainUIGeneral.AddCourseButton(fsitem.declineButton.gameObject, ScrollList, BtnName + i.ToString() + "_decline");
            }
            MainUIGeneral.AddCourseButton(goItem, ScrollList, BtnName + i.ToString());
        }
    }
    
    /// <summary>
    /// Clears the shared OnChangePage flag so a value left set elsewhere does not block page
    /// changes here.
    /// </summary>
    void Start()
    {
        GameApp.Instance.SelfData.OnChangePage = false;
    }

    /// <summary>
    /// Invoked 0.6s after DragEnd to drop the drag and click flags.
    /// </summary>
    void CDTimeEnd()
    {
        GameApp.Instance.SelfData.IsDragging = false;
        GameApp.Instance.SelfData.IsClickBtn = false;
    }
	/// <summary>
	/// Does nothing while either page is tweening or dragging is disabled. Only the first touch
	/// counts, releasing ends any drag, and a drag starts or continues only while the touch ray
	/// hits touchCollider.
	/// </summary>
	void Update() {
		
		if(0 != iTween.Count(pageFirst) || 0 != iTween.Count(pageNext)) return;
		if (!IsEnableDrag) return;

		bool down;
		Vector3 pos = new Vector3(0, 0, 0);

		down = Input.touchCount > 0;
		if(down) {
			Vector2 touches = Input.GetTouch(0).position;
			pos = new Vector3(touches.x, touches.y);
		}

		if(!down) {
			if(onDragging) {
				DragEnd();
			}
			
			Released();
			
			return;
		}

		if(!pressed) {
            if (LockScroller) { return; }
			Pressed(pos);
		}
		
		Ray ray = uiCamera.ScreenPointToRay(pos);
		RaycastHit hit;
		if(touchCollider.Raycast(ray, out hit, float.MaxValue)) {
			CompactItems();

			if(!onDragging) {
				if(GoingToDrag(pos)) {
					// Begin drag //
					DragBegin(pos);
				}
			} else {
				// Dragging //
				OnDragging(pos);
			}
		}
	}

	void Pressed(Vector3 position) {
		pressed = true;
		posBegin = position;
		timeBegin = Time.time;
	}

	void Released() {
		pressed = false;
	}

	/// <summary>
	/// Example: 25 pixels of sideways travel returns true at once; holding still returns true after
	/// 0.5s.
	/// </summary>
	bool GoingToDrag(Vector3 position) {
		if(Time.time - timeBegin > dragReactionTime || Mathf.Abs(position.x - posBegin.x) > dragSensibility) {
			return true;
		}
		return false;
	}

	void DragBegin(Vector3 position) {
		onDragging = true;
		lastPos = posBegin;
	}

	/// <summary>
	/// pageFirst follows the finger's offset. A neighbour is shown only when one exists on that
	/// side: with width 800 and diff 100, the previous page sits at -700. The idxNext check in
	/// MakeItems avoids redrawing every frame.
	/// </summary>
	void OnDragging(Vector3 position) {
		float diff = position.x - posBegin.x;
		pageFirst.transform.localPosition = new Vector3(diff, 0, 0);

		if((diff > 0 && page != 0) || (diff < 0 && page != lastPageIdx)) {
			GameApp.Instance.SelfData.IsClickBtn = true;
            GameApp.Instance.SelfData.IsDragging = true;
			
			if(diff > 0) {
				MakeItems(page - 1, itemGroupNext);
			} else {
				MakeItems(page + 1, itemGroupNext);
			}
			if(diff > 0) {
				pageNext.transform.localPosition = new Vector3(-pageDistance + diff, 0, 0);
			}else {
				pageNext.transform.localPosition = new Vector3(pageDistance + diff, 0, 0);
			}
		}

		lastPos = position;
	}

	/// <summary>
	/// Speed is measured from the press: -300 pixels in 0.4s gives -750, past -500, so NextPage
	/// runs. A slow drag past a third of the collider width also changes the page; anything shorter
	/// resets.
	/// </summary>
	void DragEnd() {
		if(onDragging) {
			float diff = lastPos.x - posBegin.x;
			float speed = diff/(Time.time - timeBegin);

			if(((speed > shiftSpeed) || diff > touchCollider.size.x/3) && page != 0) {
				PrevPage();
			} else if(((speed < -shiftSpeed) || diff < -touchCollider.size.x/3) && lastPageIdx > -1 && page != lastPageIdx) {
				NextPage();
			} else {
				// Reset Page //
				ResetPage();
			}

			onDragging = false;
		}
		pressed = false;
        Invoke("CDTimeEnd", 0.6f);
	}

	private void OnDestroy() {
		prop = null;
		touchCollider = null;
	}

}
