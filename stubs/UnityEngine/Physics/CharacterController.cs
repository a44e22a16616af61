// Stands in for the engine's CharacterController and CollisionFlags: Move moves the transform over a flat ground at the height of its first move.
using System;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
		CollidedSides = 1,
		CollidedAbove = 2,
		CollidedBelow = 4,
	}

	public sealed class CharacterController : Collider
	{
		[NonSerialized] float? ground;

		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public bool detectCollisions { get; set; } = true;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }

		/// <summary>Moves by motion; nothing stops it but the ground, which it cannot sink below.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 from = transform.position;
			if (ground == null)
			{
				ground = from.y;
			}
			Vector3 to = from + motion;
			CollisionFlags flags = CollisionFlags.None;
			if (to.y <= ground.Value)
			{
				to.y = ground.Value;
				flags = CollisionFlags.CollidedBelow;
			}
			transform.position = to;
			isGrounded = flags == CollisionFlags.CollidedBelow;
			velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}
}
