/*
 * Pushes characters out of a rectangle on this object's local XZ plane. LateUpdate passes the
 * fighting state's enemies and each active player or PVP character to Bump. Bump runs AABB on the
 * character's APControl point and, if that point is inside, moves the character toward the nearest
 * edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class BumpController : MonoBehaviour
{

	/// <summary>
	/// x spans local X and y spans local Z; local height is ignored.
	/// </summary>
	public Rect rectRange;

	/// <summary>
	/// Push speed in world units per second.
	/// </summary>
	public float force;

	void LateUpdate ()
	{
		if (TELRIRELMainController.Instance == null || TELRIRELFightingState.Instance == null)
			return;

		for (int i=0; i<TELRIRELFightingState.Instance.Enemies.Count; i++) {
			Bump (TELRIRELFightingState.Instance.Enemies [i]);
		}

		if (TELRIRELMainController.Instance.MainPC && TELRIRELMainController.Instance.MainPC.activeSelf)
			Bump (TELRIRELMainController.Instance.MainPC);

		if (TELRIRELMainController.Instance.SndPC && TELRIRELMainController.Instance.SndPC.activeSelf)
			Bump (TELRIRELMainController.Instance.SndPC);

		if (TELRIRELMainController.Instance.TrdPC && TELRIRELMainController.Instance.TrdPC.activeSelf)
			Bump (TELRIRELMainController.Instance.TrdPC);

		if (TELRIRELMainController.Instance.FriendPC && TELRIRELMainController.Instance.FriendPC.activeSelf)
			Bump (TELRIRELMainController.Instance.FriendPC);

		if (TELRIRELMainController.Instance.MainPVPOpponent && TELRIRELMainController.Instance.MainPVPOpponent.activeSelf)
			Bump (TELRIRELMainController.Instance.MainPVPOpponent);

		if (TELRIRELMainController.Instance.SndPVPOpponent && TELRIRELMainController.Instance.SndPVPOpponent.activeSelf)
			Bump (TELRIRELMainController.Instance.SndPVPOpponent);

		if (TELRIRELMainController.Instance.TrdPVPOpponent && TELRIRELMainController.Instance.TrdPVPOpponent.activeSelf)
			Bump (TELRIRELMainController.Instance.TrdPVPOpponent);

	}

	void Bump (GameObject target)
	{
		if (target == null)
			return;

		// The zone never pushes its own object.
		if (target == gameObject)
			return;

		
		Vector3 offsetPos = Vector3.zero;
		// The root is shifted by the offset that brings this point onto the edge.
		Vector3 targetP = target.GetComponent<CharAnimation> ().APControl.position;
		if (AABB (targetP, ref offsetPos))
			return;
		// Example: point (3,0,0.5) with edge point (3,0,0) gives a goal 0.5 lower in z, covered at
		// most force*deltaTime per frame.
		target.transform.position = Vector3.MoveTowards (target.transform.position, target.transform.position - targetP + offsetPos, force * Time.deltaTime);
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		List<Vector3> verLst = new List<Vector3> ();
		verLst.Add (new Vector3 (rectRange.xMax, 0, rectRange.yMax));
		verLst.Add (new Vector3 (rectRange.xMax, 0, rectRange.yMin));
		verLst.Add (new Vector3 (rectRange.xMin, 0, rectRange.yMin));
		verLst.Add (new Vector3 (rectRange.xMin, 0, rectRange.yMax));


		for (int i=0; i<verLst.Count; i++) {
			
			// (i + 1) % 4 closes the outline back to the first corner.
			Gizmos.DrawLine (transform.TransformPoint (verLst [i]), transform.TransformPoint (verLst [(i + 1) % 4]));
		}

	}

	//AABB碰撞判定
	bool AABB (Vector3 pos, ref Vector3 pos1)
	{

		// True means outside; false means inside, with pos1 set to the world point on the nearest
		// edge at pos's local height.
		Vector3 poslocal = transform.InverseTransformPoint (pos);
		Vector3 poslocal1 = poslocal;
		// The longer side exceeds any inside edge distance, so the first edge check always
		// succeeds.
		float minDis = rectRange.width > rectRange.height ? rectRange.width : rectRange.height;

		// Strict bounds: a point exactly on the border counts as outside.
		if (poslocal.x < rectRange.xMax && poslocal.x > rectRange.xMin
			&& poslocal.z < rectRange.yMax && poslocal.z > rectRange.yMin) {

			// Each nearer edge resets poslocal1 and clamps one axis, and ties keep the earlier
			// edge. With x 0..4, z 0..2 and point (3, 0.5), the distances 1, 3, 1.5 and 0.5 pick z
			// = 0.
			if (Mathf.Abs (poslocal.x - rectRange.xMax) < minDis) {
				minDis = Mathf.Abs (poslocal.x - rectRange.xMax);
				poslocal1 = poslocal;
				poslocal1.x = rectRange.xMax;
			}
			
			if (Mathf.Abs (poslocal.x - rectRange.xMin) < minDis) {
				minDis = Mathf.Abs (poslocal.x - rectRange.xMin);
				poslocal1 = poslocal;
				poslocal1.x = rectRange.xMin;

			}
			if (Mathf.Abs (poslocal.z - rectRange.yMax) < minDis) {
				minDis = Mathf.Abs (poslocal.z - rectRange.yMax);
				poslocal1 = poslocal;
				poslocal1.z = rectRange.yMax;

			}
			if (Mathf.Abs (poslocal.z - rectRange.yMin) < minDis) {
				minDis = Mathf.Abs (poslocal.z - rectRange.yMin);
				poslocal1 = poslocal;
				poslocal1.z = rectRange.yMin;

			}
			
			pos1 = transform.TransformPoint (poslocal1);
			
			return false;
		}
		return true;
	}
}
