using UnityEngine;
using Game;

/// <summary>
/// One timed skill effect held by an Influence, e.g. Guts. parameter[0] is how long it lasts in
/// milliseconds (0: until used up), parameter[1] how many more times Guts may hold the owner at
/// 1 HP (0 counts as once). Update runs on the owner's animation speed, so slowed characters keep
/// it longer.
/// </summary>
public class InfluenceSkillUnit
{
	private Influence				_pOwner;
	private SkillLvInfo.Function	_pSkill;
	private float					_fElapsed;
	private float					_fDuration;
	private int						_iGutsLeft;

	public void Init( Influence owner, SkillLvInfo.Function skill )
	{
		_pOwner		= owner;
		_pSkill		= skill;
		_fElapsed	= 0f;
		_fDuration	= (skill.parameter != null && skill.parameter.Length > 0) ? skill.parameter[0] * 0.001f : 0f;
		_iGutsLeft	= (skill.parameter != null && skill.parameter.Length > 1 && skill.parameter[1] > 0) ? skill.parameter[1] : 1;
	}

	public void Update( float speed )
	{
		_fElapsed += Time.deltaTime * speed;
	}

	public bool IsCompleted()
	{
		if( _pOwner == null )
			return true;
		if( IsGuts() && _iGutsLeft <= 0 )
			return true;
		return _fDuration > 0f && _fElapsed >= _fDuration;
	}

	public bool IsGuts()
	{
		return _pSkill != null && (SkillFunc)_pSkill.id == SkillFunc.Guts;
	}

	/// <summary>
	/// The owner has taken a killing blow: true while this Guts may still hold it at 1 HP, using
	/// up one of its holds.
	/// </summary>
	public bool OnGutsState()
	{
		if( !IsGuts() || IsCompleted() )
			return false;

		--_iGutsLeft;
		return true;
	}

	/// <summary>
	/// Called once when the unit is dropped; Guts leaves nothing on the owner to undo.
	/// </summary>
	public void Remove()
	{
		_pOwner = null;
		_pSkill = null;
	}
}
