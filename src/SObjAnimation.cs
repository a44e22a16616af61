/*
 * Drives a destructible scene object's animation, hit feedback, drops and death. Init resolves
 * clip names from a motion id. Animation events and SendMessage callbacks then feed the hit, hurt
 * and death handlers, all of which are gated by the shared _bDead flag. Death takes one of two
 * paths. An object with a PhysicObject shatters into fragments, and large fragments become
 * path-finder obstacles. Otherwise the object plays its dead clip, disables its colliders and is
 * destroyed after fDeadTime. Recovery clears _bDead, restores the object and refills its HP.
 */
using Game;
using UnityEngine;

public class SObjAnimation : AnimationHandler
{
	private bool _bDead;

	private string anim_wait = string.Empty;

	private string anim_dead = string.Empty;

	private string anim_dead_wait = string.Empty;

	private string anim_hit = string.Empty;

	private string _sAction = string.Empty;

	public float animationDummyAttribute;

	private RenderController _pRenderController;

	private int _iMotionID;

	public PathFinder _pPathFinder;

	/// <summary>
	/// Seconds before the object is destroyed after a non-physics death; a value of 1000 or more
	/// keeps the object in the scene.
	/// </summary>
	public float fDeadTime = 2f;

	/// <summary>
	/// Raised only from OnDead, and only when running as the network server.
	/// </summary>
	public static event System.Action<UnityEngine.GameObject, CDamageInfo> onSceneObjDead;

	public override bool IsPC()
	{
		return false;
	}

	public bool IsDead
	{
		get
		{
			return _bDead;
		}
	}

