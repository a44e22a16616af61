/*
 * At start, fills this object's UILabel, if any, with CommonData.Text(UICID).
 */
using UnityEngine;

public class LabelReader : MonoBehaviour {
	public int UICID;				
	// Use this for initialization
	void Start () {
		if(gameObject.GetComponent<UILabel>()!=null)
		{
			this.gameObject.GetComponent<UILabel>().text = CommonData.Text(UICID) ;
		}
	}
}
