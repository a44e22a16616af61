/*
 * Holds the skill name, info, card, panel, icon and quality widgets of one skill entry; its Start
 * and Update do nothing.
 */
#define __ENABLE_PLATFORM_APPSTORE__
using UnityEngine;

public class GachaSkillItems : MonoBehaviour 
{
	public UILabel skillName;
	public UILabel skillInfo;
	public Game.Card skillcard;
	public UIPanel PagePanel;
	public UITexture SkillIcon;
	public UISprite Quality;


	private int SkillLevel=0;

	private int[] lockLabelID ={5040037,5040038,5040039};

	private void Start ()
	{
	
	}

	private void Update ()
	{
	
	}
}
