/*
 * Tracks one timed effect on a game object. Create sets the duration, value, effect name and
 * owner, either from a skill function's parameters or by copying another Buff. It then
 * instantiates the named SFX asset and attaches it. Update counts the remaining time down and
 * calls Destroy at zero, and SameOwner lets a caller refresh a matching buff instead of adding
 * another.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class Buff
{
    public GameObject Owner
    {
        get
        {
            return _pOwner;
        }
    }
    public float TotalTime
    {
        get
        {
            return _fTime;
        }
    }
    public float CurTime
    {
        get
        {
            return _fCurTime;
        }
    }
    public float Value
    {
        get
        {
            return _fValue;
        }
    }
    public string SFXName
    {
        get
        {
            return _sSFXName;
        }
    }
    public bool Shared
    {
        get
        {
            return _bShared;
        }
    }
    /// <summary>
    /// True at zero or below, so a buff created with zero time is over on its first Update.
    /// </summary>
    public bool isOver
    {
        get
        {
            return _fCurTime <= 0;
        }
    }

    GameObject _pOwner;
    float _fTime;
    float _fCurTime;
    float _fValue = 1.0f;
    string _sSFXName = string.Empty;
    bool _bShared = true;
    List<GameObject> _pSFXs = new List<GameObject>();
	public bool isBuff_King = false;

    /// <summary>
    /// Instantiates a copy of the prefab, restarts its particles with looping on, and binds any
    /// AttachBonePosition children to gameObject. Those children are unparented, so they are listed
    /// separately so that Destroy still reaches them.
    /// </summary>
    void AttachSFX(GameObject sfx, GameObject gameObject)
    {

		if (sfx)
        {
            sfx = sfx != null ? GameObject.Instantiate(sfx) as GameObject : sfx;
        }
		if (sfx != null)
        {
            _pSFXs.Clear();
            _pSFXs.Add(sfx);
            ParticleSystem[] particleSystems = sfx.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in particleSystems)
            {
                particleSystem.loop = true;
                particleSystem.Stop();
                particleSystem.Play();
            }

            var bones = sfx.GetComponentsInChildren<AttachBonePosition>();
            foreach (var boneItem in bones)
            {
                if (boneItem)
                {
                    boneItem.transform.parent = null;
                    boneItem.Target = gameObject;
                    boneItem.Attach();
                    if(boneItem.gameObject != sfx)
                    {
                        _pSFXs.Add(boneItem.gameObject);
                    }
                }
            }
        }
    }

    public void Create(Game.SkillLvInfo.Function skill, TELRIRELMainController mainController, GameObject gameObject, GameObject owner, bool shared)
    {
        _pOwner = owner;
        _fTime = skill.parameter[0];
        _fCurTime = _fTime;
        // The skill's second parameter is scaled by 0.001, so 250 gives 0.25.
        _fValue = skill.parameter[1] * 0.001f;
        _sSFXName = skill.sParameter;
        _bShared = shared;

        GameObject sfx = mainController.AssetModelObj.GetAsset("SFX/" + _sSFXName) as GameObject;

        AttachSFX(sfx, gameObject);
    }

    public void Create(Buff buff, TELRIRELMainController mainController, GameObject gameObject)
    {
        _pOwner = buff.Owner;
        _fTime = buff.TotalTime;
        // Copies the remaining time as well, so the new buff does not restart its countdown.
        _fCurTime = buff.CurTime;
        _fValue = buff.Value;
        _sSFXName = buff.SFXName;
        _bShared = buff.Shared;

        GameObject sfx = mainController.AssetModelObj.GetAsset("SFX/" + _sSFXName) as GameObject;

        AttachSFX(sfx, gameObject);
    }

    /// <summary>
    /// On a match of both owner and shared flag, resets the remaining time to full as a side
    /// effect; for example, 2 left of 5 becomes 5.
    /// </summary>
    public bool SameOwner(GameObject obj, bool shared)
    {
        if (obj != _pOwner || shared != _bShared)
        {
            return false;
        }

        _fCurTime = _fTime;
        return true;
    }

    public void Update(float deltTime)
    {
        _fCurTime -= deltTime;

        if (isOver)
        {
            Destroy();
        }
    }

    public void Destroy()
    {
        foreach (var item in _pSFXs)
        {
            if (item != null)
            {
                // Each object is destroyed after its longest particle duration; durations 1.5 and
                // 3 give 3, and no particles give 0.
                float destroyTime = 0.0f;
                ParticleSystem[] particleSystems = item.GetComponentsInChildren<ParticleSystem>();
                foreach (var particleSystem in particleSystems)
                {
                    particleSystem.loop = false;
                    destroyTime = particleSystem.duration > destroyTime ? particleSystem.duration : destroyTime;
                }
            
                GameObject.Destroy(item, destroyTime);
            }
        }
        _pOwner = null;
        _pSFXs.Clear();
    }

}
