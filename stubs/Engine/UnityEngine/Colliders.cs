// Stand-in for UnityEngine's Collider, Box/Sphere/Capsule/MeshCollider and CharacterController (engine stand-in, headless): world-space shapes for the ray tests; Move moves, collides and enters triggers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get { return InSelfOrParents<Rigidbody>(); }
		}

		// Where a unit-direction ray from o first enters the shape (none when it starts inside), and the distance from p to the shape.
		internal virtual bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal) { t = 0f; normal = Vector3.zero; return false; }
		internal virtual float Distance(Vector3 p) { return float.PositiveInfinity; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }

		internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			Shapes.Box(transform, center, size, out Vector3 c, out Vector3[] axes, out Vector3 e);
			return Shapes.RayBox(c, axes, e, o, d, out t, out normal);
		}
		internal override float Distance(Vector3 p)
		{
			Shapes.Box(transform, center, size, out Vector3 c, out Vector3[] axes, out Vector3 e);
			return Shapes.BoxDistance(c, axes, e, p);
		}
	}

	/// <summary>Tested as its object's unit box (no mesh data here).</summary>
	public class MeshCollider : Collider
	{
		public bool convex { get; set; }

		internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			Shapes.Box(transform, Vector3.zero, Vector3.one, out Vector3 c, out Vector3[] axes, out Vector3 e);
			return Shapes.RayBox(c, axes, e, o, d, out t, out normal);
		}
		internal override float Distance(Vector3 p)
		{
			Shapes.Box(transform, Vector3.zero, Vector3.one, out Vector3 c, out Vector3[] axes, out Vector3 e);
			return Shapes.BoxDistance(c, axes, e, p);
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }

		void World(out Vector3 c, out float r)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			c = m.MultiplyPoint3x4(center);
			r = Mathf.Abs(radius) * Mathf.Max(Shapes.Column(m, 0).magnitude, Shapes.Column(m, 1).magnitude, Shapes.Column(m, 2).magnitude);
		}
		internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			World(out Vector3 c, out float r);
			return Shapes.RaySphere(c, r, o, d, out t, out normal);
		}
		internal override float Distance(Vector3 p)
		{
			World(out Vector3 c, out float r);
			return Mathf.Max(0f, (p - c).magnitude - r);
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; }
		/// <summary>The axis of the capsule: 0 X, 1 Y, 2 Z.</summary>
		public int direction { get; set; } = 1;

		void World(out Vector3 a, out Vector3 b, out float r)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 c = m.MultiplyPoint3x4(center), along = Shapes.Column(m, direction);
			r = Mathf.Abs(radius) * Mathf.Max(Shapes.Column(m, (direction + 1) % 3).magnitude, Shapes.Column(m, (direction + 2) % 3).magnitude);
			float half = Mathf.Max(0f, Mathf.Abs(height) * along.magnitude * 0.5f - r);
			a = c - along.normalized * half;
			b = c + along.normalized * half;
		}
		internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			World(out Vector3 a, out Vector3 b, out float r);
			return Shapes.RayCapsule(a, b, r, o, d, out t, out normal);
		}
		internal override float Distance(Vector3 p)
		{
			World(out Vector3 a, out Vector3 b, out float r);
			return Shapes.CapsuleDistance(a, b, r, p);
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class ControllerColliderHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	/// <summary>An upright capsule that Move drives: it stops at colliders in its way and at the headless ground level.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float slopeLimit { get; set; } = 45f;
		public bool detectCollisions { get; set; } = true;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		// The capsule in world space: its centre's offset from the transform, radius, and half height (to the end of a cap).
		void World(out Vector3 offset, out float r, out float half)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			offset = m.MultiplyPoint3x4(center) - transform.position;
			r = Mathf.Abs(radius) * Mathf.Max(Shapes.Column(m, 0).magnitude, Shapes.Column(m, 2).magnitude);
			half = Mathf.Max(Mathf.Abs(height) * Shapes.Column(m, 1).magnitude * 0.5f, r);
		}

		internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			World(out Vector3 offset, out float r, out float half);
			Vector3 c = transform.position + offset;
			return Shapes.RayCapsule(c + Vector3.down * (half - r), c + Vector3.up * (half - r), r, o, d, out t, out normal);
		}
		internal override float Distance(Vector3 p)
		{
			World(out Vector3 offset, out float r, out float half);
			Vector3 c = transform.position + offset;
			return Shapes.CapsuleDistance(c + Vector3.down * (half - r), c + Vector3.up * (half - r), r, p);
		}

		// What this controller collides with: solid colliders outside its own hierarchy, on layers not set to ignore each other.
		bool Blocks(Collider c)
		{
			if (c.isTrigger || c.transform.IsChildOf(transform)) return false;
			if (Physics.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer)) return false;
			if (c is CharacterController other && !other.detectCollisions) return false;
			Rigidbody rb = c.attachedRigidbody;
			return rb == null || rb.detectCollisions;
		}

		// How far the capsule can go from centre along dir (up to dist): rays from the given offsets, each reaching `reach` to the capsule's surface.
		float Sweep(Vector3 centre, Vector3 dir, float dist, float reach, Vector3[] offsets, List<ControllerColliderHit> hits)
		{
			float allowed = dist;
			ControllerColliderHit blocked = null;
			foreach (Vector3 off in offsets)
				if (Physics.Cast(centre + off, dir, dist + reach, Blocks, out RaycastHit hit) && hit.distance - reach < allowed)
				{
					allowed = Mathf.Max(0f, hit.distance - reach);
					blocked = new ControllerColliderHit { point = hit.point, normal = hit.normal };
				}
			if (blocked != null) hits.Add(blocked);
			return allowed;
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
			World(out Vector3 offset, out float r, out float half);
			var hits = new List<ControllerColliderHit>();
			CollisionFlags flags = CollisionFlags.None;
			Vector3 start = transform.position, pos = start;

			var side = new Vector3(motion.x, 0f, motion.z);
			float sideDist = side.magnitude;
			if (sideDist > 0f)
			{
				Vector3 cap = Vector3.up * (half - r);
				float go = Sweep(pos + offset, side / sideDist, sideDist, r, new[] { Vector3.zero, cap, -cap }, hits);
				if (go < sideDist) flags |= CollisionFlags.Sides;
				pos += side / sideDist * go;
			}
			if (motion.y != 0f)
			{
				Vector3 dir = motion.y > 0f ? Vector3.up : Vector3.down;
				float go = Sweep(pos + offset, dir, Mathf.Abs(motion.y), half, new[] { Vector3.zero }, hits);
				if (go < Mathf.Abs(motion.y)) flags |= motion.y > 0f ? CollisionFlags.Above : CollisionFlags.Below;
				pos += dir * go;
			}
			float bottom = pos.y + offset.y - half;
			if (bottom < Headless.Ground.level)
			{
				pos.y += Headless.Ground.level - bottom;
				flags |= CollisionFlags.Below;
				hits.Add(new ControllerColliderHit { point = new Vector3(pos.x + offset.x, Headless.Ground.level, pos.z + offset.z), normal = Vector3.up });
			}

			transform.position = pos;
			velocity = Time.deltaTime > 0f ? (pos - start) / Time.deltaTime : Vector3.zero;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			foreach (ControllerColliderHit hit in hits) Headless.Engine.SendMessage(gameObject, "OnControllerColliderHit", new object[] { hit });
			Triggers(pos + offset, half, r);
			return flags;
		}

		// The triggers the capsule is in: entering one sends OnTriggerEnter to both objects, leaving it OnTriggerExit.
		readonly HashSet<Collider> inside = new HashSet<Collider>();
		void Triggers(Vector3 centre, float half, float r)
		{
			Vector3 cap = Vector3.up * (half - r);
			var now = new HashSet<Collider>();
			foreach (Collider c in Physics.Colliders())
				if (c.isTrigger && !c.transform.IsChildOf(transform) && Mathf.Min(c.Distance(centre), c.Distance(centre + cap), c.Distance(centre - cap)) <= r)
					now.Add(c);
			foreach (Collider c in now)
				if (inside.Add(c))
				{
					Headless.Engine.SendMessage(c.gameObject, "OnTriggerEnter", new object[] { this });
					Headless.Engine.SendMessage(gameObject, "OnTriggerEnter", new object[] { c });
				}
			foreach (Collider c in new List<Collider>(inside))
				if (!now.Contains(c))
				{
					inside.Remove(c);
					if (!c.destroyed) Headless.Engine.SendMessage(c.gameObject, "OnTriggerExit", new object[] { this });
				}
		}
	}
}
