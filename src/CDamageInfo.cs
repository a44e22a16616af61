/*
 * Carries one hit's damage data (strength level, amount, sender, attacker and target positions)
 * and converts it to and from a compact JSON array. The killer and target setters only capture a
 * position when assigned, so those captured positions are what JsonDump sends. JsonLoad rebuilds
 * an instance from the same array order and marks it fromNetwork. The sender, m_iDSValue and
 * RealTimeDamageLevel are not part of the array.
 */
using UnityEngine;
using System.Collections.Generic;

/* CDamageInfo - ダメージに必要な情報を入れる
 */
[System.Serializable]
public class CDamageInfo
{
    public enum DamageLevel
    {
        NONE,		// 無し
        PC,		// Possession Command : 攻撃時が0で、憑依後に該当ダメージを付けたくない時に使う。赤いエフェクトは三段階目からなので問題無し
        NORMAL,		// 通常
        WEAK,		// 小さい
        STRONG,		// 強力
    }
    
    // 強さ指定
    public DamageLevel m_DamageLevel = DamageLevel.NORMAL;

    // ダメージ量
    public int m_iValue;
	// JSON進行用。使いたい時だけ使う
	public int m_iDSValue;

    // Damage sender
    public GameObject m_pSender;

    /// <summary>
    /// When set, JsonDump sends this level unchanged instead of deriving one from m_DamageLevel;
    /// JsonLoad leaves it null.
    /// </summary>
    public System.Nullable<DamageLevel> rawDamageLevel;
    public DamageLevel RealTimeDamageLevel;
    public GameObject killer
    {
        // Write-only: stores the CharAnimation's APControl position when the object has one, else
        // its transform position; assigning null keeps the previous killerPosition.
        set
        {
            if (value != null)
            {
                CharAnimation ca = value.GetComponent<CharAnimation>();
                killerPosition = ca ? ca.APControl.position : value.transform.position;
            }
        }
    }
    public Vector3 killerPosition;
    public GameObject target
    {
        set
        {
            if (value != null)
            {
                CharAnimation ca = value.GetComponent<CharAnimation>();
                targetPosition = ca ? ca.APControl.position : value.transform.position;
            }
        }
    }
    public Vector3 targetPosition;
    public bool fromNetwork = false;

    public string JsonDump() {
        // Example: with rawDamageLevel null and m_DamageLevel PC, the level is sent as NONE (0).
        var realLevel = rawDamageLevel ?? (m_DamageLevel == DamageLevel.PC ? DamageLevel.NONE : m_DamageLevel);
        
        // 増える可能性が高い（全キャラの識別が必要）上に頻度も高いのでハードコーディングする
        return MiniJSON.Json.Serialize(new List<object> { "CDamageInfo",
                (int)realLevel, m_iValue,
                killerPosition.x, killerPosition.y, killerPosition.z,
                targetPosition.x, targetPosition.y, targetPosition.z
        });
    }
    public static CDamageInfo JsonLoad(string json) {
        var d = CJsonValue.Parse(json);
        // Pre-incrementing from 0 makes the first read index 1, skipping the "CDamageInfo" tag at
        // index 0.
        int nIndex = 0;
        var damageInfo = new CDamageInfo();
        damageInfo.m_DamageLevel = (CDamageInfo.DamageLevel)d.Get<int>(++nIndex);
        damageInfo.m_iValue = d.Get<int>(++nIndex);
        damageInfo.killerPosition = new Vector3(d.Get<float>(++nIndex),
            d.Get<float>(++nIndex), d.Get<float>(++nIndex));
        damageInfo.targetPosition = new Vector3(d.Get<float>(++nIndex),
            d.Get<float>(++nIndex), d.Get<float>(++nIndex));
        damageInfo.fromNetwork = true;
        return damageInfo;
    }
};
