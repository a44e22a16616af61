using UnityEngine;

public class ChatItem : MonoBehaviour {
	public UILabel text;

	//diagram
	//									└──ChatItem
	//										├──text : UILabel

	private ChatInfo m_info;	//information of the item

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only the first info passed in is kept; later calls redraw that first info and ignore their
	/// argument.
	/// </summary>
	public void ShowItem(ChatInfo info)
	{
		if (m_info == null) 
		{
			m_info = info;
		}
		text.text = m_info.toString;
	}
}
