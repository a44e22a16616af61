/*
 * Holds a texture array and drops the reference on destroy.
 */
using UnityEngine;

public class BeCoverTexture : MonoBehaviour {
    public Texture2D[] textures;
    void OnDestroy() {
        textures = null;
    }
}
