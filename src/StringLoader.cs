/*
 * Sets the label's text once, at Start, to the translated string for StringID.
 */
using UnityEngine;

public class StringLoader : MonoBehaviour {
	public UILabel label;
	public int StringID;
	void Start () {
		label.text = CommonData.Instance.TranslatedString(StringID);
	}
	
}
