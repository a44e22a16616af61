/*
 * Exposes Inspector-assigned widgets for one car entry in the escort selection grid.
 */
using UnityEngine;

public class SelectEscortItem : MonoBehaviour {
	public UILabel Title;
	public UITexture Icon;
	public UILabel Info;
	public GameObject Mask;
	
	public GameObject Frame;
}
