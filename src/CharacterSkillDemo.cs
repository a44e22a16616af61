/*
 * Holds the state of the skill showcase in a single shared instance that is created lazily. The
 * state covers whether the showcase is active, which type runs, the default card, the opponent
 * camp, a card ID string, and the stage to go to on leaving. Initialize starts a showcase, the Set
 * methods fill in defaults, LeaveSkillDemo ends it while keeping those defaults, and ResetValue
 * clears everything.
 */
using UnityEngine;
using Game;

/// <summary>
/// 技能展示类
/// </summary>
public class CharacterSkillDemo
{
    public enum SkillDemoType
    {
        None,           //不展示
        OneVSMany,      //1VS5技能展示
    }

	public enum LeaveStageType
	{
		None,
		SkillUp,
		Atlas,
	}

    private bool _isActive;         //是否处于展示状态
    private SkillDemoType _type;    //展示类型
    private Card _defaultCard;      //针对1VS5技能展示，缺省的卡片
    /// <summary>
    /// -1 is the unset value, the same one that ResetDefaultCamp and ResetValue restore.
    /// </summary>
    private int _defaultCamp = -1;  //针对1VS5技能展示，缺省的对手阵营
    private string _defaultCardID = string.Empty;    //缺省的技能

    private LeaveStageType _leaveDemoStage = LeaveStageType.None;   //展示离开时转到的界面类型

    private static CharacterSkillDemo _instance = null;
    public static CharacterSkillDemo instance
    {
        get
        {
            // The instance is created on first access and kept for every later access.
            if (_instance == null)
            {
                Debug.Log("CharacterSkillDemo create new instance.", null);
                _instance = new CharacterSkillDemo();
            }
            return _instance;
        }
    }

    public Card defaultCard
    {
        get { return _defaultCard; }
    }

    public int defaultCamp
    {
        get { return _defaultCamp; }
    }

    public string defaultCardID
    {
        get { return _defaultCardID; }
    }

    public bool isActive
    {
        get { return _isActive; }
    }

    public SkillDemoType type
    {
        get { return _type; }
    }

	public LeaveStageType LeaveDemoStage
	{
		get { return _leaveDemoStage; }
	}

    /// <summary>
    /// With the default arguments, the showcase turns active with type None and _defaultCard is
    /// left as it was. Only OneVSMany assigns a card, generating a fixed default card when none is
    /// passed.
    /// </summary>
    public void Initialize(Card card = null, SkillDemoType skillDemoType = SkillDemoType.None)
    {
        _type = skillDemoType;
        _isActive = true;

        //缺省设置
        if (_type == SkillDemoType.OneVSMany)
        {
            if (card != null)
            {
                _defaultCard = card;
            }
            else
            {
                _defaultCard = MainUIGeneral.GenerateDefaultCard(117113, true);		//默认使用的卡牌
            }
        }
    }

	public void SetLeaveDemoStage(LeaveStageType leaveType)
	{
		_leaveDemoStage = leaveType;
	}

    public void SetDefaultCamp(int camp)
    {
        _defaultCamp = camp;
    }

    public void SetDefaultCardID(string id)
    {
        _defaultCardID = id;
    }

    public void SetDefaultCard(Card card)
    {
        _defaultCard = card;
    }

    /// <summary>
    /// Only the flag and the type are cleared. The camp, card ID, card and leave stage remain until
    /// their Reset methods or ResetValue clear them.
    /// </summary>
    public void LeaveSkillDemo()
    {
        _isActive = false;
        _type = SkillDemoType.None;
    }

    public void ResetDefaultCamp()
    {
        _defaultCamp = -1;
    }

    public void ResetDefaultCardID()
    {
        _defaultCardID = string.Empty;
    }

	public void ResetLeaveDemoStage()
	{
		_leaveDemoStage = LeaveStageType.None;
	}

    public void ResetValue()
    {
        _isActive = false;
        _type = SkillDemoType.None;
        _defaultCamp = -1;
        _defaultCard = null;
        _defaultCardID = string.Empty;
        _leaveDemoStage = LeaveStageType.None;
    }
}
