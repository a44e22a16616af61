/*
 * Manages three player slots and three enemy slots in a HUD. Each slot is a HUDAlterMember holding
 * a head texture, a camp frame sprite and a quality sprite, found as named children in Awake.
 * ShowCharState fills a slot and shows or hides it. GetAvaliableAlterMember returns the first slot
 * still marked alive. SetAlterMemberDead and EnableChange grey slots out. OnDestroy clears each
 * slot's widget references.
 */
using UnityEngine;
/// <summary>
/// HUD states for playerstatus
/// </summary>
public class HUDAlterPlayerStates : MonoBehaviour 
{    
    /// <summary>
    /// The last slot returned by GetAvaliableAlterMember, with its index kept in the matching index
    /// field.
    /// </summary>
    private HUDAlterMember currentAvaliableAlterMember = null;
    private HUDAlterMember currentAvaliableAlterEnemy = null;
    private TELRIRELMainController _pMainController;
	
	/// <summary>
	/// All three entries must be assigned, and each needs the named child objects that FindObjects
	/// looks up.
	/// </summary>
	public GameObject[] players = new GameObject[3];
	public GameObject[] enemies = new GameObject[3];
	
    private HUDAlterMember[] _players = new HUDAlterMember[3];
    private HUDAlterMember[] _enemies = new HUDAlterMember[3];
    private int currentAvaliableMemberIndex = -1;
    private int currentAvaliableEnemyIndex = -1;
	
	/// <summary>
	/// Sprite names indexed by camp number: camp 0 maps to an empty name, and only camps 0 to 4 are
	/// in range.
	/// </summary>
	private static string[] _sCamp = new string[]{"", "k02_p19_1", "k02_p20_1", "k02_p21_1", "k02_p18_1"};
	private static string[] _sMemberChild = new string[]{"HUD_MemberHead", "HUD_MemberFrame", "HUD_Memberfront"};
	private static string[] _sEnemyChild = new string[]{"HUD_EnemyHead", "HUD_EnemyFrame", "HUD_Enemyfront"};
	
	/// <summary>
	/// Slot i is built from players[i] or enemies[i]; the child names are in the order head, frame,
	/// quality.
	/// </summary>
	private void FindObjects()
	{
        for (int i = 0; i < _players.Length; ++i)
        {
            _players[i] = new HUDAlterMember();
			_players[i]._spHead = players[i].transform.Find(_sMemberChild[0]).GetComponent<UITexture>();
			_players[i]._spFrame = players[i].transform.Find(_sMemberChild[1]).GetComponent<UISprite>();
			_players[i]._spQuality = players[i].transform.Find(_sMemberChild[2]).GetComponent<UISprite>();
        }
        for (int i = 0; i < _enemies.Length; ++i)
        {
            _enemies[i] = new HUDAlterMember();
			_enemies[i]._spHead = enemies[i].transform.Find(_sEnemyChild[0]).GetComponent<UITexture>();
			_enemies[i]._spFrame = enemies[i].transform.Find(_sEnemyChild[1]).GetComponent<UISprite>();
			_enemies[i]._spQuality = enemies[i].transform.Find(_sEnemyChild[2]).GetComponent<UISprite>();
        }
	}
	
	/// <summary>
	/// StateIdx selects slot 0 to 2. The head is set even when b hides the slot, and the quality
	/// sprite is set only when a frame was found.
	/// </summary>
	public void ShowCharState(bool b, string head_name, int camp, int quality, int StateIdx, bool isPlayer)
	{
		if (_pMainController == null)
		{
			GameObject obj = GameObject.FindGameObjectWithTag("main_control");
            if (obj)
            {
                _pMainController = obj.GetComponent<TELRIRELMainController>();
            }
		}
		
		GameObject HUD_AlterChar = ( isPlayer ) ? players[StateIdx] : enemies[StateIdx];
		HUD_AlterChar.SetActive( b );
		
		HUDAlterMember member = ( isPlayer ) ? _players[StateIdx] : _enemies[StateIdx];
		if (member._spHead != null)
		{
			member._spHead.mainTexture =  _pMainController.AssetModelObj.GetAsset( head_name ) as Texture;
			member._spHead.width = 100;
			member._spHead.height = 100;
			// Heads are always 100 by 100 and scaled to 0.7, the same as in SetAlterMemberHead.
			member._spHead.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		}
		if (member._spFrame != null)
		{
			member._spFrame.spriteName = _sCamp[camp];
            member._spQuality.spriteName = GameSettings.Instance.QualityFrameIcon(quality);
		}
		
	}
	
