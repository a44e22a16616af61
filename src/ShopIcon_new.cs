using UnityEngine;


/// <summary>
/// Inspector-assigned holder for two name labels and a particle object.
/// </summary>
public class ShopIcon_new : MonoBehaviour {

	public UILabel 	NameLabel_01;
	public UILabel 	NameLabel_02;
	public GameObject particleSystem;

}
