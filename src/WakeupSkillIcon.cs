/*
 * Holds the widgets of one skill icon and has no behavior.
 */
using UnityEngine;

public class WakeupSkillIcon : MonoBehaviour {
	public UITexture IconTexture;
	public UISprite IconQuality;
	public UIButton SkillButton;
	public UILabel SkillType;
	public GameObject Mask;
	public GameObject Light;
}
