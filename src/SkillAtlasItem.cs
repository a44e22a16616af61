using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Skill atlas item.
/// 全圖鑑物件
/// </summary>
public class SkillAtlasItem : MonoBehaviour 
{
	/// <summary>
	/// The skill icon.
	/// 技能Icon
	/// </summary>
	public UITexture SkillIcon;

	/// <summary>
	/// The skill frame.
	/// 技能Frame
	/// </summary>
	public UISprite SkillFrame;

	/// <summary>
	/// The name of the skill.
	/// 技能名稱
	/// </summary>
	public UILabel SkillName;

	/// <summary>
	/// The skill info.
	/// 技能介紹
	/// </summary>
	public UILabel SkillInfo;
	
	/// <summary>
	/// The type of the skill.獲得方法(水、火、風、土)
	/// 技能類型
	/// </summary>
	public UILabel SkillType;
}
