using UnityEngine;
using Game;

/// <summary>
/// Has empty Start and Update methods, so it only exists as a component.
/// </summary>
public class TELRIRELSettleState : MonoBehaviour
{
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