    /// <summary>
    /// Scans slots in index order and returns the first alive one, or null when all are dead.
    /// </summary>
    public HUDAlterMember GetAvaliableAlterMember(bool isPlayer)
    {
        if (isPlayer == true)
        {
            for (int i = 0; i < _players.Length; ++i)
            {
                if (_players[i].isAlive)
                {
                    currentAvaliableAlterMember = _players[i];
                    currentAvaliableMemberIndex = i;
                    return currentAvaliableAlterMember;
                }
            }
            return null;
        }
        else
        {
            for (int i = 0; i < _enemies.Length; ++i)
            {
                if (_enemies[i].isAlive)
                {
                    currentAvaliableAlterEnemy = _enemies[i];
                    currentAvaliableEnemyIndex = i;
                    return currentAvaliableAlterEnemy;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Returns the slot at the given index directly, whether it is alive or not.
    /// </summary>
    public HUDAlterMember GetAlterMember(bool isPlayer, int index)
    {
        if (isPlayer == true)
        {
            return _players[index];
        }
        else
        {
            return _enemies[index];
        }        
    }
    public void SetAlterMemberHead(HUDAlterMember alter, Texture texture)
    {
        alter._spHead.mainTexture = texture;
        alter._spHead.width = 100;
        alter._spHead.height = 100;
		alter._spHead.transform.localScale = new Vector3(0.7f, 0.7f, 1);
    }
    public void SetAlterMemberFrame(HUDAlterMember alter, string spriteName)
    {
        alter._spFrame.spriteName = spriteName;
    }
    public void SetAlterMemberQuality(HUDAlterMember alter, string spriteName)
    {
        alter._spQuality.spriteName = spriteName;
    }

    /// <summary>
    /// Marks the slot not alive, so GetAvaliableAlterMember skips it, and tints all three widgets
    /// grey (0.39).
    /// </summary>
    public void SetAlterMemberDead(HUDAlterMember alter)
    {
        alter.SetAlive(false);
        alter._spHead.color = new Color(0.39f, 0.39f, 0.39f);
        alter._spFrame.color = new Color(0.39f, 0.39f, 0.39f);
        alter._spQuality.color = new Color(0.39f, 0.39f, 0.39f);
    }

    /// <summary>
    /// Uses the same grey as a dead slot, or white when enabled, without changing the alive flag.
    /// </summary>
    public void EnableChange(bool bEnable, bool isPlayer, int index)
    {
		HUDAlterMember member = (isPlayer) ? _players[index] : _enemies[index];
        if(member != null)
		{
            member._spHead.color = bEnable ? Color.white : new Color(0.39f, 0.39f, 0.39f);
            member._spFrame.color = bEnable ? Color.white : new Color(0.39f, 0.39f, 0.39f);
            member._spQuality.color = bEnable ? Color.white : new Color(0.39f, 0.39f, 0.39f);
		}
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        FindObjects();
    }
    void OnDestroy()
    {
        for (int i = 0; i < _players.Length; ++i)
        {
            if (_players[i] != null)
            {
                _players[i].OnDestroy();
            }
        }
        for (int i = 0; i < _enemies.Length; ++i)
        {
            if (_enemies[i] != null)
            {
                _enemies[i].OnDestroy();
            }
        }
        MRelease.ClearAllObjectPoint(this);
    }

}
/// <summary>
/// Plain data holder for one slot; it starts alive, and only SetAlive changes that.
/// </summary>
public class HUDAlterMember
{
    internal UITexture _spHead = null;
    internal UISprite _spFrame = null;
    internal UISprite _spQuality = null;

    private bool _isAlive = true;
    public bool isAlive 
    {
        get { return _isAlive; }
    }

    /// <summary>
    /// Drops the widget references when the owning HUD is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        _spHead = null;
        _spFrame = null;
        _spQuality = null; 
    }

    public void SetAlive(bool alive)
    {
        _isAlive = alive;
    }
}
