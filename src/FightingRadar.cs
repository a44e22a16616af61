/*
 * Hides the radar after placing move_center at start; SetDirection shows it again and points its
 * forward axis from SelfPos toward TargetPos.
 */
using UnityEngine;

public class FightingRadar : MonoBehaviour {
	public GameObject	move_center;
	private float radius = 0.005f;
	
	// Use this for initialization
	void Start () 
	{
		move_center.transform.localPosition = new Vector3(0.0f, 0.05f, radius);
		gameObject.SetActive(false);
	}
	
	public void SetDirection(Vector3 SelfPos, Vector3 TargetPos)
	{
		gameObject.SetActive(true);
		gameObject.transform.forward = TargetPos - SelfPos;
	}
}
