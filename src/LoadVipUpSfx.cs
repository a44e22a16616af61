using UnityEngine;

public class LoadVipUpSfx : MonoBehaviour
{
	GameObject sfx;

	public LoadVipUpSfx()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		// Only the TW, CN and EN languages load an effect; any other language leaves sfx unset.
		if (CommonData.lang == CommonData.Lang.TW)
		{
			sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/VIP_up_in_tw") as GameObject);
		}
		else if (CommonData.lang == CommonData.Lang.CN)
		{
			sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/VIP_up_in_cn") as GameObject);
		}
		else if (CommonData.lang == CommonData.Lang.EN)
		{
			sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/VIP_up_in_en") as GameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