	private void Start()
	{
		if (GetComponent<PhysicObject>() == null)
		{
			gameObject.AddComponent<PhysicObject>();
		}
		// The RenderController is added only on capable devices, so _pRenderController can stay
		// null and every use of it must be checked.
		if (!Game.GameApp.lowEnd && Game.GameApp.lowEndMode < 2)
		{
			RenderController.CombineMaterials(gameObject);
			_pRenderController = gameObject.AddComponent<RenderController>();
		}
		// Animation keeps running while the object is not visible.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	/// <summary>
	/// Must be called before any hurt or death, because those handlers skip playback when their
	/// clip name is empty. Take ids 5 and 8 are also passed to PlayAnimationEvent for the matching
	/// event clip.
	/// </summary>
	public void Init(int motion_id)
	{
		_iMotionID = motion_id;
		anim_wait = GetAnimationName(1, motion_id);
		anim_dead = GetAnimationName(5, motion_id);
		anim_dead_wait = GetAnimationName(6, motion_id);
		anim_hit = GetAnimationName(8, motion_id);
	}

	protected override void OnEventHitSound(string name)
	{
		GameSoundManager.Instance.PlaySE(name);
	}

	private void OnEventAttackPoint(AnimationEvent evt)
	{
		// Forwards the attack event to sibling components; DontRequireReceiver avoids an error
		// when none handles it.
		SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackLockMove()
	{
		SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackUnLockMove()
	{
		SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackLockFace()
	{
		SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackUnLockFace()
	{
		SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackNext()
	{
	}

	private void OnEventAttackEnd()
	{
	}

	private void OnHitTarget(BscFrameData frame_data)
	{
		if (!_bDead)
		{
		}
	}

	private void OnHitWithEvent(AnimationEvent evt)
	{
		if (_bDead)
		{
			return;
		}
		UnityEngine.Color color = default(UnityEngine.Color);
		BscFrameData bscFrameData = new BscFrameData();
		bscFrameData.Deserialize(evt.stringParameter);
		// SP5 is read as "r;g;b" in 0–255. For example, "255;128;0" gives (1, 0.502, 0) with alpha
		// 1. Any other part count leaves the default colour, whose alpha of 0 selects white below.
		string[] rgbParts = bscFrameData.SP5.Split(';');
		if (rgbParts.Length == 3)
		{
			color = new UnityEngine.Color(int.Parse(rgbParts[0]) / 255f, int.Parse(rgbParts[1]) / 255f, int.Parse(rgbParts[2]) / 255f);
		}
		if (color.a == 0f)
		{
			color = UnityEngine.Color.white;
		}
		if ((bool)_pRenderController)
		{
			_pRenderController.OnHurt(color);
		}
		OnEventHitSFX(evt);
	}

	private void OnHitWithTrap()
	{
		if (!_bDead)
		{
			OnEventHitSFX("hit_blade_s");
		}
	}

	private void OnBlockWithEvent()
	{
		if (!_bDead)
		{
			OnEventHitSFX("hit_blade_s");
		}
	}

	public void ShowDropBattleItem(TELRIRELMainController mainController, BattleItem battleItem)
	{
		Object asset = assetModel.GetAsset("Treasure/" + battleItem.m_sModelName);
		GameObject drop = ((!(asset == null)) ? ((GameObject)Object.Instantiate(asset)) : null);
		// Checked before drop is used, because drop is null when the asset is missing.
		if (asset == null)
		{
			Debug.Log("Food:" + battleItem.m_sModelName + " doesn't esixt.");
			return;
		}
		SmoothFollow cameraFollow = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow>();
		FoodController foodController = drop.AddComponent<FoodController>();
		// The player transform is taken from the main camera's SmoothFollow target, or null when
		// that component is absent.
		foodController.m_PlayerTrans = ((cameraFollow == null) ? null : cameraFollow.Target);
		foodController.m_MainController = mainController;
		foodController.m_BattleItem = battleItem;
		Vector3 position = base.transform.position;
		position.y += 0.2f;
		drop.transform.position = position;
		Rigidbody body = drop.GetComponent<Rigidbody>();
		Vector3 flatPosition = new Vector3(position.x, 0f, position.z);
		// The impulse is mostly an upward push of 150, plus a small push of 0 to 0.15 along the
		// object's horizontal direction from the world origin.
		body.AddForce(flatPosition.normalized * Random.Range(0f, 0.15f) + Vector3.up * 150f);
	}

	public void ShowDropMoney(TELRIRELMainController mainController, int iMoney, Vector2 vPos)
	{
		if (iMoney <= 0)
		{
			return;
		}
		TreasureManager treasureManager = GetComponent<TreasureManager>();
		treasureManager = ((!treasureManager) ? base.gameObject.AddComponent<TreasureManager>() : treasureManager);
		// Coins are only visual and capped at ten: 3 money shows 3 coins, 250 shows 10. The full
		// amount is reported by ShowGainMoney after two seconds.
		treasureManager.m_iMaxNum = Mathf.Min(iMoney, 10);
		treasureManager.m_fInterval = 0.01f;
		// Clearing first makes repeat calls emit only the mcoin01 prefab instead of a growing
		// list.
		treasureManager.m_TreasureObj.Clear();
		treasureManager.m_TreasureObj.Add(assetModel.GetAsset("Treasure/mcoin01") as GameObject);
		SendMessage("EmitTreasure", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(ShowGainMoney(mainController, iMoney));
	}

	private System.Collections.IEnumerator ShowGainMoney(TELRIRELMainController mainController, int money)
	{
		yield return new WaitForSeconds(2f);
		mainController.HUDPlayerReward.ShowMessage(2, money, 0, Vector2.zero, 0);
	}

	private void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		if (_bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
		{
			return;
		}
		if (!string.IsNullOrEmpty(anim_hit))
		{
			// Stopping and then playing with StopAll restarts the hit clip from its start even
			// when it is already playing.
			base.animation.Stop();
			base.animation[anim_hit].wrapMode = WrapMode.Once;
			base.animation.Play(anim_hit, PlayMode.StopAll);
			PlayAnimationEvent(8);
		}
	}

	private void OnHurtAirWithEvent(CHurtInfo hurt_info)
	{
		OnHurtWithEvent(hurt_info);
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	private void Recovery()
	{
		// Reverses OnDead: it re-enables the colliders, physics and animation, clears _bDead and
		// sets HP back to MaxHP.
		Collider[] colliders = base.transform.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			collider.enabled = true;
		}
		GetComponent<PhysicObject>().Recover();
		base.animation.enabled = true;
		_bDead = false;
		GetComponent<CharacterAttribute>().HP = GetComponent<CharacterAttribute>().MaxHP;
	}

	private void Sleep()
	{
		GetComponent<PhysicObject>().Sleep();
	}

	private void OnDead(CDamageInfo damageInfo)
	{
		// The server raises the event and continues. A client continues only for damage that
		// arrived over the network. With no connection, neither branch applies and the death
		// proceeds.
		if (UnityEngine.Network.isServer && SObjAnimation.onSceneObjDead != null)
		{
			SObjAnimation.onSceneObjDead(base.gameObject, damageInfo);
		}
		else if (UnityEngine.Network.isClient && !damageInfo.fromNetwork)
		{
			return;
		}

		PhysicObject physicObject = GetComponent<PhysicObject>();
		if ((bool)physicObject)
		{
			// Only enabled colliders are removed from the path finder, so a collider is never
			// removed twice.
			Collider[] colliders = GetComponentsInChildren<Collider>();
			foreach (Collider collider in colliders)
			{
				if (!collider.enabled)
				{
					continue;
				}
				if (_pPathFinder != null)
				{
					_pPathFinder.RemoveObstacle(collider.gameObject);
				}
				collider.enabled = false;
			}
			// The direction from the killer to this object is passed to Destruct.
			Vector3 awayFromKiller = base.transform.position - damageInfo.killerPosition;
			GetComponent<PhysicObject>().Destruct(awayFromKiller);
			PhysicFragment[] fragments = GetComponentsInChildren<PhysicFragment>();
			for (int j = 0; j < fragments.Length; j++)
			{
				// Only large fragments move to the Default layer and register their colliders as
				// obstacles.
				if (!fragments[j].m_IsLargeFragment)
				{
					continue;
				}
				fragments[j].gameObject.layer = LayerMask.NameToLayer("Default");
				if ((bool)_pPathFinder)
				{
					for (int k = 0; k < fragments[j].Colliders.Length; k++)
					{
						_pPathFinder.AddObstacle(fragments[j].Colliders[k].gameObject);
					}
				}
			}
			base.animation.enabled = false;
			_bDead = true;
			// This path returns without destroying the object; physics is put to sleep after 3.5
			// seconds.
			Invoke("Sleep", 3.5f);
			if (!GameSettings.LowMemoryMode)
			{
				GameSoundManager.Instance.PlaySE("Sound/SE/SE_gold");
			}
			return;
		}
		_bDead = true;
		if (!string.IsNullOrEmpty(anim_dead))
		{
			// ClampForever holds the last frame of the dead clip.
			base.animation[anim_dead].wrapMode = WrapMode.ClampForever;
			base.animation.Play(anim_dead, PlayMode.StopAll);
			PlayAnimationEvent(5);
			_sAction = anim_dead;
		}
		// Stops and clears the looping particles under the child "box_loop_07" so they disappear
		// on death.
		Transform loopEffect = base.transform.FindChild("box_loop_07");
		if (loopEffect != null)
		{
			ParticleSystem[] particleSystems = loopEffect.gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in particleSystems)
			{
				particleSystem.Stop();
				particleSystem.Clear();
			}
		}
		if (_pPathFinder != null)
		{
			_pPathFinder.RemoveObstacle(base.gameObject);
		}
		Collider[] childColliders = base.transform.GetComponentsInChildren<Collider>();
		foreach (Collider collider in childColliders)
		{
			collider.enabled = false;
		}
		if (fDeadTime < 1000f)
		{
			Object.Destroy(base.gameObject, fDeadTime);
		}
	}

	private void PlayAnimationEvent(int take_id)
	{
		string animationEventName = GetAnimationEventName(take_id, _iMotionID);
		if (!string.IsNullOrEmpty(animationEventName))
		{
			animationEventName += "_event";
			// The event clip plays on layer 1, so it runs over the layer-0 hit or dead clip
			// without stopping it.
			base.animation[animationEventName].wrapMode = WrapMode.Once;
			base.animation[animationEventName].layer = 1;
			base.animation.Play(animationEventName);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (_bDead)
		{
			return;
		}
		CDamageInfo damageInfo = new CDamageInfo();
		// The damage is set to the largest int value.
		damageInfo.m_iValue = int.MaxValue;
		damageInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
		foreach (ContactPoint contact in collision)
		{
			// Only a contact with a Ragdoll-layer body heavier than 1 sends damage, and break
			// sends it at most once per collision.
			if (contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Ragdoll") && contact.otherCollider.rigidbody.mass > 1f)
			{
				base.gameObject.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
				break;
			}
		}
	}
}
