/*
 * Creates the screen-space sprites that follow world objects. RegisterTarget spawns one radar
 * sprite per HUDTargetRadar2 and stores it on the target. RegisterHPBar reuses or spawns an HP bar
 * sprite, copies the bar's color, depth, mark and name onto it, and moves the mark and name under
 * this screen. UnRegisterTarget destroys the radar sprite, and UnRegisterHPBar does nothing.
 */
using UnityEngine;

public class HUDScreen : MonoBehaviour
{

	public GameObject _PrefTargetRadarTexture;
	public GameObject _PrefHPBarTexture;
	
	public void RegisterTarget(HUDTargetRadar2 target)
	{
		GameObject tex	= (GameObject)Instantiate(_PrefTargetRadarTexture);
		// The scale is saved before reparenting and restored afterwards, so the prefab's local
		// scale survives the parent change.
		Vector3 scale	= tex.transform.localScale;
		tex.transform.parent = transform;
		tex.transform.localScale = scale;
		tex.GetComponent<HUDTargetRadarSprite>().owner = target.gameObject;

		target._raderObject		= tex;
		target._radarTexture	= tex.GetComponent<HUDTargetRadarSprite>();
		target._radarTexture.SwitchSprite(target.RadarType);
	}

	public void UnRegisterTarget(HUDTargetRadar2 target)
	{
		if(target == null)
		{
			Debug.Log("UnRegisterTarget Target is null");
			return;
		}
		// A target that was never registered, or is already unregistered, has no sprite, so a
		// repeat call returns here.
		if(target._radarTexture == null)	return;
		GameObject tex = target._radarTexture.gameObject;
		// Detaching first takes the sprite out of this screen's children right away, since Destroy
		// only takes effect later in the frame.
		tex.transform.parent =null;
		target._radarTexture = null;
		DestroyObject(tex);
		tex = null;
	}

	public void RegisterHPBar(HUDHPBar bar)
	{
		GameObject tex			= bar._hpBarObject;
		// An existing bar object is reused as it is. Only a new one gets the prefab scale times
		// BarScale, so a prefab scale of (1,1) with BarScale (2,0.5) gives (2,0.5).
		if(tex == null)
		{
			tex					= (GameObject)Instantiate(_PrefHPBarTexture);
			Vector3 scale		= tex.transform.localScale;
			tex.transform.parent= transform;
			scale.x				*= bar.BarScale.x;
			scale.y				*= bar.BarScale.y;
			tex.transform.localScale = scale;
		}

		bar._hpBarObject		= tex;
		bar._hpBarTexture		= tex.GetComponent<HUDHPBarSprite>();
		bar._hpBarTexture.SwitchColor(bar.BarColor);
		bar._hpBarTexture.SetBarDepth(bar.BarDepth);
		bar._hpBarTexture.m_pMark = bar.m_pMark;
		bar._hpBarTexture.m_pName = bar.m_pName;
		bar._hpBarTexture.owner     = bar.gameObject;

		if (null != bar._hpBarTexture.m_pMark)
		{
			bar._hpBarTexture.m_pMark.transform.parent        = transform;
			// The mark snaps to the screen origin at unit scale. The name below keeps the scale it
			// had before reparenting.
			bar._hpBarTexture.m_pMark.transform.localPosition = Vector3.zero;
			bar._hpBarTexture.m_pMark.transform.localScale    = Vector3.one;
		}

		if (null != bar._hpBarTexture.m_pName)
		{
			Vector3 scale                                          = bar._hpBarTexture.m_pName.transform.localScale;
			bar._hpBarTexture.m_pName.transform.parent        = transform;
			bar._hpBarTexture.m_pName.transform.localPosition = Vector3.zero;
			bar._hpBarTexture.m_pName.transform.localScale    = scale;
		}
	}

	public void UnRegisterHPBar(HUDHPBar bar)
	{
	}

	void OnDestroy ()
	{
		_PrefTargetRadarTexture = null;
		_PrefHPBarTexture = null;

		MRelease.ClearAllObjectPoint (this);
	}
}
