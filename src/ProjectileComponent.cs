/*
 * Drives a flying attack object: Initialize snapshots the owner's combat attributes and the frame
 * data parsed from an animation event, Update runs a timed hit window, and each hit tick tests
 * tagged objects against a sector or rectangle and applies damage through message sends. Hits
 * found by _AttackRange or _AttackSingle go through _ExecuteHit, which adds to _iTotalDamage for
 * OnAttack to report to the owner. Hits also slow the center transform's animations and queue a
 * delayed task that restores normal speed. Initialize must run before the first Update, since the
 * timers and range settings all come from _pFrameData.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileComponent : MonoBehaviour 
{
	/// <summary>
	/// Scaled seconds a queued delay task waits before its callback runs; with _fSlowAnimation at
	/// 1, the slowed fly animation returns to full speed 0.2 seconds after the last hit.
	/// </summary>
	private const float m_fMaxDelayTime = 0.2f;
	/// <summary>
	/// Animation speed applied to the center transform while a hit slowdown is pending;
	/// _OnDelayDone puts it back to 1.
	/// </summary>
	private const float m_fDelaySpeed = 0.4f;

	private GameObject _pOwner = null;
	/// <summary>
	/// Private copy that only receives the incoming event's stringParameter; this copy is what
	/// targets receive in OnHitWithFlyItem.
	/// </summary>
	private AnimationEvent _pEvt = new AnimationEvent();
	private CharacterAttribute _pCharAttr = null;

	/// <summary>
	/// Both the origin of range checks (falling back to this transform when unset) and the holder
	/// of the animations whose speed is changed on hit.
	/// </summary>
	public Transform _pCenterTransform;

	private bool _bSkill = false;
	private bool _bPC = false;
	private int _iTotalDamage = 0;

	/// <summary>
	/// Multiplies deltaTime for the hit window and the delay tasks, but not for the interval
	/// between repeated hits.
	/// </summary>
	private float _fSlowAnimation = 1.0f;

	private float _fTimer = 0.0f;
	/// <summary>
	/// Unscaled seconds since the last hit tick while inside the window between FP1 and FP3.
	/// </summary>
	private float _fHitTimer = 0.0f;
	private BscFrameData _pFrameData = new BscFrameData();

	private TELRIRELMainController		_pMainController = null;
	public void Awake()
	{
		// The controller is used only to load the hint mark asset.
		_pMainController = GetComponent<TELRIRELMainController>();
	}
	
	public void Initialize(GameObject owner, AnimationEvent evt, float speed, bool is_skill)
	{
		_pOwner = owner;
		_pEvt.stringParameter = evt.stringParameter;
		_fSlowAnimation = speed;
		_bSkill = is_skill;

		if (_pOwner)
		{
			CharacterAttribute o_attr = _pOwner.GetComponent<CharacterAttribute>();
			if (o_attr)
			{
				// The copied attributes live on the projectile itself, so _ExecuteHit computes
				// damage from these values rather than reading the owner at hit time.
				_pCharAttr = gameObject.AddComponent<CharacterAttribute>();
				_pCharAttr._iCamp = o_attr._iCamp;

				_pCharAttr._fAtkRate = o_attr._fAtkRate;
				_pCharAttr._fAtkRandRate = o_attr._fAtkRandRate;

				_pCharAttr._pSkills.Clear();
				_pCharAttr._pSkills.AddRange(o_attr._pSkills.ToArray());

				_pCharAttr._pSkills1.Clear();
				_pCharAttr._pSkills1.AddRange(o_attr._pSkills1.ToArray());
				
				_pCharAttr.Atk = o_attr.Atk;
				_pCharAttr.Int = o_attr.Int;
				_pCharAttr.charType = o_attr.charType;
				_pCharAttr._bBoss = o_attr._bBoss;

				// Player or friend owners make the projectile target the "enemy" and "sobj" tags;
				// any other owner targets "player".
				_bPC = o_attr.IsPC || o_attr.IsFriend;
			}
		}

		// FP1 and FP3 bound the hit window, FP2 is the repeat interval, IP1 picks the shape and
		// IP6 the hit mode.
		_pFrameData.Deserialize(evt.stringParameter);
		// Seeding with FP2 makes the first Update inside the window exceed FP2 and attack
		// immediately, then again every FP2 seconds.
		_fHitTimer = _pFrameData.FP2;
	}

	void OnDestroy()
	{
		_pOwner = null;
		_pEvt = null;
		_pFrameData = null;
		m_DelayTasks.Clear();
		MRelease.ClearAllObjectPoint(this);
	}

	void Start()
	{
	}

	void Update()
	{
		// Example: with _fSlowAnimation 0.5, FP1 0.2 and FP3 1.0, hits can occur between 0.4 and
		// 2.0 real seconds after spawn.
		_fTimer += (Time.deltaTime * _fSlowAnimation);

		if (_fTimer > _pFrameData.FP1 && _fTimer < _pFrameData.FP3)
		{
			_fHitTimer += Time.deltaTime;

			if (_fHitTimer > _pFrameData.FP2)
			{
				// Subtracting rather than zeroing keeps the overshoot: with FP2 0.5, a tick
				// landing at 0.52 leaves 0.02 toward the next hit.
				_fHitTimer -= _pFrameData.FP2;
				OnAttack();
			}
		}

		// Each task ages by scaled time; when it reaches m_fMaxDelayTime its callback fires and it
		// is removed, with i stepped back so the task that shifts into that index is not skipped.
		for (int i=0; i<m_DelayTasks.Count; i++)
		{
			m_DelayTasks[i].DelayTime += (Time.deltaTime * _fSlowAnimation);
			if (m_DelayTasks[i].DelayTime >= m_fMaxDelayTime && m_DelayTasks[i].DelayCallBack != null)
			{
				m_DelayTasks[i].DelayCallBack();
				m_DelayTasks.RemoveAt(i);
				i--;
			}
		}
	}

	void OnAttack()
	{
		// IP6 0 hits only the nearest in-range target, 2 hits every in-range target and keeps
		// flying, and any other value hits every in-range target and then destroys the projectile
		// if something was hit.
		bool attack_single			= _pFrameData.IP6 == 0;
		bool attack_passed			= _pFrameData.IP6 == 2;

		int total_hit_targets = 0;

		// prepare rect range
		float rect_up					= 0.0f;
		float rect_down					= 0.0f;
		// FP4 fills the slot _CheckInRange reads for the chosen shape: fp4 (sector angle) for type
		// 10 and fp3 (rectangle width) for type 11; the other slot stays 0, which for a sector
		// means the arc starts at angle 0.
		if (_pFrameData.IP1 == 10)	{ rect_down = _pFrameData.FP4; }
		else if (_pFrameData.IP1 == 11) { rect_up = _pFrameData.FP4; }

		// Reset per tick; _ExecuteHit adds each target's damage here and the sum is reported once
		// below.
		_iTotalDamage = 0;
		if (!attack_single)
		{
			if (_bPC)
			{
				total_hit_targets += _AttackRange("enemy", true, _pFrameData.IP1, 0.0f, 0.0f, rect_up, rect_down, _pFrameData.FP5);
				total_hit_targets += _AttackRange("sobj", false, _pFrameData.IP1, 0.0f, 0.0f, rect_up, rect_down, _pFrameData.FP5);
			}
			else
			{
				total_hit_targets += _AttackRange("player", true, _pFrameData.IP1, 0.0f, 0.0f, rect_up, rect_down, _pFrameData.FP5);
			}
		}
		else
		{
			GameObject hit_target = null;
			Vector3 hit_target_pos = Vector3.zero;
			if (_bPC)
			{
				// Both searches share hit_target and hit_target_pos, so the "sobj" pass only
				// replaces the enemy chosen first when its point is nearer; a single _ExecuteHit
				// then runs on the winner.
				_AttackSingle("enemy", true, ref hit_target, ref hit_target_pos, _pFrameData.IP1, 0.0f, 0.0f, rect_up, rect_down, _pFrameData.FP5);
				_AttackSingle("sobj", false, ref hit_target, ref hit_target_pos, _pFrameData.IP1, 0.0f, 0.0f, rect_up, rect_down, _pFrameData.FP5);
			}
			else
			{
				_AttackSingle("player", true, ref hit_target, ref hit_target_pos, _pFrameData.IP1, 0.0f, 0.0f, rect_up, rect_down, _pFrameData.FP5);
			}

			if (hit_target && _ExecuteHit(hit_target, _pEvt, _pFrameData))
			{
				total_hit_targets = 1;
			}
		}

		if (total_hit_targets > 0)
		{
			// The owner may be destroyed while the projectile flies; its messages are then skipped.
			if (_pOwner)
				_pOwner.SendMessage("OnHitTarget", _pFrameData, SendMessageOptions.DontRequireReceiver);

			// Combo and SP messages carry the number of targets hit this tick and are only sent
			// for player or friend owners.
			if (_bPC && _pOwner)
			{
				if (_pFrameData.IP2 == 1 || _pFrameData.IP2 == 2)
				{
					_pOwner.SendMessage("OnCombo", total_hit_targets, SendMessageOptions.DontRequireReceiver);
				}
				_pOwner.SendMessage("OnAddSP", total_hit_targets, SendMessageOptions.DontRequireReceiver);
			}

			if (!attack_passed)
			{
				// Unity destroys the object at the end of the frame, so the damage report below
				// still runs.
				Destroy(gameObject);
			}
		}

		if (_iTotalDamage > 0 && _pOwner)
		{
			_pOwner.SendMessage("OnAtkDamage", _iTotalDamage, SendMessageOptions.DontRequireReceiver);
		}
	}

	private int _AttackRange(string tag, bool have_animation, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		int hit_count = 0;
		// The tag lookup runs on every hit tick; targets whose CharAnimation reports Invincible
		// are skipped, and animated targets are tested at their APControl point instead of their
		// root.
		GameObject[] enemies = GameObject.FindGameObjectsWithTag(tag);
		foreach (GameObject e in enemies)
		{
			Vector3 hit_target_pos = e.transform.position;
			if (have_animation)
			{
				CharAnimation aa = e.GetComponent<CharAnimation>();
				if (aa)
				{
					if (aa.Invincible)
						continue;
					hit_target_pos = aa.APControl.position;
				}
			}

			if (this._CheckInRange(hit_target_pos, ip1, fp1, fp2, fp3, fp4, fp5) == false)
				continue;

			if (this._ExecuteHit(e, _pEvt, _pFrameData) == true)
			{
				// Clearing before adding keeps at most one pending restore, so each new hit
				// restarts the 0.2-second slowdown instead of stacking callbacks.
				m_DelayTasks.Clear();
				DelayTask dTask = new DelayTask();
				dTask.DelayCallBack = _OnDelayDone;
				m_DelayTasks.Add(dTask);

				_SetFlySpeed(m_fDelaySpeed);

				hit_count++;
			}
		}
		return hit_count;
	}

	/// <summary>
	/// Returns 1 if any in-range target was found, else 0, and leaves the nearest in-range
	/// candidate in hit_target; damage is applied later by OnAttack.
	/// </summary>
	private int _AttackSingle(string tag, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		int hit_count = 0;
		GameObject[] enemies = GameObject.FindGameObjectsWithTag(tag);
		foreach (GameObject e in enemies)
		{
			Vector3 target_pos = e.transform.position;
			if (have_animation)
			{
				CharAnimation aa = e.GetComponent<CharAnimation>();
				if (aa)
				{
					if (aa.Invincible)
						continue;
					target_pos = aa.APControl.position;
				}
			}
			else
			{
				// Objects without animation are measured at the point of their BoxCollider bounds
				// closest to the projectile, so a large object counts as in range when its surface
				// is.
				BoxCollider bc = e.GetComponent<BoxCollider>();
				if (bc)
				{
					target_pos = bc.ClosestPointOnBounds(transform.position);
				}
			}

			if (this._CheckInRange(target_pos, ip1, fp1, fp2, fp3, fp4, fp5) == false)
				continue;

			hit_count = 1;
			// Nearness is compared by squared distance from the projectile to each candidate's
			// test point, which orders the same as distance without a square root.
			if (hit_target == null)
			{
				hit_target = e;
				hit_target_pos = target_pos;
			}
			else if ((target_pos - transform.position).sqrMagnitude < (hit_target_pos - transform.position).sqrMagnitude)
			{
				hit_target = e;
				hit_target_pos = target_pos;
			}

			// The slowdown starts as soon as an in-range candidate is found, ahead of the hit
			// applied later in OnAttack.
			m_DelayTasks.Clear();
			DelayTask dTask = new DelayTask();
			dTask.DelayCallBack = _OnDelayDone;
			m_DelayTasks.Add(dTask);

			_SetFlySpeed(m_fDelaySpeed);
		}
		return hit_count;
	}

	private bool _ExecuteHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
	{
		// Returns false without side effects when the target is gone, has no CharacterAttribute,
		// or has HP 0; true means damage was sent and added to _iTotalDamage.
		if (target == null) { return false; }

		CharacterAttribute attr = _pCharAttr;
		CharacterAttribute target_attr = target.GetComponent<CharacterAttribute>();
		if (target_attr == null) { return false; }
		if (target_attr.HP == 0) { return false; }

		// IP5 is a percentage: 150 gives a factor of 1.5 passed to the damage formula.
		float _factor = frame_data.IP5 * 0.01f;
		CDamageInfo di = FightingFormula.ComputerDamage(attr, target_attr, _factor, _bSkill, Game.SkillType.None);
		int rand_damage = di.m_iValue;
		CHurtInfo ht = FightingFormula.ComputerHurtPose(attr, target_attr, frame_data);
		ht.m_AttackerPos = transform.position;
		if (ht.m_HurtState == CHurtInfo.HurtState.HITFLY)
		{
			ht.m_AttackerPos = transform.position;
		}

		// A block reaction with the "def02" sound only happens when damage is 1 or less against a
		// target that is neither PC nor friend, the hurt state is HITBACK and IP4 is at least 0;
		// every other case plays the normal hit reaction with sound SP3.
		if (rand_damage > 1 || target_attr.IsPC || target_attr.IsFriend )
		{
			target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			if (ht.m_HurtState == CHurtInfo.HurtState.HITBACK)
			{
				if (frame_data.IP4 >= 0)
				{
					target.SendMessage("OnBlockWithEvent", SendMessageOptions.DontRequireReceiver);
					target.SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
					target.SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
			}
		}
		// The hurt pose is withheld only when a non-PC, non-boss attacker knocks back a heavy
		// target; damage is applied in every case.
		if (attr.IsPC || attr._bBoss >= 1 || target_attr.IsHeavy == false || ht.m_HurtState != CHurtInfo.HurtState.HITBACK)
		{
			target.SendMessage("OnHurtWithEvent", ht, SendMessageOptions.DontRequireReceiver);
		}
		
		target.SendMessage("OnApplyDamage", di, SendMessageOptions.DontRequireReceiver);
		
		// Only non-skill projectiles let the owner add extra damage per target.
		if (_bSkill == false && _pOwner)
		{
			_pOwner.SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
		}

		_iTotalDamage += rand_damage;
		return true;
	}

	private bool _CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		// In both shapes the geometry uses this object's transform.forward and transform.right,
		// even when the origin comes from _pCenterTransform.
		Transform root = _pCenterTransform;
		if (root == null) { root = transform; }
		
		// When hints are on, a mark is placed at every tested position, hit or not, and removed
		// after 5 seconds.
		if (_bAtkHint && HintAtkMark)
		{
			GameObject mark = (GameObject)Instantiate(HintAtkMark);
			mark.transform.position = positionTarget;
			Destroy(mark, 5.0f);
		}

		if (type == 10)
		{
			float fp1_fovRadius = fp1;
			float fp2_XZOffset = fp2;
			float fp4_FovDegree = fp4;
			float fp5_dmgRate = fp5;
				
			// A 0 or 360 width becomes 180 before halving, so the default arc spans 90 degrees;
			// with fp3 0 from OnAttack that is the quarter from straight ahead round to the right.
			if (fp4_FovDegree == 0.0f || fp4_FovDegree == 360.0f)
				fp4_FovDegree = 180.0f;
				
			fp4_FovDegree = fp4_FovDegree * 0.5f;
				
			Vector3 center_pos = root.position;
			center_pos = center_pos + transform.forward*fp1_fovRadius + transform.right*fp2_XZOffset;

			if (_bAtkHint)
			{
				GameObject obj_AtkCircle = GameObject.FindGameObjectWithTag("AtkCircle");
				if (obj_AtkCircle)
				{
					obj_AtkCircle.transform.position = center_pos;
					obj_AtkCircle.transform.localScale = _vAtkHintScale * fp5_dmgRate;
				}
				
				GameObject obj_AtkMarkPC = GameObject.FindGameObjectWithTag("AtkMarkPC");
				if (obj_AtkMarkPC)
				{
					obj_AtkMarkPC.transform.position = center_pos+transform.forward*0.15f;
					obj_AtkMarkPC.transform.forward = transform.forward;
				}
				
				GameObject obj_AtkMarkPC2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
				if (obj_AtkMarkPC2)
				{
					obj_AtkMarkPC2.transform.position = center_pos;
					obj_AtkMarkPC2.transform.forward = transform.forward;
				}
			}
				
			Vector3 dir = positionTarget - center_pos;
			// fp5 is the sector radius: a target 3 units from the center with fp5 2.5 is rejected
			// before any angle test.
			if (dir.magnitude < fp5_dmgRate)
			{
				Vector3 dir_normalized = dir.normalized;
				// The angle from forward is 0 to 180; targets nearer the left vector are mapped to
				// 360 minus that, so angles run clockwise from forward seen from above: 30 degrees
				// right gives 30, 30 degrees left gives 330.
				float angle = Mathf.Acos(Vector3.Dot(dir_normalized, transform.forward)) * Mathf.Rad2Deg;
				Vector3 left_vector = transform.right * -1.0f;
				float angle_from_left = Mathf.Acos(Vector3.Dot(dir_normalized, left_vector)) * Mathf.Rad2Deg;
				float angle_from_right = Mathf.Acos(Vector3.Dot(dir_normalized, transform.right)) * Mathf.Rad2Deg;

				// Acos returns NaN when float error pushes the dot product just past 1, as for a
				// nearly straight-ahead target, so NaN is treated as 0 degrees.
				if (float.IsNaN(angle))
				{
					angle = 0.0f;
				}

				if (angle_from_left < angle_from_right)
				{
					angle = 360.0f - angle;
				}

				// An arc that passes 360 wraps round: with start 300 and width 90 it accepts
				// angles from 300 up and from 0 to 30.
				if (fp3+fp4 <= 360.0f)
				{
					if (angle >= fp3 && angle <= fp3 + fp4)
						return true;
				}
				else if (angle >= fp3 || angle <= fp4 - (360.0f - fp3))
				{
					return true;
				}
			}
		}
		else if (type == 11)
		{
			float fp1_centerLengthZ = fp1;
			float fp2_centerLengthX = fp2;
			float fp3_rectWidth = fp3;
			float fp5_rectLength = fp5;
			float utmost_length = fp5_rectLength;
				
			// Zero width falls back to 0.3, so targets must lie within 0.15 to either side of the
			// center line.
			if (fp3_rectWidth == 0)
			{
				fp3_rectWidth = 0.3f;
			}
				
			Vector3 center_pos = root.position + transform.forward * fp1_centerLengthZ + transform.right * fp2_centerLengthX;

			if (_bAtkHint)
			{
				GameObject obj_AtkRect = GameObject.FindGameObjectWithTag("AtkRect");
				if (obj_AtkRect)
				{
					obj_AtkRect.transform.position = center_pos + transform.forward * utmost_length * 0.5f;
					obj_AtkRect.transform.localScale = new Vector3(_vAtkHintScale.x*fp3_rectWidth*0.5f, _vAtkHintScale.y*utmost_length*0.5f, _vAtkHintScale.z*utmost_length*0.5f);
					obj_AtkRect.transform.forward = transform.forward;
				} 

				GameObject obj_AtkMarkPC = GameObject.FindGameObjectWithTag("AtkMarkPC");
				if (obj_AtkMarkPC)
				{
					obj_AtkMarkPC.transform.position = center_pos+transform.forward*0.15f;
					obj_AtkMarkPC.transform.forward = transform.forward;
				}
				
				GameObject obj_AtkMarkPC2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
				if (obj_AtkMarkPC2)
				{
					obj_AtkMarkPC2.transform.position = center_pos;
					obj_AtkMarkPC2.transform.forward = transform.forward;
				}
			}
				
			Vector3 dir = positionTarget - center_pos;
				
			// The projections give unsigned distances along and across the facing; targets behind
			// the center are kept out by the cosTheta test below.
			Vector3 projection_z = Vector3.Project(dir, transform.forward);
			float length_z = projection_z.magnitude;
			Vector3 projection_x = Vector3.Project(dir, transform.right);
			float length_x = projection_x.magnitude;

			Vector2 directionVector_Transform = new Vector2(transform.forward.x, transform.forward.z);
			Vector2 directionVector_TargetCenter = new Vector2(dir.x, dir.z);
			// cosTheta is not normalized; only its sign is used, positive meaning the target lies
			// ahead of the center on the XZ plane.
			float cosTheta = Vector2.Dot(directionVector_Transform ,directionVector_TargetCenter);

			if (length_x < fp3_rectWidth*0.5f && length_z < utmost_length)
			{
				if (cosTheta > 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	#region Speed Control
		
	/// <summary>
	/// One pending callback plus the scaled time it has waited, advanced in Update.
	/// </summary>
	class DelayTask
	{
		public float DelayTime;
		public FnDelayCallBack DelayCallBack;
	}
	public delegate void FnDelayCallBack();
	List<DelayTask> m_DelayTasks = new List<DelayTask>();

	private void _OnDelayDone()
	{
		_SetFlySpeed(1.0f);
	}

	/// <summary>
	/// Changes every AnimationState on _pCenterTransform; does nothing when it has no legacy
	/// Animation component.
	/// </summary>
	private void _SetFlySpeed(float speed)
	{
		if (_pCenterTransform != null && _pCenterTransform.animation != null)
		{
			foreach (AnimationState action_state in _pCenterTransform.animation)
			{
				action_state.speed = speed;
			}
		}
	}

	#endregion
	
	/// <summary>
	/// Enables the hint marks and shape markers updated inside _CheckInRange.
	/// </summary>
	public bool			_bAtkHint					= false;
	private GameObject	_hintAtkMarkPrefab			= null;
	/// <summary>
	/// Multiplied by the radius or rectangle size when scaling the hint objects.
	/// </summary>
	private Vector3		_vAtkHintScale				= new Vector3(20.0f,20.0f,20.0f);
	/// <summary>
	/// Loads the "AtkMark" asset through the main controller on first use and caches it; while the
	/// cache is null, every access tries the load again.
	/// </summary>
	private GameObject HintAtkMark
	{
		get
		{
			if (_hintAtkMarkPrefab == null)
			{
				_hintAtkMarkPrefab = _pMainController.AssetModelObj.GetAsset("AtkMark") as GameObject;
			}
			return _hintAtkMarkPrefab;
		}
	}
}
