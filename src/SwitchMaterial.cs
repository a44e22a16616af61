/*
 * Sets each source texture as _MainTex of the material at the same index, then destroys its own
 * GameObject; Localize instantiates whatever is loaded from the localized SFX/SwitchMaterial path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwitchMaterial : MonoBehaviour
{
    public List<Material> targetMaterials = new List<Material>();
    public List<Texture> srcTexture = new List<Texture>();

 
    private void Awake()
    {
        // A null texture list or mismatched list lengths skip everything, including the
        // self-destroy.
        if (this.srcTexture == null || this.targetMaterials.Count != this.srcTexture.Count)
        {
            return;
        }

        for (var i = 0; i < this.targetMaterials.Count; ++i)
        {
            this.targetMaterials[i].SetTexture("_MainTex", this.srcTexture[i]);
        }

        Destroy(this.gameObject);
    }

    public static void Localize()
    {
        Instantiate(Resources.Load(CommonData.TranslatedLocalizedPath("SFX/SwitchMaterial", true)));
    }
}
