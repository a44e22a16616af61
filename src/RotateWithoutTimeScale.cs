/*
 * Spins the object about its local z axis by speed degrees each frame. It does not use deltaTime,
 * so the speed depends on frame rate and ignores time scale.
 */
using UnityEngine;

public class RotateWithoutTimeScale : MonoBehaviour {

	public float speed = -5f;
	void Start () 
	{
	
	}
	
	void Update () 
	{
		transform.Rotate (Vector3.forward ,speed);
	}
}
