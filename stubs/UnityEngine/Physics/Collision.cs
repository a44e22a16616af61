// Stands in for the engine's Collision and ContactPoint: what a collision message carries.
using System.Collections;

namespace UnityEngine
{
	public struct ContactPoint
	{
		public Collider otherCollider { get; set; }
	}

	public class Collision : IEnumerable
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }

		public IEnumerator GetEnumerator()
		{
			return contacts.GetEnumerator();
		}
	}
}
