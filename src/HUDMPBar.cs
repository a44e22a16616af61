/*
 * Draws an MP gauge as a row of chips with a partly filled bar after them. SetMPPercentage splits
 * the MP value into whole units of HUDPlayerState.unitMp, shows one foreground chip per whole unit
 * and fills MPBar with the remainder. SetChipNumber sets how many chips the total width is divided
 * into, cloning or destroying chip sprites from the two templates. _ShowChip then sizes the chips
 * and places them left to right. Start registers the templates and sets one chip.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDMPBar : MonoBehaviour
{
	public bool IsMainMPBar = true;
	public int MainTotalWidth = 240;
	public int OtherToTalWidth = 180;
	public int Gap = 0;
	public UISprite BackgroundChip;
	public UISprite ForegroundChip;
	public UISprite MPBar;
	
	public bool enableBackground = false;
	public bool enableForeground = true;
	public bool enableMPBar = true;
	
	public bool segmentMode = true;
	
	private int m_iDefaultShowChip = 1;
	private int m_iShowBackgroundChips = 0;
	private int m_iShowForegroundChips = 0;
	private float m_fChipPercentage = 0;
	private Vector3 m_v3ChipScale = Vector3.one;
	
	private List<UISprite> m_MPBackgeounds = new List<UISprite>();
	private List<UISprite> m_MPForegrounds = new List<UISprite>();
	
	//Bar
	public float size;
	
	private Vector3 orgMPBarPosition;
	private Vector3 orgMPBarScale;
	/// <summary>
	/// Keeps MPBar's starting position and rendered size (scale times pixel size) for the
	/// non-segment layout in SetMPPercentage.
	/// </summary>
	void  Awake ()
	{
		if(MPBar)
		{
			orgMPBarPosition = MPBar.transform.localPosition;
			
			Vector3 scale = Vector3.one;
			scale.x = MPBar.transform.localScale.x*MPBar.width;
			scale.y = MPBar.transform.localScale.y*MPBar.height;
			orgMPBarScale = scale;
		}
	}
	
	void OnDestroy()
	{
		BackgroundChip = null;
		ForegroundChip = null;
		MPBar = null;
		
		m_MPBackgeounds.Clear();
		m_MPForegrounds.Clear();
		
		MRelease.ClearAllObjectPoint(this);
	}

	void Start ()
	{
		// The templates themselves become the first chip in each list, so clones only add chips
		// beyond the first.
		if( null != BackgroundChip)
			m_MPBackgeounds.Add(BackgroundChip);
		if( null != ForegroundChip)
			m_MPForegrounds.Add(ForegroundChip);
		SetChipNumber(m_iDefaultShowChip);
		
		if (null != MPBar)
		{
			Vector3 scale = MPBar.transform.localScale;
			scale.x = MPBar.transform.localScale.x*MPBar.width;
			scale.y = MPBar.transform.localScale.y*MPBar.height;

			// Rendered width becomes the main or other total width: 240 with MPBar.width 120 gives
			// a scale of 2. Rendered height stays as it was.
			scale.x = (IsMainMPBar) ? MainTotalWidth : OtherToTalWidth;
			
			scale.x /= MPBar.width;
			scale.y /= MPBar.height;
			
			MPBar.transform.localScale = scale;
		}
	}//End Start

	public void SetMPPercentage(int _iValue, int _iMax)
	{
		// With a unitMp of 100 and a value of 250, count is 2.5, so two foreground chips show and
		// the bar is half filled.
		float count = _iValue / (float)HUDPlayerState.unitMp; 
		
		float fRatio = count - (int)count;
		
		MPBar.gameObject.SetActive(enableMPBar);
		
		int _iflagCount = (int)count;
		_ShowForegroundChip(_iflagCount);
		
		Vector3 scale = Vector3.one;
		if (segmentMode)
		{
			Vector3 pos = MPBar.transform.localPosition;
			// Segment mode puts the bar right after the filled chips, sized as one chip. With chip
			// width 76, Gap 6 and two full chips it sits at x = 164.
			pos.x = ((m_v3ChipScale.x+Gap) * _iflagCount);
			MPBar.transform.localPosition = pos;
			
			scale.x = m_v3ChipScale.x/ MPBar.width;
			scale.y = m_v3ChipScale.y/ MPBar.height;
			MPBar.transform.localScale = scale;
			
			MPBar.fillAmount = fRatio;
		}
		else
		{
			MPBar.transform.localPosition = orgMPBarPosition;
			scale.x = orgMPBarScale.x / MPBar.width;
			scale.y = orgMPBarScale.y / MPBar.height;
			MPBar.transform.localScale = scale;
			
			MPBar.fillAmount = fRatio;
		}
		// For a sprite that isn't of Filled type, the fill is shown through pixel width instead.
		// The width is 270 times the fill for the main bar, or two thirds of that otherwise,
		// divided by the foreground chip count. Fill 0.5 with one chip gives 135. An empty fill
		// gets a zero scale.
		if(MPBar.type != UIBasicSprite.Type.Filled)
		{
			Vector3 orgscale = MPBar.transform.localScale;
			orgscale.x = MPBar.transform.localScale.x * MPBar.width;
			orgscale.y = MPBar.transform.localScale.y * MPBar.height;
			
			orgscale.x *= MPBar.fillAmount;
			
			orgscale.x = orgscale.x / MPBar.width;
			orgscale.y = orgscale.y / MPBar.height;
			
			MPBar.transform.localScale = Vector3.one;
			
			//*2/3是改成橫式，如果是直式HP mp時用到的Bar就不需要 
			//這邊是因為計算angle關係，UI上已經改正
			if(!IsMainMPBar)
				MPBar.width = (int)(((float)MPBar.fillAmount*270f*2f)/3f);
			else
				MPBar.width = (int)(((float)MPBar.fillAmount*270f));
			
			if( m_MPForegrounds.Count > 0)
				MPBar.width = MPBar.width/m_MPForegrounds.Count;
			
			if(MPBar.fillAmount <= 0f)
				MPBar.transform.localScale = Vector3.zero;
			else
				MPBar.transform.localScale = Vector3.one;
			
			MPBar.height = 50;
			
		}
		
	}//End SetMPPercentage
	
	public void SetChipNumber(int _iSetNum)
	{	
		m_fChipPercentage = 1.0f / _iSetNum;
		if (null == BackgroundChip)
			return;
		
		//	計算一格的長度
		m_v3ChipScale.x = (BackgroundChip.transform.localScale.x * BackgroundChip.width);
		m_v3ChipScale.y = (BackgroundChip.transform.localScale.y * BackgroundChip.height);
		
		// Each chip gets an equal share of the total width minus the gaps between chips: 240 with
		// Gap 6 and 3 chips gives (240 - 12) / 3 = 76. Height stays the template's rendered
		// height.
		m_v3ChipScale.x = ((((IsMainMPBar) ? MainTotalWidth : OtherToTalWidth) - (float)(Gap*(_iSetNum-1))) / _iSetNum);
		
		
		// Extra chips are destroyed from the end of the list, so the template at index 0 goes
		// last.
		while (m_MPBackgeounds.Count > _iSetNum)
		{
			//	狀態檢查 
			Destroy(m_MPBackgeounds[m_MPBackgeounds.Count-1].gameObject);
			m_MPBackgeounds.RemoveAt(m_MPBackgeounds.Count-1);
		}
		
		//	依照數量建立需要的UI血條
		int iAdd = m_MPBackgeounds.Count;
		for (int i = iAdd; i < _iSetNum; i++)
		{
			// Clones are parented beside the template; _ShowChip sets their size and position
			// later.
			GameObject MPBGO = Instantiate(BackgroundChip.gameObject) as GameObject;
			if (null != MPBGO)
			{
				Vector3 scale = Vector3.one;
				
				MPBGO.transform.parent = BackgroundChip.transform.parent;
				scale.x = (BackgroundChip.transform.localScale.x * BackgroundChip.width)/MPBGO.GetComponent<UISprite>().width;
				scale.y = (BackgroundChip.transform.localScale.y * BackgroundChip.height)/MPBGO.GetComponent<UISprite>().height; 
				
				//	設定個別參數
				UISprite uisMP = MPBGO.GetComponent<UISprite>();
				if (null != uisMP)
				{
					m_MPBackgeounds.Add(uisMP);
				}
			}
		}
		
		if( null != ForegroundChip )
		{
			//清除	
			while (m_MPForegrounds.Count > _iSetNum)
			{
				Destroy(m_MPForegrounds[m_MPForegrounds.Count-1].gameObject);
				m_MPForegrounds.RemoveAt(m_MPForegrounds.Count-1);
			}
			//增加
			iAdd = m_MPForegrounds.Count;
			for (int i = iAdd; i < _iSetNum; i++)
			{
				GameObject MPFGO = Instantiate(ForegroundChip.gameObject) as GameObject;
				if (null != MPFGO)
				{
					Vector3 scale = Vector3.one;
					
					MPFGO.transform.parent = ForegroundChip.transform.parent;
					scale.x = (ForegroundChip.transform.localScale.x * ForegroundChip.width)/MPFGO.GetComponent<UISprite>().width;
					scale.y = (ForegroundChip.transform.localScale.y * ForegroundChip.height)/MPFGO.GetComponent<UISprite>().height; 

					//	設定個別參數
					UISprite uisMPFG = MPFGO.GetComponent<UISprite>();
					if (null != uisMPFG)
					{
						m_MPForegrounds.Add(uisMPFG);
					}
				}
			}
			// Lay the foreground chips out again at the new chip size, keeping the filled count.
			int iShownFG = m_iShowForegroundChips;
			// No shown count equals -1, so the equality check in _ShowForegroundChip can't skip
			// the new layout.
			m_iShowForegroundChips = -1;
			_ShowForegroundChip(iShownFG);
		}
			
		// Background chips all show, one per slot, when enableBackground is set; otherwise they
		// are hidden, along with the template's sprite.
		_ShowBackgroundChip(_iSetNum);
	}//End SetChipNumber
	/// <summary>
	/// Resizes every chip in the list to m_v3ChipScale. The first _iShowNum chips are activated and
	/// placed left to right, each at the previous chip's x plus its rendered width plus Gap: 0, 82,
	/// 164 for width 76 and Gap 6. The rest are hidden and left at x = 0.
	/// </summary>
	void _ShowChip(int _iShowNum, List<UISprite> _listChips)	// 設定要顯示的UIChip數量
	{
		int iNum = 0;
		UISprite previousUIS = null;
		foreach( UISprite UIChip in _listChips)
		{
			Vector3 scale = Vector3.one;
			scale.x = (m_v3ChipScale.x / UIChip.width);
			scale.y = (m_v3ChipScale.y / UIChip.height);
			UIChip.transform.localScale = scale;
			Vector3 pos = Vector3.zero;
			if (iNum < _iShowNum)
			{
				if (null != previousUIS)
					pos.x += previousUIS.transform.localPosition.x + (previousUIS.transform.localScale.x * previousUIS.width) + Gap;
				
				UIChip.gameObject.SetActive(true);
			}
			else
			{
				UIChip.gameObject.SetActive(false);
			}
			UIChip.transform.localPosition = pos;				
			previousUIS = UIChip;
			++iNum;
		}
	}//End _ShowChip
	
	void _ShowForegroundChip(int _iShowNum)	// 設定要顯示的UIChip數量
	{
		if (null == ForegroundChip)
			return;
		
		// With the foreground disabled, every chip is hidden and the count reset to 0. The next
		// enabled call with a nonzero count then lays the chips out.
		if(!enableForeground){
			m_iShowForegroundChips = 0;
			foreach( UISprite UIChip in m_MPForegrounds)
			{
				UIChip.gameObject.SetActive(false);
			}
		}
		else if( m_iShowForegroundChips != _iShowNum)
		{
			_ShowChip(_iShowNum, m_MPForegrounds);
			m_iShowForegroundChips = _iShowNum;
		}
	}//End _ShowForegroundChip
	
	void _ShowBackgroundChip(int _iShowNum)	// 設定要顯示的UIChip數量
	{
		if (null == BackgroundChip)
			return;
		
		if(!enableBackground){
			m_iShowBackgroundChips = 0;
			foreach( UISprite UIChip in m_MPBackgeounds)
			{
				UIChip.gameObject.SetActive(false);
			}
			BackgroundChip.enabled = false;
		}
		else if( m_iShowBackgroundChips != _iShowNum)
		{
			_ShowChip(_iShowNum, m_MPBackgeounds);
			m_iShowBackgroundChips = _iShowNum;
		}
	}//End _ShowBackgroundChip
	
}//End Class 
