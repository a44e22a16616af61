/*
 * Keeps a health and shield bar floating over a unit. Start picks an "APControl" child, or this
 * transform, as the anchor, raises the height offset to the top of the tallest renderer above it,
 * and registers with HUDScreen. While the component is enabled, a coroutine wakes at the end of
 * each frame. It matches bar visibility to whether the main camera drew the unit, repositions the
 * sprite on screen, and hides the bar once hideAfterSeconds has passed. Color, depth, value and
 * hide calls pass through to HUDHPBarSprite.
 */
using UnityEngine;
using System.Collections;

public class HUDHPBar : MonoBehaviour
{
	//HP bar有自己的一個Prefrab
	public GameObject _hpBarObject;

	//實際render HP, Damage Shield bar的兩張圖
	public HUDHPBarSprite _hpBarTexture;

	//for picture instead of name
	public GameObject m_pMark;
	public GameObject m_pName;

	/// <summary>
	/// OnEnable starts the loop and OnDisable stops it and clears this handle, so at most one loop
	/// runs per enable.
	/// </summary>
	private Coroutine coroutine;

    /// <summary>
    /// Last render state passed to ShowBar; the loop calls ShowBar only when this differs from
    /// rendered.
    /// </summary>
    private bool visible = true;
    /// <summary>
    /// Whether the bar is currently requested visible; the timed hide and the position update read
    /// it.
    /// </summary>
    private bool show;
    private bool rendered;
    private Transform target;

    private Color color = new Color(Color.red.r, Color.red.g, Color.red.b);
    private int depth = -3;
    private float timePassed = 0;
    /// <summary>
    /// A value of zero or below disables the timed hide, so -1 keeps the bar up until the unit is
    /// gone.
    /// </summary>
    private float hideAfterSeconds = -1;
    /// <summary>
    /// Starting offset above the anchor; Start only raises it, never lowers it.
    /// </summary>
    private float height = 0.35f;
    private Vector2 scale = Vector2.one;

    private Vector3 position
    {
		// Before Start sets target, the bar anchors to this object's own position.
		get{ return (target ?? transform).position + Vector3.up * height; }
    }

    public Color BarColor
    {
        get { return color; }
    }

    public int BarDepth
    {
        get { return depth; }
    }

    public Vector2 BarScale
    {
        get { return scale; }
    }

    public HUDHPBarSprite HpBarSprite
    {
        get { return _hpBarTexture; }
    }

    public void SetBarScale(Vector2 scale)
    {
        this.scale = scale;

        if (_hpBarObject)
            _hpBarObject.transform.localScale = new Vector3(scale.x, scale.y, _hpBarObject.transform.localScale.z);
    }

    public void SetMarkActive(bool bActive)
    {
        if(m_pMark)
        {
            m_pMark.SetActive(bActive);
        }
        
    }

    /// <summary>
    /// Clears the sprite's reference first, so the sprite stops moving the name object before it is
    /// destroyed.
    /// </summary>
    public void DestoryName()
    {
        if(m_pName)
        {
            if(_hpBarTexture)
            {
                _hpBarTexture.m_pName = null;
            }
            Destroy(m_pName);
            m_pName = null;
        }
    }

    public void DestoryMark()
    {
        if(m_pMark)
        {
            _hpBarTexture.m_pMark = null;
            Destroy(m_pMark);
            m_pMark = null;
        }
    }

    public void HideHpBar()
    {
        if (_hpBarTexture)
        {
            _hpBarTexture.HideHpBar();
        }
    }

    public void HideDSBar()
    {
        if (_hpBarTexture)
        {
            _hpBarTexture.HideDSBar();
        }
    }

    public void SetBarColor(Color color)
    {
        this.color = color;
		if (_hpBarTexture)
            _hpBarTexture.SwitchColor(color);
    }

    public void SetBarDepth(int depth)
    {
        this.depth = depth;

        if (_hpBarTexture)
            _hpBarTexture.SetBarDepth(depth);
    }

