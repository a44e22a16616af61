/*
 * Shows a boss's HP and DS bars for a CharacterAttribute. InitBossState stores the boss, sets its
 * name and camp sprite, and shows or hides the widgets. Update refreshes the fill ratios every
 * frame while the component is enabled. HideBossState switches each assigned widget and also the
 * component itself, so updates stop while hidden.
 */
using UnityEngine;

public class HUDBossState : MonoBehaviour
{
	public	UIFilledSprite	spHpBar;
	public	UISprite		spHpBackground;
    public	UISprite		spHpBackground1;
	public	UIFilledSprite	spDsBar;
	public	UISprite		spDsBackground;
	public	UISprite		spBackground;
	public	UISprite		spCamp;
	public	UISprite		spCampBackground;
    public  UILabel         pBossName;
	
	public	CharacterAttribute	pBossAttr;

	/// <summary>
	/// Camp sprite names indexed by the boss's camp number; camp 0 maps to an empty name.
	/// </summary>
	private static string[] _sCamp = new string[]{"", "k02_p19_1", "k02_p20_1", "k02_p21_1", "k02_p18_1"};

	// Use this for initialization
	private void Start ()
	{ 
	}
	
	// Update is called once per frame
	private void Update () 
	{
		UpdateBossState();
    }
	
	public void UpdateBossState()
	{
		if (pBossAttr == null)
		{
			// With no boss, everything is hidden and the component disables itself.
			HideBossState(false);
			return;
		}
		
		// A positive maximum is needed before dividing. For example, HP 750 of MaxHP 1000 fills
		// the bar to 0.75.
		if (pBossAttr.MaxHP > 0)
		{
			spHpBar.fillAmount = pBossAttr.HP / (float)pBossAttr.MaxHP;
		}
		if (pBossAttr.MaxDS > 0)
		{
			spDsBar.fillAmount = pBossAttr.DS / (float)pBossAttr.MaxDS;
		}
	}
	
	/// <summary>
	/// A null boss hides the widgets; a non-null boss shows them and sets the name and camp sprite
	/// when those widgets are assigned.
	/// </summary>
	public void InitBossState(CharacterAttribute bossAttr)
	{
		pBossAttr = bossAttr;
		if (bossAttr != null && pBossName)
			pBossName.text = CommonData.Instance.TranslatedString(bossAttr._Name_UIContentID);
			
		if (bossAttr != null && spCamp)
		{
			spCamp.spriteName = _sCamp[bossAttr._iCamp];
		}
		
		HideBossState(pBossAttr != null);
	}
	
	public void HideBossState(bool show)
	{
		if (spHpBar)
			spHpBar.enabled = show;
		if (spHpBackground)
            spHpBackground.enabled = show;
        if (spHpBackground1)
            spHpBackground1.enabled = show;
		if (spDsBar)
			spDsBar.enabled = show;
		if (spDsBackground)
			spDsBackground.enabled = show;
		if (spBackground)
			spBackground.enabled = show;
		if (spCamp)
			spCamp.enabled = show;
		if (spCampBackground)
			spCampBackground.enabled = show;
		if (pBossName)
			pBossName.enabled = show;
		// A boss with MaxDS of 0 or less keeps its DS bar and background hidden even when shown.
		if (show && pBossAttr != null && pBossAttr.MaxDS <= 0)
		{
			spDsBar.enabled = false;
			spDsBackground.enabled = false;
		}
		
		// Disabling the component stops Update, so hidden bars are no longer refreshed.
		enabled = show;
	}
}
