using System;
using UnityEngine;

/// <summary>
/// Counts down a summoned unit's lifetime and, on expiry, spawns the effect named at Init and
/// destroys the unit. Init must run before Update, or lifeTime is zero and the unit expires on the
/// first frame.
/// </summary>
public class SummonController : MonoBehaviour
{
    CharacterAttribute charAttr = null;
    float lifeTime;
    string sfxName;

    public void Init(float time,string sfx)
    {
        lifeTime = time;
        sfxName = sfx;
        charAttr = GetComponent<CharacterAttribute>();
    }

    // Update is called once per frame
    void Update()
    {
        // Remote copies skip the countdown, so only the local side triggers expiry.
        if (charAttr && charAttr.isRemote)
        {
            return;
        }
        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0.0f)
        {
            // Goes through SendMessage so every component on this object receiving OnDestroySummon
            // reacts, not just this one. It fires once; the countdown stops until the delayed
            // destroy lands.
            SendMessage("OnDestroySummon", SendMessageOptions.DontRequireReceiver);
            enabled = false;
        }
    }

    void OnDestroySummon()
    {
        // If no asset is found under sfxName, the unit is still destroyed, just without an effect.
        UnityEngine.Object asset = TELRIRELMainController.Instance.AssetModelObj.GetAsset(sfxName);

        if (asset != null)
        {
            GameObject obj = GameObject.Instantiate(asset) as GameObject;
            obj.transform.position = transform.position;
            // The spawned effect lives three seconds, independent of the unit's own destroy.
            GameObject.Destroy(obj, 3);
        }
        GameObject.Destroy(gameObject, 0.1f);
    }
}
