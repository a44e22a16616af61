using UnityEngine;

public class ChangeSpriteCN : MonoBehaviour
{
    public UISprite m_sprite;
	
    // Use this for initialization
    void Start() 
    {
        // In CN mode appends "_cn" to the sprite name, so the atlas must contain that suffixed
        // sprite.
        if (CommonData.lang == CommonData.Lang.CN)
        {
            string name = m_sprite.spriteName;
            m_sprite.spriteName = name + "_cn";
        }
    }
	
    // Update is called once per frame
    void Update() 
    {
	    
    }
}