    void Start()
    {
        //找到Object的高度,之後的bar出現在物件的這個高度上
		Transform t = transform.parent != null? transform.parent : transform;

        var trans = t.GetComponentsInChildren<Transform>();
        foreach(var tr in trans)
        {
            if(tr.name == "APControl")
            {
				// The assignment inside the condition stores the first APControl found and ends
				// the search.
				if (target = tr)
					break;
            }
        }
        
        if (!target) target = transform;

        // The offset becomes the highest renderer top minus the anchor's y. With the anchor at y 1
        // and a top at 3, height becomes 2 because 2 exceeds 0.35.
        Renderer[] renderers = t.GetComponentsInChildren<Renderer>();

        //Find the height and use that height to Position Hp bar.
        foreach (var g in renderers)
            if (height < g.bounds.max.y - target.position.y)
				height = g.bounds.max.y - target.position.y;

        ResigtarSelf();
    }

    public void ResigtarSelf()
    {
        //Find the HUD controller
        GameObject _hudController = GameObject.Find("HUD_Screen");
        // Registration happens only when a HUD_Screen object with a HUDScreen component exists;
        // otherwise the bar stays unregistered.
        if (_hudController && _hudController.GetComponent<HUDScreen>())
        {
            _hudController.GetComponent<HUDScreen>().RegisterHPBar(this);
        }
    }

    void OnDestroy()
    {
        if (_hpBarObject)
            Destroy(_hpBarObject);


        DestoryMark();
        DestoryName();

		MRelease.ClearAllObjectPoint (this);
	}

    void OnDisable()
    {
        // Passing true hides the mark and name along with the bar.
        ShowBar(false,true);

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    void OnEnable()
    {
        ShowBar(true,true);
        coroutine = StartCoroutine(UpdateOnFrameEnd());
    }

    public void ShowBar(bool b, bool bSetArrowMark = false)
    {
        // The assignment records the request; showing resets the timer, so each new show restarts
        // the hide countdown.
        if (show = b)
        {
			timePassed = 0f;
		}
		if (_hpBarTexture)
			_hpBarTexture.ShowSprite(b, BarColor, bSetArrowMark);
    }

    void Update()
    {
       
    }

    //On Object Render
    void OnWillRenderObject()
    {
        // Only a render by the main camera counts, so shadow or UI camera passes do not keep the
        // bar visible.
        if (Camera.current == Camera.main)
            rendered = true;
    }

    IEnumerator UpdateOnFrameEnd()
    {
        while (true)
        {
            // Cleared before waiting, so after the frame's render rendered is true only if
            // OnWillRenderObject ran during that frame.
            rendered = false;
            yield return CDaemon.waitForEndOfFrame;

            // Calls ShowBar only when the render state changes, and the assignment records the new
            // state at the same time.
            if (visible != rendered)
                ShowBar(visible = rendered, true);


            // The position is also kept up to date while only the mark or name is showing.
            if (show || (m_pMark && m_pMark.activeSelf) || (m_pName && m_pName.activeSelf))
                UpdatePosition();

            //If hideAfterSeconds is not positive, HP Bar will show until the unit is dead.
            if (show && _hpBarTexture.fBossOffset == 0 && hideAfterSeconds > 0) //boss不可剔除
                if ((timePassed += Time.deltaTime) >= hideAfterSeconds)
                    ShowBar(false,false);
        }
    }

    public void UpdatePosition()
    {
        if (Camera.main && _hpBarTexture)
            _hpBarTexture.SetPosition(Camera.main.WorldToScreenPoint(position));
    }

    /// <summary>
    /// Hands screen-relative coordinates to the sprite's smoothed path instead of converting a
    /// world position.
    /// </summary>
    public void UpdatePosition(Vector2 vPos)
    {
		if (_hpBarTexture)	
			_hpBarTexture.UpdatePosition (vPos);
    }

    public void UpdateValue(int iValue, int iMax)
    {
        if (_hpBarTexture)
            _hpBarTexture.UpdateValue(iValue, iMax);
    }

    public void UpdateDSValue(int iValue, int iMax)
    {
        if (_hpBarTexture)
            _hpBarTexture.UpdateDSValue(iValue, iMax);
    }

    public void HideAfterSeconds(float fSeconds)
    {
        // Restarts the countdown so a new limit is measured from this call.
        hideAfterSeconds = fSeconds;
        timePassed = 0;
    }
}
