using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Skill enemy item.
/// 副本技能物品(敵)
/// </summary>
public class SkillEnemyItem : MonoBehaviour 
{
	/// <summary>
	/// The icon.
	/// 技能Icon
	/// </summary>
	public UITexture SkillIcon;

	/// <summary>
	/// The frame.
	/// 技能Frame
	/// </summary>
	public UISprite SkillFrame;

	/// <summary>
	/// The type of the label.
	/// 技能類型
	/// </summary>
	public UILabel SkillType;


}
