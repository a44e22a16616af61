using UnityEngine;

public class TimeRewardSFX : MonoBehaviour {
    public GameObject SFX;
    public UISprite MainSprite;
	public UITexture MainTexture;
	public UISprite Manager;

	// Use this for initialization
	void Start () {
        // Resizes the sprite to its native pixel size.
        if (MainSprite != null)
        {
            MainSprite.MakePixelPerfect();
        }
	}
	
	// Update is called once per frame
	void Update () {

	}
}
