/*
 * Records a one-on-one PvP fight frame by frame and plays it back by driving both fighters from
 * the stored frames. While recording, callers pass each fighter's actions and state snapshots in
 * absolute frame numbers. These are stored per round in _recordRoundData under copies of the
 * shared mutable _currentRecordKey. When recording stops, frames taken at a time scale above 1 are
 * remapped onto a 1x timeline, and the round is serialized, LZMA-compressed and sent with the rank
 * battle result. For replay, a round is downloaded or reused, team cards are rebuilt, cross-scene
 * battle data is prepared and the fighting scene loads. Then ReplayPlayer and ReplayOpponent apply
 * the action found at the current replay frame. The static mode and state fields survive scene
 * reloads and gate each step: SetMode, then a Ready state through SetRecordState or SetPlayState,
 * then Start, Stop and End.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using System.Threading;
using System;
using System.Text;

namespace Game.FightingRecord
{
public class FightingRecordController : MonoBehaviour
{
    #region FIELDS

    /// <summary>
    /// Reads the "FightingRecord" game setting with a default of false. When the setting is missing
    /// or false, every public is* property below returns false whatever _mode holds.
    /// </summary>
    private static bool _isActive
    {
        get { return PlayerData.Instance.DBGameSettings.Get<bool>("FightingRecord", false); }
    }

    /// <summary>
    /// Reads the same setting key as _isActive, so isSave2Server rests on that one flag plus the
    /// Record mode.
    /// </summary>
    private static bool _isSaveServer
    {
        get { return PlayerData.Instance.DBGameSettings.Get<bool>("FightingRecord", false); }
    }

    /// <summary>
    /// Created lazily by Instance on a GameObject kept with DontDestroyOnLoad. The controller, its
    /// rounds and its teams therefore outlive the scene reload that SetReplayBtn and
    /// SetupPVPCrossSceneBattleData trigger.
    /// </summary>
    private static FightingRecordController _instance;

    /// <summary>
    /// Mode and both state machines are static, so they keep their values across
    /// Application.LoadLevel. SetReplayBtn relies on this: it sets Play mode and reloads the level,
    /// and the new scene reads the mode.
    /// </summary>
    private static RecordPlayMode _mode = RecordPlayMode.None;
    private static RecordState _recordState = RecordState.None;
    private static PlayState _playState = PlayState.None;

    /// <summary>
    /// Raw flags. The public getters AND them with _isActive, but the setters store them unmasked.
    /// </summary>
    private static bool _isBattleFinish = false;
    private static bool _isChallenger = false;

    /// <summary>
    /// Parallel to _cameraModeLabel: entry i of each belongs to the same camera mode, and there are
    /// three modes in each.
    /// </summary>
    private static readonly string[] _cameraModeSprite = 
        new string[] { "kf_n1_p038", "kf_n1_p039", "kf_k08_p35"};

    /// <summary>
    /// Three labels in the same order as camera targets 1, 2 and 3 used by ResetReplayCamera.
    /// </summary>
    private static readonly string[] _cameraModeLabel = 
        new string[] { "Challenger", "Be Challenged", "Trd Person" };


    //Components
    private UICamera _camera;
    /// <summary>
    /// Scene references filled by SceneInit. They point into the currently loaded scene, so
    /// SceneInit has to run again after every level load before replay, HUD or control methods use
    /// them.
    /// </summary>
    private Camera _mainCamera;
    private TELRIRELMainController _mainController;
    private TELRIRELFightingState _fightingState;
    private JoystickUI _joystick;
    private GameObject _padButtonObject;

    /// <summary>
    /// _HUDReplay may be null; StartReplay only wires the pause and speed buttons and reports
    /// success when it is set.
    /// </summary>
    private GameObject _HUDReplay;
    private GameObject _HUDJoystick;


    /// <summary>
    /// _replayTeamKey is filled by the MakeTeamKey callback passed from GetFightingRecordFrames.
    /// Both keys are nulled by EndFightingRecordController.
    /// </summary>
    private FightingTeamKey _recordTeamKey = new FightingTeamKey();
    private FightingTeamKey _replayTeamKey = new FightingTeamKey();

    /// <summary>
    /// Both round keys are single instances changed in place through SetRoundKey. For that reason
    /// _recordRoundData stores new RoundKey copies as keys: storing this instance would let the
    /// next SetCurrentRecordKey change a key already inside the dictionary.
    /// </summary>
    private RoundKey _currentRecordKey = new RoundKey();
    private RoundKey _currentPlayKey = new RoundKey();

    /// <summary>
    /// Absolute frame numbers taken one frame before Start. A frame is stored or looked up relative
    /// to them: with _recordStartFrame = 499, absolute frame 620 is recorded as frame 121.
    /// </summary>
    private int _recordStartFrame;
    private int _playStartFrame;


    //Buff
    private int _frameBuffRange = 1000;
    /// <summary>
    /// -1 means no 2x buffer is in use. During 2x playback it indexes slots 0 to 999 of the four
    /// buffer arrays, each array being _frameBuffRange long. Slot f stands for recorded frames 2f-1
    /// and 2f past the buffer base.
    /// </summary>
    private int _frameBuffIndex = -1;
    private RecordAction[] _buffAction;
    private RecordAction[] _buffOPPAction;

    private RecordData[] _buffData;
    private RecordData[] _buffOPPData;

    /// <summary>
    /// Extra recorded frames that playback has run ahead of the wall clock through 2x mode. In 1x
    /// mode it is added to (frameCount - _playStartFrame) to find the recorded frame.
    /// </summary>
    private int _frameOffset;
    private bool _isTwoTimeMode;
    /// <summary>
    /// [0] holds the frame a pause began and [1] the frame it ended. UpdateRecordStartFrame and
    /// UpdatePlayStartFrame move the start frame by the difference, so paused frames do not advance
    /// the relative frame.
    /// </summary>
    private int[] _pauseDuration = new int[2];

    //SpeedData
    private float _changeTimeScaleTo;

    private int _recordRate = 2;

    /// <summary>
    /// Player motion segment. SyncReplayData sets a start from the current transform and an end
    /// from the snapshot. ReplayPlayer collapses start and end onto the action position. The public
    /// setters expose both ends to callers.
    /// </summary>
    private float _lastSyncTime;
    private float _syncDelay;
    private bool _artMove;
    private Vector3 _syncStartPosition;
    private Vector3 _syncEndPosition;
    private Vector3 _syncStartForward = Vector3.forward;
    private Vector3 _syncEndForward = Vector3.forward;
    private float _syncMoveSpeed;

    /// <summary>
    /// Opponent counterpart of the player sync fields, written by the three-argument SyncReplayData
    /// overload and by ReplayOpponent.
    /// </summary>
    private float _oppLastSyncTime;
    private float _oppSyncDelay;
    private bool _oppArtMove;
    private Vector3 _oppSyncStartPosition;
    private Vector3 _oppSyncEndPosition;
    private Vector3 _oppSyncStartForward = Vector3.forward;
    private Vector3 _oppSyncEndForward = Vector3.forward;
    private float _oppSyncMoveSpeed;

    /// <summary>
    /// Shared by both SyncReplayData overloads. It flips on every call that sees a changed HP, SP
    /// or DS, so the timer and HUD push happens only on every other such call, counting player and
    /// opponent calls together.
    /// </summary>
    private bool _updateTimeUp;

    //Record Action
    private FightingRecordRound _currentRecordRound;

    /// <summary>
    /// Teams keyed by FightingTeamKey.GetHashCode(). ReadFightingTeam rebuilds the whole set from
    /// server JSON, and RecordTeams adds or replaces single teams.
    /// </summary>
    private Dictionary<int, FightingTeam> _fightingTeams = new Dictionary<int, FightingTeam>();

    /// <summary>
    /// Every round recorded in this session or downloaded for replay. Recording writes here and
    /// replay reads from here, and GetFightingRecordFrames skips the server request when the
    /// requested key is already present.
    /// </summary>
    private Dictionary<RoundKey, FightingRecordRound> _recordRoundData =
        new Dictionary<RoundKey, FightingRecordRound>(new RoundKeyComparer());

    //Replay Action
    private FightingRecordRound _currentPlayRound;

    //Replay Effect
    private int _replayCameraTarget;
    private GameObject _trdCameraView;
    /// <summary>
    /// ReplayPlayer and ReplayOpponent raise these when a shield action replays. This class only
    /// ever sets them to true, so the public setters are the only way to clear them.
    /// </summary>
    private bool _replayBreakShield;
    private bool _replayResumeShield;
    private bool _replayOppBreakShield;
    private bool _replayOppResumeShield;

    //Debug
    private bool _debug = false;
    /// <summary>
    /// Filled by ToJSONFightingRecord and read as text by RankBattleEndRoundWithSaveRecord. It is
    /// cleared before each fill, so it holds one round at a time.
    /// </summary>
    JSONObject _jsObjectSaved = new JSONObject(JSONObject.Type.OBJECT);

    #endregion FIELDS

    #region PROPERTIES

    /// <summary>
    /// Creates the controller on first access. Every later access returns the same component, also
    /// after scene changes.
    /// </summary>
    public static FightingRecordController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("FightingRecordController");
                _instance = go.AddComponent<FightingRecordController>();
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    public static RecordPlayMode mode
    {
        get { return _mode; }
    }

    public static RecordState recordState
    {
        get { return _recordState; }
    }

    public static PlayState playState
    {
        get { return _playState; }
    }

    public static bool isActive
    {
        get { return _isActive; }
    }

    /// <summary>
    /// True only while the setting is on and the mode is Record.
    /// </summary>
    public static bool isSave2Server
    {
        get { return _isActive && _isSaveServer && 
                _mode == RecordPlayMode.Record; }
    }

    public static bool isRecordMode
    {
        get { return _isActive && _mode == RecordPlayMode.Record; }
    }

    public static bool isPlayMode
    {
        get { return _isActive && _mode == RecordPlayMode.Play; }
    }

    public static bool isBattleFinish 
    {
        get { return _isActive && _isBattleFinish; }
        set { _isBattleFinish = value; }
    }

    /// <summary>
    /// The getter is true only in active Play mode. The setter writes _isChallenger in any mode,
    /// and StartReplay reads that raw value to pick camera target 1 (player) or 2 (opponent).
    /// </summary>
    public static bool isPlayModeChallenger
    {
        get { return _isActive && _mode == RecordPlayMode.Play && 
                _isChallenger; }
        set { _isChallenger = value; }
    }

    public bool isTwoTimeMode
    {
        get { return _isTwoTimeMode; }
    }

    public int frameBuffIndex
    {
        get { return _frameBuffIndex; }
    }

    public int frameOffset
    {
        get { return _frameOffset; }
    }

    /// <summary>
    /// Returns the live array, so a caller writing an element changes the pause frames that the
    /// Update*StartFrame methods read.
    /// </summary>
    public int[] pauseDuration
    {
        get { return _pauseDuration; }
    }

    public int recordRate
    {
        get { return _recordRate; }
    }

    /// <summary>
    /// The four buffer getters return the live arrays. SetupSeedChangeFrameBuff replaces them with
    /// new arrays on every refill, so a reference held by a caller goes stale after a refill.
    /// </summary>
    public RecordAction[] buffAction
    {
        get { return _buffAction; }
    }

    public RecordAction[] buffOPPAction
    {
        get { return _buffOPPAction; }
    }

    public RecordData[] buffData
    {
        get { return _buffData; }
    }

    public RecordData[] buffOPPData
    {
        get { return _buffOPPData; }
    }

    public int recordStartFrame
    {
        get { return _recordStartFrame; }
    }

    public int playStartFrame
    {
        get { return _playStartFrame; }
    }

    public FightingRecordRound currentRecordRound
    {
        get { return _currentRecordRound; }
    }

    public FightingRecordRound currentPlayRound
    {
        get { return _currentPlayRound; }
    }

    public FightingTeamKey recordTeamKey 
    {
        get { return _recordTeamKey; }
    }

    public FightingTeamKey replayTeamKey
    {
        get { return _replayTeamKey; }
    }

    /// <summary>
    /// Player sync properties pass straight through to the fields, with no checks.
    /// </summary>
    public float lastSyncTime
    {
        get { return _lastSyncTime; }
        set { _lastSyncTime = value; }
    }

    public float syncDelay
    {
        get { return _syncDelay; }
        set { _syncDelay = value; }
    }

    public bool artMove
    {
        get { return _artMove; }
        set { _artMove = value; }
    }

    public Vector3 syncStartPosition
    {
        get { return _syncStartPosition; }
        set { _syncStartPosition = value; }
    }

    public Vector3 syncEndPosition
    {
        get { return _syncEndPosition; }
        set { _syncEndPosition = value; }
    }

    public Vector3 syncStartForward
    {
        get { return _syncStartForward; }
        set { _syncStartForward = value; }
    }

    public Vector3 syncEndForward
    {
        get { return _syncEndForward; }
        set { _syncEndForward = value; }
    }

    public float syncMoveSpeed
    {
        get { return _syncMoveSpeed; }
        set { _syncMoveSpeed = value; }
    }

    /// <summary>
    /// Opponent sync properties pass straight through to the opp fields, with no checks.
    /// </summary>
    public float oppLastSyncTime
    {
        get { return _oppLastSyncTime; }
        set { _oppLastSyncTime = value; }
    }

    public float oppSyncDelay
    {
        get { return _oppSyncDelay; }
        set { _oppSyncDelay = value; }
    }

    public bool oppArtMove
    {
        get { return _oppArtMove; }
        set { _oppArtMove = value; }
    }

    public Vector3 oppSyncStartPosition
    {
        get { return _oppSyncStartPosition; }
        set { _oppSyncStartPosition = value; }
    }

    public Vector3 oppSyncEndPosition
    {
        get { return _oppSyncEndPosition; }
        set { _oppSyncEndPosition = value; }
    }

    public Vector3 oppSyncStartForward
    {
        get { return _oppSyncStartForward; }
        set { _oppSyncStartForward = value; }
    }

    public Vector3 oppSyncEndForward
    {
        get { return _oppSyncEndForward; }
        set { _oppSyncEndForward = value; }
    }

    public float oppSyncMoveSpeed
    {
        get { return _oppSyncMoveSpeed; }
        set { _oppSyncMoveSpeed = value; }
    }

    public bool replayBreakShield
    {
        get { return _replayBreakShield; }
        set { _replayBreakShield = value; }
    }

    public bool replayResumeShield
    {
        get { return _replayResumeShield; }
        set { _replayResumeShield = value; }
    }

    public bool replayOppBreakShield
    {
        get { return _replayOppBreakShield; }
        set { _replayOppBreakShield = value; }
    }

        public bool replayOppResumeShield
        {
            get { return _replayOppResumeShield; }
            set { _replayOppResumeShield = value; }
        }

        #endregion PROPERTIES

        #region  Set&Reset_Function

        /// <summary>
        /// Uses frameCount - 1 so that the frame in which recording starts counts as relative frame
        /// 1: called at frame 500, start = 499 and 500 - 499 = 1.
        /// </summary>
        public void SetRecordStartFrame()
        {
            _recordStartFrame = Time.frameCount - 1;
        }

        /// <summary>
        /// Shifts the start forward by the pause length. A pause from frame 800 to 860 adds 60, so
        /// frame 861 maps to the same relative frame that frame 801 would have.
        /// </summary>
        public void UpdateRecordStartFrame()
        {
            _recordStartFrame += this.pauseDuration[1] - this.pauseDuration[0];
        }

        public void SetPlayStartFrame()
        {
            _playStartFrame = Time.frameCount - 1; //Start from frame 0
        }

        /// <summary>
        /// Same shift as UpdateRecordStartFrame, applied to the playback start so replay resumes at
        /// the frame where it paused.
        /// </summary>
        public void UpdatePlayStartFrame()
        {
            _playStartFrame += this.pauseDuration[1] - this.pauseDuration[0];
        }

        /// <summary>
        /// An argument of None leaves _mode as it was. Either way both state machines go back to
        /// None, so SetRecordState or SetPlayState must set Ready again before StartRecord or
        /// StartReplay will act.
        /// </summary>
        public void SetMode(RecordPlayMode setMode)
        {
            if (setMode == RecordPlayMode.Record)
                _mode = RecordPlayMode.Record;
            else if (setMode == RecordPlayMode.Play)
                _mode = RecordPlayMode.Play;

            _recordState = RecordState.None;
            _playState = PlayState.None;
        }

        /// <summary>
        /// Returns to normal play: no mode, no state and 1x buffer mode off. The round data and
        /// teams are kept.
        /// </summary>
        public void ResetModeState()
        {
            //Reset
            if (_debug) Debug.Log("reset mode");

            _mode = RecordPlayMode.None;
            _recordState = RecordState.None;
            _playState = PlayState.None;
            _isTwoTimeMode = false;
        }

        public void SetRecordState(RecordState recordState)
        {
            _recordState = recordState;
        }

        public void SetPlayState(PlayState playState)
        {
            _playState = playState;
        }

        //Keys
        public void SetCurrentRecordKey(int round, int type, int pvpround,
                                        long playerID, long opponentID, string locktime)
        {

            if (_debug)
            {
                Debug.Log(string.Format("Set RECORD Round Key: ({0},{1},{2},{3},{4},{5})", round, type, pvpround, playerID, opponentID, locktime));
            }

            // Changes the shared key in place. Rounds already in _recordRoundData keep their own
            // key copies, so later record calls go to whichever round matches the new values.
            _currentRecordKey.SetRoundKey(round, type, pvpround, playerID, opponentID, locktime);
            //RECORD
        }

        /// <summary>
        /// Clears _currentRecordRound first, so a miss leaves it null. StopRecord needs a true
        /// result here before ShiftFramesThroughTimeScale, which reads _currentRecordRound.
        /// </summary>
        public bool SetCurrentRecordRound(RoundKey roundKey)
        {
            if (_debug) Debug.Log("Set Record Round");

            ResetCurrentRecordRound();
            if (_recordRoundData.ContainsKey(roundKey))
            {
                this._currentRecordRound = this._recordRoundData[roundKey];
                return true;
            }
            return false;
        }

        public void ResetCurrentRecordRound()
        {
            this._currentRecordRound = null;
        }

        /// <summary>
        /// Logs the speed at the current relative frame, creating the round under a key copy if
        /// needed. StartRecord calls this in the same frame as SetRecordStartFrame, which makes the
        /// entry at frame 1 that ShiftFramesThroughTimeScale reads as the starting speed.
        /// </summary>
        public void SetCurrentRecordSpeed(float speed)
        {
            if (_recordRoundData.ContainsKey(_currentRecordKey))
            {
                _recordRoundData[_currentRecordKey].SetSpeedChangedFrame(
                    Time.frameCount - _recordStartFrame, speed);

                if (_debug) Debug.Log("Switch to speed " + speed + " at frame " + (Time.frameCount - _recordStartFrame));
            }
            else
            {
                RoundKey k = new RoundKey(_currentRecordKey.roundNumber, _currentRecordKey.roundType, _currentRecordKey.pvpRoundNumber,
                    _currentRecordKey.playerID, _currentRecordKey.opponentID, _currentRecordKey.lockTime);

                // The round object is given the live _currentRecordKey while the dictionary key is
                // the copy k.
                FightingRecordRound f = new FightingRecordRound(_currentRecordKey);
                _recordRoundData.Add(k, f);
                _recordRoundData[_currentRecordKey].SetSpeedChangedFrame(
                    Time.frameCount - _recordStartFrame, speed);

                if (_debug) Debug.Log("Switch to speed " + speed + " at frame " + (Time.frameCount - _recordStartFrame));
            }
        }

        public void SetCurrentPlayKey(int round, int type, int pvpround,
                                      long playerID, long opponentID, string lockTime)
        {
            // Sets the key that StartReplay looks up in _recordRoundData, changed in place like
            // the record key.
            _currentPlayKey.SetRoundKey(round, type, pvpround, playerID, opponentID, lockTime); //PLAY

            if (_debug)
            {
                Debug.LogError(string.Format("Set PLAY Round Key: ({0},{1},{2},{3},{4},{5})", round, type, pvpround, playerID, opponentID, lockTime));
            }
        }

        /// <summary>
        /// On success it sets the round that ReplayPlayer, ReplayOpponent and
        /// SetupSeedChangeFrameBuff read. On a miss the round is left null, which makes both replay
        /// methods do nothing.
        /// </summary>
        public bool SetCurrentPlayRound(RoundKey roundKey)
        {
            if (_debug) Debug.Log("Set PlayRound");

            ResetCurrentPlayRound();
            if (_recordRoundData.ContainsKey(roundKey))
            {
                this._currentPlayRound = this._recordRoundData[roundKey];

                if (_debug)
                {
                    Debug.LogWarning("player action:" + _currentPlayRound.printSelfAction());
                    Debug.LogWarning("opponent action:" + _currentPlayRound.printOpponentAction());
                }

                return true;
            }
            else return false;
        }

        public void ResetCurrentPlayRound()
        {
            this._currentPlayRound = null;
        }

        /// <summary>
        /// Target 1 follows the player's APControl and target 2 the opponent's, both by re-enabling
        /// SmoothFollow. Target 3 starts the third-person tween. Any other value, or a camera
        /// without SmoothFollow, changes nothing.
        /// </summary>
        public void ResetReplayCamera()
        {
            if (this._mainCamera.GetComponent<SmoothFollow>() != null)
            {
                if (_replayCameraTarget == 1)
                {
                    this._mainCamera.GetComponent<SmoothFollow>().FocusOn(
                        this._mainController.MainPC.GetComponent<CharAnimation>().APControl);
                    this._mainCamera.GetComponent<SmoothFollow>().enabled = true;
                }

                if (_replayCameraTarget == 2)
                {
                    this._mainCamera.GetComponent<SmoothFollow>().FocusOn(
                        this._mainController.MainPVPOpponent.GetComponent<CharAnimation>().APControl);
                    this._mainCamera.GetComponent<SmoothFollow>().enabled = true;
                }

                if (_replayCameraTarget == 3)
                {
                    StartCoroutine(TweenCameraTrd());
                }
            }
        }

        /// <summary>
        /// isStart writes slot 0 and otherwise slot 1. Each call overwrites the previous value, so
        /// only the latest pause counts.
        /// </summary>
        public void SetPauseDuration(bool isStart, int frame)
        {
            if (isStart) _pauseDuration[0] = frame;
            else _pauseDuration[1] = frame;
        }

        /// <summary>
        /// An existing hash is replaced in any mode. A new hash is stored only while Pvp is active
        /// and one-by-one; otherwise the team is dropped without notice.
        /// </summary>
        public void RecordTeams(int hashcode, FightingTeam teams)
        {
            if (_fightingTeams.ContainsKey(hashcode))
            {
                if (_debug) Debug.Log("Duplicated TeamKey and Replace it!");

                _fightingTeams[hashcode] = teams;
            }
            else if(Pvp.active && Pvp.IsOneByOne)
            {
                _fightingTeams.Add(hashcode, teams);
            }
        }

        /// <summary>
        /// Returns null for an unknown hash. GetFightingRecordFrames passes that result straight on
        /// to SetupPVPCrossSceneBattleData.
        /// </summary>
        public FightingTeam LoadTeams(int hashcode)
        {
            if (_fightingTeams.ContainsKey(hashcode))
                return _fightingTeams[hashcode];
            return null;
        }

        /// <summary>
        /// Stores one action of either fighter (selfOrOpponent true for the player, as the server
        /// path also uses). It creates the round under a key copy when the current key is new. json
        /// carries the action payload that the replay methods parse, "[]" when there is none.
        /// </summary>
        public void RecordKeyframeAction(bool selfOrOpponent,
                                         int keyframe, Vector3 pos, Vector3 forward, GamePadAction action, int hp, int sp, int ds, string json = "[]")
        {
            RoundKey k = new RoundKey(_currentRecordKey.roundNumber, _currentRecordKey.roundType, _currentRecordKey.pvpRoundNumber,
                    _currentRecordKey.playerID, _currentRecordKey.opponentID, _currentRecordKey.lockTime);

            if (!_recordRoundData.ContainsKey(_currentRecordKey))
            {
                FightingRecordRound f = new FightingRecordRound(_currentRecordKey);
                _recordRoundData.Add(k, f);
            }

            // Turns the absolute frame into a relative one: keyframe 620 with a start of 499 is
            // stored at frame 121, the index ReplayPlayer later rebuilds from frameCount -
            // _playStartFrame.
            keyframe = keyframe - _recordStartFrame;
            _recordRoundData[k].AddRecord(selfOrOpponent, keyframe, 
                new RecordAction(keyframe, pos, forward, action, hp, sp, ds, json));
        }

        /// <summary>
        /// Stores a state snapshot (position, facing, move speed, stats and timer) under the same
        /// relative-frame rule as actions. The SyncReplayData overloads consume these snapshots.
        /// </summary>
        public void RecordKeyframeData(bool selfOrOpponent,
                                       int keyframe, Vector3 pos, Vector3 forward, float moveSpeed, int hp, int sp, int ds, int timer)
        {
            RoundKey k = new RoundKey(_currentRecordKey.roundNumber, _currentRecordKey.roundType, _currentRecordKey.pvpRoundNumber,
                _currentRecordKey.playerID, _currentRecordKey.opponentID, _currentRecordKey.lockTime);

            if (!_recordRoundData.ContainsKey(_currentRecordKey))
            {
                FightingRecordRound f = new FightingRecordRound(_currentRecordKey);
                _recordRoundData.Add(k, f);
            }

            keyframe = keyframe - _recordStartFrame;
            _recordRoundData[k].AddRecord(selfOrOpponent, keyframe, new RecordData(keyframe, pos, forward, moveSpeed, hp, sp, ds, timer));
        }

        /// <summary>
        /// Returns null when nothing was recorded under the current key.
        /// RankBattleEndRoundWithSaveRecord dereferences the result, so a round must exist before
        /// CallSaveRecord.
        /// </summary>
        public FightingRecordRound GetRecordData()
        {
            if (_recordRoundData.ContainsKey(_currentRecordKey))
                return _recordRoundData[_currentRecordKey];
            else return null;
        }


        /// <summary>
        /// Remaps a round recorded partly above 1x onto a 1x timeline. Each fast recorded frame
        /// spans speed real frames, so with speed s from segment start a, frame f moves to a +
        /// s*(f-a) + dFrame. Example: at 2x from frame 1, frame 50 goes to 99 and frame 100 to 199.
        /// Before it runs, _currentRecordRound must equal the current round, as StopRecord ensures.
        /// </summary>
        public void ShiftFramesThroughTimeScale()
        {
            //----Determine whether re-shift needed----
            bool isNeedShift = false;

            // A round that never ran above 1x keeps its frames unchanged.
            foreach (var changedSpeed in this._recordRoundData[this._currentRecordKey].speedChangedAtFrame.Values)
            {
                if (changedSpeed > 1.0f) isNeedShift = true;
            }

            if (!isNeedShift)
            {
                if (_debug) Debug.Log("no need to shift frame.");
                return;
            }
            //------------------------------------------

            Dictionary<int, RecordAction> tempAction = new Dictionary<int, RecordAction>();
            // The remapped frames collect in new dictionaries and replace the round's four
            // collections only at the end, so the source frames stay readable throughout the loop.
            Dictionary<int, RecordData> tempData = new Dictionary<int, RecordData>();
            Dictionary<int, RecordAction> tempOpponentAction = new Dictionary<int, RecordAction>();
            Dictionary<int, RecordData> tempOpponentData = new Dictionary<int, RecordData>();

            bool isChanged = false;

            if (this._recordRoundData.ContainsKey(_currentRecordKey))
            {
                // The starting speed comes from the frame 1 entry that StartRecord writes through
                // SetCurrentRecordSpeed.
                float nowSpeed = this._recordRoundData[_currentRecordKey].speedChangedAtFrame[1];
                int shiftedFrame = 0;
                int dFrame = 0;
                int[] s2sFrame = new int[2];

                // s2sFrame[0] marks where the current fast segment began, and s2sFrame[1] where it
                // ended. A round that starts fast has its segment begin at frame 1.
                if (nowSpeed > 1.0f) s2sFrame[0] = 1;

                // Walks every relative frame from 0 through lastFrame inclusive, visiting the four
                // collections and the speed log at each one.
                for (int f = 0; f <= _recordRoundData[_currentRecordKey].lastFrame; f++)
                {
                    if (nowSpeed > 1.0f)
                    {
                        // Same as start + speed*(f - start) + dFrame. With speed 2, start 1 and
                        // dFrame 0, frame 51 gives 2*51 - 1 = 101. Convert.ToInt32 rounds a float
                        // to the nearest integer, with halves going to the even neighbour.
                        shiftedFrame = (Convert.ToInt32(nowSpeed / 1.0f * f + (1.0f - nowSpeed) / 1.0f * s2sFrame[0] + dFrame));

                        if (_debug) Debug.Log("now_scale: " + nowSpeed + ", shifted_frame: " + shiftedFrame);
                    }
                    else
                    {
                        // At 1x a frame only moves by the time that earlier fast segments gained.
                        shiftedFrame = (f + dFrame);
                        if (_debug) Debug.Log("now_scale: " + nowSpeed + ", shifted_frame: " + shiftedFrame);
                    }

                    // Entries are deep-copied. When two source frames land on one shifted frame,
                    // the later source frame replaces the earlier one.
                    if (_currentRecordRound.recordAction.ContainsKey(f))
                    {
                        RecordAction tmp = new RecordAction();
                        tmp.copyRecord(_currentRecordRound.recordAction[f]);

                        if (!tempAction.ContainsKey(shiftedFrame))
                            tempAction.Add(shiftedFrame, tmp);
                        else
                        {
                            if (_debug) Debug.Log("Duplicate Shifted_frame: " + shiftedFrame + " on tmp_action");
                            tempAction[shiftedFrame] = tmp;
                        }

                    }

                    if (_currentRecordRound.recordData.ContainsKey(f))
                    {
                        RecordData tmp = new RecordData();
                        tmp.CopyRecord(_currentRecordRound.recordData[f]);

                        if (!tempData.ContainsKey(shiftedFrame))
                            tempData.Add(shiftedFrame, tmp);
                        else
                        {
                            if (_debug) Debug.Log("Duplicate Shifted_frame: " + shiftedFrame + " on tmp_action");
                            tempData[shiftedFrame] = tmp;
                        }

                    }

                    if (_currentRecordRound.opponentRecordAction.ContainsKey(f))
                    {
                        RecordAction tmp = new RecordAction();
                        tmp.copyRecord(_currentRecordRound.opponentRecordAction[f]);

                        if (!tempOpponentAction.ContainsKey(shiftedFrame))
                            tempOpponentAction.Add(shiftedFrame, tmp);
                        else
                        {
                            if (_debug) Debug.Log("Duplicate Shifted_frame: " + shiftedFrame + " on tmp_opp_action");
                            tempOpponentAction[shiftedFrame] = tmp;
                        }


                    }

                    if (_currentRecordRound.opponentRecordData.ContainsKey(f))
                    {
                        RecordData tmp = new RecordData();
                        tmp.CopyRecord(_currentRecordRound.opponentRecordData[f]);

                        if (!tempOpponentData.ContainsKey(shiftedFrame))
                            tempOpponentData.Add(shiftedFrame, tmp);
                        else
                        {
                            if (_debug) Debug.Log("Duplicate Shifted_frame: " + shiftedFrame + " on tmp_action");
                            tempOpponentData[shiftedFrame] = tmp;
                        }


                    }

                    // A speed change logged at frame f takes effect from frame f+1, because frame
                    // f has already been mapped above with the old speed.
                    if (this._recordRoundData[this._currentRecordKey].speedChangedAtFrame.ContainsKey(f))
                    {
                        if (nowSpeed == 1.0f && this._recordRoundData[this._currentRecordKey].speedChangedAtFrame[f] > 1.0f)
                        {
                            s2sFrame[0] = f;
                            nowSpeed = this._recordRoundData[this._currentRecordKey].speedChangedAtFrame[f];
                        }
                        else if (nowSpeed > 1.0f && this._recordRoundData[this._currentRecordKey].speedChangedAtFrame[f] == 1.0f/*speedchange back to normal*/)
                        {
                            // Closing a fast segment adds its gained frames to dFrame. Example: 2x
                            // from frame 1 to frame 101 adds (101-1)*(2-1) = 100. Frame 101 was
                            // mapped to 201 and frame 102 now maps to 102+100 = 202, so the
                            // timeline stays continuous.
                            s2sFrame[1] = f;
                            dFrame += Convert.ToInt32((s2sFrame[1] - s2sFrame[0]) * (nowSpeed - 1.0f));
                            nowSpeed = 1.0f;
                            s2sFrame[0] = 0;
                            s2sFrame[1] = 0;
                        }
                        else
                        {
                            // A change from 1x to 1x, from one speed above 1 to another, or to a
                            // speed below 1 lands here. It sets the speed to 1 without adding
                            // anything to dFrame.
                            nowSpeed = 1.0f;
                        }
                    }

                    // isChanged only feeds the debug log below.
                    if (shiftedFrame != f) isChanged = true;

                }

                // Hands the four remapped dictionaries to the round.
                this._recordRoundData[this._currentRecordKey].UpdateRecord(tempAction, tempData, tempOpponentAction, tempOpponentData);

                if (_debug && isChanged) Debug.Log("frame has been change.");
            }
        }

        /// <summary>
        /// Makes sure the current key has a round. An existing round is reset rather than replaced,
        /// so references to it held by _currentRecordRound or _currentPlayRound stay on the same
        /// object.
        /// </summary>
        public void InitRecordData()
        {
            // Like the record paths, this stores a copy of _currentRecordKey as the key.
            if(!_recordRoundData.ContainsKey(_currentRecordKey))
            {
                FightingRecordRound f = new FightingRecordRound(_currentRecordKey);
                _recordRoundData.Add(new RoundKey(_currentRecordKey.roundNumber, _currentRecordKey.roundType, _currentRecordKey.pvpRoundNumber,
                    _currentRecordKey.playerID, _currentRecordKey.opponentID, _currentRecordKey.lockTime), f);
            }
            else
            {
                _recordRoundData[_currentRecordKey].ResetRecordRoundData();
            }
        }

        #endregion Set&Reset_Function

        /// <summary>
        /// Binds this scene's camera, HUD, fighting state and input objects. FindGameObjectWithTag
        /// returns null when no object carries the "UICamera" tag, and calling GetComponent on that
        /// null throws NullReferenceException.
        /// </summary>
        public void SceneInit(TELRIRELMainController mainController)
        {
            _camera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<UICamera>();
            _mainCamera = mainController.MainCamera;
            _mainController = mainController;
            _HUDReplay = mainController._pHUDReplay;
            _fightingState = mainController.GetComponent<TELRIRELFightingState>();

            // The joystick is optional; without one, _joystick keeps whatever it held before.
            GameObject joystickgo = GameObject.FindGameObjectWithTag("joystick");
            if (joystickgo)
            {
                _joystick = joystickgo.GetComponent<JoystickUI>();
            }

            _padButtonObject = mainController.GamePadButton.gameObject;
            _HUDJoystick = mainController._pHUDJoysticCtrl.gameObject;

        }

        public void StopAllActionInScene() //After SceneInit()
        {
            // Disables the AI of every active enemy whose NPCAI is enabled, so the scene's own
            // logic does not move them during replay.
            List<GameObject> enemies = this._fightingState.Enemies;

            foreach (GameObject enemy in enemies)
            {
                if (enemy.activeSelf && enemy.GetComponent<NPCAI>().enabled)
                {
                    enemy.GetComponent<NPCAI>().enabled = false;
                }
            }

            // In one-by-one PvP the player's CharController goes off too, so input cannot move the
            // player while replay drives it.
            if (Pvp.IsOneByOne)
                this._mainController.MainPC.GetComponent<CharController>().enabled = false;

        }

        /// <summary>
        /// Switches off the opponent's AI only when it is active in a one-by-one fight, leaving its
        /// movement to ReplayOpponent.
        /// </summary>
        public void ResetOpponentControl()
        {
            if (Pvp.IsOneByOne && _mainController.MainPVPOpponent.activeSelf)
            {
                this._mainController.MainPVPOpponent.GetComponent<NPCAI>().enabled = false;
            }
        }

        /// <summary>
        /// Hands the player back to manual control: CharController on, NPCAI and NPCController off.
        /// The chained assignment sets both of them to false.
        /// </summary>
        public void ResetPlayerControl()
        {
            if (Pvp.IsOneByOne)
            {
                this._mainController.MainPC.GetComponent<CharController>().enabled = true;
                this._mainController.MainPC.GetComponent<NPCAI>().enabled =
                    this._mainController.MainPC.GetComponent<NPCController>().enabled = false;
            }
        }

        /// <summary>
        /// Auto fighting swaps manual control for the NPC controller plus AI; otherwise the same
        /// two component sets swap back.
        /// </summary>
        public void AdjustAutoFighting()
        {
            if (this._mainController.autoFighting)
            {
                this._mainController.MainPC.GetComponent<CharController>().enabled = false;
                NPCAI npc_ai = this._mainController.MainPC.GetComponent<NPCAI>();
                this._mainController.MainPC.GetComponent<NPCController>().enabled = npc_ai.enabled = true;
            }
            else
            {
                this._mainController.MainPC.GetComponent<CharController>().enabled = true;
                NPCAI npc_ai = this._mainController.MainPC.GetComponent<NPCAI>();
                this._mainController.MainPC.GetComponent<NPCController>().enabled = npc_ai.enabled = false;
            }
        }

        /// <summary>
        /// Clears the mode first so the current scene runs as normal play. The click handler then
        /// sets Play mode and reloads the current level, and the static _mode carries Play into the
        /// reloaded scene.
        /// </summary>
        public void SetReplayBtn(GameObject go)
        {
            ResetModeState(); //Change to normal mode.

            EventDelegate.Add(go.GetComponent<UIButton>().onClick, 
                delegate()
                {
                    // The replay always starts again from PvP round 1. A round value of 0 or less
                    // fails both checks and the click does nothing.
                    if (_mainController.PVPRound > 1)
                    {
                        _mainController.PVPRound = 1;
                    }

                    if (_mainController.PVPRound == 1)
                    {
                        SetMode(RecordPlayMode.Play);
                        PvpRankBattle.SetStartRoundTime();
                        Application.LoadLevel(Application.loadedLevel); //Refresh
                    }
                }
                );
        }

        #region start_Control_Function

        /// <summary>
        /// Acts only from Record with RecordReady. It fixes the start frame, moves to RecordIng and
        /// logs the current time scale at relative frame 1.
        /// </summary>
        public void StartRecord()
        {
            if (mode == RecordPlayMode.Record && recordState == RecordState.RecordReady)
            {
                if (_debug) Debug.Log("startRecord(): " + mode + "state: " + recordState);

                SetRecordStartFrame();
                _recordState = RecordState.RecordIng;

                SetCurrentRecordSpeed(PauseController.Instance.TimeScaleValue);
            }
        }

        /// <summary>
        /// Acts only while RecordIng. playerDead and the final length are stored. Example: start
        /// 499 and frameCount 2300 give 2300 - 499 + 1 = 1802.
        /// </summary>
        public void StopRecord(int frameCount, bool playerDead)
        {
            if (_mode == RecordPlayMode.Record && _recordState == RecordState.RecordIng)
            {
                if (_debug) Debug.Log("stopRecord(): " + mode + "state: " + recordState);

                _recordState = RecordState.RecordStop;
                _recordRoundData[_currentRecordKey].SetFinalResult(frameCount - _recordStartFrame + 1, playerDead);

                // The frame rate goes with the round before it is saved. StartReplay later applies
                // it as Application.targetFrameRate.
                SaveRecordFrameRate();

                Debug.LogWarning("Action: " + _recordRoundData[_currentRecordKey].recordAction.Count + "__");
                Debug.LogWarning("Action_OPP: " + _recordRoundData[_currentRecordKey].opponentRecordAction.Count + "__");
                Debug.LogWarning("Data: " + _recordRoundData[_currentRecordKey].recordData.Count + "__");
                Debug.LogWarning("Data_OPP: " + _recordRoundData[_currentRecordKey].opponentRecordData.Count + "__");

                // ShiftFramesThroughTimeScale reads _currentRecordRound, so the round has to be
                // selected first. The shift is skipped in demo mode and whenever selection fails.
                bool isSetCurrentRound = this.SetCurrentRecordRound(this._currentRecordKey);

                if (isSetCurrentRound && !GameSettings.IsDemoMode)
                {
                    ShiftFramesThroughTimeScale();
                }
                else
                {
                    if (_debug) Debug.LogError("Error: Set CurrentRecordRound.");
                }
            }
        }

        /// <summary>
        /// Returns the record state to None only after StopRecord; calls in any other state are
        /// ignored.
        /// </summary>
        public void EndRecord()
        {
            if (_mode == RecordPlayMode.Record && _recordState == RecordState.RecordStop)
            {
                if (_debug) Debug.Log("endRecord(): " + mode + "state: " + recordState);

                _recordState = RecordState.None;
            }
        }

        /// <summary>
        /// Succeeds only in Play mode with PlayReady and a stored round for the play key. It resets
        /// all speed-buffer state, forces 1x and applies the recorded frame rate. It returns true
        /// only when _HUDReplay is set, although the state has already moved to PlayIng by then.
        /// </summary>
        public bool StartReplay()
        {
            bool isInitSuccess = false;

            if (_mode == RecordPlayMode.Play && _playState == PlayState.PlayReady && _recordRoundData.ContainsKey(_currentPlayKey))
            {
                bool isSuccess = SetCurrentPlayRound(_currentPlayKey);

                if (isSuccess)
                {
                    if (_debug) Debug.Log("startReplay(): " + mode + "state: " + playState);

                    CloseBottomHUD();
                    SetPlayStartFrame();
                    _playState = PlayState.PlayIng;

                    // Opens on the challenger's own fighter (target 1) or on the opponent (target
                    // 2).
                    _replayCameraTarget = (_isChallenger) ? 1 : 2;

                    _isTwoTimeMode = false;
                    _frameOffset = 0;
                    _changeTimeScaleTo = 0.0f;
                    _frameBuffIndex = 0;

                    PauseController.Instance.SetTimeScaleValue(1.0f);

                    // Playing at the recorded frame rate keeps one recorded frame per rendered
                    // frame in step with the original timing.
                    Application.targetFrameRate = _currentPlayRound.recordFrameRate;

                    if (_HUDReplay != null)
                    {
                        SetHUDReplayUI(_replayCameraTarget);
                        ResetReplayCamera();

                        // Clearing before adding keeps handlers from stacking when replay starts
                        // again on the same HUD.
                        if (_HUDReplay.GetComponent<HUDReplay>().PauseButton.onClick.Count > 0)
                            _HUDReplay.GetComponent<HUDReplay>().PauseButton.onClick.Clear();

                        EventDelegate.Add(_HUDReplay.GetComponent<HUDReplay>().PauseButton.onClick, () =>
                        {
                            OnHUDPauseBtnClick();
                        });

                        if (_HUDReplay.GetComponent<HUDReplay>().SpeedButton.onClick.Count > 0)
                            _HUDReplay.GetComponent<HUDReplay>().SpeedButton.onClick.Clear();

                        EventDelegate.Add(_HUDReplay.GetComponent<HUDReplay>().SpeedButton.onClick, () =>
                        {
                            OnHUDSpeedBtnClick();
                        });

                        isInitSuccess = true;
                    }
                }
            }

            return isInitSuccess;
        }

        public void StopReplay()
        {
            // Acts only while PlayIng; it stops playback and hides the replay HUD.
            if (_mode == RecordPlayMode.Play && _playState == PlayState.PlayIng)                {
                if(_debug) Debug.Log("stopReplay(): " + mode + "state: " + playState);
                _playState = PlayState.PlayStop;

                CloseHUDReplayUI();
            }
        }

        /// <summary>
        /// Returns the play state to None only after StopReplay.
        /// </summary>
        public void EndReplay()
        {
            if (_mode == RecordPlayMode.Play && _playState == PlayState.PlayStop)
            {
                if (_debug) Debug.Log("endReplay(): " + mode + "state: " + playState);

                _playState = PlayState.None;
            }
        }

        /// <summary>
        /// Picks the player's action for the current replay frame and applies it. In 1x mode the
        /// frame is frameCount - _playStartFrame + _frameOffset: start 999, frameCount 1100 and
        /// offset 300 give 401. In 2x mode the action comes from the buffer slot, which may be
        /// null, and then nothing happens.
        /// </summary>
        public void ReplayPlayer()
        {
            if (_mode == RecordPlayMode.Play && _playState == PlayState.PlayIng && _currentPlayRound != null)
            {
                RecordAction playerAction = null;

                int frame = Time.frameCount - _playStartFrame;

                if (_isTwoTimeMode)
                {
                    frame = _frameBuffIndex;
                    playerAction = _buffAction[_frameBuffIndex];
                }
                else
                {
                    frame += _frameOffset;
                    if (_currentPlayRound.recordAction.ContainsKey(frame))
                        playerAction = _currentPlayRound.recordAction[frame];
                }

                CharController playerCC = _mainController.MainPC.GetComponent<CharController>();
                CharacterAttribute playerAttr = _mainController.MainPCAttr;

                // Stats are set from the action and the HUD is refreshed before the
                // action-specific message, so handlers see the recorded HP, SP and DS.
                if (playerAction != null && playerCC != null && playerAttr != null)
                {
                    if (playerCC.gameObject)
                    {
                        //Checked
                        if (playerAction.action != GamePadAction.OnHurtEvent)
                        {
                            // Moves the player onto the recorded position and facing and sets both
                            // ends of the sync segment to that point. Hurt actions skip this and
                            // keep the current position.
                            playerCC.gameObject.transform.position =
                                this._syncEndPosition =
                                this._syncStartPosition = playerAction.position;

                            // Zeroes the APControl child offset so the snapped transform position
                            // is where the model shows.
                            playerCC.GetComponent<CharAnimation>().APControl.localPosition = Vector3.zero;

                            playerCC.gameObject.transform.forward =
                                this._syncEndForward =
                                this._syncStartForward = playerAction.forward;
                        }

                        playerAttr.HP = playerAction.hp;
                        playerAttr.SP = playerAction.sp;
                        playerAttr.DS = playerAction.ds;

                        _mainController.UpdateHUDPlayerState(true);
                    }

                    // Payload formats: for DoAttack the first list element is the attack number;
                    // for OnHurtEvent the whole string goes to CHurtInfo.JsonLoad. Only DoAttack
                    // indexes o1.
                    string s = playerAction.json;

                    //obj
                    List<object> o1 = Json.Deserialize(s) as List<object>;

                    switch (playerAction.action)
                    {
                        case GamePadAction.DoAttack:
                            playerCC.SendMessage("_PlayAttack", Convert.ToInt32(o1[0]), SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.DoDodge:
                            playerCC.SendMessage("DidDodge", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnSkill:
                            Debug.LogWarning(Time.frameCount + "; player OnSkill: " + playerCC.gameObject.transform.position.ToString() + ", "
                                + playerCC.GetComponent<CharAnimation>().APControl.position.ToString());

                            playerCC.SendMessage("DidAttackSkill", SendMessageOptions.DontRequireReceiver);

                            // Plays the skill talk show only when the viewer is the challenger,
                            // the side ReplayPlayer drives.
                            if (_isChallenger)
                                TalkShowSystem.Instance.PlayTalkShow(_mainController.MainPCCard.InfoID, TalkShow.Type.Skill, true, false,
                                    _mainController.MainPC.GetComponent<CharAnimation>().APControl);
                            break;
                        case GamePadAction.OnFeverSkill:
                            playerCC.SendMessage("DidFeverSkill", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnBreakShield:
                            _replayBreakShield = true;
                            playerCC.SendMessage("OnBreakShield", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnResumeShield:
                            _replayResumeShield = true;
                            playerCC.SendMessage("OnResumeShield", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnHurtEvent:
                            Debug.LogWarning("player OnHurtEvent call: " + Time.frameCount + " " + 
                                playerCC.gameObject.transform.position.ToString() + ", " +
                                playerCC.GetComponent<CharAnimation>().APControl.position);

                            playerCC.SendMessage("OnHurtWithEvent", 
                                CHurtInfo.JsonLoad(s), SendMessageOptions.DontRequireReceiver);

                            Debug.LogWarning("(after)player OnHurtEvent call: " + Time.frameCount + " " +
                                playerCC.gameObject.transform.position.ToString() + ", " +
                                playerCC.GetComponent<CharAnimation>().APControl.position);
                            break;
                        //For innermore state
                        case GamePadAction.OnDead:
                            // The death callback receives this controller's own gameObject as its
                            // argument, not the player's. PlayerDead then goes to the main
                            // controller.
                            if(_mainController.MainPC.GetComponent<HealthController>().OnDeadCallBack != null)
                                _mainController.MainPC.GetComponent<HealthController>().OnDeadCallBack.Invoke(gameObject);

                            _mainController.MainPC.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
                            _mainController.gameObject.SendMessage("PlayerDead", SendMessageOptions.DontRequireReceiver);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ReplayPlayer for the opponent, using the opponent action collections and
        /// buffer. It also takes the 1x-mode frame index from frameCount, _playStartFrame and
        /// _frameOffset.
        /// </summary>
        public void ReplayOpponent()
        {
            if (_mode == RecordPlayMode.Play && _playState == PlayState.PlayIng && _currentPlayRound != null)
            {
                RecordAction oppAction = null;

                int frame = Time.frameCount - _playStartFrame;

                if (_isTwoTimeMode)
                {
                    frame = _frameBuffIndex;
                    oppAction = _buffOPPAction[_frameBuffIndex];
                }
                else
                {
                    frame += _frameOffset;
                    if (_currentPlayRound.opponentRecordAction.ContainsKey(frame))
                        oppAction = _currentPlayRound.opponentRecordAction[frame];
                }

                GameObject oppGO = _mainController.MainPVPOpponent;
                NPCController oppNPCCC = oppGO.GetComponent<NPCController>();
                CharacterAttribute oppAttr = oppGO.GetComponent<CharacterAttribute>();

                // An action is applied only when the opponent has NPCController and
                // CharacterAttribute components.
                if (oppAction != null && oppNPCCC != null && oppAttr != null && oppGO != null)
                {
                    //Checked
                    if (oppAction.action != GamePadAction.OnHurtEvent)
                    {
                        // Snaps the opponent to the recorded position and facing and collapses its
                        // sync segment onto that point; hurt actions keep the current position.
                        oppGO.transform.position =
                            this._oppSyncEndPosition =
                            this._oppSyncStartPosition = oppAction.position;
                  
                        oppGO.GetComponent<CharAnimation>().APControl.localPosition = Vector3.zero;

                        oppGO.transform.forward =
                            this._oppSyncEndForward =
                            this._oppSyncStartForward = oppAction.forward;

                    }
                    
                    oppAttr.HP = oppAction.hp;
                    oppAttr.SP = oppAction.sp;
                    oppAttr.DS = oppAction.ds;

                    _mainController.UpdateHUDPlayerState(true);


                    string s = oppAction.json;

                    //obj
                    List<object> o1 = Json.Deserialize(s) as List<object>;

                    switch (oppAction.action)
                    {
                        case GamePadAction.DoAttack:
                            oppNPCCC.SendMessage("_PlayAttack", Convert.ToInt32(o1[0]), SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.DoDodge:
                            oppNPCCC.SendMessage("DidDodge", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnSkill:
                            Debug.LogWarning(Time.frameCount + "; opponent OnSkill: " + oppNPCCC.gameObject.transform.position.ToString() + ", "
                                + oppNPCCC.GetComponent<CharAnimation>().APControl.position.ToString());

                            oppNPCCC.SendMessage("DidAttackSkill", SendMessageOptions.DontRequireReceiver);

                            // The opponent's skill talk show plays only when the viewer is not the
                            // challenger, the reverse of ReplayPlayer.
                            if (!_isChallenger)
                                TalkShowSystem.Instance.PlayTalkShow(_mainController.MainPVPOpponentCard.InfoID, TalkShow.Type.Skill, true, false,
                                    _mainController.MainPVPOpponent.GetComponent<CharAnimation>().APControl);
                            break;
                        case GamePadAction.OnFeverSkill:
                            oppNPCCC.SendMessage("DidFeverSkill", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnBreakShield:
                            _replayOppBreakShield = true;
                            oppNPCCC.SendMessage("OnBreakShield", SendMessageOptions.DontRequireReceiver);//opp
                            break;
                        case GamePadAction.OnResumeShield:
                            _replayOppResumeShield = true;
                            oppNPCCC.SendMessage("OnResumeShield", SendMessageOptions.DontRequireReceiver);
                            break;
                        case GamePadAction.OnHurtEvent:
                            Debug.LogWarning("opponent OnHurtEvent call: " + Time.frameCount + " " +
                                oppNPCCC.gameObject.transform.position.ToString() + ", " +
                                oppNPCCC.GetComponent<CharAnimation>().APControl.position.ToString());

                            oppNPCCC.SendMessage("OnHurtWithEvent",
                                CHurtInfo.JsonLoad(s), SendMessageOptions.DontRequireReceiver);

                            Debug.LogWarning("(after)opponent OnHurtEvent call: " + Time.frameCount + " " +
                                oppNPCCC.gameObject.transform.position.ToString() + ", " +
                                oppNPCCC.GetComponent<CharAnimation>().APControl.position.ToString());
                            break;
                        //For innermore state
                        case GamePadAction.OnDead:
                            // Like the player path, the callback gets this controller's
                            // gameObject. EnemyDead then carries the opponent's _iMonserID to the
                            // main controller.
                            if(oppGO.GetComponent<HealthController>().OnDeadCallBack != null)
                                oppGO.GetComponent<HealthController>().OnDeadCallBack.Invoke(gameObject);

                            oppNPCCC.gameObject.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
                            _mainController.gameObject.SendMessage("EnemyDead", oppGO.GetComponent<CharacterAttribute>()._iMonserID, SendMessageOptions.DontRequireReceiver);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion start_Control_Function

        /// <summary>
        /// Builds the player's motion segment from a snapshot. The start is the current transform
        /// and the end is the recorded position pushed forward by moveSpeed*delay, where delay is
        /// the real time since the previous call. Example: position (0,0,10), forward (0,0,1),
        /// speed 4 and delay 0.05 give an end of (0,0,10.2).
        /// </summary>
        public void SyncReplayData(RecordData recordData, CharController charController) //1
        {
            //保持這一幀的資訊，作為下一幀的起始位置
            float nTime = Time.realtimeSinceStartup;
            this._syncDelay = nTime - this._lastSyncTime;
            this._lastSyncTime = nTime;

			UnityEngine.CharacterController cc = charController.GetComponent<CharacterController>();

			bool collisionDetected = cc && cc.detectCollisions;

            // With collisions detected there is no push forward and the end is the raw recorded
            // position.
            float delay = (collisionDetected)? 0.0f : this._syncDelay;

            this._syncMoveSpeed = recordData.moveSpeed;
            _syncStartPosition = charController.transform.position;
            // A zero position or forward vector counts as "no value", and the previous end is kept
            // instead.
            _syncEndPosition = recordData.position != Vector3.zero ? recordData.position + _syncMoveSpeed * recordData.forward * delay : _syncEndPosition;

            _syncStartForward = charController.transform.forward;
            _syncEndForward = recordData.forward != Vector3.zero ? recordData.forward : _syncEndForward;

            // The recorded move speed also goes to the controller.
            charController.SetMoveSpeed(_syncMoveSpeed);

            bool tryToUpdateTime = false;

            CharacterAttribute attr = charController.GetComponent<CharacterAttribute>();

            // Each stat that differs is copied and marks the snapshot as changed. HP and DS also
            // refresh and show the HP bar when one exists among the children.
            if (attr.HP != recordData.hp)
            {
                tryToUpdateTime = true;
                attr.HP = recordData.hp;
                HUDHPBar bar = charController.GetComponentInChildren<HUDHPBar>();
                if (bar)
                {
                    bar.UpdateValue(attr.HP, attr.MaxHP);
                    bar.ShowBar(true);
                }
            }
            if (attr.SP != recordData.sp)
            {
                tryToUpdateTime = true;
                attr.SP = recordData.sp;
            }
            if (attr.DS != recordData.ds)
            {
                tryToUpdateTime = true;
                attr.DS = recordData.ds;
                HUDHPBar bar = charController.GetComponentInChildren<HUDHPBar>();
                if (bar)
                {
                    bar.UpdateDSValue(attr.DS, attr.MaxDS);
                    bar.ShowBar(true);
                }
            }

            // On a changed snapshot the recorded timer and HUD are applied only when _updateTimeUp
            // was false, and the flag then flips. Two changed snapshots in a row therefore apply
            // the timer once.
            if (tryToUpdateTime && TELRIRELMainController.Instance)
            {
                if (!_updateTimeUp)
                {
                    TELRIRELFightingState.Instance.Timer = recordData.timer;
                    TELRIRELMainController.Instance.UpdateHUDPlayerState(true);
                    _updateTimeUp = true;
                }
                else
                {
                    _updateTimeUp = false;
                }
            }
        }

        /// <summary>
        /// Opponent version of the sync above, writing the opp fields and reading the components of
        /// npc. isPlayer does not change the behaviour.
        /// </summary>
        public void SyncReplayData(bool isPlayer, RecordData recordData, GameObject npc)
        {
            NPCController npcController = npc.GetComponent<NPCController>();

            //保持這一幀的資訊，作為下一幀的起始位置
            float nTime = Time.realtimeSinceStartup;
            this._oppSyncDelay = nTime - this._oppLastSyncTime;
            this._oppLastSyncTime = nTime;

            // Same collision rule as the player overload: collisions on means the end point is not
            // pushed forward.
            bool collisionDetected = npcController.GetComponent<CharacterController>() && npcController.GetComponent<CharacterController>().detectCollisions;

            float delay = (collisionDetected) ? 0.0f : this._oppSyncDelay;

            this._oppSyncMoveSpeed = recordData.moveSpeed;
            _oppSyncStartPosition = npcController.transform.position;
            _oppSyncEndPosition = recordData.position != Vector3.zero ? recordData.position + _oppSyncMoveSpeed * recordData.forward * delay : _oppSyncEndPosition;

            _oppSyncStartForward = npcController.transform.forward;
            _oppSyncEndForward = recordData.forward != Vector3.zero ? recordData.forward : _oppSyncEndForward;

            npcController.SetMoveSpeed(_oppSyncMoveSpeed);

            bool tryToUpdateTime = false;

            CharacterAttribute attr = npcController.GetComponent<CharacterAttribute>();

            if (attr.HP != recordData.hp)
            {
                tryToUpdateTime = true;
                attr.HP = recordData.hp;
                HUDHPBar bar = npcController.GetComponentInChildren<HUDHPBar>();
                if (bar)
                {
                    bar.UpdateValue(attr.HP, attr.MaxHP);
                    bar.ShowBar(true);
                }
            }
            if (attr.SP != recordData.sp)
            {
                tryToUpdateTime = true;
                attr.SP = recordData.sp;
            }
            if (attr.DS != recordData.ds)
            {
                tryToUpdateTime = true;
                attr.DS = recordData.ds;
                HUDHPBar bar = npcController.GetComponentInChildren<HUDHPBar>();
                if (bar)
                {
                    bar.UpdateDSValue(attr.DS, attr.MaxDS);
                    bar.ShowBar(true);
                }
            }

            // Uses the same _updateTimeUp flag as the player overload, so player and opponent
            // calls alternate on one toggle.
            if (tryToUpdateTime && TELRIRELMainController.Instance)
            {
                if (!_updateTimeUp)
                {
                    TELRIRELFightingState.Instance.Timer = recordData.timer;
                    TELRIRELMainController.Instance.UpdateHUDPlayerState(true);
                    _updateTimeUp = true;
                }
                else
                {
                    _updateTimeUp = false;
                }
            }
        }

        /// <summary>
        /// In Play mode it hides the gamepad buttons and joystick HUD, leaving the replay with no
        /// input widgets. In other modes it does nothing.
        /// </summary>
        public void CloseBottomHUD()
        {
            if (_mode == RecordPlayMode.Play)
            {
                if (_padButtonObject)
                {
                    _padButtonObject.SetActive(false);
                }

                if (_HUDJoystick)
                {
                    _HUDJoystick.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Prepares rank-battle globals so the fighting scene starts as a replay of fTeams. It
        /// clones the opponent side and all equipment and totem cards, sets Pvp.opponent and the
        /// card album, switches to Play mode and then loads "FightingPage". fTeams null throws at
        /// the first field access.
        /// </summary>
        public void SetupPVPCrossSceneBattleData(FightingTeam fTeams, Action act = null)
        {
            Pvp.active = true;
            PvpRankBattle.SetStartRoundTime();
            Pvp.type = Pvp.PvpType.RankBattle;
            // The cross-scene table is cleared before BattleData goes in, so nothing from an
            // earlier battle is left in it.
            CrossSceneDataModel.Instance.Clear(); // clear before

            CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
            {
                LevelID = fTeams.fightingTeamKey.roundNumber,
                playerName = PlayerData.Instance.Name,
            };

            Pvp.LeaveType = 1;

            // roundType 2 selects the one-by-one rule; other types leave Pvp.rule unchanged.
            if (fTeams.fightingTeamKey.roundType == 2)
            {
                Pvp.rule = Pvp.PvpRule.OneByOne;
            }

            // repMembers keeps one entry per teamList entry, with null for missing or uncreatable
            // cards, so indexes stay aligned with teamList.
            Dictionary<string, Card> repCardAlbum = new Dictionary<string, Card>();
            List<Card> repMembers = new List<Card>();

            // The order matters: opponent members come first, so repMembers[0..2] are the
            // opponent's first three members when opponentMembers holds at least three entries.
            List<Card> teamList = new List<Card>();
            teamList.AddRange(fTeams.opponentMembers);
            teamList.AddRange(fTeams.opponentEquipments);
            teamList.AddRange(fTeams.playerEquipments);
            teamList.AddRange(fTeams.allTotems);

            foreach (Card card in teamList)
            {
                if (card != null)
                {
                    CreateCardInfo TemplateCI = new CreateCardInfo();
                    TemplateCI.CardID = card.ID;
                    TemplateCI.InfoID = card.InfoID;
                    TemplateCI.Level = card.Level;

                    // Each card is rebuilt from its template and then given the source card's
                    // progress fields. Ten skill levels, two skill exps, three equipment slots and
                    // six totem slots are copied by index.
                    Card repCard = CommonData.Instance.CardInfoTable.CreateCard(TemplateCI);

                    if (repCard != null)
                    {
                        repCard.Exp = card.Exp;
                        repCard.SkillLevelList[0] = card.SkillLevelList[0];
                        repCard.SkillLevelList[1] = card.SkillLevelList[1];
                        repCard.SkillLevelList[2] = card.SkillLevelList[2];
                        repCard.SkillLevelList[3] = card.SkillLevelList[3];
                        repCard.SkillLevelList[4] = card.SkillLevelList[4];
                        repCard.SkillLevelList[5] = card.SkillLevelList[5];
                        repCard.SkillLevelList[6] = card.SkillLevelList[6];
                        repCard.SkillLevelList[7] = card.SkillLevelList[7];
                        repCard.SkillLevelList[8] = card.SkillLevelList[8];
                        repCard.SkillLevelList[9] = card.SkillLevelList[9];
                        repCard.SkillExpList[0] = card.SkillExpList[0];
                        repCard.SkillExpList[1] = card.SkillExpList[1];
                        repCard.SurpassTimes = card.SurpassTimes;
                        repCard.EquipmentList[0] = card.EquipmentList[0];
                        repCard.EquipmentList[1] = card.EquipmentList[1];
                        repCard.EquipmentList[2] = card.EquipmentList[2];
                        repCard.TotemList[0] = card.TotemList[0];
                        repCard.TotemList[1] = card.TotemList[1];
                        repCard.TotemList[2] = card.TotemList[2];
                        repCard.TotemList[3] = card.TotemList[3];
                        repCard.TotemList[4] = card.TotemList[4];
                        repCard.TotemList[5] = card.TotemList[5];
                        repCard.FriendSkill = card.FriendSkill;
                        repCard.EquipEnchantValue = card.EquipEnchantValue;
                        repCard.TotemSkillID = card.TotemSkillID;
                        repCard.TotemSkillLv = card.TotemSkillLv;

                        // The album is keyed by card ID, so two source cards sharing an ID leave
                        // only the later clone in the album, while repMembers keeps both.
                        repCardAlbum[TemplateCI.CardID] = repCard;
                        repMembers.Add(repCard);
                    }
                    else
                    {
                        repMembers.Add(null);
                    }
                }
                else
                {
                    repMembers.Add(null);
                }
            }

            //Fake OpponentMembers
            Pvp.Player opponent = new Pvp.Player
            {
                accountId = fTeams.fightingTeamKey.opponentID,
                name = fTeams.opponentName,
                power = fTeams.opponentCombat,
                score = fTeams.opponentScore,
                rank = fTeams.opponentRank,
            };

            // The fake opponent takes the first three rebuilt cards as its team.
            opponent.cards[0] = repMembers[0];
            opponent.cards[1] = repMembers[1];
            opponent.cards[2] = repMembers[2];

            opponent.militarySaintLevel = fTeams.opponentSaintLevel;

            Pvp.opponent = opponent;

            //Fake CardAlbumn
            List<string> repIDList = new List<string>(repCardAlbum.Keys);

            // The shared album is cleared and refilled with every clone, keyed by card ID.
            Pvp.FightingRecordCardAlbums.Clear();
            for (int i = 0; i < repCardAlbum.Count; i++)
            {
                Pvp.FightingRecordCardAlbums[repIDList[i]] = repCardAlbum[repIDList[i]];
            }

            repCardAlbum.Clear();

            // Play mode has to be set before the level loads, because the static _mode carries
            // into the fighting scene.
            SetMode(RecordPlayMode.Play);

            // With a callback, it runs immediately and the loading texture and fade start after a
            // 1 s delay. Without one, the transition starts at once. Both paths end by loading
            // "FightingPage".
            if (act != null)
            {
                act();

                CDaemon.DelayCall(1.0f, ()=>
                {
                    CommonData.SetLoadingTexture(delegate()
                    {
                        CameraFadeInOut.Instance.FadeOut(delegate()
                        {
                            Application.LoadLevel("FightingPage");
                        });
                    });

                });
            }
            else
            {
                CommonData.SetLoadingTexture(delegate()
                {
                    CameraFadeInOut.Instance.FadeOut(delegate()
                    {
                        Application.LoadLevel("FightingPage");
                    });
                });
            }
        }

        /// <summary>
        /// Rebuilds _fightingTeams from two server tables. Team rows create the teams and their
        /// member-ID lists, card rows attach members, equipment and totems, and a last pass places
        /// equipment into the three slots of each member.
        /// </summary>
        public void ReadFightingTeam(JsonTable jsonTeam, JsonTable jsonCard)
        {
            _fightingTeams.Clear(); //reset fightingTeam
                
            ////////////////////////////////////////////////////////FightingTeam and MemberKey
            //Parse team data from json and set to FightingRecordController()
            int round = 0;
            // These locals are reused for every row of both loops; each row overwrites all of them
            // before use.
            int type = 0;
            string Ltime = string.Empty;
            long player_id = 0;
            long opponent_id = 0;

            string player_name = string.Empty;
            int player_pvppoint = 0;
            int player_saint = 0;

            string opp_name = string.Empty;
            int opp_pvppoint = 0;
            int opp_saint = 0;

            //Dictionary<int, List<string>> : key = FightingTeam.GetHashCode, string = CardID, List = {MemberID, EquipIDs};
            Dictionary<int, List<string>> MemberKey = new Dictionary<int, List<string>>();

            //Dictionary<int, List<Card>> : key = FightingTeam.GetHashCode, Card = EquipCard ;
            Dictionary<int, List<Card>> EquipmentList = new Dictionary<int, List<Card>>();

            // Each team row gives one FightingTeam keyed by its key hash. It also gives an ID list
            // of six entries: three player members, then three opponent members.
            for (int i = 0; i < jsonTeam.Count; i++)
            {
                FightingTeam f = new FightingTeam();

                round = jsonTeam.Get<int>(i, "round");
                type = jsonTeam.Get<int>(i, "type");
                Ltime = jsonTeam.Get<string>(i, "Ltime");
                player_id = jsonTeam.Get<long>(i, "player_id");
                opponent_id = jsonTeam.Get<long>(i, "opponent_id");

                player_name = jsonTeam.Get<string>(i, "name");

                player_pvppoint = jsonTeam.Get<int>(i, "pvpPower");
                player_saint = jsonTeam.Get<int>(i, "saint");
                opp_name = jsonTeam.Get<string>(i, "opp_name");
                opp_pvppoint = jsonTeam.Get<int>(i, "opp_pvpPower");
                opp_saint = jsonTeam.Get<int>(i, "opp_saint");


                f.MakeTeamWOCard(round, type, Ltime, player_id, player_name,
                                player_pvppoint, player_saint, opponent_id, opp_name, opp_pvppoint, opp_saint);

                // Dictionary.Add throws ArgumentException when two rows produce the same key hash.
                _fightingTeams.Add(f.fightingTeamKey.GetHashCode(), f);

                List<string> ids = new List<string>();
                ids.Add(jsonTeam.Get<string>(i, "member0"));
                ids.Add(jsonTeam.Get<string>(i, "member1"));
                ids.Add(jsonTeam.Get<string>(i, "member2"));

                ids.Add(jsonTeam.Get<string>(i, "opp_member0"));
                ids.Add(jsonTeam.Get<string>(i, "opp_member1"));
                ids.Add(jsonTeam.Get<string>(i, "opp_member2"));

                MemberKey.Add(f.fightingTeamKey.GetHashCode(), ids);
            }

            // A card row belongs to a team through round, type and lock time. account_id equal to
            // the team's playerID puts it on the player side, and equal to opponentID on the
            // opponent side.
            for (int i = 0; i < jsonCard.Count; i++)
            {
                round = jsonCard.Get<int>(i, "round");
                type = jsonCard.Get<int>(i, "type");
                Ltime = jsonCard.Get<string>(i, "Ltime");

                player_id = jsonCard.Get<long>(i, "account_id");

                CreateCardInfo TemplateCI = new CreateCardInfo();
                TemplateCI.CardID = jsonCard.Get<string>(i, "card_id");
                TemplateCI.InfoID = jsonCard.Get<int>(i, "info_id");
                TemplateCI.Level = jsonCard.Get<int>(i, "level");

                // A card row whose template cannot be created is skipped, and only a debug message
                // notes it.
                Card card = CommonData.Instance.CardInfoTable.CreateCard(TemplateCI);

                if (card != null)
                {
                    card.Exp = jsonCard.Get<int>(i, "exp");
                    card.SkillLevelList[0] = jsonCard.Get<int>(i, "skillLevel1");
                    card.SkillLevelList[1] = jsonCard.Get<int>(i, "skillLevel2");
                    card.SkillLevelList[2] = jsonCard.Get<int>(i, "skillLevel3");
                    card.SkillLevelList[3] = jsonCard.Get<int>(i, "skillLevel4");
                    card.SkillLevelList[4] = jsonCard.Get<int>(i, "skillLevel5");
                    card.SkillLevelList[5] = jsonCard.Get<int>(i, "skillLevel6");
                    card.SkillLevelList[6] = jsonCard.Get<int>(i, "skillLevel7");
                    card.SkillLevelList[7] = jsonCard.Get<int>(i, "skillLevel8");
                    card.SkillLevelList[8] = jsonCard.Get<int>(i, "skillLevel9");
                    card.SkillLevelList[9] = jsonCard.Get<int>(i, "skillLevel10");
                    card.SkillExpList[0] = jsonCard.Get<int>(i, "skillExp1");
                    card.SkillExpList[1] = jsonCard.Get<int>(i, "skillExp2");
                    card.SurpassTimes = jsonCard.Get<int>(i, "surpassTimes");
                    card.EquipmentList[0] = jsonCard.Get<string>(i, "equipment1");
                    card.EquipmentList[1] = jsonCard.Get<string>(i, "equipment2");
                    card.EquipmentList[2] = jsonCard.Get<string>(i, "equipment3");
                    card.TotemList[0] = jsonCard.Get<string>(i, "totem1");
                    card.TotemList[1] = jsonCard.Get<string>(i, "totem2");
                    card.TotemList[2] = jsonCard.Get<string>(i, "totem3");
                    card.TotemList[3] = jsonCard.Get<string>(i, "totem4");
                    card.TotemList[4] = jsonCard.Get<string>(i, "totem5");
                    card.TotemList[5] = jsonCard.Get<string>(i, "totem6");
                    card.TotemSkillID = jsonCard.Get<int>(i, "TotemSkillID");
                    card.TotemSkillLv = jsonCard.Get<int>(i, "TotemSkillLv");

                    // A non-empty TotemSkillValue overrides the plain TotemSkillID and
                    // TotemSkillLv columns: "[12,3]" gives ID 12 and level 3. A list with fewer
                    // than two entries zeros both.
                    if (jsonCard.Get<string>(i, "TotemSkillValue") != string.Empty)
                    {
                        JSONObject jsonObj = new JSONObject(jsonCard.Get<string>(i, "TotemSkillValue"), true);

                        if (jsonObj.list.Count > 1)
                        {
                            card.TotemSkillID = (int)jsonObj.list[0].l;
                            card.TotemSkillLv = (int)jsonObj.list[1].l;
                        }
                        else
                        {
                            card.TotemSkillID = 0;
                            card.TotemSkillLv = 0;
                        }
                    }
                    
                    // Fills a four-slot array in list order, so "[5,7]" gives {5,7,0,0}. A list
                    // longer than four throws IndexOutOfRangeException.
                    if(jsonCard.Get<string>(i, "equipEnchantValue") != string.Empty)
                    {
                        JSONObject eeList = new JSONObject(jsonCard.Get<string>(i, "equipEnchantValue"), true);

                        int[] l = new int[4];
                        for (int k = 0; k < eeList.list.Count; k++)
                        {
                            l[k] = (int)eeList.list[k].l;
                        }
                        card.EquipEnchantValue = l;
                    }
                                                
                    // FriendSkill always starts as a new empty list, which stays empty when the
                    // column is empty.
                    card.FriendSkill = new List<int>();

                    if (jsonCard.Get<string>(i, "friendskill") != string.Empty)
                    {
                        JSONObject fsList = new JSONObject(jsonCard.Get<string>(i, "friendskill"), true);

                        for (int j = 0; j < fsList.list.Count; j++)
                        {
                            card.FriendSkill.Add((int)fsList.list[j].l);
                        }
                    }

                    // Every team whose key matches gets the card, so one Card instance can end up
                    // in several teams.
                    foreach (FightingTeam f in _fightingTeams.Values)
                    {
                        if(f.fightingTeamKey.roundNumber == round && f.fightingTeamKey.roundType == type &&
                            f.fightingTeamKey.lockTime == Ltime && f.fightingTeamKey.playerID == player_id)
                        {
                            // The card category comes from the leading digit of InfoID divided by
                            // 100000. For example, 123456 / 100000 = 1. Category 1 is a member, 4
                            // to 6 are equipment and 3 is a totem; a general card of another id
                            // range is a member too. Any other category is dropped.
                            if (card.InfoID / 100000 == 1 || card.Info.Type == CardType.General)
                            {
                                // The first two flags select the player side; MakeTeamCard
                                // receives the six member IDs recorded for this team.
                                f.MakeTeamCard(true, true, 
                                    card, MemberKey[f.fightingTeamKey.GetHashCode()]);
                            }
                            else if(card.InfoID / 100000 == 4 || card.InfoID / 100000 == 5 || card.InfoID / 100000 == 6 )
                            {
                                // Equipment is pooled per team, both sides together; the last pass
                                // sorts it into slots.
                                if(EquipmentList.ContainsKey(f.fightingTeamKey.GetHashCode()))
                                {
                                    EquipmentList[f.fightingTeamKey.GetHashCode()].Add(card);
                                }
                                else
                                {
                                    List<Card> tmpCard = new List<Card>();
                                    tmpCard.Add(card);
                                    EquipmentList.Add(f.fightingTeamKey.GetHashCode(), tmpCard);
                                }
                            }
                            else if(card.InfoID / 100000 == 3)
                            {
                                f.allTotems.Add(card);
                            }
                        }
                        else if (f.fightingTeamKey.roundNumber == round && f.fightingTeamKey.roundType == type &&
                            f.fightingTeamKey.lockTime == Ltime && f.fightingTeamKey.opponentID == player_id)
                        {
                            if (card.InfoID / 100000 == 1 || card.Info.Type == CardType.General)
                            {
                                // Same as the player branch but with false, for the opponent side.
                                f.MakeTeamCard(false, true,
                                    card, MemberKey[f.fightingTeamKey.GetHashCode()]);
                            }
                            else if (card.InfoID / 100000 == 4 || card.InfoID / 100000 == 5 || card.InfoID / 100000 == 6)
                            {
                                if (EquipmentList.ContainsKey(f.fightingTeamKey.GetHashCode()))
                                {
                                    EquipmentList[f.fightingTeamKey.GetHashCode()].Add(card);
                                }
                                else
                                {
                                    List<Card> tmpCard = new List<Card>();
                                    tmpCard.Add(card);
                                    EquipmentList.Add(f.fightingTeamKey.GetHashCode(), tmpCard);
                                }
                            }
                            else if (card.InfoID / 100000 == 3)
                            {
                                f.allTotems.Add(card);
                            }
                        }
                    }
                }
                else
                {
                    if (_debug) Debug.Log(TemplateCI.ToString() + " card info does NOT exist !!!");
                }
            }

            foreach (FightingTeam f in _fightingTeams.Values)
            {
                // a team that wears no equipment has none to match
                if (!EquipmentList.ContainsKey(f.fightingTeamKey.GetHashCode()))
                    EquipmentList[f.fightingTeamKey.GetHashCode()] = new List<Card>();
                // The loop runs over playerMembers.Count and also indexes opponentMembers with i,
                // so both lists are used at the same length.
                for (int i = 0; i < f.playerMembers.Count; i++)
                {
                    if (f.playerMembers[i] != null)//Set Player Equipments
                    {
                        // Equipment for player slot i goes to indices 3i to 3i+2. For example,
                        // member 1, equipment slot 2 goes to index 5.
                        foreach (Card equip in EquipmentList[f.fightingTeamKey.GetHashCode()])
                        {
                            // Checks the member's three slots in order. An equipment card matching
                            // slot 0 is not tested against slots 1 and 2, and a slot with no match
                            // keeps its previous value.
                            if (f.playerMembers[i].EquipmentList[0] == equip.ID)
                            {
                                f.playerEquipments[3 * i] = equip;
                            }
                            else if (f.playerMembers[i].EquipmentList[1] == equip.ID)
                            {
                                f.playerEquipments[3 * i + 1] = equip;
                            }
                            else if (f.playerMembers[i].EquipmentList[2] == equip.ID)
                            {
                                f.playerEquipments[3 * i + 2] = equip;
                            }
                        }
                    }
                    else
                    {
                        // A missing member clears its three equipment slots, 3i to 3i+2.
                        f.playerEquipments[3 * i] = null;
                        f.playerEquipments[3 * i + 1] = null;
                        f.playerEquipments[3 * i + 2] = null;
                    }

                    // Opponent equipment is matched against the same pooled list as the player's.
                    if (f.opponentMembers[i] != null)//Set Opponent Equipments
                    {
                        foreach (Card equip in EquipmentList[f.fightingTeamKey.GetHashCode()])
                        {
                            if (f.opponentMembers[i].EquipmentList[0] == equip.ID)
                            {
                                f.opponentEquipments[3 * i] = equip;
                            }
                            else if (f.opponentMembers[i].EquipmentList[1] == equip.ID)
                            {
                                f.opponentEquipments[3 * i + 1] = equip;
                            }
                            else if (f.opponentMembers[i].EquipmentList[2] == equip.ID)
                            {
                                f.opponentEquipments[3 * i + 2] = equip;
                            }
                        }
                    }
                    else
                    {
                        f.opponentEquipments[3 * i] = null;
                        f.opponentEquipments[3 * i + 1] = null;
                        f.opponentEquipments[3 * i + 2] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a replay of one PvP round. It shows a loading box, stores the ranks on the team,
        /// then either reuses a cached round or requests it from the server. Both paths end in
        /// SetupPVPCrossSceneBattleData with a callback that sets _replayTeamKey.
        /// </summary>
        public void GetFightingRecordFrames(int pvpround, int teamCode, FightingTeamKey teamKey,
                                            GameObject parent, int rank, int targetRank)
        {
            Main.Instance.ShowUILoadingBox("pvp/replay_get_data");
            // The team key supplies everything but the PvP round number, which comes from
            // pvpround.
            RoundKey templateKey = new RoundKey(teamKey.roundNumber, teamKey.roundType, pvpround,
                                                teamKey.playerID, teamKey.opponentID, teamKey.lockTime);

            if (Instance.LoadTeams(teamCode) != null)
            {
                Instance.LoadTeams(teamCode).MakeTeamRank(rank, targetRank);
            }

            // A round already in memory, recorded or downloaded before, skips the request.
            if (_recordRoundData.ContainsKey(templateKey))//already get record
            {
                SetupPVPCrossSceneBattleData(LoadTeams(teamCode), () => 
                    {
                        _replayTeamKey.MakeTeamKey(teamKey);
                    });
            }
            else
            {
                MessageHandler.Instance.getFightingRecord(templateKey, (msg) =>
                {
                    if (msg.m_Result)
                    {
                        //Create Round Data
                        FightingRecordRound f = new FightingRecordRound(templateKey);
                        // Stores the downloaded round under templateKey itself, a new instance not
                        // shared with the current keys. Frame rate, last frame and death flag go
                        // in first.
                        _recordRoundData.Add(templateKey, f);
                        _recordRoundData[templateKey].SetVariable(msg.m_rate, msg.m_last, msg.m_dead);

                        foreach (RecordAction act in msg.m_frame_action)
                        {
                            RecordAction tmp = new RecordAction(act.frame, act.position, act.forward, act.action, act.hp, act.sp, act.ds, act.json);
                            // true fills the player collections and false the opponent ones. Each
                            // entry is rebuilt, keeping the server's frame numbers.
                            _recordRoundData[templateKey].AddRecord(true, act.frame, tmp);
                        }

                        foreach (RecordData dat in msg.m_frame_data)
                        {
                            RecordData tmp = new RecordData(dat.frame, dat.position, dat.forward, dat.moveSpeed, dat.hp, dat.sp, dat.ds, dat.timer);
                            _recordRoundData[templateKey].AddRecord(true, dat.frame, tmp);
                        }

                        foreach (RecordAction act in msg.m_frame_opp_action)
                        {
                            RecordAction tmp = new RecordAction(act.frame, act.position, act.forward, act.action, act.hp, act.sp, act.ds, act.json);
                            _recordRoundData[templateKey].AddRecord(false, act.frame, tmp);
                        }

                        foreach (RecordData dat in msg.m_frame_opp_data)
                        {
                            RecordData tmp = new RecordData(dat.frame, dat.position, dat.forward, dat.moveSpeed, dat.hp, dat.sp, dat.ds, dat.timer);
                            _recordRoundData[templateKey].AddRecord(false, dat.frame, tmp);
                        }

                        SetupPVPCrossSceneBattleData(LoadTeams(teamCode), () =>
                            {
                                _replayTeamKey.MakeTeamKey(teamKey);
                            });
                    }
                    else
                    {
                        // On failure, the loading box is removed only on this path, and an OK box
                        // with an empty handler appears on the parent's UIPanel.
                        if (msg.m_gameexception != string.Empty)
                        {
                            Debug.LogError("Game Exception: " + msg.m_gameexception);
                        }

                        if (msg.m_exception != string.Empty)
                        {
                            Debug.LogError("Exception: " + msg.m_exception);
                        }

                        Main.Instance.RemoveUILoadingBox("pvp/replay_get_data");

                        ErrorMessage(parent.GetComponent<UIPanel>(),
                            MainUIGeneral.FormatString(5002111/*Error*/), 
                            MainUIGeneral.FormatString(5000075/*Fail to get data from server.*/), 
                            MainUIGeneral.FormatString(5000014/*OK*/),
                            () =>
                            {
                                //None
                            }); 
                    }

                });

            }
        }

        #region CAll&Save_Record_Function

        /// <summary>
        /// Shows a loading box and starts the save coroutine by name. The object array order
        /// matters because the coroutine casts by position: [0] long opponent id, [1] win, [2] kill
        /// count, [3] max combo, [4] rank, [5] callback.
        /// </summary>
        public void CallSaveRecord(long opponent_id, int win, int killCount, int maxCombo, int rank, Action<bool, string> callback)
        {
            Main.Instance.ShowUILoadingBox("pvp/replay");

            object[] param = new object[] {opponent_id, win,
                                           killCount, maxCombo, rank,
                                           callback};

            StartCoroutine("RankBattleEndRoundWithSaveRecord", param);
        }


        /// <summary>
        /// UTF-8 bytes, compressed with CLZF2, then Base64 so the result travels as text.
        /// CLZFDecompression reverses the three steps.
        /// </summary>
        public static string CLZFCompression(string Text)
        {
            byte[] temp = Encoding.UTF8.GetBytes(Text);
            byte[] returnByteArray = CLZF2.Compress(temp);
            return Convert.ToBase64String(returnByteArray);
        }

        public static string CLZFDecompression(string CompressedText)
        {
            byte[] temp = Convert.FromBase64String(CompressedText);
            byte[] returnByteArray = CLZF2.Decompress(temp);
            string returnText = System.Text.Encoding.UTF8.GetString(returnByteArray);

            return returnText;
        }

        /// <summary>
        /// Two references to the same array, or two nulls, are equal. One null, different lengths
        /// or any differing byte makes them unequal.
        /// </summary>
        public bool ByteArraysEqual(Byte[] b1, Byte[] b2)
        {
            if (b1 == b2) return true;
            if (b1 == null || b2 == null) return false;
            if (b1.Length != b2.Length) return false;
            for (int i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Encodes as ASCII before LZMA and Base64. .NET's ASCII encoding turns every character
        /// outside ASCII into '?', and LZMADecompress decodes as ASCII too. This pair is the one
        /// used for the saved record.
        /// </summary>
        public static string LZMACompress(String Text)
        {
            Byte[] textBytes = System.Text.Encoding.ASCII.GetBytes(Text);
            //Input procesing:
            Byte[] returnByteArray = LZMAtools.CompressByteArrayToLZMAByteArray(textBytes);

            return System.Convert.ToBase64String(returnByteArray);
        }

        public static string LZMADecompress(String Text)
        {
            byte[] compressedBytes = System.Convert.FromBase64String(Text);
            //Input procesing:
            Byte[] returnByteArray = LZMAtools.DecompressLZMAByteArrayToByteArray(compressedBytes);

            return System.Text.Encoding.ASCII.GetString(returnByteArray);
        }
        #endregion CAll&Save_Record_Function

        /// <summary>
        /// Clears the mode so the next scene runs as normal play. Demo mode returns to the fighting
        /// page through the loading texture; otherwise it goes to the main page.
        /// </summary>
        public void GotoMainPage()
        {
            ResetModeState();

            if (GameSettings.IsDemoMode)
            {
                CommonData.SetLoadingTexture(delegate()
                {
                    CameraFadeInOut.Instance.ToFightingPage();
                });
            }
            else
            {
                CameraFadeInOut.Instance.ToMainPage();
            }

        }

        public void ErrorMessage(UIPanel panel, string title, string info, 
                                string ok, Action okEvent)
        {
            UIMessageBox.Show(panel, title,
                              info, ok, okEvent);
        }

        /// <summary>
        /// Drops all rounds, teams, keys and the saved JSON. Nothing in this class recreates the
        /// key objects, so calls that touch _currentRecordKey, _currentPlayKey or the team keys
        /// afterwards meet null. Only the action buffers are released.
        /// </summary>
        public void EndFightingRecordController()
        {
            _recordRoundData.Clear();
            _currentRecordKey = null;
            _currentPlayKey = null;
            _currentRecordRound = null;
            _currentPlayRound = null;
            ClearBuffRecord();
            _fightingTeams.Clear();
            _recordTeamKey = null;
            _replayTeamKey = null;
            _trdCameraView = null;
            _jsObjectSaved.Clear();
        }

        #region UNITY_CALLBACK
        /// <summary>
        /// Tears down the record state when the component is destroyed, then releases object
        /// references through MRelease.
        /// </summary>
        void OnDestroy()
        {
            EndFightingRecordController();
            MRelease.ClearAllObjectPoint(this);
        }

        /// <summary>
        /// Runs after each frame's updates during playback. It first applies a pending speed
        /// request from OnHUDSpeedBtnClick and clears it to 0, then, in 2x mode, advances the
        /// buffer index.
        /// </summary>
        public void LateUpdate()
        {
            if (isPlayMode && _playState == PlayState.PlayIng && _changeTimeScaleTo != 0.0f)
            {
                if (Time.timeScale == 1.0f && _changeTimeScaleTo > 1.0f)
                {
                    // Entering 2x fills the buffers starting at the next frame. The time scale
                    // comes from the game setting PVPSpeed(1), while the label shows the requested
                    // value, e.g. "2x".
                    SetupSeedChangeFrameBuff(_frameBuffRange);
     
                    PauseController.Instance.SetTimeScaleValue(CommonData.Instance.GameSettings.PVPSpeed(1));

                    _isTwoTimeMode = true;

                    _HUDReplay.GetComponent<HUDReplay>().SpeedLabel.text = ((int)_changeTimeScaleTo).ToString() + "x";
                }
                else if (Time.timeScale > 1.0f && _changeTimeScaleTo == 1.0f)
                {
                    // Leaving 2x credits the slots used. Example: after 300 frames at 2x the index
                    // is 300. frameCount itself moved 300, and offset + 300 brings the recorded
                    // position 600 frames on, two per slot.
                    _frameOffset += _frameBuffIndex;

                    PauseController.Instance.SetTimeScaleValue(1.0f);

                    _isTwoTimeMode = false;
                    _frameBuffIndex = -1;

                    _HUDReplay.GetComponent<HUDReplay>().SpeedLabel.text = ((int)_changeTimeScaleTo).ToString() + "x";
                }

                _changeTimeScaleTo = 0.0f;
            }

            // The index moves after this frame's replay has read its slot. Just after a switch
            // into 2x it moves in the same LateUpdate.
            if (isPlayMode && _playState == PlayState.PlayIng && _isTwoTimeMode)
            {
                _frameBuffIndex++;

                // At the end of the buffer, the 1000 wall frames already counted in frameCount
                // plus 1000 added to the offset cover the 2000 recorded frames used, and the
                // buffer refills from there.
                if (_frameBuffIndex == _frameBuffRange)
                {
                    _frameBuffIndex = 0;
                    _frameOffset += _frameBuffRange;

                    SetupSeedChangeFrameBuff(_frameBuffRange);

                    if(_debug)Debug.Log("NextFrameBuff");
                }
            }
        }

        #endregion

        // function used by Coroutine()
        #region Coroutine_Function

        private void SetupSeedChangeFrameBuff(int buffRange)
        {
            // Clears and then replaces all four buffers, so any reference to an old array held
            // through the buffAction-style getters stops seeing new data.
            if (_buffAction != null)
                System.Array.Clear(_buffAction, 0, _buffAction.Length);

            if (_buffData != null)
                System.Array.Clear(_buffData, 0, _buffData.Length);

            if (_buffOPPAction != null)
                System.Array.Clear(_buffOPPAction, 0, _buffOPPAction.Length);

            if(_buffOPPData != null)
                System.Array.Clear(_buffOPPData, 0, _buffOPPData.Length);

            _buffAction = new RecordAction[buffRange];
            _buffData = new RecordData[buffRange];
            _buffOPPAction = new RecordAction[buffRange];
            _buffOPPData = new RecordData[buffRange];

            // The recorded frame for the next rendered frame. Slot f reads frame+2f and falls back
            // to frame+2f-1: with frame 401, slot 0 pairs 401 and 400, and slot 1 pairs 403 and
            // 402.
            int frame = Time.frameCount - _playStartFrame + 1 + _frameOffset;

            for (int f = 0; f < buffRange; f++)
			{
                #region Buff_RecordAppned
			    // When both frames of a pair hold an action, the earlier one is dropped. Actions
			    // are shared references, not copies.
			    if( _currentPlayRound.recordAction.ContainsKey(2*f-1 + frame)
                    || _currentPlayRound.recordAction.ContainsKey(2*f + frame))
			    {
                    if(_currentPlayRound.recordAction.ContainsKey(2*f + frame))
                        _buffAction[f] = _currentPlayRound.recordAction[2*f + frame];
                    else
                        _buffAction[f] = _currentPlayRound.recordAction[2*f-1 + frame];
			    }
                else
                {
                    _buffAction[f] = null;
                }

			    if( _currentPlayRound.recordData.ContainsKey(2*f-1 + frame)
                    || _currentPlayRound.recordData.ContainsKey(2*f + frame))
			    {
			        // Snapshots are copied into new RecordData objects that keep their source
			        // frame numbers.
			        if(_currentPlayRound.recordData.ContainsKey(2*f + frame))
                        _buffData[f] = new RecordData(2*f + frame,
                                                      _currentPlayRound.recordData[2*f + frame].position, 
                                                      _currentPlayRound.recordData[2*f + frame].forward,
                                                      _currentPlayRound.recordData[2*f + frame].moveSpeed,
                                                      _currentPlayRound.recordData[2*f + frame].hp,
                                                      _currentPlayRound.recordData[2*f + frame].sp,
                                                      _currentPlayRound.recordData[2*f + frame].ds,
                                                      _currentPlayRound.recordData[2*f + frame].timer); 
                    else
                        _buffData[f] = new RecordData(2*f-1 + frame,
                                                      _currentPlayRound.recordData[2*f-1 + frame].position, 
                                                      _currentPlayRound.recordData[2*f-1 + frame].forward,
                                                      _currentPlayRound.recordData[2*f-1 + frame].moveSpeed,
                                                      _currentPlayRound.recordData[2*f-1 + frame].hp,
                                                      _currentPlayRound.recordData[2*f-1 + frame].sp,
                                                      _currentPlayRound.recordData[2*f-1 + frame].ds,
                                                      _currentPlayRound.recordData[2*f-1 + frame].timer);
			    }
                else
                {
                    _buffData[f] = null;
                }

                // The same pairing rule applies to opponent actions.
                if( _currentPlayRound.opponentRecordAction.ContainsKey(2*f + frame-1)
                    || _currentPlayRound.opponentRecordAction.ContainsKey(2*f + frame))
                {
                    if(_currentPlayRound.opponentRecordAction.ContainsKey(2*f + frame))
                        _buffOPPAction[f] = _currentPlayRound.opponentRecordAction[2*f + frame];
                    else
                        _buffOPPAction[f] = _currentPlayRound.opponentRecordAction[2*f + frame-1];
                }
                else
                {
                    _buffOPPAction[f] = null;
                }

                // The same pairing and copying rule applies to opponent snapshots.
                if( _currentPlayRound.opponentRecordData.ContainsKey(2*f-1 + frame)
                    || _currentPlayRound.opponentRecordData.ContainsKey(2*f + frame))
                {
                    if(_currentPlayRound.opponentRecordData.ContainsKey(2*f + frame))
                        _buffOPPData[f] = new RecordData(2*f + frame,
                                                         _currentPlayRound.opponentRecordData[2*f + frame].position, 
                                                         _currentPlayRound.opponentRecordData[2*f + frame].forward,
                                                         _currentPlayRound.opponentRecordData[2*f + frame].moveSpeed,
                                                         _currentPlayRound.opponentRecordData[2*f + frame].hp,
                                                         _currentPlayRound.opponentRecordData[2*f + frame].sp,
                                                         _currentPlayRound.opponentRecordData[2*f + frame].ds,
                                                         _currentPlayRound.opponentRecordData[2*f + frame].timer); 
                    else
                        _buffOPPData[f] = new RecordData(2 * f - 1 + frame,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].position,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].forward,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].moveSpeed,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].hp,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].sp,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].ds,
                                                         _currentPlayRound.opponentRecordData[2 * f - 1 + frame].timer);
                }
                else
                {
                    _buffOPPData[f] = null;
                }
                #endregion  //Shift 2X and add or record
			}
        }

        /// <summary>
        /// Stores 60, 40 or 20 fps for lowEndMode 1, 2 or 3. Any other mode value leaves the
        /// round's rate unchanged.
        /// </summary>
        private void SaveRecordFrameRate()
        {
            if (_recordRoundData.ContainsKey(_currentRecordKey))
            {
                if (GameApp.lowEndMode == 1)
                {
                    _recordRoundData[_currentRecordKey].SetRecordFrameRate(60);
                }
                else if (GameApp.lowEndMode == 2)
                {
                    _recordRoundData[_currentRecordKey].SetRecordFrameRate(40);
                }
                else if (GameApp.lowEndMode == 3)
                {
                    _recordRoundData[_currentRecordKey].SetRecordFrameRate(20);
                }
            }
            else
            {
                if (_debug) Debug.LogWarning("currentPlayRound does not exist.");
            }
        }

        /// <summary>
        /// Cycles camera targets 1 to 3. KeypadPlus: 1→2, 2→3, 3→(4%3=1). KeypadMinus: 1→(0→3),
        /// 3→2, 2→1. Any other key gives shift 0, so 3 stays 3 after 0 is mapped back to 3. Target
        /// 0 means no camera target and is left alone.
        /// </summary>
        private void shiftCameraTarget(KeyCode keycode)
        {
            int shift = 0;

            if (keycode == KeyCode.KeypadPlus)
            {
                shift = 1;
            }
            else if (keycode == KeyCode.KeypadMinus)
            {
                shift = -1;
            }

            if (_replayCameraTarget == 0) return;

            _replayCameraTarget = (_replayCameraTarget + shift) % 3;
            _replayCameraTarget = (_replayCameraTarget == 0) ? 3 : _replayCameraTarget;

            ResetReplayCamera();
        }

        /// <summary>
        /// Stops SmoothFollow and its coroutines so they do not fight the tween. It moves the
        /// camera over 1 s to 1.6 above and 0.9 behind _trdCameraView on z, with a fixed rotation,
        /// and removes the loaded curve component when the tween ends.
        /// </summary>
        private IEnumerator TweenCameraTrd()
        {
            _mainCamera.GetComponent<SmoothFollow>().enabled = false;
            _mainCamera.GetComponent<SmoothFollow>().StopAllCoroutines();

            Vector3 TargetPos = new Vector3(_trdCameraView.transform.position.x,
                                            _trdCameraView.transform.position.y + 1.6f,
                                            _trdCameraView.transform.position.z + 0.9f);

            TweenPosition.Begin(_mainCamera.gameObject, 1.0f, TargetPos);
            TweenRotation.Begin(_mainCamera.gameObject, 1.0f, Quaternion.Euler(new Vector3(35.0f, -180.0f, 0.0f)));

            TweenCurve curve = NGUITools.AddChild(_mainCamera.gameObject, Resources.Load("UILocal/Prefabs/TweenCurve") as GameObject).GetComponent<TweenCurve>();
            _mainCamera.gameObject.GetComponent<TweenPosition>().animationCurve = curve.curve[0];

            yield return new WaitForSeconds(1.0f);

            Destroy(curve);
        }

        /// <summary>
        /// Shows the replay HUD with the camera-mode button hidden and the speed label set from the
        /// current scale, e.g. 1 gives "1x". targetID does not affect the result.
        /// </summary>
        private void SetHUDReplayUI(int targetID)
        {
            _HUDReplay.SetActive(true);
            _HUDReplay.GetComponent<HUDReplay>().CameraModeButton.gameObject.SetActive(false);
            _HUDReplay.GetComponent<HUDReplay>().SpeedLabel.text = ((int)PauseController.Instance.TimeScaleValue).ToString() + "x";
        }

        private void CloseHUDReplayUI()
        {
            _HUDReplay.SetActive(false);
        }

        /// <summary>
        /// Saves the round and reports the battle result. It serializes the round over several
        /// frames, compresses it, builds the round-key JSON and sends everything to
        /// "pvp/rank_battle_result". The reply updates the PvP point and marquee on success, runs
        /// the caller's callback and ends the Pvp session.
        /// </summary>
        private IEnumerator RankBattleEndRoundWithSaveRecord(object[] parms)
        {
            JSONObject fighting_round_key = new JSONObject(JSONObject.Type.OBJECT);

            string json_data = string.Empty;
            string Compressed_data = string.Empty;

            StartCoroutine("ToJSONFightingRecord", Instance.GetRecordData());

            // StartCoroutine runs ToJSONFightingRecord up to its first yield at once, so
            // _toJSONComplete is already reset to false when this loop first tests it.
            while (!_toJSONComplete)
            {
                yield return null;
            }
             
            if (_jsObjectSaved != null)
            {
                json_data = _jsObjectSaved.ToString();
            }

            yield return null;

            // The compressed text goes into frame_all. Between steps, yield return null spreads
            // the work over frames.
            Compressed_data = LZMACompress(json_data);

            yield return null;

            fighting_round_key = ToJSONFightingRoundKey(Instance.GetRecordData().roundKey);

            yield return null;

            Main.Instance.RemoveUILoadingBox("pvp/replay");

            GameApp.Instance.MsgHandler.Send(
                "pvp/rank_battle_result",
                new {
                loseaccountid = (long)parms[0],
                result = (int)parms[1],
                killcount = (int)parms[2],
                maxcombo = (int)parms[3],
                frame_all = Compressed_data,
                rank = (int)parms[4],
                round_key = fighting_round_key },
                delegate (string json)
                {
                    CJsonValue result = new CJsonValue(json);

                    // pvpPoint[1] and the marquee sync change only when "result" is true; the
                    // callback gets the result and message in both cases.
                    if (result.Get<bool>("result")) PlayerData.Instance.pvpPoint[1] = result.Get<int>("point");
                    if (result.Get<bool>("result")) CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();

                    System.Action<bool, string> callback = (System.Action<bool, string>)parms[5];
                    if (callback != null)
                    {
                        callback(result.Get<bool>("result"), result.Get<string>("msg"));
                    }

                    Pvp.active = false;
                    Pvp.type = Pvp.PvpType.RankBattle;
                },
                true);
        }

        /// <summary>
        /// Static completion flag shared between the two coroutines. It is false from the start of
        /// serialization until every field has been added to _jsObjectSaved.
        /// </summary>
        private static bool _toJSONComplete = false;


        /// <summary>
        /// Serializes a round into _jsObjectSaved: frame rate, last frame and death flag, then the
        /// four frame collections. count stops at 30 and the next entry resets it and yields, so
        /// each loop pauses after every 31 entries.
        /// </summary>
        private IEnumerator ToJSONFightingRecord(FightingRecordRound record_round)
        {
            _toJSONComplete = false;
            if (_jsObjectSaved != null)
            {
                int count = 0;
                int countMax = 30;

                // The three header values are wrapped as JSONObject values and later read back
                // with .l and .b for the log line.
                JSONObject js_frame_rate = new JSONObject(record_round.recordFrameRate);
                JSONObject js_last_frame = new JSONObject(record_round.lastFrame);
                JSONObject js_player_dead = new JSONObject(record_round.playerDead);

                //Frame action
                JSONObject js_frame_action = new JSONObject(JSONObject.Type.OBJECT);

                foreach (RecordAction ra in record_round.recordAction.Values)
                {
                    js_frame_action.Add(new JSONObject(ra.ToSavedString(), "shelly"));

                    if (count < countMax)
                        count++;
                    else
                    {
                        count = 0;
                        yield return null;
                    }
                }

                yield return null;

                count = 0;
                //Frame data
                JSONObject js_frame_data = new JSONObject(JSONObject.Type.OBJECT);

                foreach (RecordData ra in record_round.recordData.Values)
                {
                    js_frame_data.Add(new JSONObject(ra.ToSavedString(), "shelly"));

                    if (count < countMax)
                        count++;
                    else
                    {
                        count = 0;
                        yield return null;
                    }
                }

                yield return null;

                count = 0;

                //Frame action
                JSONObject js_frame_opp_action = new JSONObject(JSONObject.Type.OBJECT);

                foreach (RecordAction ra in record_round.opponentRecordAction.Values)
                {
                    js_frame_opp_action.Add(new JSONObject(ra.ToSavedString(), "shelly"));

                    if (count < countMax)
                        count++;
                    else
                    {
                        count = 0;
                        yield return null;
                    }
                }

                yield return null;

                count = 0;
                //Frame data
                JSONObject js_frame_opp_data = new JSONObject(JSONObject.Type.OBJECT);

                foreach (RecordData ra in record_round.opponentRecordData.Values)
                {
                    js_frame_opp_data.Add(new JSONObject(ra.ToSavedString(), "shelly"));

                    if (count < countMax)
                        count++;
                    else
                    {
                        count = 0;
                        yield return null;
                    }
                }

                yield return null;

                // The battle saved before in the same session is dropped, so only this round goes up.
                Instance._jsObjectSaved.Clear();
                // Field names must match the keys the server expects; the f_rate, f_last and
                // f_dead values come from the round header.
                Instance._jsObjectSaved.AddField("f_rate", js_frame_rate);
                Instance._jsObjectSaved.AddField("f_last", js_last_frame);
                Instance._jsObjectSaved.AddField("f_dead", js_player_dead);
                Debug.LogWarning(string.Format("(Save)rate:{0}, last:{1}, dead:{2}", (int)js_frame_rate.l, (int)js_last_frame.l, js_player_dead.b));

                Instance._jsObjectSaved.AddField("f_act", js_frame_action);
                Instance._jsObjectSaved.AddField("f_data", js_frame_data);

                Instance._jsObjectSaved.AddField("f_opp_act", js_frame_opp_action);
                Instance._jsObjectSaved.AddField("f_opp_data", js_frame_opp_data);

                // Set only after all seven fields are in place, which is what releases
                // RankBattleEndRoundWithSaveRecord.
                _toJSONComplete = true;

                yield return null;
            }
        }

        /// <summary>
        /// Writes the round key with its int parts widened to long and the lock time as a string.
        /// The field names form the round_key object sent with the result.
        /// </summary>
        private static JSONObject ToJSONFightingRoundKey(RoundKey round_key)
        {
            JSONObject js_round_key = new JSONObject(JSONObject.Type.OBJECT);

            js_round_key.AddField("round", (long)round_key.roundNumber);
            js_round_key.AddField("type", (long)round_key.roundType);
            js_round_key.AddField("player_id", round_key.playerID);
            js_round_key.AddField("opponent_id", round_key.opponentID);
            js_round_key.AddField("pvp_round", (long)round_key.pvpRoundNumber);
            js_round_key.AddField("lock_time", round_key.lockTime.ToString());

            return js_round_key;
        }
        #endregion Coroutine_Function

        #region OnClick_Callback

        /// <summary>
        /// Cycles the replay camera 1 → 2 → 3 → 1. Any other value stays as it is. The camera and
        /// HUD are then refreshed.
        /// </summary>
        private void OnHUDReplayBtnClick()
        {
            if (_replayCameraTarget == 1) //Challenger
            {
                _replayCameraTarget += 1;
            }
            else if (_replayCameraTarget == 2) //Opponent
            {
                _replayCameraTarget += 1;
            }
            else if (_replayCameraTarget == 3) //TRD Person Story-Camera
            {
                _replayCameraTarget = 1;
            }

            ResetReplayCamera();
            SetHUDReplayUI(_replayCameraTarget);
        }


        public void OnHUDPauseBtnClick()
        {
            GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);

            // The dialog opens only during normal playing flow, with the main character alive, no
            // boss camera move or controller menu, and no option or quit dialog already open.
            if (GameObject.Find("HUD_OptionDialog") == null
                        && GameObject.Find("HUD_RecheckQuitGame") == null
                        && _mainController != null
                        && _mainController.GameState == (int)TELRIRELMainController.eGameState.eGameState_Playing
                        && !_mainController.BossCamMove
                        && _mainController.IsMainPCAlive
                        && !_mainController.IsShowingControllerMenu
                        && (int)TELRIRELFightingState.Instance.flow <= (int)TELRIRELFightingState.Flow.Playing)
            {
                // Tutorial mode loads the "_Tutorial" variant of the dialog prefab.
                string isTurtorial = (_mainController.IsTutorialMode) ? "_Tutorial" : string.Empty;

                GameObject go_option_dialog =
                    Instantiate(Resources.Load("UILocal/HUD/HUD_OptionDialog" + isTurtorial)) as GameObject;
                go_option_dialog.name = "HUD_OptionDialog";

                if (BlurManager.Instance)
                {
                    BlurManager.Instance._bUIMask.OnBlurEventMask("blurplane");
                }

                // Toggles the pause: a paused game resumes and a running one pauses.
                PauseController.Instance.PauseGame(!PauseController.Instance.IsPauseGame);

                // The dialog's give-up handler and texts are set one frame after it is created.
                // Giving up always quits with the tutorial flag false.
                CDaemon.CallAfterOneFrame(() =>
                {
                    HUDOptionDialog ControlSource = go_option_dialog.GetComponent<HUDOptionDialog>();
                    ControlSource.OnGiveUp = () =>
                    {
                        bool isTutorial = false;
                        _mainController.SetGiveUpState(true);
                        _mainController.QuitFighting(isTutorial);
                    };
                    ControlSource.ContinueText.GetComponent<UILabel>().text = MainUIGeneral.FormatString(5002102);
                    ControlSource.GiveUpText.GetComponent<UILabel>().text = MainUIGeneral.FormatString(5066442);
                    ControlSource.StatusPos.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Only records a request; LateUpdate applies it. While a request is pending, more clicks
        /// are ignored. At 1x it asks for 2, at any other scale for 1.
        /// </summary>
        private void OnHUDSpeedBtnClick()
        {
            if (_changeTimeScaleTo == 0.0f)
            {
                if (Time.timeScale == 1.0f) _changeTimeScaleTo = 2.0f;
                else if (Time.timeScale != 1.0f) _changeTimeScaleTo = 1.0f;
            }
        }

        /// <summary>
        /// Clears and releases only the two action buffers; the data buffers stay allocated.
        /// </summary>
        private void ClearBuffRecord()
        {
            if (_buffAction != null) Array.Clear(_buffAction, 0, _buffAction.Length);
            _buffAction = null;

            if (_buffOPPAction != null) Array.Clear(_buffOPPAction, 0, _buffOPPAction.Length);
            _buffOPPAction = null;
        }
        #endregion OnClick_Callback


        /// <summary>
        /// Writes six floats as a JSON array, position first and AP position second: (1,2,3) and
        /// (4,5,6) give [1,2,3,4,5,6]. JsonLoad reads them in the same order.
        /// </summary>
        public static string JsonDump(Vector3 targetPos, Vector3 targetAPpos)
        {
            List<object> targetPosition = new List<object>()
            {
                targetPos.x, targetPos.y, targetPos.z, targetAPpos.x, targetAPpos.y, targetAPpos.z
            };

            return Json.Serialize(targetPosition);
        }

        private static void JsonLoad(string json, ref Vector3 pos, ref Vector3 APpos)
        {
            CJsonValue root = CJsonValue.Parse(json);
            // Starts at -1 so that each ++index yields 0 to 5 in turn, matching the order JsonDump
            // writes.
            int index = -1;

            pos = new Vector3();
            pos.x = root.Get<float>(++index);
            pos.y = root.Get<float>(++index);
            pos.z = root.Get<float>(++index);

            APpos = new Vector3();
            APpos.x = root.Get<float>(++index);
            APpos.y = root.Get<float>(++index);
            APpos.z = root.Get<float>(++index);
        }
    }
}
