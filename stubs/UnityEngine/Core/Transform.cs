// Stand-in for the engine's Transform: position, rotation, scale and the hierarchy of GameObjects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
		// the euler angles last set, so reading them back gives what was written (as the engine keeps a hint)
		Vector3 m_EulerHint;
		bool m_HasEulerHint;

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParentKeepWorld(value); }
		}

		void SetParentKeepWorld(Transform value)
		{
			if (ReferenceEquals(value, m_Parent))
				return;
			if ((object)value != null && value.IsChildOf(this))
			{
				Debug.LogError("Cannot make '" + name + "' a child of its own child");
				return;
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			Attach(value);
			position = worldPos;
			rotation = worldRot;
			Vector3 ps = (object)m_Parent == null ? new Vector3(1f, 1f, 1f) : m_Parent.lossyScale;
			localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
		}

		// Links under the new parent (end of its children) without touching the local values.
		internal void Attach(Transform value)
		{
			GameObject go = m_GameObject;
			if ((object)m_Parent != null)
				m_Parent.m_Children.Remove(this);
			else
				EngineLoop.RemoveRoot(go);
			m_Parent = value;
			if ((object)value != null)
				value.m_Children.Add(this);
			else if (go.m_Live)
				EngineLoop.AddRoot(go);
			Lifecycle.Refresh(go);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent)
				if (ReferenceEquals(t, parent))
					return true;
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform child in m_Children.ToArray())
				child.parent = null;
		}

		// Path of child names ("a/b/c"), inactive children included.
		public Transform Find(string name)
		{
			if (name == null)
				return null;
			if (name.Length == 0)
				return this;
			return FindPath(this, name.Split('/'), 0);
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		static Transform FindPath(Transform from, string[] parts, int index)
		{
			if (index == parts.Length)
				return from;
			string part = parts[index];
			if (part.Length == 0)
				return FindPath(from, parts, index + 1);
			if (part == "..")
				return (object)from.m_Parent == null ? null : FindPath(from.m_Parent, parts, index + 1);
			foreach (Transform child in from.m_Children)
			{
				if (child.name != part)
					continue;
				Transform found = FindPath(child, parts, index + 1);
				if ((object)found != null)
					return found;
			}
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set
			{
				m_LocalRotation = Normalized(value);
				m_HasEulerHint = false;
			}
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_HasEulerHint ? m_EulerHint : m_LocalRotation.eulerAngles; }
			set
			{
				m_LocalRotation = Quaternion.Euler(value);
				m_EulerHint = new Vector3(Repeat360(value.x), Repeat360(value.y), Repeat360(value.z));
				m_HasEulerHint = true;
			}
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * Normalized(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies the local scales straight down the parent chain and ignores rotations. Unity
		/// derives lossyScale from the world rotation and scale, so the two differ under rotated
		/// parents with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return (object)m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent)
				position = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, position) + t.m_LocalPosition;
			return position;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		// ---- moving ----

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			Vector3 pos = position;
			position = point + q * (pos - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-12f)
				rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		// ---- helpers ----

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		static float Repeat360(float v)
		{
			v %= 360f;
			return v < 0f ? v + 360f : v;
		}

		static Quaternion Normalized(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-12f)
				return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}
}
