/*
 * Holds one timed effect on a character: damage over time to HP or SP, or a timed "crazy" state,
 * with looping particle visuals on the target. A controller calls Create once and then
 * UpdateDamage every frame. UpdateDamage returns the damage due that frame, or -1 when no tick
 * fell due. When the remaining time runs out, UpdateDamage calls Destroy itself. Destroy clears
 * the target's crazy flag and removes the visuals after their particles play out.
 */
using UnityEngine;
using System.Collections.Generic;

public class DOT
{
    public int iSkillID;
    public string sSFXName;
    public float fPeriod;
    /// <summary>
    /// Remaining lifetime in seconds. UpdateDamage counts it down, SameSkill can reset it, and
    /// IsOver turns true at zero or below.
    /// </summary>
    public float fTotalTime;
    /// <summary>
    /// Time gathered toward the next tick. Overshoot past fPeriod is kept, so tick spacing doesn't
    /// drift with frame length.
    /// </summary>
    public float fCurTime;
    public float fDamage;
    public int	iDamageType; // 0: hp, 1: sp
    public bool bCrazy;
    public bool bHurtPose;
    public GameObject pTarget = null;
    /// <summary>
    /// The instantiated root plus any bone-attached pieces detached from it, so that Destroy can
    /// reach every spawned object.
    /// </summary>
    List<GameObject> _pSFXs = new List<GameObject>();

    public DOT()
    {
    }

    public bool IsOver
    {
        get { return fTotalTime <= 0; }
    }

    public void Create(TELRIRELMainController mainController, int id, string sfxName, float period, float time, float damage, int damageType, GameObject target, bool isCrazy, bool isHurtPose)
    {
        iSkillID	= id;
        sSFXName	= sfxName;
        fPeriod		= period;
        fTotalTime	= time;
        fCurTime	= 0;
        fDamage		= damage;
        iDamageType	= damageType;
        pTarget		= target;
        bCrazy		= isCrazy;
        bHurtPose	= isHurtPose;

        GameObject pSFXObj = mainController.AssetModelObj.GetAsset("SFX/"+sfxName) as GameObject;
        AttachSFX(pSFXObj, target);

        // A crazy effect deals no damage: the period is stretched to the whole duration and the
        // damage is zeroed, so any tick deals 0. The target's IsCrazy stays set until Destroy
        // clears it.
        if(bCrazy && pTarget)
        {
            fPeriod			= fTotalTime;
            fDamage			= 0;
            CharacterAttribute targetAttr = pTarget.GetComponent<CharacterAttribute>();
            if (targetAttr)
            {
                targetAttr.IsCrazy = true;
            }
        }
    }

    /// <summary>
    /// Copies another effect mid-run, keeping its elapsed tick time, and applies it with fresh
    /// visuals to the given target.
    /// </summary>
    public void Create(DOT dot, TELRIRELMainController mainController, GameObject target)
    {
        iSkillID	= dot.iSkillID;
        sSFXName	= dot.sSFXName;
        fPeriod		= dot.fPeriod;
        fTotalTime	= dot.fTotalTime;
        fCurTime	= dot.fCurTime;
        fDamage		= dot.fDamage;
        iDamageType	= dot.iDamageType;
        pTarget		= target;
        bCrazy		= dot.bCrazy;
        bHurtPose	= dot.bHurtPose;

        GameObject pSFXObj = mainController.AssetModelObj.GetAsset("SFX/"+sSFXName) as GameObject;
        AttachSFX(pSFXObj, target);
        
        if(bCrazy && pTarget)
        {
            fPeriod			= fTotalTime;
            fDamage			= 0;
            CharacterAttribute targetAttr = pTarget.GetComponent<CharacterAttribute>();
            if (targetAttr)
            {
                targetAttr.IsCrazy = true;
            }
        }
    }

    void AttachSFX(GameObject sfx, GameObject gameObject)
    {
        if(sfx)
        {
            sfx = sfx != null? Object.Instantiate(sfx) as GameObject: sfx;
        }

        if(sfx != null)
        {
            // Clearing first means the effect tracks only the visuals from its latest attach.
            _pSFXs.Clear();
            _pSFXs.Add(sfx);

            ParticleSystem[] particles = sfx.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem p in particles)
            {
                // Forced to loop and restarted so the visuals last as long as the effect, whatever
                // the prefab's own duration.
                p.loop = true;
                p.Stop();
                p.Play();
            }

            AttachBonePosition[] attachs = sfx.GetComponentsInChildren<AttachBonePosition>();
            foreach(AttachBonePosition a in attachs)
            {
                if(a)
                {
                    // Detached so it follows the target's bone on its own. It is then listed
                    // separately, because destroying the root no longer removes it.
                    a.transform.parent = null;
                    a.Target = gameObject;
                    a.Attach();
                    if (a.gameObject != sfx)
                    {
                        _pSFXs.Add(a.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches on skill ID only. On a match it restarts the remaining time but keeps the damage,
    /// period and tick progress, so the controller refreshes an effect instead of stacking a second
    /// one.
    /// </summary>
    public bool SameSkill(int skillID, float time)
    {
        if(iSkillID == skillID)
        {
            fTotalTime = time;
            return true;
        }
        return false;
    }

    public float UpdateDamage(float deltTime)
    {
        float damage = -1;

        fTotalTime	-= deltTime;
        fCurTime	+= deltTime;
        // At most one tick per call. Example: with a period of 0.5 and frames of 0.3, fCurTime
        // reaches 0.6 on the second frame, one tick fires and 0.1 carries over.
        if(fCurTime >= fPeriod)
        {
            damage		= fDamage;
            fCurTime	-= fPeriod;
        }

        if(fTotalTime <= 0)
        {
            Destroy();
        }

        return damage;
    }

    public void Destroy()
    {
        if(bCrazy && pTarget)
        {
            CharacterAttribute targetAttr = pTarget.GetComponent<CharacterAttribute>();
            if (targetAttr)
            {
                targetAttr.IsCrazy = false;
            }
        }
        foreach (GameObject sfx in _pSFXs)
        {
            if (sfx != null)
            {
                float maxTime = 0.0f;
                ParticleSystem[] particles = sfx.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem p in particles)
                {
                    p.loop = false;
                    // The destroy is delayed by the longest particle duration so that particles
                    // play out instead of vanishing.
                    maxTime = p.duration > maxTime ? p.duration : maxTime;
                }
                Object.Destroy(sfx, maxTime);
            }
        }
    }
}
