/*
 * Keeps only the ScrollPanel children near the visible part of the list active and switches the
 * others off as the panel's clip offset moves. Awake links it to the ScrollPanel on the same
 * object. init or ReSetView records cell size, view size, maxPerLine and direction, and hooks
 * OnDrag to onClipMove. OnDrag turns the scrolled distance into a whole number of cells and calls
 * SetObjActivity only when that number changes. SetObjActivity keeps the first and last line or
 * item active at every position.
 */
using UnityEngine;
using System.Collections;

public class ScrollViewControl : MonoBehaviour {

	public ScrollPanel _ScrollPanel;

	private Vector2 OriginOffset;//Clipped offset
	private Vector2 GrideSize;//一個gride的size

	private Vector2 ViewSize;//ScrillView的ViewSize
	private	Vector2 Movement;//目前ScrollView移動的方向 ( Horizontal or Vertical )
	private bool isMain;//是否為MainPage

	System.Collections.IList DragObj;//放目前child在ScrollObjChild的list
	int MaxLine;//每行的個數
	int OnViewObjCount;//一開始畫面上的child個數
	int NowViewPoint;//每次拖動後clipped offset 的 x or y / GrideSize.x 取商

	void Awake(){
		_ScrollPanel = this.gameObject.GetComponent<ScrollPanel> ();
		if (_ScrollPanel != null) {
			_ScrollPanel.GetScrollViewControl = this;
		}
	}

	public void MainPageDrag()
	{
		// Rehooks OnDrag without measuring again, so it depends on an earlier init or ReSetView.
		_ScrollPanel.Panel.onClipMove = OnDrag;
	}
	//when init
	public void init(bool isMainPage = false)
	{
		isMain = isMainPage;
		_ScrollPanel.Panel.onClipMove = OnDrag;
		NowViewPoint = 0;
		DragObj = _ScrollPanel.ScrollObjChild;
		OriginOffset = _ScrollPanel.Panel.clipOffset;
		GrideSize = new Vector2 (_ScrollPanel.ObjGride.cellWidth, _ScrollPanel.ObjGride.cellHeight);
		ViewSize = _ScrollPanel.Panel.GetViewSize ();
		MaxLine = _ScrollPanel.ObjGride.maxPerLine;

		if (_ScrollPanel.ScrollView.movement == UIScrollView.Movement.Vertical || _ScrollPanel.ScrollView.customMovement == Vector2.up) {
			Movement = Vector2.up;
			// Counts the cells that fit in the view, rounded up: a 500-unit view with 120-unit
			// cells gives 5.
			OnViewObjCount = Mathf.CeilToInt(ViewSize.y / GrideSize.y);
		} else if (_ScrollPanel.ScrollView.movement == UIScrollView.Movement.Horizontal || _ScrollPanel.ScrollView.customMovement == Vector2.right) {
			Movement = Vector2.right;
			OnViewObjCount = Mathf.CeilToInt(ViewSize.x / GrideSize.x);
		}

		SetObjActivity ();
	}
    /// <summary>
    /// Like init, but it keeps OriginOffset and isMain; NowViewPoint restarts at 0, so activity is
    /// computed as if at the origin until the next clip move.
    /// </summary>
    public void ReSetView()
    {
        _ScrollPanel.Panel.onClipMove = OnDrag;
        NowViewPoint = 0;
        DragObj = _ScrollPanel.ScrollObjChild;
        GrideSize = new Vector2(_ScrollPanel.ObjGride.cellWidth, _ScrollPanel.ObjGride.cellHeight);
        ViewSize = _ScrollPanel.Panel.GetViewSize();
        MaxLine = _ScrollPanel.ObjGride.maxPerLine;

        if (_ScrollPanel.ScrollView.movement == UIScrollView.Movement.Vertical || _ScrollPanel.ScrollView.customMovement == Vector2.up)
        {
            Movement = Vector2.up;
            OnViewObjCount = Mathf.CeilToInt(ViewSize.y / GrideSize.y);
        }
        else if (_ScrollPanel.ScrollView.movement == UIScrollView.Movement.Horizontal || _ScrollPanel.ScrollView.customMovement == Vector2.right)
        {
            Movement = Vector2.right;
            OnViewObjCount = Mathf.CeilToInt(ViewSize.x / GrideSize.x);
        }

        SetObjActivity();
    }
	//drag calculate current drag times
	public void OnDrag(UIPanel panel)
	{
		// Truncates the scrolled distance to whole cells: 250 units from the origin with 120-unit
		// cells gives 2. The absolute value makes either scroll direction count the same.
		if (Movement == Vector2.right) {
			int NewViewPoint = (int)(Mathf.Abs (OriginOffset.x - _ScrollPanel.Panel.clipOffset.x) / GrideSize.x);

			if (NowViewPoint != NewViewPoint) {
				NowViewPoint = NewViewPoint;
				SetObjActivity ();
			}
		} else {
			int NewViewPoint = (int)(Mathf.Abs (OriginOffset.y - _ScrollPanel.Panel.clipOffset.y) / GrideSize.y);

			if (NowViewPoint != NewViewPoint) {
				NowViewPoint = NewViewPoint;
				SetObjActivity ();
			}
		}
	}


