using UnityEngine;

public class ChangeTexture : MonoBehaviour
{
    public UITexture m_texture;
	
    // Use this for initialization
    void Start() 
    {
        // Loads a "_cn" variant by the current texture name from Resources; if it is missing the
        // texture becomes null.
        if (CommonData.lang == CommonData.Lang.CN)
        {
            Texture tex = m_texture.mainTexture;
            m_texture.mainTexture = Resources.Load("Texture/UI/" + tex.name + "_cn") as Texture;
        }
    }
	
    // Update is called once per frame
    void Update() 
    {
	    
    }
}
