using UnityEngine;

public class LvUpChange : MonoBehaviour
{
	public UISprite lvupsprite;
	
	public LvUpChange()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		// The banner sprite is taken from the atlas for the current language.
		lvupsprite.atlas = CommonData.Instance.AtlasLanguage("Name");
		lvupsprite.spriteName = "level_up";
	    lvupsprite.MakePixelPerfect();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
