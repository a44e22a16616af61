/*
 * TrapEntry reads one trap definition from a row, and TrapTable keeps one entry per integer key,
 * exposed through Data.
 */
using System.Collections.Generic;
using UnityEngine;
using GLib;

/// <summary>
/// 范围攻击道具。
/// 如果道具存在时间到达设定爆炸时间
/// 则在一定范围内清除道具，并给予范围内指定目标伤害
/// </summary>
public class TrapEntry : GUtEntry
{
    // 道具ID
    public int _iID;
    public string _sModel;
    public float _fPopTime;

    // 道具攻击
    public int _iAtk;
    public float _fLifeTime;
    public float _fStartDamageTime;
    public float _fHitTime;
    public float _fEndDamageTime;
    public float _fRange;

    // 后面两个生命值会用到，
    // 目前进行了一定简化，只根据范围对伤害点进行伤害
    public int _iHurtType;
    public float _fHitBack;

    // 目标
    public int _iTargetType;

    // 声音
    public string _sSound;

    // 播放声音的时间
    public float _fPlaySoundTime;

    // 镜头震动
    public int _iCameraShake;

    // 标志为瞬伤
    public bool _bImmediate = true;

    public TrapEntry()
    {
        
    }

    public override void Serialize( string[] sRow )
    {
        // Columns are read in field order, from _iID at index 0 to _bImmediate at index 15, so a
        // row needs sixteen columns; the model (1) and sound (12) columns stay raw text.
        int i = -1;
        _iID = _ToInt32(sRow, ++i);
        _sModel = sRow[++i];
        _fPopTime = _ToFloat(sRow, ++i);

        _iAtk = _ToInt32(sRow, ++i);
        _fLifeTime = _ToFloat(sRow, ++i);
        _fStartDamageTime = _ToFloat(sRow, ++i);
        _fHitTime = _ToFloat(sRow, ++i);
        _fEndDamageTime = _ToFloat(sRow, ++i);
        _fRange = _ToFloat(sRow, ++i);

        _iHurtType = _ToInt32(sRow, ++i);
        _fHitBack = _ToFloat(sRow, ++i);
    
        _iTargetType = _ToInt32(sRow, ++i);

        _sSound = sRow[++i];
        _fPlaySoundTime = _ToFloat(sRow, ++i);

        _iCameraShake = _ToInt32(sRow, ++i);

        // Only a value of exactly 1 gives true; 0, 2 or any other number gives false, and the
        // initializer's true is replaced on every Serialize.
        _bImmediate = _ToInt32(sRow, ++i) == 1;
    }
};

public class TrapTable : GUtTable
{
    public Dictionary<int, TrapEntry> m_mapEntry = new Dictionary<int, TrapEntry>();

    public TrapTable(string fn)
        : base(fn) { }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null, so the first definition for that key is kept.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        TrapEntry e = new TrapEntry();
        m_mapEntry.Add(iKey, e);

        return e;
    }

    public Dictionary<int, TrapEntry> Data
    {
        get { return m_mapEntry; }
    }
}
