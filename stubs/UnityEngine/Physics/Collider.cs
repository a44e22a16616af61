// Stands in for the engine's Collider, BoxCollider, SphereCollider and CapsuleCollider: shapes kept; a ray against one box or sphere is computed.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		/// <summary>
		/// Always a zero-size box at the object's position, even for shapes with sizes set; Unity
		/// gives the world-space box around the shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>The point of the bounds nearest to position.</summary>
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 min = b.min, max = b.max;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		/// <summary>Casts the ray against this collider alone.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			// Work in the collider's own space, where the shape is unrotated.
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformDirection(ray.direction);
			float t;
			Vector3 normal;
			if (!Intersect(origin, direction, out t, out normal))
			{
				return false;
			}
			Vector3 point = transform.TransformPoint(origin + direction * t);
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance)
			{
				return false;
			}
			hitInfo = new RaycastHit
			{
				point = point,
				normal = transform.TransformDirection(normal).normalized,
				distance = distance,
				collider = this,
			};
			return true;
		}

		/// <summary>The first t >= 0 where origin + direction * t meets the shape (local space).</summary>
		protected virtual bool Intersect(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				// Scale is applied but rotation is not, so a rotated box keeps its unrotated
				// extent; Unity's bounds enclose the rotated box.
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
			}
		}

		protected override bool Intersect(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			normal = Vector3.zero;
			t = 0f;
			Vector3 nearNormal = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis] - center[axis], d = direction[axis], half = size[axis] * 0.5f;
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < -half || o > half)
					{
						return false;
					}
					continue;
				}
				float t1 = (-half - o) / d, t2 = (half - o) / d;
				float sign = -1f;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
					sign = 1f;
				}
				if (t1 > near)
				{
					near = t1;
					nearNormal = Vector3.zero;
					nearNormal[axis] = sign;
				}
				far = Math.Min(far, t2);
				if (near > far || far < 0f)
				{
					return false;
				}
			}
			t = Math.Max(near, 0f);
			normal = nearNormal;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		protected override bool Intersect(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			Vector3 o = origin - center;
			float a = Vector3.Dot(direction, direction), b = 2f * Vector3.Dot(o, direction), c = Vector3.Dot(o, o) - radius * radius;
			float disc = b * b - 4f * a * c;
			t = 0f;
			normal = Vector3.zero;
			if (a == 0f || disc < 0f)
			{
				return false;
			}
			float root = (float)Math.Sqrt(disc);
			t = (-b - root) / (2f * a);
			if (t < 0f)
			{
				t = (-b + root) / (2f * a);
			}
			if (t < 0f)
			{
				return false;
			}
			normal = (o + direction * t).normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}
}
