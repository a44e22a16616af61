// Stands in for the engine's Physics and RaycastHit: there is no physics scene, so casts hit nothing.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public int triangleIndex { get { return -1; } }
		public Vector2 textureCoord { get { return Vector2.zero; } }
	}

	/// <summary>
	/// Casts here always miss and CheckSphere is always false; Unity tests them against the scene's
	/// colliders.
	/// </summary>
	public sealed class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return new RaycastHit[0];
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			return false;
		}
	}
}
