/*
 * Central pause and slow-motion control for a Unity scene, exposed as a singleton that is created
 * the first time it is used. PauseGame first moves the fight recorder's play or record state. It
 * then runs a coroutine that sets Time.timeScale to 0 and disables every enabled Animation,
 * keeping them in a list so that unpausing re-enables those same components. The SlowAnimation
 * methods scale AnimationState speeds, recording each state's speed once so that later slow or
 * release calls work from that recorded value, and they notify each affected object with a
 * "SlowAnimation" message. The remaining methods drive the main camera's SmoothFollow for zooms
 * and culling-mask changes, and run a timed mission-clear effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseController : MonoBehaviour
{
	// ポーズ処理 //
	private bool									_bPauseGame;
	private bool									_bPauseInput;
	private	bool									_bSlowAnimation;
	private bool									_bIsMissionClearEffect;

	/// <summary>
	/// Base time scale that PauseProcess restores on unpause and MissionClearEffect restores after
	/// the effect; it is changed through SetTimeScaleValue.
	/// </summary>
	private float									_timeScaleValue = 1.0f;
	private float									_fSlowSpeed = 1.0f;
	/// <summary>
	/// Captured once when the class is first initialized, so the timeScale setter always scales
	/// from these starting values rather than from already scaled ones.
	/// </summary>
	private static float							_orgFixedDeltaTime = Time.fixedDeltaTime;
	private static float							_orgmaximumDeltaTime = Time.maximumDeltaTime;

	/// <summary>
	/// The Animation components this controller disabled, so unpausing re-enables only these and
	/// not components that were already off.
	/// </summary>
	private List<Animation>							_vPauseAnimations = new List<Animation>();
	/// <summary>
	/// One entry per slowed AnimationState, holding that state's speed from before the first slow
	/// call that touched it.
	/// </summary>
	private List<CSlowAnimeState>					_vSlowAnimations = new List<CSlowAnimeState>();
	private static PauseController					_pInstance = null;
	
	private SmoothFollow							_pCameraController;

	public bool	IsPauseGame
	{
		get{ return _bPauseGame; }
	}
	public bool IsPauseInput
	{
		get{ return _bPauseInput; }
	}
	public bool IsSlowAnimation
	{
		get{ return _bSlowAnimation; }
	}
	public bool IsMissionClearEffect
	{
		get{ return _bIsMissionClearEffect; }
	}
	public float TimeScaleValue
	{
		get { return _timeScaleValue; }
	}
	/// <summary>
	/// Pause wins over slow, so a paused game reports 0 even while slow is on; otherwise the result
	/// is the slow factor, or 1 when nothing is slowed.
	/// </summary>
	public float SlowSpeed
	{
		get
		{
			if(_bPauseGame)
			{
				return 0f;
			}
			else
			{
				if(_bSlowAnimation)
				{
					return _fSlowSpeed;
				}
				else
				{
					return 1.0f;
				}
			}
		}
	}
	public static float orgFixedDeltaTime
	{
		get{ return _orgFixedDeltaTime; }
	}
	public static float orgMaximumDeltaTime
	{
		get{ return _orgmaximumDeltaTime; }
	}

	public static float timeScale
	{

		get{ return Time.timeScale; }
		// The physics step and the maximum frame step are scaled along with the time scale. For
		// example, 0.1 with a starting fixedDeltaTime of 0.02 gives 0.002, so physics still steps
		// about as often in real time.
		set
		{
			Time.timeScale = value;
			Time.fixedDeltaTime = _orgFixedDeltaTime * value;
			Time.maximumDeltaTime = _orgmaximumDeltaTime * value;
		}
	}

	/// <summary>
	/// True while a level is loading or while CDaemon reports quitting; Instance refuses to create
	/// a new object during that time.
	/// </summary>
	public static bool destroyed {
	
		get{ return Application.isLoadingLevel || CDaemon.isQuitting; }
	}
	
	public static PauseController Instance
	{
		
		get
		{
			// Built on first access as a new GameObject; OnDestroy clears this reference, so the
			// next access builds a fresh one.
			if (_pInstance == null)
			{
				if(destroyed)
				{
					throw new System.Exception("It is invalid to create PauseController from OnDestroy.");
				}
				
				GameObject go = new GameObject("PauseController");
				_pInstance = go.AddComponent<PauseController>();
			}

			return _pInstance;
		}
	}
	
	
	
	//=============================================================================
	// 初期処理.
	//=============================================================================
	void Awake()
	{
		// Caches the main camera's SmoothFollow once. Without an object tagged MainCamera,
		// CameraZoom does nothing, and the culling methods depend on this reference being set.
		GameObject cameraObj = GameObject.FindGameObjectWithTag( "MainCamera" );
		if( cameraObj )
		{
			_pCameraController = cameraObj.GetComponent<SmoothFollow>();
		}
	}
	
	// 終了処理.
	void OnDestroy()
	{
		_pInstance = null;
		
		// Along with the singleton reference, any Invoke calls still pending on this component are
		// cancelled.
		CancelInvoke();
	}

	public void PauseInput(bool pause)
	{
		_bPauseInput = pause;
	}
	
	//-----------------------------------------------------------------------------
	// ポーズを掛けます.
	//-----------------------------------------------------------------------------
	public void PauseGame( bool pause )
	{
		// Play mode takes priority: when the recorder is playing or stopped in play mode, the
		// record-mode branch is skipped for this call.
		bool playHandled = false;
		if( Game.FightingRecord.FightingRecordController.isPlayMode )
		{
			if(Game.FightingRecord.FightingRecordController.playState==Game.FightingRecord.PlayState.PlayIng || Game.FightingRecord.FightingRecordController.playState==Game.FightingRecord.PlayState.PlayStop ) {
				if( pause ){
					Game.FightingRecord.FightingRecordController.Instance.SetPlayState( Game.FightingRecord.PlayState.PlayStop);
					// Both pausing and resuming hand the current frame to the recorder, and
					// resuming also refreshes its start frame, so the recorder receives the frame
					// at each end of the pause.
					Game.FightingRecord.FightingRecordController.Instance.SetPauseDuration (true, Time.frameCount);
				}else{
					Game.FightingRecord.FightingRecordController.Instance.SetPlayState( Game.FightingRecord.PlayState.PlayIng );
					Game.FightingRecord.FightingRecordController.Instance.SetPauseDuration (false, Time.frameCount);
					Game.FightingRecord.FightingRecordController.Instance.UpdatePlayStartFrame();
				}
				playHandled = true;
			}
		}
		
		if (!playHandled && Game.FightingRecord.FightingRecordController.isRecordMode) {
			if( Game.FightingRecord.FightingRecordController.recordState==Game.FightingRecord.RecordState.RecordIng || Game.FightingRecord.FightingRecordController.recordState==Game.FightingRecord.RecordState.RecordStop ) {
				if( pause ){
					Game.FightingRecord.FightingRecordController.Instance.SetRecordState( Game.FightingRecord.RecordState.RecordStop);
					Game.FightingRecord.FightingRecordController.Instance.SetPauseDuration(true, Time.frameCount );
				}
				else {
					Game.FightingRecord.FightingRecordController.Instance.SetRecordState( Game.FightingRecord.RecordState.RecordIng );
					Game.FightingRecord.FightingRecordController.Instance.SetPauseDuration(false, Time.frameCount);
					Game.FightingRecord.FightingRecordController.Instance.UpdateRecordStartFrame();
				}
			}
		}
		
		// The pause path of PauseProcess never yields, so it completes inside this call; the
		// resume path finishes one frame later.
		StartCoroutine( PauseProcess( pause ));
	}

	//-----------------------------------------------------------------------------
	// ポーズ処理コルーチン.
	//-----------------------------------------------------------------------------
	IEnumerator PauseProcess( bool pause )
	{
		// タイムスケールでポーズ //	
		Time.timeScale = (pause)? (0): (_timeScaleValue);
		_bPauseGame = pause;
		// Only enabled components are collected, so a second pause call finds nothing new to add.
		if( pause )
		{
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				if( anim && anim.enabled )
				{
					_vPauseAnimations.Add( anim );
					anim.enabled = false;
				}
			}
		}
		else
		{
			// Time has already resumed at this point, and the animations are re-enabled one frame
			// later; components destroyed in the meantime are skipped by the check below.
			yield return 0;

			// アニメーションを再生状態に戻す //
			foreach( Animation anim in _vPauseAnimations )
			{
				if( anim )
				{
					anim.enabled = true;
				}
			}
			_vPauseAnimations.Clear();
		}
	}
	
	
	/// <summary>
	/// 全てのアニメーションをスロー状態にする物
	/// </summary>
	/// <param name="slow">スロー状態にする場合はtrueを、通常速度の場合はfalseを渡す</param>
	/// <param name="speed">現れスロー状態の場合は0～1、それよりの倍数速度の場合は1～な値を渡す</param>
	public void	SlowAnimation( bool slow, float speed )
	{
		// A factor below 1 slows animations and a factor above 1 speeds them up; the flag and
		// factor are stored even when no animation is found.
		_bSlowAnimation = slow;
		_fSlowSpeed = speed;
		if( slow )
		{
			// こちらがスロー状態にする //
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				if( anim && anim.enabled )
				{
					foreach( AnimationState anim_state in anim )
					{
						// 既に登録されているアニメステートであれば再登録しない //
						CSlowAnimeState	slow_anim_state = _vSlowAnimations.Find( delegate( CSlowAnimeState registered )
							{
								return ( registered.pAnimetionState == anim_state );
							} );
						
						// A state seen for the first time keeps its current speed as its base,
						// while a known state is set from its stored base, so factors never
						// compound. For example, base 1.0 slowed by 0.5 gives 0.5, and a later
						// call with 0.25 gives 0.25, not 0.125.
						if( slow_anim_state == null )
						{
							_vSlowAnimations.Add( new CSlowAnimeState( anim_state, anim_state.speed ));
							anim_state.speed *= speed;
						}
						else
						{
							// 既存のアニメーションはデータが変更されている可能性があるので、現状のアニメーション速度から速度変化量を算出 //
							anim_state.speed = (slow_anim_state.fSpeed * speed);
						}
					}
					// アニメーション情報をスロー状態であることを通知 //
					anim.gameObject.SendMessage( "SlowAnimation", speed, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
		else
		{
			// スローを解除する場合は、全て通常状態に戻す //
			foreach( CSlowAnimeState slow_anim_state in _vSlowAnimations )
			{
				// Destroyed states compare false and are skipped; the list is emptied either way.
				if( slow_anim_state.pAnimetionState )
				{
					slow_anim_state.pAnimetionState.speed = slow_anim_state.fSpeed;
				}
			}
			_vSlowAnimations.Clear();
			
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				// The release message carries whatever speed the caller passed, not a fixed 1.
				if( anim && anim.enabled )
				{
					// アニメーション情報を通常状態に戻す //
					anim.gameObject.SendMessage( "SlowAnimation", speed, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
	}
	
	
	/// <summary>
	/// Works like SlowAnimation but only on the Animation attached to target; the shared slow flag
	/// and factor are still overwritten.
	/// </summary>
	public void	SlowAnimation( bool slow, float speed, GameObject target )
	{
		_bSlowAnimation = slow;
		_fSlowSpeed = speed;
		if( slow )
		{
			// こちらがスロー状態にする //
			Animation	anim = target.GetComponent<Animation>();
			if( anim && anim.enabled )
			{
				foreach( AnimationState anim_state in anim )
				{
					CSlowAnimeState	slow_anim_state = _vSlowAnimations.Find( delegate( CSlowAnimeState registered )
					{
						return ( registered.pAnimetionState == anim_state );
					} );
					
					if( slow_anim_state == null )
					{
						_vSlowAnimations.Add( new CSlowAnimeState( anim_state, anim_state.speed ));
						anim_state.speed *= speed;
					}
					else
					{
						// 既存のアニメーションはデータが変更されている可能性があるので、現状のアニメーション速度から速度変化量を算出 //
						anim_state.speed = (slow_anim_state.fSpeed * speed);
					}
				}
				// アニメーション情報をスロー状態であることを通知 //
				anim.gameObject.SendMessage( "SlowAnimation", speed, SendMessageOptions.DontRequireReceiver );
			}
		}
		else
		{
			Animation	anim = target.GetComponent<Animation>();
			if( anim && anim.enabled )
			{
				// スローを解除する場合は、全て通常状態に戻す //
				foreach( AnimationState anim_state in anim )
				{
					// Releasing restores and removes only this target's records, leaving other
					// slowed states in place.
					int index = _vSlowAnimations.FindIndex( delegate( CSlowAnimeState slow_anim_state )
					{ 
						return ( slow_anim_state.pAnimetionState == anim_state );
					} );
					if( index != -1 )
					{
						_vSlowAnimations[ index ].pAnimetionState.speed = _vSlowAnimations[ index ].fSpeed;
						_vSlowAnimations.RemoveAt( index );
					}
				}
				
				// アニメーション情報を通常状態に戻す //
				target.SendMessage( "SlowAnimation", speed, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
	/// <summary>
	/// Works like SlowAnimation but skips the Animation on the except object, so that object keeps
	/// its speed while the rest slow down. Releasing still restores every recorded state.
	/// </summary>
	public void	SlowAnimationExcept( bool slow, float speed, GameObject except )
	{
		_bSlowAnimation = slow;
		_fSlowSpeed = speed;
		if( slow )
		{
			// こちらがスロー状態にする //
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				if( anim && anim.enabled && anim.gameObject != except )
				{
					foreach( AnimationState anim_state in anim )
					{
						CSlowAnimeState	slow_anim_state = _vSlowAnimations.Find( delegate( CSlowAnimeState registered )
						{
							return ( registered.pAnimetionState == anim_state );
						} );
						
						if( slow_anim_state == null )
						{
							_vSlowAnimations.Add( new CSlowAnimeState( anim_state, anim_state.speed ));
							anim_state.speed *= speed;
						}
						else
						{
							// 既存のアニメーションはデータが変更されている可能性があるので、現状のアニメーション速度から速度変化量を算出 //
							anim_state.speed = (slow_anim_state.fSpeed * speed);
						}
					}
					// アニメーション情報をスロー状態であることを通知 //
					anim.gameObject.SendMessage( "SlowAnimation", speed, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
		else
		{
			// スローを解除する場合は、全て通常状態に戻す //
			foreach( CSlowAnimeState slow_anim_state in _vSlowAnimations )
			{
				if( slow_anim_state.pAnimetionState )
				{
					slow_anim_state.pAnimetionState.speed = slow_anim_state.fSpeed;
				}
			}
			_vSlowAnimations.Clear();
			
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				if( anim && anim.enabled && anim.gameObject != except )
				{
					// アニメーション情報を通常状態に戻す //
					anim.gameObject.SendMessage( "SlowAnimation", speed, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
	}
	
	/// <summary>
	/// Disables animations without changing Time.timeScale, and sends a factor of 0 to each one it
	/// stops.
	/// </summary>
	public void	PauseAnimation(bool pause)
	{
		if( pause )
		{
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				if( anim && anim.enabled )
				{
					_vPauseAnimations.Add( anim );
					anim.enabled = false;
					
					anim.gameObject.SendMessage( "SlowAnimation", 0f, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
		else
		{
			// アニメーションを再生状態に戻す //
			foreach( Animation anim in _vPauseAnimations )
			{
				if( anim )
				{
					anim.enabled = true;
				}
			}
			// On resume the slow records are emptied as well, and every enabled animation is sent
			// a factor of 1.
			_vSlowAnimations.Clear();
			
			Animation[]	all_animes = FindObjectsOfType(typeof(Animation)) as Animation[];
			foreach( Animation anim in all_animes )
			{
				if( anim && anim.enabled )
				{
					// アニメーション情報を通常状態に戻す //
					anim.gameObject.SendMessage( "SlowAnimation", 1.0f, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
	}
	
	// ミッションクリア開始時
	public void MissionClearStart(System.Action callback = null)
	{
		StartCoroutine(MissionClearEffect(callback));
	}

	// ミッションクリア演出
	private IEnumerator MissionClearEffect(System.Action callback)
	{
		// Zooms in to half scale over 0.1 while time runs at 0.1. WaitForSeconds counts scaled
		// time, so the 0.1 second wait lasts about one real second.
		CameraZoom( 0.5f, 0.1f, false);
		// 演出
		timeScale = 0.1f;
		_bIsMissionClearEffect = true;

		yield return new WaitForSeconds( 0.1f );
		
		CameraZoom( 1f, 0.5f, false);
		timeScale = _timeScaleValue;

		// Waits until the zoom back to full scale ends, or until no SmoothFollow instance exists.
		// IsMissionClearEffect stays true while the callback runs.
		while(SmoothFollow.Instance && SmoothFollow.Instance.isZooming)
		{
			yield return null;
		}

		if(callback != null)
		{
			callback();
		}

		_bIsMissionClearEffect = false;
	}

	public void SetTimeScaleValue(float timeValue)
	{
		// This value is what PauseProcess restores on unpause. It is written to Time.timeScale
		// directly, so the physics step is left as it is.
		_timeScaleValue = timeValue;
		Time.timeScale = _timeScaleValue;
	}

	// 指定したスケールにカメラを拡大
	public void CameraZoom(float scale, float duration, bool dolly = false)
	{
		if (_pCameraController)
		{
			_pCameraController.Zoom(scale, duration, dolly);
		}
	}

	// 指定したレイヤーを描画しないようにする
	public void DisableCullingMask(string layer)
	{
		// Mask bit for the named layer; for example, layer 8 gives 256. The bit is flipped only
		// when it is set, so the XOR acts as a clear and repeated calls change nothing.
		int stageLayer = 1 << LayerMask.NameToLayer(layer);
		int stageShadowLayer = _pCameraController.camera.cullingMask & stageLayer;
		if(stageShadowLayer == stageLayer)
		{
			_pCameraController.camera.cullingMask ^= stageLayer;
		}
	}

	// 指定したレイヤーを描画するように戻す
	public void VisibleCullingMask(string layer)
	{
		// Flips the bit only when it is clear, so the XOR acts as a set and repeated calls leave
		// the mask unchanged.
		int stageLayer = 1 << LayerMask.NameToLayer(layer);
		int stageShadowLayer = _pCameraController.camera.cullingMask & stageLayer;
		if(stageShadowLayer == 0)
		{
			_pCameraController.camera.cullingMask ^= stageLayer;
		}
	}

	// 全てのレイヤーを描画しないようにする
	public void CullingEverything()
	{
		// A mask of 0 hides every layer; the skybox is switched off separately because layers do
		// not control it.
		_pCameraController.camera.cullingMask = 0;
		
		if(_pCameraController.camera.GetComponent<Skybox>())
		{
			_pCameraController.camera.GetComponent<Skybox>().enabled = false;
		}
	}

	// 全てのレイヤーを描画するように戻す
	public void CullingNothing()
	{
		// A mask of -1 sets all 32 bits, so every layer is drawn again, and the skybox is
		// re-enabled if one is present.
		_pCameraController.camera.cullingMask = -1;
		
		if(_pCameraController.camera.GetComponent<Skybox>())
		{
			_pCameraController.camera.GetComponent<Skybox>().enabled = true;
		}
	}
}	

//=============================================================================
// アニメーションスロー復帰管理コンテナクラス.
//=============================================================================
public class CSlowAnimeState
{
	/// <summary>
	/// The slowed state and its speed from before the first slow call; this speed is written back
	/// when the slow is released.
	/// </summary>
	public AnimationState	pAnimetionState;
	public float			fSpeed = 1.0f;
	
	public CSlowAnimeState( AnimationState anim_state, float speed )
	{
		pAnimetionState = anim_state;
		fSpeed = speed;
	}
	
	~CSlowAnimeState()
	{
		pAnimetionState = null;
	}
	
	/// <summary>
	/// Compares by AnimationState reference only, so two entries for the same state are equal
	/// whatever speeds they store. It overloads object.Equals rather than overriding it, and the
	/// lookups above use their own delegates.
	/// </summary>
	public bool	Equals( CSlowAnimeState other )
	{
		if( other.pAnimetionState == pAnimetionState )
		{
			return( true );
		}
		return( false );
	}
}
