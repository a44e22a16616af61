using UnityEngine;

public class ChannelItem : MonoBehaviour 
{
	public UILabel ChannelName;
	public UISprite ChannelBackground;
	public UIButton ChannelUIButton;

	private int serverGroupInfo;

	public int ServerGroupInfo
	{
		get{ return serverGroupInfo; }

		set
		{
			serverGroupInfo = value;
			gameObject.SetActive (true);
			// Setting the value also activates the item, so assigning is how an item is shown.
			ChannelName.text = string.Format(MainUIGeneral.FormatStringL(308), serverGroupInfo);
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