	public void SetObjActivity()
	{
		if (MaxLine > 0) {//if maxPerLine != 0
			// Index of the last line: 10 children with 4 per line give 10 / 4 = 2, while 8
			// children give 2 - 1 = 1 because the last line is full. An empty list gives -1, so
			// the loop does nothing.
			int MaxObjCount = _ScrollPanel.ScrollObjChild.Count / _ScrollPanel.ObjGride.maxPerLine ;
			MaxObjCount = (_ScrollPanel.ScrollObjChild.Count % _ScrollPanel.ObjGride.maxPerLine)==0? MaxObjCount-1 :  MaxObjCount;
			int LinePerObj = _ScrollPanel.ObjGride.maxPerLine;

			for (int i = 0; i <= MaxObjCount; i++) {
				int CurrentLine = i * LinePerObj;

				// The first and last lines stay active at every scroll position.
				if (i == 0 || i == MaxObjCount) {
                    for (int j = CurrentLine; j < CurrentLine + LinePerObj; j++) {
                        // Only the last line can be partial, and this stops at the end of the
                        // list.
                        if (j >= _ScrollPanel.ScrollObjChild.Count)
                            return;
                        if (_ScrollPanel.ScrollObjChild != null && _ScrollPanel.ScrollObjChild[j] != null)
                            _ScrollPanel.ScrollObjChild[j].SetActive(true);
                    }
				} else if (Mathf.Clamp(Mathf.FloorToInt(NowViewPoint - OnViewObjCount * .2f), 0, MaxObjCount) <= i &&
				           i <= Mathf.Clamp(Mathf.CeilToInt(NowViewPoint + OnViewObjCount + OnViewObjCount * .2f), 0, MaxObjCount)) {
					for (int j = CurrentLine; j < CurrentLine + LinePerObj; j++) {
						if (j >= _ScrollPanel.ScrollObjChild.Count)
							return;
						if (_ScrollPanel.ScrollObjChild[j] != null) {
							GameObject Target = _ScrollPanel.ScrollObjChild [j];
							if (!Target.activeSelf) {
								Target.SetActive (true);
							}
						}
					}
				} else {
					for (int j = CurrentLine; j < CurrentLine + LinePerObj; j++) {
						if (j >= _ScrollPanel.ScrollObjChild.Count)
							return;
						if (_ScrollPanel.ScrollObjChild[j] != null) {
							GameObject Target = _ScrollPanel.ScrollObjChild [j];
							if (Target.activeSelf) {
								Target.SetActive (false);
							}
						}
					}
				}
			}
		} 
		else if(isMain)//MainPage
		{
			// Main page, per item: active from NowViewPoint through NowViewPoint + OnViewObjCount
			// inclusive, with no margin before the view.
			for (int i = 0; i < _ScrollPanel.ScrollObjChild.Count; i++) {
                if (i == 0 || i == (_ScrollPanel.ScrollObjChild.Count - 1))
                {
                    if (_ScrollPanel.ScrollObjChild[i] != null)
                        _ScrollPanel.ScrollObjChild[i].SetActive(true);
                }
                else if (NowViewPoint <= i && i <= OnViewObjCount + NowViewPoint)
                {
                    if (_ScrollPanel.ScrollObjChild[i] != null)
                        _ScrollPanel.ScrollObjChild[i].SetActive(true);
                }
                else if (_ScrollPanel.ScrollObjChild[i] != null && _ScrollPanel.ScrollObjChild[i].activeSelf)
                {
                    _ScrollPanel.ScrollObjChild[i].SetActive(false);
                }

			}
		}
		else//other ScrollView 
		{
			// Other lists: active from NowViewPoint - 0.5·OnViewObjCount up to, but not including,
			// NowViewPoint + 1.5·OnViewObjCount, clamped to the list; with 4 visible at point 6
			// that is indexes 4 to 11.
			for (int i = 0; i < _ScrollPanel.ScrollObjChild.Count; i++) {
                if (i == 0 || i == (_ScrollPanel.ScrollObjChild.Count - 1))
                {
                    if (_ScrollPanel.ScrollObjChild[i] != null)
                        _ScrollPanel.ScrollObjChild[i].SetActive(true);
                }
				else if(Mathf.Clamp(NowViewPoint - OnViewObjCount * 0.5f,0,_ScrollPanel.ScrollObjChild.Count) <= i && 
				        i < Mathf.Clamp((NowViewPoint + (OnViewObjCount + OnViewObjCount * 0.5f)), 0, _ScrollPanel.ScrollObjChild.Count))
				{
					if (_ScrollPanel.ScrollObjChild[i] != null)
						_ScrollPanel.ScrollObjChild[i].SetActive(true);
				}
                else if (_ScrollPanel.ScrollObjChild[i] != null && _ScrollPanel.ScrollObjChild[i].activeSelf)
                {
                    _ScrollPanel.ScrollObjChild[i].SetActive(false);
                }
			}
		}
	}


}
