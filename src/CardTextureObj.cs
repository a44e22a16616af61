using UnityEngine;

/// <summary>
/// Holds references to card-texture display widgets; it has no behaviour of its own.
/// </summary>
public class CardTextureObj : MonoBehaviour
{
    public UILabel Name;
    public UILabel Info;
    public UISprite Rank;
    public UISprite TypeIcon;
    public UILabel Usage;
    public GameObject IntroObj;
    public UILabel IntroLabel;
    public GameObject SkillIntro;

	// Use this for initialization
	void Start() 
    {
        
	}
	
	// Update is called once per frame
	void Update() 
    {
	    
	}
}
