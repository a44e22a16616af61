/*
 * Simulates jiggle on a child bone from its parent's motion in FixedUpdate. Each step turns the
 * parent's movement since the last step into a small, capped impulse and adds a pull back toward
 * the start position. The stored velocity is damped by Bounce before the bone moves; rotation then
 * eases toward the start and gets an added twist. Finally, angles and local position are clamped
 * to the configured limits around the start pose. Start must run first, and the object needs a
 * parent.
 */
using UnityEngine;

public class Breast : MonoBehaviour
{
	//胸が垂れる方向
	public Vector3 BreastDirection;
	public Vector3 MaxLimitAngle;
	public Vector3 MinLimitAngle;
	//胸が垂れる長さの最大値
	public Vector3 MaxLimitDis;
	public Vector3 MinLimitDis;
	//揺れ幅倍率
	public float Bounce = 0.9f;
	//質量
	public float Mass = 0.05f;
	public float RMass = 0.05f;
	Quaternion m_OriginRot;
	Vector3 m_OriginPos;
	Vector3 m_LastPos;
	Vector3 m_Velocity;
	Vector3 m_AngularVelocity;

	float Speed;
	// Use this for initialization
	void Start ()
	{
		m_OriginRot = transform.localRotation;
		m_OriginPos = transform.localPosition;
		m_LastPos = transform.parent.position;
		m_Velocity = Vector3.zero;
		m_AngularVelocity =Vector3.zero;
	}
	
	void FixedUpdate ()
	{
		Bounce = Mathf.Clamp(Bounce, 0, 1);
		Vector3 pos;
		pos = new Vector3();
		//揺れを求める
		var breastdir = transform.TransformDirection(BreastDirection);
		// The impulse points opposite to the parent's motion and weights vertical movement twenty
		// times. Its length is capped at 0.002, so a Mass-scaled offset of length 0.01 becomes
		// 0.002 in the same direction.
		var velocity = (m_LastPos - transform.parent.position) * Mass;
		velocity.y *= 20.0f;
		Speed = velocity.magnitude;
		Speed = Mathf.Clamp(Speed, 0.0f, 0.002f);
		velocity = velocity.normalized*Speed;
		//胸を垂らす
		Vector3 stretch = transform.parent.TransformDirection(m_OriginPos - transform.localPosition)*0.1f;
		//前フレームの移動分の何％移動するか
		m_Velocity *= Bounce;
		//移動量を求める
		m_Velocity += stretch + velocity;
		//移動量を足す
		transform.position += m_Velocity;
		//回転移動量
		m_AngularVelocity *= Bounce;
		//回転移動量
		m_AngularVelocity += velocity;

		transform.localRotation = Quaternion.Lerp(transform.localRotation, m_OriginRot, 0.1f);
		//回転を加える
		transform.RotateAround(transform.position, Vector3.Cross(breastdir, m_AngularVelocity.normalized), m_AngularVelocity.magnitude * RMass *10000);
	
		//デバック
		Debug.DrawLine(transform.position, transform.position + m_Velocity*100);
		for (int i = 0; i < 3;++i)
		{
			Vector3 minl = Vector3.zero;
			Vector3 maxl = Vector3.zero;
			minl[i] = MinLimitDis[i];
			maxl[i] = MaxLimitDis[i];
			Color c = Color.black;
			c[i] = 1;
			Debug.DrawLine(transform.parent.TransformPoint(m_OriginPos-minl), transform.parent.TransformPoint(m_OriginPos+maxl),c);
		}
		pos = transform.localRotation.eulerAngles;
		for (int i = 0; i < 3; ++i)
		{
			//回転限界
			pos[i] = ClampAngle(pos[i],i);
		}
		transform.localEulerAngles = pos;
		pos = transform.localPosition;
		for (int i = 0; i < 3; ++i)
		{
			//移動限界
			pos[i] = Mathf.Clamp(transform.localPosition[i], m_OriginPos[i] - MinLimitDis[i], m_OriginPos[i] + MaxLimitDis[i]);
		}
		transform.localPosition = pos;

		//一フレーム前の情報を更新する
		m_LastPos = transform.parent.position;
	}
	/// <summary>
	/// Wraps both limit angles into 0–360 and clamps the Euler angle between them. When the allowed
	/// range crosses 0, an angle inside the gap snaps to whichever end is nearer.
	/// </summary>
	float ClampAngle(float angle, int index)
	{
		float max = m_OriginRot.eulerAngles[index] - MinLimitAngle[index];
		float min = m_OriginRot.eulerAngles[index] + MaxLimitAngle[index];
		while (max > 360)
		{
			max -= 360;
		}
		while (max < 0)
		{
			max += 360;
		}
		while (min > 360)
		{
			min -= 360;
		}
		while (min < 0)
		{
			min += 360;
		}
		if (max <= min)
		{
			angle = Mathf.Clamp(angle, max, min);
		}
		else
		{
			if (angle > max)
			{
				angle = Mathf.Clamp(angle, max, 360.0f);
			}
			else
			if (angle < min)
			{
				angle = Mathf.Clamp(angle, 0.0f, min);
			}
			else
			{
				if (Mathf.Abs(angle - max) < Mathf.Abs(angle - min))
				{
					angle = max;
				}
				else
				{
					angle = min;
				}
			}
		}
		return angle;
	}
}
