// Stand-in for UnityEngine.Physics, RaycastHit, LayerMask, Collision and ContactPoint (engine stand-in, headless): real ray and sphere tests against the colliders of active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignoredPairs.Add(pair);
			else ignoredPairs.Remove(pair);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredPairs.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }

		/// <summary>Whether rays hit trigger colliders too: on, as in a new Unity project's physics settings.</summary>
		public static bool queriesHitTriggers { get; set; } = true;

		/// <summary>The nearest hit of the ray on a collider (a trigger only while queriesHitTriggers) whose object's layer is in layerMask.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, maxDistance, c => (queriesHitTriggers || !c.isTrigger) && (layerMask & (1 << c.gameObject.layer)) != 0, out hitInfo);
		}

		/// <summary>Every collider (triggers too) whose shape lies within radius of position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			var found = new List<Collider>();
			foreach (Collider c in Colliders()) if (c.Distance(position) <= radius) found.Add(c);
			return found.ToArray();
		}

		// The enabled colliders of active scene objects (a loader's blank placeholder is not scene content).
		internal static IEnumerable<Collider> Colliders()
		{
			var found = new List<Collider>();
			foreach (GameObject go in Headless.Engine.LiveObjects())
			{
				if (go.owner != null) continue;
				// The components are looked at before the (dearer) active state: most objects have no collider.
				for (int i = 0; i < go.components.Count; i++)
					if (go.components[i] is Collider col && col.enabled && !col.destroyed && go.activeInHierarchy) found.Add(col);
			}
			return found;
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, Func<Collider, bool> accept, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0f || maxDistance < 0f) return false;
			bool any = false;
			foreach (Collider c in Colliders())
			{
				if (!accept(c) || !c.Ray(origin, d, out float t, out Vector3 normal) || t > maxDistance || (any && t >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { collider = c, point = origin + d * t, normal = normal, distance = t };
				any = true;
			}
			return any;
		}

		internal static void ResetState()
		{
			ignoredPairs.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
			queriesHitTriggers = true;
			Headless.Ground.level = 0f;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own from 8 on (the names src/ asks for, in sorted order).
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Destructible", 8 }, { "Enemy", 9 }, { "EnemyPlayer", 10 }, { "EnvironmentLightup", 11 }, { "HighDepth", 12 },
			{ "Highlight", 13 }, { "Player", 14 }, { "Tank", 15 }, { "Terrain", 16 }, { "World Border", 17 },
		};

		int mask;
		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

		public static int NameToLayer(string layerName) { return layerName != null && layers.TryGetValue(layerName, out int layer) ? layer : -1; }
	}

	public class Collision { }

	public struct ContactPoint { }

	// Ray and distance tests of the collider shapes, in world space.
	internal static class Shapes
	{
		internal static Vector3 Column(Matrix4x4 m, int i)
		{
			return i == 0 ? new Vector3(m.m00, m.m10, m.m20) : i == 1 ? new Vector3(m.m01, m.m11, m.m21) : new Vector3(m.m02, m.m12, m.m22);
		}

		// An oriented box: centre, unit axes, half extents (a transform's scale may not shear).
		internal static void Box(Transform tr, Vector3 center, Vector3 size, out Vector3 c, out Vector3[] axes, out Vector3 extents)
		{
			Matrix4x4 m = tr.localToWorldMatrix;
			c = m.MultiplyPoint3x4(center);
			axes = new Vector3[3];
			extents = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 col = Column(m, i);
				axes[i] = col.normalized;
				extents[i] = Mathf.Abs(size[i]) * 0.5f * col.magnitude;
			}
		}

		internal static bool RayBox(Vector3 c, Vector3[] axes, Vector3 e, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			t = 0f;
			n = Vector3.zero;
			Vector3 p = c - o;
			for (int i = 0; i < 3; i++)
			{
				float a = Vector3.Dot(axes[i], p), f = Vector3.Dot(axes[i], d);
				if (Mathf.Abs(f) < 1e-9f)
				{
					if (Mathf.Abs(a) > e[i]) return false;
					continue;
				}
				float t1 = (a - e[i]) / f, t2 = (a + e[i]) / f;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > near) { near = t1; n = f > 0f ? -axes[i] : axes[i]; }
				if (t2 < far) far = t2;
				if (near > far) return false;
			}
			if (near < 0f) return false; // starts inside, or the box is behind
			t = near;
			return true;
		}

		internal static float BoxDistance(Vector3 c, Vector3[] axes, Vector3 e, Vector3 p)
		{
			float sq = 0f;
			for (int i = 0; i < 3; i++)
			{
				float s = Vector3.Dot(axes[i], p - c), over = Mathf.Abs(s) - e[i];
				if (over > 0f) sq += over * over;
			}
			return Mathf.Sqrt(sq);
		}

		internal static bool RaySphere(Vector3 c, float r, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), q = m.sqrMagnitude - r * r;
			if (q < 0f || (q > 0f && b > 0f)) return false;
			float disc = b * b - q;
			if (disc < 0f) return false;
			t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			n = (o + d * t - c).normalized;
			return true;
		}

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		// A capsule: the segment a-b swept by radius r.
		internal static bool RayCapsule(Vector3 a, Vector3 b, float r, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity;
			n = Vector3.zero;
			if ((o - ClosestOnSegment(a, b, o)).sqrMagnitude < r * r) return false;
			if (RaySphere(a, r, o, d, out float ta, out Vector3 na) && ta < t) { t = ta; n = na; }
			if (RaySphere(b, r, o, d, out float tb, out Vector3 nb) && tb < t) { t = tb; n = nb; }
			float len = (b - a).magnitude;
			if (len > 1e-6f)
			{
				Vector3 axis = (b - a) / len, m = o - a;
				Vector3 dp = d - axis * Vector3.Dot(d, axis), mp = m - axis * Vector3.Dot(m, axis);
				float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(mp, dp), qc = mp.sqrMagnitude - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					float tc = (-qb - Mathf.Sqrt(disc)) / (2f * qa), y = Vector3.Dot(m + d * tc, axis);
					if (tc >= 0f && y >= 0f && y <= len && tc < t)
					{
						t = tc;
						n = (o + d * tc - (a + axis * y)).normalized;
					}
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		internal static float CapsuleDistance(Vector3 a, Vector3 b, float r, Vector3 p)
		{
			return Mathf.Max(0f, (p - ClosestOnSegment(a, b, p)).magnitude - r);
		}
	}
}

namespace Headless
{
	/// <summary>The floor of the headless world (scenes are not written, so no floor collider holds the player up):
	/// a CharacterController's bottom does not go below this height. float.NegativeInfinity turns it off.</summary>
	public static class Ground
	{
		public static float level = 0f;
	}
}
