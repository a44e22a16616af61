/*
 * Builds NGUI scroll lists by creating one child per data item under ObjParent, laying the
 * children out with the UIGrid, and sizing the scroll view and its drag collider to match. The
 * init and init_store overloads first destroy the previous children, then fill ScrollObjChild,
 * record the scroll direction in CustomMovement and run a layout coroutine that waits 0.02 s
 * before resetting the scroll position. backpackinit lays out at once, then swaps placeholders for
 * real cards one per frame. A ScrollViewControl on the same object registers itself through
 * GetScrollViewControl in its Awake, and each init calls it again after layout so it can toggle
 * child visibility using the same list. AddChild and RemoveChild only edit that list, flag a grid
 * reposition and reset the control's view.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class ScrollPanel : MonoBehaviour {
    public UIPanel Panel;
    public UIScrollView ScrollView;
    public GameObject ObjParent;
    public BoxCollider ObjCollider;
    public UIGrid ObjGride;
    public GameObject ScrollBar;
    public GameObject ChildPrefab;
    /// <summary>
    /// Children in creation order, so index i matches data item i; ScrollViewControl reads this
    /// same list to decide which children are active. It is null before the first init and again
    /// after Clear.
    /// </summary>
    public List<GameObject> ScrollObjChild;
    public System.Collections.IList ScrollObjChildData;

    public ScrollViewControl GetScrollViewControl
    {
        get
        {
            return _scrollViewControl;
        }
        set
        {
            _scrollViewControl = value;
        }
    }
    private UIWidget.Pivot Pivot;
    /// <summary>
    /// Scroll direction chosen by the last init: Vector2.right for Horizontal and Vector2.up for
    /// anything else; every layout branch tests it against Vector2.up.
    /// </summary>
    private Vector2 CustomMovement;

    /// <summary>
    /// True keeps the drag collider inside the panel's clip region, false sizes it to the full
    /// screen width; the inblock overloads set it and layout reads it.
    /// </summary>
    private bool _inblock = true;
    private bool _addDragScrollView = false;

    /// <summary>
    /// Handle of the placeholder-replacement coroutine that backpackinit starts.
    /// </summary>
    private Coroutine stopCreate;
    private ScrollViewControl _scrollViewControl;

    /// <summary>
    /// Stops the backpack replacement coroutine before touching the list, because that coroutine
    /// indexes ScrollObjChild every frame and would hit a null list once this method finishes.
    /// Unhooking onClipMove stops ScrollViewControl.OnDrag from running; after this, AddChild and
    /// RemoveChild return null until the next init.
    /// </summary>
    public void Clear(){
        StopCoroutine("ChangeBackBtnToCardBtn");
        Panel.onClipMove = null;
        if(ScrollObjChild!=null)
        {
            for (int i = 0; i < ScrollObjChild.Count;i++ )
            {
                if(ScrollObjChild[i]!=null)
                    Object.DestroyImmediate(ScrollObjChild[i] );
            }
            ScrollObjChild.Clear();
            ScrollObjChild = null;
        }
       
    }

    /// <summary>
    /// Same teardown as Clear, minus the coroutine stop; the init and init_store overloads call it
    /// before building a new list.
    /// </summary>
    private void normalClear()
    {
        Panel.onClipMove = null;
        if (ScrollObjChild != null)
        {
            for (int i = 0; i < ScrollObjChild.Count; i++)
            {
                Object.DestroyImmediate(ScrollObjChild[i]);
            }
            ScrollObjChild.Clear();
            ScrollObjChild = null;
        }
    }


	/// <summary>
	/// When inblock is false, the clip region's width becomes the screen width in UIRoot units,
	/// while its centre and height stay the same. The overload always delegates with the TopLeft
	/// pivot.
	/// </summary>
	public List<GameObject> init(int datacount, GameObject prefab, UIScrollView.Movement movement,bool inblock = true,bool addDragScrollView = false)
	{		
        _inblock = inblock;
        // true restricted
        // false the entire screen
        if (!inblock) {
            Vector2 newRange = GetGameeScreenSize();
            Panel.baseClipRegion = new Vector4(Panel.baseClipRegion.x, Panel.baseClipRegion.y, newRange.x, Panel.baseClipRegion.w);
        }

		return init (datacount, prefab, movement, UIWidget.Pivot.TopLeft, addDragScrollView);
	}	

	/// <summary>
	/// Returns the new list straight away, but positions are only final once the initposition
	/// coroutine has run. A datacount of zero or less returns an empty list and skips direction,
	/// control setup and layout. Any movement other than Horizontal is treated as vertical.
	/// </summary>
	public List<GameObject> init(int datacount, GameObject prefab, UIScrollView.Movement customMovement, UIWidget.Pivot pivot, bool addDragScrollView = false)
	{
        normalClear();
        ScrollObjChild = new List<GameObject>();
        _addDragScrollView = addDragScrollView;
		if (datacount <= 0) {
			Debug.Log ("ScrollPanel no data");
			return ScrollObjChild;
		}

		for (int i = 0; i < datacount; i++)		
			ScrollObjChild.Add (NGUITools.AddChild (ObjParent, prefab));
        if (_addDragScrollView)
        {
            for (int i = 0; i < datacount; i++)
                ScrollObjChild[i].AddComponent<UIDragScrollView>();
        }
		if (customMovement == UIScrollView.Movement.Horizontal) {
			CustomMovement = Vector2.right;
        }
        else if (customMovement == UIScrollView.Movement.Vertical)
        {
            CustomMovement = Vector2.up;
        }
        else {
			CustomMovement = Vector2.up;
		}
		Pivot = pivot;

        // This first control init reads ScrollView.movement before the coroutine sets it, so it
        // may see the previous direction; the coroutine's closing init call re-reads everything
        // after ResetPosition.
        if (_scrollViewControl != null){
            _scrollViewControl.init();
        }
							 
		StartCoroutine (initposition ());

        return ScrollObjChild;

	}
    /// <summary>
    ///這是存放背包卡片的地方
    /// </summary>
    public List<GameObject> backpackinit(int datacount, GameObject prefab, UIScrollView.Movement customMovement, UIWidget.Pivot pivot, 
        bool addDragScrollView = false, System.Action<int> inputdata = null)
    {
        // Unlike init, this keeps any existing children and builds every cell from the BackpackBtn
        // resource as a placeholder, keeping prefab in ChildPrefab for the later swap. The
        // direction is set even when datacount is zero, which returns before layout and before the
        // coroutine starts.
        ScrollObjChild = new List<GameObject>();
        _addDragScrollView = addDragScrollView;
        ChildPrefab = prefab;
        if (customMovement == UIScrollView.Movement.Horizontal)
        {
            CustomMovement = Vector2.right;
        }
        else if (customMovement == UIScrollView.Movement.Vertical)
        {
            CustomMovement = Vector2.up;
        }
        else
        {
            CustomMovement = Vector2.up;
        }
        if (datacount <= 0)
        {
            return ScrollObjChild;
        }

        for (int i = 0; i < datacount; i++)
        {
            ScrollObjChild.Add(NGUITools.AddChild(
                ObjParent,
                Resources.Load("UILocal/Prefabs/BackpackBtn") as GameObject)
            );
        }
        if (_addDragScrollView)
        {
            for (int i = 0; i < datacount; i++)
            {
                ScrollObjChild[i].AddComponent<UIDragScrollView>();
            }
        }
       
        ScrollView.ResetPosition();
        // Synchronous layout: it sets arrangement, pivot, movement and collider without calling
        // Reposition, and repositionNow then has the grid lay out on its next update instead of
        // after the 0.02 s wait the coroutine variants use.
        initposition(true);
        ObjGride.repositionNow = true;
        if (_scrollViewControl != null)
        {
            _scrollViewControl.init();
        }
        Pivot = pivot;
        // Started by name so that Clear can stop it with StopCoroutine(string); inputdata is
        // passed as the coroutine's single argument.
        stopCreate = StartCoroutine("ChangeBackBtnToCardBtn", inputdata);
        return ScrollObjChild;
    }
    /// <summary>
    /// 背包卡片
    /// </summary>
    IEnumerator ChangeBackBtnToCardBtn(System.Action<int> inputdata)
    {
        // Each pass waits a frame and creates a prefab card at the placeholder's local position.
        // The card goes into the same list slot before the placeholder is destroyed, so the list
        // never holds a destroyed entry. inputdata(i) then lets the caller fill card i. Count is
        // re-read on every pass.
        for (int i = 0; i < ScrollObjChild.Count; )
        {
            yield return null;
            if (ObjGride.maxPerLine != 0)
            {
                // Runs at each row start, e.g. i = 0, 4, 8 with maxPerLine 4, so newly created,
                // active cards outside the visible window get switched off again.
                if (i % ObjGride.maxPerLine == 0)
                {
                    if (_scrollViewControl != null)
                    {
                        _scrollViewControl.SetObjActivity();
                    }
                }
            }
            GameObject cardobj = NGUITools.AddChild(ObjParent, ChildPrefab);
            cardobj.transform.localPosition = ScrollObjChild[i].transform.localPosition;
            GameObject emptyobj = ScrollObjChild[i];
            ScrollObjChild[i] = cardobj;

            if (_addDragScrollView)
                ScrollObjChild[i].AddComponent<UIDragScrollView>();
            Object.DestroyImmediate(emptyobj);
            if (inputdata != null)
            {
                inputdata(i);
            }
            i += 1;
        }
 
    }
	
	/// <summary>
	/// With maxPerLine set, a vertical list fills rows across (Horizontal arrangement) and a
	/// horizontal list fills columns down; with maxPerLine 0 the children form a single line along
	/// the scroll axis. customMovement becomes Vector2.one, which matches neither test in
	/// ScrollViewControl, so the control picks its direction from movement alone.
	/// </summary>
	private IEnumerator initposition()
	{
		ScrollView.customMovement = Vector2.one;
		
		if (ObjGride.maxPerLine != 0) {
			if (CustomMovement == Vector2.up) {
				ObjGride.arrangement = UIGrid.Arrangement.Horizontal;
				ObjGride.Reposition ();
				ScrollView.contentPivot = UIWidget.Pivot.Top;
			}
			else
			{
				ObjGride.arrangement = UIGrid.Arrangement.Vertical ;	
				ObjGride.Reposition ();
                ScrollView.contentPivot = UIWidget.Pivot.TopLeft;
			}
		} else {
            if (CustomMovement == Vector2.up)
            {
				ObjGride.arrangement = UIGrid.Arrangement.Vertical;
				ObjGride.Reposition ();
				ScrollView.contentPivot = UIWidget.Pivot.Top;
			} else {
				ObjGride.arrangement = UIGrid.Arrangement.Horizontal ;
				ObjGride.Reposition ();
				ScrollView.contentPivot = UIWidget.Pivot.Left;
			}
		}
        // The wait puts ResetPosition, the movement setting and the collider sizing at least 0.02
        // s after Reposition, and the final control init after all of them.
        yield return new WaitForSeconds(0.02f);
		
		ScrollView.ResetPosition ();

		ScrollView.movement = CustomMovement == Vector2.up ? UIScrollView.Movement.Vertical : UIScrollView.Movement.Horizontal;
        if (ObjCollider != null)
        {
            if (_inblock)
            {
                // In-block collider: the width of the clip region and the height of the panel's
                // view, centred on the clip centre and moved 5 units along z.
                ObjCollider.size = new Vector3(Panel.baseClipRegion.z, Panel.GetViewSize().y, 1f);
                ObjCollider.center = new Vector3(Panel.baseClipRegion.x, Panel.baseClipRegion.y, 5f);
				
            }
            else
            {//全範圍
				// Full-screen collider spans the screen width; its height is the view height for
				// vertical lists and the content bounds height for horizontal ones, and it is
				// centred on the panel origin.
				if (CustomMovement == Vector2.up) {
					ObjCollider.size = new Vector3 (GetGameeScreenSize().x, Panel.GetViewSize ().y, 1f);
				} else {
					ObjCollider.size = new Vector3 (GetGameeScreenSize().x, ScrollView.bounds.size.y, 1f);
				}
                ObjCollider.center = Vector3.forward * 5f;
            }
			
		}
		
        // Re-initialises the control now that the clip offset and movement are final, so OnDrag
        // measures distances from the reset position.
        if (_scrollViewControl != null)
        {
            _scrollViewControl.init();
        }
	}
    /// <summary>
    /// Applies the same arrangement, pivot, movement and collider rules as the coroutine within one
    /// frame, and calls neither Reposition nor the control; backpackinit handles both itself.
    /// </summary>
    private void initposition(bool t)
    {
        
        ScrollView.ResetPosition();
        ScrollView.customMovement = Vector2.one;

        if (ObjGride.maxPerLine != 0)
        {
            if (CustomMovement == Vector2.up)
            {
                ObjGride.arrangement = UIGrid.Arrangement.Horizontal;
                ScrollView.contentPivot = UIWidget.Pivot.Top;
            }
            else
            {
                ObjGride.arrangement = UIGrid.Arrangement.Vertical;
                ScrollView.contentPivot = UIWidget.Pivot.TopLeft;
                
                
            }
        }
        else
        {
            if (CustomMovement == Vector2.up)
            {
                ObjGride.arrangement = UIGrid.Arrangement.Vertical;
                ScrollView.contentPivot = UIWidget.Pivot.Top;
            }
            else
            {
                ObjGride.arrangement = UIGrid.Arrangement.Horizontal;
                ScrollView.contentPivot = UIWidget.Pivot.Left;
            }
        }
        ScrollView.movement = CustomMovement == Vector2.up ? UIScrollView.Movement.Vertical : UIScrollView.Movement.Horizontal;
        if (ObjCollider != null)
        {
            if (_inblock)
            {//區塊範圍
                ObjCollider.size = new Vector3(Panel.baseClipRegion.z, Panel.GetViewSize().y, 1f);
                ObjCollider.center = new Vector3(Panel.baseClipRegion.x, Panel.baseClipRegion.y, 5f);
            }
            else
            {//全範圍
                if (CustomMovement == Vector2.up)
                {
                    ObjCollider.size = new Vector3(GetGameeScreenSize().x , Panel.GetViewSize().y, 1f);
                }
                else
                {
                    ObjCollider.size = new Vector3(GetGameeScreenSize().x, ScrollView.bounds.size.y, 1f);
                }
                ObjCollider.center = Vector3.forward * 5f;
            }
        }
    }
    // 總管店的內部通知
    public List<GameObject> init_store(int datacount, GameObject prefab, UIScrollView.Movement movement, bool inblock = true, bool addDragScrollView = false)
    {
        // Same clip widening and TopLeft delegation as the first init overload, but it leads to
        // the store layout.
        _inblock = inblock;
        // true restricted
        // false the entire screen
        if (!inblock)
        {
            Vector2 newRange = GetGameeScreenSize();
            Panel.baseClipRegion = new Vector4(Panel.baseClipRegion.x, Panel.baseClipRegion.y, newRange.x, Panel.baseClipRegion.w);
        }

        return init_store(datacount, prefab, movement, UIWidget.Pivot.TopLeft, addDragScrollView);
    }
    public List<GameObject> init_store(int datacount, GameObject prefab, UIScrollView.Movement customMovement, UIWidget.Pivot pivot, bool addDragScrollView = false)
    {
        // Same build steps as init; only the layout coroutine differs.
        normalClear();
        ScrollObjChild = new List<GameObject>();
        _addDragScrollView = addDragScrollView;
        if (datacount <= 0)
        {
            Debug.Log("ScrollPanel no data");
            return ScrollObjChild;
        }

        for (int i = 0; i < datacount; i++)
            ScrollObjChild.Add(NGUITools.AddChild(ObjParent, prefab));
        if (_addDragScrollView)
        {
            for (int i = 0; i < datacount; i++)
                ScrollObjChild[i].AddComponent<UIDragScrollView>();
        }
        if (customMovement == UIScrollView.Movement.Horizontal)
        {
            CustomMovement = Vector2.right;
        }
        else if (customMovement == UIScrollView.Movement.Vertical)
        {
            CustomMovement = Vector2.up;
        }
        else
        {
            CustomMovement = Vector2.up;
        }
        Pivot = pivot;
        if (_scrollViewControl != null)
        {
            _scrollViewControl.init();
        }

        StartCoroutine(initposition_store());

        return ScrollObjChild;

    }
    /// <summary>
    /// Inverts initposition's grid arrangement: with maxPerLine set, a vertical list uses Vertical
    /// arrangement, and with maxPerLine 0 it uses Horizontal. Pivots, the wait, the collider and
    /// the control re-init match initposition.
    /// </summary>
    private IEnumerator initposition_store()
    {
        ScrollView.customMovement = Vector2.one;

        if (ObjGride.maxPerLine != 0)
        {
            if (CustomMovement == Vector2.up)
            {
                ObjGride.arrangement = UIGrid.Arrangement.Vertical;
                ObjGride.Reposition();
                ScrollView.contentPivot = UIWidget.Pivot.Top;
            }
            else
            {
                ObjGride.arrangement = UIGrid.Arrangement.Horizontal;
                ObjGride.Reposition();
                ScrollView.contentPivot = UIWidget.Pivot.TopLeft;
            }
        }
        else
        {
            if (CustomMovement == Vector2.up)
            {
                ObjGride.arrangement = UIGrid.Arrangement.Horizontal;
                ObjGride.Reposition();
                ScrollView.contentPivot = UIWidget.Pivot.Top;
            }
            else
            {
                ObjGride.arrangement = UIGrid.Arrangement.Vertical;
                ObjGride.Reposition();
                ScrollView.contentPivot = UIWidget.Pivot.Left;
            }
        }
        yield return new WaitForSeconds(0.02f);

        ScrollView.ResetPosition();

        ScrollView.movement = CustomMovement == Vector2.up ? UIScrollView.Movement.Vertical : UIScrollView.Movement.Horizontal;
        if (ObjCollider != null)
        {
            if (_inblock)
            {
                ObjCollider.size = new Vector3(Panel.baseClipRegion.z, Panel.GetViewSize().y, 1f);
                ObjCollider.center = new Vector3(Panel.baseClipRegion.x, Panel.baseClipRegion.y, 5f);

            }
            else
            {//全範圍
                if (CustomMovement == Vector2.up)
                {
                    ObjCollider.size = new Vector3(GetGameeScreenSize().x, Panel.GetViewSize().y, 1f);
                }
                else
                {
                    ObjCollider.size = new Vector3(GetGameeScreenSize().x, ScrollView.bounds.size.y, 1f);
                }
                ObjCollider.center = Vector3.forward * 5f;
            }
        }

        if (_scrollViewControl != null)
        {
            _scrollViewControl.init();
        }
    }
	/// <summary>
	/// Converts the screen's pixel size into UIRoot units by scaling both sides by activeHeight /
	/// Screen.height and rounding up; e.g. activeHeight 720 on a 1920×1080 screen gives 1280×720.
	/// Each call looks up an active GameObject named exactly "UI Root (2D)" that carries a UIRoot.
	/// </summary>
	public Vector2 GetGameeScreenSize()
	{
		UIRoot Root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		float i = Root.activeHeight / (float)Screen.height;

		Vector2 target = new Vector2(Mathf.Ceil(Screen.width * i ),Mathf.Ceil( Screen.height * i));

		return  target;
	}

    /// <summary>
    /// Refreshes visibility after children changed by other means; it does nothing when no control
    /// is registered.
    /// </summary>
    public void ReSetScrollViewControlView()
    {
        if (_scrollViewControl != null)
        {
            _scrollViewControl.ReSetView();
        }
    }

	/// <summary>
	/// Only records NewChildObj in the list and neither creates nor parents it, so the caller must
	/// place it under ObjParent for the grid to lay it out. Returns null before the first init or
	/// after Clear.
	/// </summary>
	public List<GameObject> AddChild(GameObject NewChildObj)
	{
		if (ScrollObjChild != null) {
			ScrollObjChild.Add (NewChildObj);
		} else {
            return null;
		}
		ObjGride.repositionNow = true;
        if (_scrollViewControl != null)
        {
            _scrollViewControl.ReSetView();
        }
		return ScrollObjChild;
	}

	/// <summary>
	/// Drops TargetObj from the list without destroying or deactivating it. It returns null both
	/// when there is no list and when the object is not in it, so a null result does not mean the
	/// list is empty.
	/// </summary>
	public List<GameObject> RemoveChild(GameObject TargetObj)
	{
		if (ScrollObjChild == null) {
			return null;
		}


		if (!ScrollObjChild.Contains (TargetObj)) {
			return null;
		}
		ScrollObjChild.Remove (TargetObj);
        ObjGride.repositionNow = true;
        if (_scrollViewControl != null)
        {
            _scrollViewControl.ReSetView();
        }
		return ScrollObjChild;
	}
    void OnDestroy()
    {
        StopCoroutine("stopCreate");
    }
}
