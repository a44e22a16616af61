using UnityEngine;

public class ChangeLanguage : MonoBehaviour
{
    // Use this for initialization
    void Start() 
    {
        // Swaps in the atlas for the current language at start; needs a UISprite on the same
        // object.
        UISprite sprite = gameObject.GetComponent<UISprite>();
        sprite.atlas = CommonData.Instance.AtlasLanguage("Name");
	}
	
	// Update is called once per frame
	void Update() 
    {
	    
	}
}
