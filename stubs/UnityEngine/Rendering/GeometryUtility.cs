// Stands in for the engine's GeometryUtility: frustum planes from a camera and a box test against them.
namespace UnityEngine
{
	public sealed class GeometryUtility
	{
		/// <summary>Left, right, bottom, top, near and far planes, normals pointing into the view.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n)), ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f)), ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
			Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (n + f) * 0.5f));
			return new[]
			{
				Facing(nbl, ftl, fbl, inside),
				Facing(nbr, fbr, ftr, inside),
				Facing(nbl, fbl, fbr, inside),
				Facing(ntl, ftr, ftl, inside),
				Facing(nbl, nbr, ntr, inside),
				Facing(fbl, ftl, ftr, inside),
			};
		}

		static Plane Facing(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
			if (Vector3.Dot(normal, inside - a) < 0f)
			{
				normal = -normal;
			}
			return new Plane(normal, a);
		}

		/// <summary>True unless the box lies wholly behind one of the planes.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 c = bounds.center, e = bounds.extents, d = plane.normal;
				float reach = e.x * Mathf.Abs(d.x) + e.y * Mathf.Abs(d.y) + e.z * Mathf.Abs(d.z);
				if (plane.GetDistanceToPoint(c) + reach < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
