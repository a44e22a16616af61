/*
 * Plays a looping wait clip and matching effect clips through the legacy Animation component. Init
 * resolves every clip name for the motion id through GetAnimationName and starts the wait clip.
 * Update then runs queued delayed callbacks and restarts the wait clip whenever it stops playing.
 * Frame events call OnEventSpeed, which changes the speed of the current clip and of its effect
 * clip, found by mapping the current clip name back to its take number.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitWoodAnimation: AnimationHandler {
    /// <summary>
    /// A callback queued to run once its accumulated time reaches its trigger time.
    /// </summary>
    private class CDelayFunction 
    {
        public  delegate void   FnHitFeedBack();
        //////////////////////////////
        public  FnHitFeedBack   OnHitFeedBack;
        /// <summary>
        /// Seconds accumulated in Update since the entry was queued.
        /// </summary>
        public  float           fTime;
        /// <summary>
        /// Accumulated time at which the callback fires.
        /// </summary>
        public  float           fActiveTime;
    }

    /// <summary>
    /// Values run from 0 in declaration order, with HIT_MAX after the last state.
    /// </summary>
    public enum HitAnimeState
    {
        NONE = 0,
        HIT_BACK ,
        HIT_EARTHSHOCK ,
        HIT_NOIZE ,
        HIT_AIR_UP ,
        HIT_AIR_STAY ,
        HIT_AIR_DOWN ,
        HIT_AIR_DOWN_WAIT ,
        HIT_AIR_STAND_UP ,
        HIT_CAUGHT_SPEAR_SKILL04 ,
        HIT_CAUGHT_PUNCH_ATTACK05 ,
        HIT_CAUGHT_PUNCH_SKILL03 ,
        HIT_CAUGHT_PUNCH_SKILL04 ,
        HIT_CAUGHT_HEAVY_ATTACK05 ,
        HIT_MAX,
    }

    /// <summary>
    /// Motion id from Init. It is passed with each take number to look up effect clip names.
    /// </summary>
    private	int						_iMotionID;
    public float animationDummyAttribute;
    /// <summary>
    /// Scanned each Update. Entries leave the list when they fire.
    /// </summary>
    private List<CDelayFunction> m_listDelayFuntion = new List<CDelayFunction>();

    #region 動作表演順序
    ////////////////////////////////////
    private    string    anim_wait                   = string.Empty;
    private    string    anim_move                   = string.Empty;
    private    string    anim_in                     = string.Empty;
    private    string    anim_out                    = string.Empty;
    private    string    anim_dead                   = string.Empty;
    private    string    anim_dead_wait              = string.Empty;
    private    string    anim_dead_revive            = string.Empty;
    private    string    anim_hit                    = string.Empty;
    private    string    anim_hit_air_01             = string.Empty;
    private    string    anim_hit_air_02             = string.Empty;
    private    string    anim_hit_air_03             = string.Empty;
    private    string    anim_hit_air_04             = string.Empty;
    private    string    anim_hit_air_05             = string.Empty;
    private    string    anim_hit_03                 = string.Empty;
    private    string    anim_hit_04                 = string.Empty;
    private    string    anim_dodge                  = string.Empty;
    private    string    anim_atk_01                 = string.Empty;
    private    string    anim_atk_02                 = string.Empty;
    private    string    anim_atk_03                 = string.Empty;
    private    string    anim_atk_04                 = string.Empty;
    private    string    anim_atk_05                 = string.Empty;
    private    string    anim_atk_05_caught          = string.Empty;
    private    string    anim_skill                  = string.Empty;
    private    string    anim_skill_caught           = string.Empty;
    private    string    anim_muso                   = string.Empty;
    private    string    anim_muso_caught            = string.Empty;
    private    string    anim_emo                    = string.Empty;
    private    string    anim_hit_spear_skill04      = string.Empty;
    private    string    anim_hit_punch_attack05     = string.Empty;
    private    string    anim_hit_punch_skill03      = string.Empty;
    private    string    anim_hit_punch_skill04      = string.Empty;
    private    string    anim_hit_heavy_attack05     = string.Empty;

    #endregion

    /// <summary>
    /// Speed per clip name. It must hold the wait clip before Init and every Update, because
    /// indexing a missing key throws.
    /// </summary>
    public Dictionary<string, float> BscAnimSpeed = new Dictionary<string, float>();

    /// <summary>
    /// Name of the clip treated as current, read by OnEventSpeed and GetCurAnimEventName.
    /// </summary>
    private string _sAction = string.Empty;

    // Use this for initialization
    void Awake () {
    }

    private void OnDestroy(){
        // Cancels any pending Invoke calls on this component so none run after destruction.
        CancelInvoke();
		MRelease.ClearAllObjectPoint(this);
	}
    // Use this for initialization
	void Start () 
    {
        // AlwaysAnimate keeps the clips running even when the object is not visible on screen.
        animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }
	

	//////////////////////////////
	/// Init
	public void Init(bool ispc, int motion_id, Rect boundary)
	{
	    // The id must be stored before the names are looked up, because PlayAnimationEvent below
	    // reads it.
	    _iMotionID						= motion_id;
	    InitSound(3);

		//////////// 動作參數準備
	    anim_wait					= GetAnimationName(1					,motion_id);
	    anim_move					= GetAnimationName(2					,motion_id);
		anim_in						= GetAnimationName(3				,motion_id);
		anim_out					= GetAnimationName(4				,motion_id);
        
	    anim_dead					= GetAnimationName(5				,motion_id);
	    anim_dead_wait				= GetAnimationName(6				,motion_id);
	    anim_dead_revive			= GetAnimationName(7					,motion_id);
        
	    anim_hit					= GetAnimationName(8					,motion_id);
	    anim_hit_air_01				= GetAnimationName(9				,motion_id);
	    anim_hit_air_02				= GetAnimationName(10				,motion_id);
	    anim_hit_air_03				= GetAnimationName(11				,motion_id);
	    anim_hit_air_04				= GetAnimationName(12				,motion_id);
	    anim_hit_air_05				= GetAnimationName(13				,motion_id);
	    anim_hit_03					= GetAnimationName(14					,motion_id);
	    anim_hit_04					= GetAnimationName(15					,motion_id);
	    anim_dodge					= GetAnimationName(16					,motion_id);

	    // Take numbers jump here; 17 to 21 are not looked up.
	    anim_atk_01					= GetAnimationName(22				,motion_id);
	    anim_atk_02					= GetAnimationName(23				,motion_id);
	    anim_atk_03					= GetAnimationName(24				,motion_id);
	    anim_atk_04					= GetAnimationName(25				,motion_id);
	    anim_atk_05					= GetAnimationName(26				,motion_id);
	    anim_atk_05_caught			= GetAnimationName(27		,motion_id);
	    anim_skill					= GetAnimationName(28					,motion_id);
	    anim_skill_caught			= GetAnimationName(29			,motion_id);
	    anim_muso					= GetAnimationName(30				,motion_id);
	    anim_muso_caught			= GetAnimationName(31		,motion_id);
	    anim_emo					= GetAnimationName(50					,motion_id);
	    anim_hit_spear_skill04		= GetAnimationName(100,motion_id);
	    anim_hit_punch_attack05		= GetAnimationName(101,motion_id);
		anim_hit_punch_skill03		= GetAnimationName(102,motion_id);
	    anim_hit_punch_skill04		= GetAnimationName(103,motion_id);
	    anim_hit_heavy_attack05		= GetAnimationName(104,motion_id);
		
		
		//// 開始待機動作
        if(animation[anim_wait])
        {
            // The wait clip starts at its configured speed, its effect clip for take 1 follows at
            // the same speed, and _sAction records it as current.
            animation[anim_wait].speed = BscAnimSpeed[anim_wait];
            animation.Play(anim_wait);

            PlayAnimationEvent(1, animation[anim_wait].speed);

            _sAction = anim_wait;
        }

	}

    void Update() {
        // Every entry gains the frame's time. An entry that has reached its trigger and has a
        // callback is removed first and then called, and the index steps back so the element
        // shifted into its place is not skipped. Entries without a callback stay in the list and
        // keep counting.
        for (int i = 0; i < m_listDelayFuntion.Count; ++i) {
            CDelayFunction delay = m_listDelayFuntion[i];
            delay.fTime += Time.deltaTime;
            if (delay.fTime >= delay.fActiveTime) {
                if (delay.OnHitFeedBack != null) {
                    m_listDelayFuntion.RemoveAt(i);
                    --i;
                    delay.OnHitFeedBack();
                }
            }
        }

        // Acts as the loop. Whenever the wait clip is not playing, because it ended or another
        // clip replaced it, it restarts with its effect clip and becomes current again.
        if (!animation.IsPlaying(anim_wait)){
            animation[anim_wait].speed = BscAnimSpeed[anim_wait];
            animation.Play(anim_wait);

            PlayAnimationEvent(1, animation[anim_wait].speed);
            
            _sAction = anim_wait;
        }


    }

    /// <summary>
    /// Debug handler for animation events that logs every field of the event.
    /// </summary>
    void OnEventTest( AnimationEvent e ){
        Debug.Log(string.Format("AnimationEvent fired from \"{0}\": {{time: {1}, func: {2}, int: {3}, float: {4} , string: {5}, option: {6}, state: {7}}}", name, e.time, e.functionName, e.intParameter, e.floatParameter, e.stringParameter, e.messageOptions, e.animationState), null);
    }

    // 對動作播放特效, take_id為特效序號
    private	void PlayAnimationEvent(int take_id) {
        // 找對應的特效
        string anim_effect = GetAnimationEventName(take_id, _iMotionID);
        // No effect name means the take has no effect clip, and nothing plays. A returned name N
        // plays the clip N_event once.
        if (!string.IsNullOrEmpty(anim_effect)) {
            // 加上動作特效名稱後贅語
            anim_effect += "_event";

            animation[anim_effect].wrapMode = WrapMode.Once;
            // 播放特效用動作
            animation.Play(anim_effect);
        }
    }
    // 對動作播放特效, speed為播放速度
    private	void PlayAnimationEvent(int take_id, float atk_speed) {
        // 找對應的特效
        string anim_effect = GetAnimationEventName(take_id, _iMotionID);
        if (!string.IsNullOrEmpty(anim_effect)) {
            // 加上動作特效名稱後贅語
            anim_effect += "_event";
            animation[anim_effect].wrapMode = WrapMode.Once;
            // Unlike the overload above, this sets the effect to the given speed so it stays in
            // step with its clip.
            animation[anim_effect].speed = atk_speed;
            animation.Play(anim_effect);
        }
    }

    // 解析frame event, 重設動作速度
    // 不能調變速以外的數值, 且只呼叫兩次
    void OnEventSpeed( AnimationEvent evt ) {
        BscFrameData callData = new BscFrameData();
        // The new speed comes from the FP1 field of the data serialized in the event's string
        // parameter.
        callData.Deserialize(evt.stringParameter);
        float atk_speed = callData.FP1;
        // Only the current clip's speed changes. The wait clip gets its BscAnimSpeed value back
        // whenever Update restarts it.
        animation[_sAction].speed = atk_speed;

        // If the current clip maps to no take, the lookup returns null and the name becomes just
        // _event. That name is skipped unless a clip with it exists.
        string anim_effect = GetCurAnimEventName() + "_event";
        if (animation[anim_effect]) {
            animation[anim_effect].speed = atk_speed;
        }
    }
    // 以當前動作取出對應的特效動作
    public string GetCurAnimEventName() {
        int id = _iMotionID;
        // Branches are tested in order and the first match wins. If two takes resolve to the same
        // name, the lower take number is returned.
        if (_sAction == anim_wait) {
            return GetAnimationEventName(1, id);
        } else if (_sAction == anim_move) {
            return GetAnimationEventName(2, id);
        } else if (_sAction == anim_in) {
            return GetAnimationEventName(3, id);
        } else if (_sAction == anim_out) {
            return GetAnimationEventName(4, id);
        } else if (_sAction == anim_dead) {
            return GetAnimationEventName(5, id);
        } else if (_sAction == anim_dead_wait) {
            return GetAnimationEventName(6, id);
        } else if (_sAction == anim_dead_revive) {
            return GetAnimationEventName(7, id);
        } else if (_sAction == anim_hit) {
            return GetAnimationEventName(8, id);
        } else if (_sAction == anim_hit_air_01) {
            return GetAnimationEventName(9, id);
        } else if (_sAction == anim_hit_air_02) {
            return GetAnimationEventName(10, id);
        } else if (_sAction == anim_hit_air_03) {
            return GetAnimationEventName(11, id);
        } else if (_sAction == anim_hit_air_04) {
            return GetAnimationEventName(12, id);
        } else if (_sAction == anim_hit_air_05) {
            return GetAnimationEventName(13, id);
        } else if (_sAction == anim_hit_03) {
            return GetAnimationEventName(14, id);
        } else if (_sAction == anim_hit_04) {
            return GetAnimationEventName(15, id);
        } else if (_sAction == anim_dodge) {
            return GetAnimationEventName(16, id);
        } else if (_sAction == anim_atk_01) {
            return GetAnimationEventName(22, id);
        } else if (_sAction == anim_atk_02) {
            return GetAnimationEventName(23, id);
        } else if (_sAction == anim_atk_03) {
            return GetAnimationEventName(24, id);
        } else if (_sAction == anim_atk_04) {
            return GetAnimationEventName(25, id);
        } else if (_sAction == anim_atk_05) {
            return GetAnimationEventName(26, id);
        } else if (_sAction == anim_atk_05_caught) {
            return GetAnimationEventName(27, id);
        } else if (_sAction == anim_skill) {
            return GetAnimationEventName(28, id);
        } else if (_sAction == anim_skill_caught) {
            return GetAnimationEventName(29, id);
        } else if (_sAction == anim_muso) {
            return GetAnimationEventName(30, id);
        } else if (_sAction == anim_muso_caught) {
            return GetAnimationEventName(31, id);
        } else if (_sAction == anim_emo) {
            return GetAnimationEventName(50, id);
        } else if (_sAction == anim_hit_spear_skill04) {
            return GetAnimationEventName(100, id);
        } else if (_sAction == anim_hit_punch_attack05) {
            return GetAnimationEventName(101, id);
        } else if (_sAction == anim_hit_punch_skill03) {
            return GetAnimationEventName(102, id);
        } else if (_sAction == anim_hit_punch_skill04) {
            return GetAnimationEventName(103, id);
        } else if (_sAction == anim_hit_heavy_attack05) {
            return GetAnimationEventName(104, id);
        }

        // Null when the current clip matches none of the names set in Init.
        return null;
    }
}
