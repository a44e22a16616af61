/*
 * Holds an inspector-assigned title label, item anchor objects and item count labels.
 */
using UnityEngine;
using Game;

public class FBInviteRewardItem : MonoBehaviour
{
	
	public UILabel Title;
	
	public GameObject[] ItemPos;

	public UILabel[] ItemCount;
}
