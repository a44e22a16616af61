/*
 * Keeps the timed effects on one character and turns their ticks into damage messages.
 * OnHurtWithDOT checks resistance and scales the skill's damage by the skill type. It then updates
 * the HUD and either refreshes a matching effect or adds a new DOT. Update ticks every effect each
 * frame and sends OnApplyDamage, OnApplySPDamage or OnHurtWithEvent to this object. It then drops
 * finished effects. CopyDOT clones another controller's effects, and StopDOT or the OnDead message
 * ends them all.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class DOTController : MonoBehaviour
{
    public float _fTime;
    public float _fPeriod;
    public float _fDameage;
    public GameObject _pSFX;
    public ParticleSystem[] _pParticles;

    /// <summary>
    /// Active effects. Update ticks and prunes them, OnHurtWithDOT adds or refreshes them, and
    /// CopyDOT appends copies.
    /// </summary>
    public List<DOT> pDOTs = new List<DOT>();

    void Update()
    {
        foreach(DOT dot in pDOTs)
        {
            float dValue = dot.UpdateDamage(Time.deltaTime);

            // A negative value means no tick this frame. Zero, as from a crazy effect, is still
            // sent on.
            if (dValue < 0)
            {
                continue;
            }

            // The hurt reaction waits on the animation's CanDOTHurt, but damage below is applied
            // either way.
            if (dot.bHurtPose && GetComponent<CharAnimation>().CanDOTHurt())
            {
                CHurtInfo Info = new CHurtInfo();
                Info.m_HurtState = CHurtInfo.HurtState.HITBACK;
                SendMessage("OnHurtWithEvent", Info, SendMessageOptions.DontRequireReceiver);
            }

            if (dot.iDamageType == 0)
            {
                CDamageInfo damageInfo = new CDamageInfo();
                damageInfo.killer = this.gameObject;
                // Fractions are truncated, so a tick of 4.9 deals 4.
                damageInfo.m_iValue = (int)dValue;

                SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
            } else if (dot.iDamageType == 1)
            {
                SendMessage("OnApplySPDamage", (int)dValue, SendMessageOptions.DontRequireReceiver);
            }

            // A message handler can empty the list, for example through StopDOT from OnDead. The
            // loop then stops instead of enumerating a changed list.
            if (pDOTs.Count == 0)
            {
                break;
            }
        }

        // Finished effects are removed in a second pass, not inside the foreach. Decrementing
        // index after RemoveAt keeps the shifted next element from being skipped.
        for(int index = 0; index < pDOTs.Count; ++index)
        {
            if(pDOTs[index].IsOver == false)
            {
                continue;
            }

            pDOTs.RemoveAt(index);
            --index;
        }
    }

    public void OnHurtWithDOT(TELRIRELMainController mainController, SkillLvInfo.Function skill, int skillID, CharacterAttribute sourceAttr, CharacterAttribute targetAttr)
    {
        if (targetAttr.HP <= 0 || targetAttr.IsSceneObj)
        {
            return;
        }

        if (skill.id == (int)SKILL_TYPE.POISON)
        {
            // Resistance is per mille, since Random.Range with ints excludes 1000. Example: a
            // value of 250 resists when the roll is 0 to 249, a 25% chance. An imprecation resist
            // buff always blocks it.
            if (targetAttr._iResistBuff[(int)CHARACTER_REAL_STATE.IMPRECATION] > 0 || targetAttr._iResistanceI[(int)RESISTANCE_TYPE.STATE_POISON] > Random.Range(0, 1000))
            {
                CHurtInfo Info = new CHurtInfo();
                Info.defenceState = CHurtInfo.DefenceState.DefWeak;
                targetAttr.gameObject.SendMessage("OnDefenceEffect", Info.defenceState, SendMessageOptions.DontRequireReceiver);
                return;
            }
        }

        string sfxName	= skill.sParameter;
        // Duration is in seconds, because DOT counts it down by deltaTime. The period is given in
        // milliseconds: 500 becomes 0.5 s.
        float time		= skill.parameter[0];
        float period	= skill.parameter[1] * 0.001f;
        float damage	= skill.parameter[2];
        int damageType	= 0;

        bool bCrazy		= false;
        bool bHurtPose	= false;
        if (skill.id == (int)SKILL_TYPE.FIRE)		        // 火 => 燃燒(持續一段時間)
        {
            damage		*= 1;
        } else if(skill.id == (int)SKILL_TYPE.TOXIN)		// 毒 => 中毒(一定時間內 每秒扣權益血)
        {
            // Scaled per mille of a stat. Example: a base of 100 with Atk 2000 gives 100 × 2000 ×
            // 0.001 = 200 per tick.
            damage		*= sourceAttr.Atk * 0.001f;
        } else if(skill.id == (int)SKILL_TYPE.DEADLY)		// 劇毒 => 劇毒(一定時間內 每秒扣特定血)
        {
            damage		*= sourceAttr.Int * 0.001f;
        } else if(skill.id == (int)SKILL_TYPE.FREEZE)		// 冰 => 冷凍(持續一段時間)
        {
            damage		*= sourceAttr.MaxSP *0.001f;
        } else if(skill.id == (int)SKILL_TYPE.LIFESTEAL)	// 吸
        {
            damage		*= sourceAttr.MaxHP *0.001f;
        } else if(skill.id == (int)SKILL_TYPE.DESPERATE)	// 劫毒
        {
            damage		*= targetAttr.MaxHP * 0.001f;
        }else if(skill.id == (int)SKILL_TYPE.INSANE)	// 狂血
        {
            CharacterAttribute thisAttr = GetComponent<CharacterAttribute>();
            if(thisAttr == null)
                return;

            if(thisAttr.IsPC || thisAttr.IsFriend || thisAttr.IsEnemyPC)
            {
                // For this skill, parameter[1] acts as a flag. At 0 the effect doesn't apply to
                // player-side characters, and at 1 it doesn't apply to enemies.
                if (skill.parameter[1] == 0)
					return;
            }

            if (thisAttr.IsEnemy && skill.parameter[1] == 1)    // 狂血對怪物無效
                return;

            bCrazy		= true;
        }
        else if(skill.id == (int)SKILL_TYPE.SICKNESS)	// 病惡
        {
            damage		*= 1;
            bHurtPose	= true;
        }
        else if(skill.id == (int)SKILL_TYPE.POISON)	// 瘴惡
        {
            damage		*= 1;
            damageType	= 1;
        }

        // Picks the HUD slot for whichever tracked character this is: 0–2 own side, 3–5 opponents,
        // and 3 for any character in multiplayer. This runs before the duplicate check, so a
        // refresh also updates the HUD.
        if(gameObject == mainController.MainPC)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 0);
        } else if (Pvp.IsExpedition && gameObject == mainController.SndPC)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 1);
        } else if (Pvp.IsExpedition && gameObject == mainController.TrdPC)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 2);
        } else if (Pvp.active && gameObject == mainController.MainPVPOpponent)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 3);
        } else if (Pvp.IsExpedition && gameObject == mainController.SndPVPOpponent)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 4);
        } else if (Pvp.IsExpedition && gameObject == mainController.TrdPVPOpponent)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 5);
        } else if (TELRIRELMainController.multiplayer)
        {
            mainController.AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], skill.parameter[0], 3);
        }

        for(int index = 0; index < pDOTs.Count; ++index)
        {
            // The match is on skillID, not skill.id. A match only restarts the duration and keeps
            // the old damage and period.
            if(pDOTs[index].SameSkill(skillID, time))
            {
                return;
            }
        }

        DOT dot = new DOT();
        dot.Create(mainController, skillID, sfxName, period, time, damage, damageType, this.gameObject, bCrazy, bHurtPose);
        pDOTs.Add(dot);
    }

    public void CopyDOT(DOTController sourceDOT, TELRIRELMainController mainController)
    {
        if(sourceDOT == null || sourceDOT.pDOTs.Count == 0)
        {
            return;
        }

        // Copies are appended without a duplicate check and keep each source effect's tick
        // progress.
        foreach(DOT dot in sourceDOT.pDOTs)
        {
            DOT newDot = new DOT();
            newDot.Create(dot, mainController, this.gameObject);
            pDOTs.Add(newDot);
        }
    }

    public void StopDOT()
    {
        foreach (DOT dot in pDOTs)
        {
            dot.Destroy();
        }

        pDOTs.Clear();
    }

    /// <summary>
    /// Message sent to this object on death. It ends every effect, which also clears a crazy flag.
    /// </summary>
    void OnDead()
    {
        StopDOT();
    }
}
