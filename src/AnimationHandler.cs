/*
 * Turns animation events on a character into effects, sounds and camera shakes. Each event
 * callback deserializes its string parameter into a BscFrameData and acts on its fields.
 * CreateMySFX instantiates effects from the asset model, and _SetSFXPosition and _SetSFXSpeed then
 * time, place and speed them up. Subclasses override the virtual position, attach-point, IsPC and
 * speed hooks. They call InitSoul and InitSound to turn on soul tracking and per-channel sound,
 * and InitCameraShake to load the shake setting. Soul effects from PlaySoulSFX drift toward the
 * character on each UpdateSoul call until they reach it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationHandler : MonoBehaviour
{
	public enum AnimeID
	{
		NONE = 0,
		WAIT,
		MOVE,
		IN,
		OUT,
		DEAD,
		DEAD_WAIT,
		DEAD_REVIVE,
		HIT,
		HIT_AIR_01,
		HIT_AIR_02,
		HIT_AIR_03,
		HIT_AIR_04,
		HIT_AIR_05,
		HIT_SOUND,
		HIT_QUAKE,
		DODGE,
		WAIT_RIDER,
		MOVE_RIDER,
		DEAD_RIDER,
		DEAD_WAIT_RIDER,
		ATTACK_RIDER,
		ATTACK_01,
		ATTACK_02,
		ATTACK_03,
		ATTACK_04,
		ATTACK_05,
		ATTACK_CATCH,
		SKILL,
		SKILL_CATCH,
		MUSO,
		MUSO_CATCH,


		EMO = 50,


		CAUGHT_SPEAR_SKILL_04 = 100,
		CAUGHT_PUNCH_ATTACK_05 = 101,
		CAUGHT_PUNCH_SKILL_03 = 102,
		CAUGHT_PUNCH_SKILL_04 = 103,
		CAUGHT_HEAVY_ATTACK_05 = 104,
		WIN = 105,
		SKILL2=106,
		SHIELD=107
	}
	/// <summary>
	/// Null until InitSoul runs, and every soul method returns early while it is null; slots of
	/// destroyed souls are reused before the list grows.
	/// </summary>
	private ArrayList soulList;

	private SmoothFollow _pCameraController;
	private float _fCamShakeIntensity = 2.0f;
	private GameSound[] _pSounds;
	private ABAssetModel _assetModel;

	/// <summary>
	/// Found lazily through the object tagged "main_control" and cached; it stays null while no
	/// such object exists.
	/// </summary>
	public ABAssetModel assetModel
	{
		get
		{
			if (_assetModel == null &&
				GameObject.FindGameObjectWithTag("main_control"))
			{
				_assetModel = GameObject.FindGameObjectWithTag("main_control").GetComponent<TELRIRELMainController>().AssetModelObj;
			}

			return _assetModel;
		}
		set
		{
			_assetModel = value;
		}
	}

	/// <summary>
	/// Cached by CreateMySFX on first use; the SP3 branch of OnEventSFX reads it right after that
	/// call.
	/// </summary>
	private TELRIRELMainController m_pMainController;

	////////////////////////////////////////
	// Public functions.
	void Awake()
	{
	}
	
	void OnDestroy()
	{
		_pCameraController = null;

		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Overridable hooks: the base uses this transform for both position and attach point, returns
	/// false from IsPC and reports speed 1.
	/// </summary>
	protected virtual Vector3 GetCurrentPos()
	{
		return transform.position;
	}

	protected virtual Transform GetAPControl()
	{
		return transform;
	}

	public virtual bool IsPC()
	{
		return false;
	}

	protected virtual float GetAnimaitonSpeed()
	{
		return 1.0f;
	}

	////////////////////////////////////////
	// Protected function.
	protected string GetAnimationName(int take_id, int motion_id)
	{
		// Maps a pose name to a clip name; an empty string comes back when the pose has no entry
		// in mFullDataList.
		string name = CommonData.Instance.PoseTable.GetPoseName(take_id, motion_id);
		if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(name))
		{
			return string.Empty;
		}

		BscFullData fulldata = CommonData.Instance.BscData.mFullDataList[name];

		return fulldata.TakeName;
	}

	protected string GetAnimationEventName(int take_id, int motion_id)
	{
		return CommonData.Instance.PoseTable.GetPoseName(take_id, motion_id);
	}

	/// <summary>
	/// Plays up to three effects, named by SP1, SP2 and SP3. The first two are placed on this
	/// character, with FP1/FP2 as their lifetime, and a non-zero IP1/IP2 parents them to it. The
	/// third is pinned to the HUD camera's HUD_Screen child and gets no destroy timer here.
	/// </summary>
	protected void OnEventSFX(AnimationEvent evt)
	{
		if (!GameSettings.ShowSFX ||	// Ignore sfx.
			GameSettings.LowMemoryMode)	// Ignore sfx.(using low memory.)
		{
			return;
		}

		BscFrameData data = new BscFrameData();

		data.Deserialize(evt.stringParameter);

		if (!string.IsNullOrEmpty(data.SP1))
		{
			GameObject sfx = CreateMySFX(data.SP1);

			_SetSFXPosition(sfx, data.FP1, data.IP1 == 0 ? false : true);
			_SetSFXSpeed(sfx, GetAnimaitonSpeed());
		}

		if (!string.IsNullOrEmpty(data.SP2))
		{
			GameObject sfx = CreateMySFX(data.SP2);

			_SetSFXPosition(sfx, data.FP2, data.IP2 == 0 ? false : true);
			_SetSFXSpeed(sfx, GetAnimaitonSpeed());
		}

		if (!string.IsNullOrEmpty(data.SP3))
		{
			GameObject sfx = CreateMySFX(data.SP3);

			if (sfx != null &&
				m_pMainController.UIHUDCamera != null)
			{
				Transform hud_screen = m_pMainController.UIHUDCamera.transform.FindChild("HUD_Screen");
				if (hud_screen != null)
				{
					sfx.transform.parent = hud_screen;

					sfx.transform.localPosition = Vector3.zero;
				}
			}
		}
	}

	/// <summary>
	/// Unlike the event version, this ignores ShowSFX and LowMemoryMode. lift_time is passed on as
	/// the destroy delay, so 0 means five seconds.
	/// </summary>
	protected void OnEventSFX(string sfx_name, float lift_time = 0f, float speed = 1f)
	{
		if (!string.IsNullOrEmpty(sfx_name))
		{
			GameObject sfx = CreateMySFX(sfx_name);

			_SetSFXPosition(sfx, lift_time, false);
			_SetSFXSpeed(sfx, speed);
		}
	}

	/// <summary>
	/// Pooled effects come from SFXPools and get no destroy timer here. With AttachBonePosition
	/// they snap to a bone of this character; otherwise they go to the attach point, facing this
	/// character's forward.
	/// </summary>
	protected void OnEventHitSFX(AnimationEvent evt)
	{
		if (!GameSettings.ShowSFX ||	// Ignore sfx.
			GameSettings.LowMemoryMode)	// Ignore sfx.(using low memory.)
		{
			return;
		}

		BscFrameData data = new BscFrameData();

		data.Deserialize(evt.stringParameter);

		string name = data.SP1;

		GameObject sfx = SFXPools.Instance.GetSFX(name);
		if (sfx)
		{
			AttachBonePosition abp = sfx.GetComponent<AttachBonePosition>();
			if (abp)
			{
				abp.Target = gameObject;
				abp.Attach();
			}
			else
			{
				sfx.transform.position = GetAPControl().position;
				sfx.transform.forward = this.transform.forward;
			}
		}
	}

	protected void OnEventHitSFX(string sfx_name)
	{
		if (!GameSettings.ShowSFX ||	// Ignore sfx.
			GameSettings.LowMemoryMode)	// Ignore sfx.(using low memory.)
		{
			return;
		}

		GameObject sfx = SFXPools.Instance.GetSFX(sfx_name);
		if (sfx)
		{
			sfx.transform.position = GetAPControl().position;
			sfx.transform.forward = this.transform.forward;
		}
	}

	/// <summary>
	/// Returns null when the asset isn't found, and for the three kf_attack names while no main
	/// controller exists. A found effect and all its descendants, inactive ones included, take this
	/// object's layer.
	/// </summary>
	protected GameObject CreateMySFX(string name)
	{
		if (m_pMainController == null)
		{
			GameObject main_control = GameObject.FindGameObjectWithTag("main_control");
			if (main_control)
			{
				m_pMainController = main_control.GetComponent<TELRIRELMainController>();
			}

			// Not found mainControl.
			if (m_pMainController == null)
			{
				if (name == "kf_attack" ||
					name == "kf_attack_F" ||
					name == "kf_attack_J")
				{
					return null;
				}
			}
		}

		GameObject obj = null;
		Object obj_data = assetModel.GetAsset(name);
		if (obj_data)
		{
			obj = GameObject.Instantiate(obj_data) as GameObject;

			obj.layer = this.gameObject.layer;

			foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = this.gameObject.layer;
			}
		}

		return obj;
	}

	/**
	 * @param destroy_time(s) If the value is 0.0f, then set 5.0s.
	 */
	protected void _SetSFXPosition(GameObject sfx, float destroy_time, bool is_parent = false)
	{
		// Destruction is scheduled before placement, and a time of 0 means five seconds. Effects
		// with AttachBonePosition attach to a bone of this character; others copy this transform's
		// position and forward. Every child particle system is then restarted.
		if (sfx == null)
		{
			return;
		}

		if (destroy_time == 0.0f)
		{
			GameObject.Destroy(sfx, 5.0f);
		}
		else
		{
			GameObject.Destroy(sfx, destroy_time);
		}

		AttachBonePosition abp = sfx.GetComponent<AttachBonePosition>();
		if (abp)
		{
			abp.Target = gameObject;
			abp.Attach();
		}
		else
		{
			sfx.transform.position = transform.position;
			sfx.transform.forward = transform.forward;
			if (is_parent)
			{
				sfx.transform.parent = transform;
			}
		}

		ParticleSystem[] particleList = sfx.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleList.Length; i++)
		{
			particleList[i].Stop();

			particleList[i].Play();
		}
	}

	/**
	 * @param speed Animation speed.
	 */
	protected void _SetSFXSpeed(GameObject sfx, float speed)
	{
		// Sets every AnimationState under the effect to the given speed; a speed of exactly 1 is
		// skipped.
		if (sfx == null ||
			speed == 1.0f)
		{
			return;
		}

		Animation[] anims = sfx.GetComponentsInChildren<Animation>();

		for (int i = 0; i < anims.Length; i++)
		{
			// マルチプレイの時に攻撃につられてやられモーションが遅くなったない為の対策.

			foreach (AnimationState state in anims[i])
			{
				state.speed = speed;
			}
		}
	}

	/**
	 * @param name	SFX name.
	 * @param time	Time to destroy.
	 */
	public bool PlayMySFX(string name, float time)
	{
		return PlayMySFX(name, time, false);
	}

	/**
	 * @param name	SFX name.
	 * @param time	Time to destroy.
	 * @param bAP	use AP control.
	 */
	public bool PlayMySFX(string name, float time, bool bAP)
	{
		GameObject obj = CreateMySFX(name);
		if (obj)
		{
			GameObject.Destroy(obj, time);

			obj.transform.position = transform.position;
			obj.transform.forward = transform.forward;

			// Parents the effect to this transform, or to the attach point when bAP is set; false
			// means CreateMySFX returned nothing.
			Transform parent = gameObject.transform;
			if (bAP)
			{
				parent = GetAPControl();
			}
			obj.transform.parent = parent;

			return true;
		}

		return false;
	}

	/**
	 * @param name	SFX name.
	 * @param destory_time	Time to destroy.
	 * @param position	Position.
	 */
	public bool PlayMySFX(string name, float destory_time, Vector3 position)
	{
		GameObject obj = CreateMySFX(name);
		if (obj)
		{
			GameObject.Destroy(obj, destory_time);

			obj.transform.position = position;
			obj.transform.forward = transform.forward;

			return true;
		}

		return false;
	}

	/**
	 * Soul control.
	 */

	protected void InitSoul()
	{
		soulList = new ArrayList();
	}

	/// <summary>
	/// Spawns a five-second soul at pos and stores it in the first slot whose effect is gone,
	/// appending only when no slot is free. For example, with [destroyed, live] the new soul takes
	/// index 0.
	/// </summary>
	public void PlaySoulSFX(Vector3 pos)
	{
		if (soulList == null)
		{
			return;
		}

		GameObject sfx = CreateMySFX("soul");

		if (sfx)
		{
			GameObject.Destroy(sfx, 5.0f);

			sfx.transform.position = pos;

			bool bRegisterSoul = false;
			for (int i = 0; i < soulList.Count; i++)
			{
				if ((soulList[i] as GameObject) == null)
				{
					soulList[i] = sfx;
					bRegisterSoul = true;
					break;
				}
			}

			if (!bRegisterSoul)
			{
				soulList.Add(sfx);
			}
		}
	}

	/// <summary>
	/// Call once per frame. Each live soul faces the character on the horizontal plane and moves
	/// toward it at 2 units per second. Within 0.1 units (squared distance under 0.01) it is
	/// destroyed after 0.1 s and its slot is cleared.
	/// </summary>
	protected void UpdateSoul()
	{
		if (soulList == null)
		{
			return;
		}

		Vector3 position = GetCurrentPos();

		for (int i = 0; i < soulList.Count; i++)
		{
			GameObject soul = soulList[i] as GameObject;
			if (soul)
			{
				Vector3 v = soul.transform.position - position;
				v.y = 0;
				if (v.sqrMagnitude < 0.01f)
				{
					GameObject.Destroy(soul, 0.1f);
					soulList[i] = null;
				}
				else
				{
					Vector3 v2 = position - soul.transform.position;
					v2.y = 0;
					soul.transform.forward = v2;

					float speed = 2.0f * Time.deltaTime;

					soul.transform.position += soul.transform.forward * speed;
				}
			}
		}
	}

	/// <summary>
	/// Destroys the remaining souls at once but keeps the list, so later souls reuse the cleared
	/// slots.
	/// </summary>
	public void ReleaseSoulSFX()
	{
		if (soulList == null)
		{
			return;
		}

		for (int i = 0; i < soulList.Count; i++)
		{
			GameObject soul = soulList[i] as GameObject;
			if (soul)
			{
				GameObject.Destroy(soul);
				soulList[i] = null;
			}
		}
	}

	/**
	 * SE control.
	 */

	protected void InitSound(int channel_nums)
	{
		// Each channel is a child "se" object at the attach point, with its own GameSound
		// registered with the manager; OnEventSound plays on channels 0 and 1.
		_pSounds = new GameSound[channel_nums];

		for (int i = 0; i != channel_nums; ++i)
		{
			GameObject se = new GameObject("se");
			_pSounds[i] = se.AddComponent<GameSound>();
			se.transform.parent = GetAPControl();
			se.transform.localPosition = Vector3.zero;
			GameSoundManager.Instance.Register(se);
		}
	}

	/// <summary>
	/// Random.Range(0, 3) yields 0, 1 or 2, which picks SP1, SP2 or SP3; SP1 is kept when the
	/// picked one is empty. SP4 plays alongside on channel 1.
	/// </summary>
	protected void OnEventSound(AnimationEvent evt)
	{
		BscFrameData data = new BscFrameData();

		data.Deserialize(evt.stringParameter);

		string name = data.SP1;

		// Assigned variation.
		int variation = Random.Range(0, 3);
		if (variation == 1 && !string.IsNullOrEmpty(data.SP2))
		{
			name = data.SP2;
		}
		else
		if (variation == 2 && !string.IsNullOrEmpty(data.SP3))
		{
			name = data.SP3;
		}

		PlayMySound(name, 0);
		PlayMySound(data.SP4, 1);
	}

	protected virtual void OnEventHitSound(string name)
	{
		GameSoundManager.Instance.PlaySE(name);
	}

	public void PlayMySound(string name)
	{
		PlayMySound(name, 0);
	}

	/// <summary>
	/// Empty names and low-memory mode are skipped. The manager receives this character's asset
	/// model before each play, and without InitSound the sound goes through PlaySE.
	/// </summary>
	protected void PlayMySound(string name, int index)
	{
		if (string.IsNullOrEmpty(name) ||
			GameSettings.LowMemoryMode)
		{
			return;
		}

		GameSoundManager.Instance.assetModel = assetModel;

		if (_pSounds != null)
		{
			GameSoundManager.Instance.Play(_pSounds[index], name);
		}
		else 
		{
			GameSoundManager.Instance.PlaySE(name);
		}
	}

	/**
	 * Camera.
	 */

	public void InitCameraShake()
	{
		_fCamShakeIntensity = Game.PlayerData.Instance.DBGameSettings == null ? 2.0f : Game.PlayerData.Instance.DBGameSettings.Get<float>("cameraShake", 2.0f);
	}

	/// <summary>
	/// Skipped when the first child renderer is off screen. IP2 of 0 shakes only when IsPC is true,
	/// 1 only when it is false, and any other value always shakes. FP4 is scaled by the intensity:
	/// for example, 0.5 with the default 2 gives 1.
	/// </summary>
	private void OnEventCameraShake(AnimationEvent evt)
	{
		Renderer render = gameObject.GetComponentInChildren<Renderer>();

		if (render != null && !render.isVisible)
		{
			return;
		}

		BscFrameData data = new BscFrameData();

		data.Deserialize(evt.stringParameter);

		if (data.IP2 == 0 && !IsPC() ||
			data.IP2 == 1 && IsPC())
		{
			return;
		}

		if (_pCameraController == null)
		{
			GameObject cameraBody = GameObject.FindGameObjectWithTag("MainCamera");
			if (cameraBody)
			{
				_pCameraController = cameraBody.GetComponent<SmoothFollow>();
			}
		}

		if (_pCameraController)
		{
			_pCameraController.DoShake(data.IP1, data.FP1, data.FP2, data.FP3, data.FP4 * _fCamShakeIntensity, data.FP5);
		}
	}

	////////////////////////////////////////
	// Private function.

	protected void SetAnimationState(string pose, int layer, WrapMode mode, bool enable)
	{
		// The pose must name a clip in the Animation component this class requires; empty names
		// are ignored.
		if (string.IsNullOrEmpty(pose))
		{
			return;
		}

		AnimationState animationState = this.animation[pose];

		animationState.layer = layer;
		animationState.wrapMode = mode;
		animationState.enabled = enable;
	}
}
