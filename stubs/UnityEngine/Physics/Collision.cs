// Stands in for the engine's Collision and ContactPoint: what a collision message carries.
using System.Collections;

namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision : IEnumerable
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }

		public IEnumerator GetEnumerator()
		{
			return contacts.GetEnumerator();
		}
	}
}
