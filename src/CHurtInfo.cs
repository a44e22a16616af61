/*
 * Describes how a hit makes its target react (reaction type, attacker position, distance, combo
 * count, trigger time, animation speed and a defence state) and serializes it as an untagged JSON
 * array. JsonDump and JsonLoad must list the ten values in the same order, because JsonLoad reads
 * purely by position. A loaded instance is flagged fromNetwork.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CHurtInfo
{
    public enum HurtState
    {
        NONE = 0,

        HITBACK = 1, // 怯み
        AIRCOMBO = 2, // 追打ち
        HITFLY = 3, // 吹き飛ばし
        EARTHSHOCK = 4, // 地震
        NOIZE = 5, // 雑音
        FIRE = 6, // 炎
        SLEEP = 7, // 睡眠

        /// <summary>
        /// Unnumbered members continue from SLEEP, so CAUGHT_SPEAR_SKILL04 is 8 and ICE is 14;
        /// these ints travel in JsonDump, so inserting a member here changes what the other side
        /// reads.
        /// </summary>
        CAUGHT_SPEAR_SKILL04,
        CAUGHT_PUNCH_ATTACK05,
        CAUGHT_PUNCH_SKILL03,
        CAUGHT_PUNCH_SKILL04,
        CAUGHT_HEAVY_ATTACK05,

        DAZE, // 幻惑
        ICE,   // 氷結
    };
    public enum DefenceState
    {
        NONE = 0,
        DefDaze = 1, 	//---	Defense	ディフェンス	Column40
        DefIce = 2, 	//---	Defense	ディフェンス	Column41
        DefWeak = 3, 	//---	Defense	ディフェンス	Column42
        DefBlind = 4, //---	Defense	ディフェンス	Column43
        DefAttackSelfDamage = 5, 		//---	Defense	ディフェンス	Column46
        DefCatch = 6 	//---	Defense	ディフェンス	Column44
    }

    // Hurt type
    public HurtState m_HurtState;

    // Attacker position
    public Vector3 m_AttackerPos;

    public float m_fDistance;

    // Anime speed
    public float m_fAnimeSpeed = 1.0f;

    // カウント
    public int m_iCombo;

    // 発動時間(主に雑音など、連続起動する)
    public float m_fCaugthTime;

    // 雑音当たり判定持ち
    public bool m_bMuso = false;

    public bool fromNetwork = false;

    //---	Defense	ディフェンス	Column46
	public DefenceState defenceState;


    public string JsonDump()
    {
        // 増える可能性が高い上に頻度も低いのでハードコーディングする
        return MiniJSON.Json.Serialize(new List<object> {
              m_AttackerPos.x, m_AttackerPos.y, m_AttackerPos.z,
              (int)m_HurtState,
              m_fDistance,
              m_iCombo,
              m_fCaugthTime,
              m_fAnimeSpeed,
              m_bMuso,
              (int)defenceState
    });
    }
    public static CHurtInfo JsonLoad(string json)
    {
        var d = CJsonValue.Parse(json);
        // Starts at -1 because this array has no leading tag: the first pre-increment reads index
        // 0, and defenceState is read last, at index 9.
        int nIndex = -1;
        var hurtInfo = new CHurtInfo();
        hurtInfo.m_AttackerPos = new Vector3(d.Get<float>(++nIndex),
            d.Get<float>(++nIndex),d.Get<float>(++nIndex));
        // Enums are stored as ints and cast back without any range check.
        hurtInfo.m_HurtState = (CHurtInfo.HurtState)d.Get<int>(++nIndex);
        hurtInfo.m_fDistance = d.Get<float>(++nIndex);
        hurtInfo.m_iCombo = d.Get<int>(++nIndex);
        hurtInfo.m_fCaugthTime = d.Get<float>(++nIndex);
        hurtInfo.m_fAnimeSpeed = d.Get<float>(++nIndex);
        hurtInfo.m_bMuso = d.Get<bool>(++nIndex);
        hurtInfo.defenceState = (CHurtInfo.DefenceState)d.Get<int>(++nIndex);
        hurtInfo.fromNetwork = true;
        return hurtInfo;
    }
};
