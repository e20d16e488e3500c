// Stand-in for the game engine (UnityEngine): physics queries over the scene's colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_Collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;

		internal RaycastHit(Collider c, Vector3 p, Vector3 n, float d) { m_Collider = c; point = p; normal = n; distance = d; }

		public Collider collider { get { return m_Collider; } }
		/// <summary>
		/// Always the hit collider's own transform in this stub, unlike Unity, which gives the
		/// transform of the attached Rigidbody when the collider has one.
		/// </summary>
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	// Every shape is an AABB core swept by a sphere (box: radius 0; character controller: its segment's AABB).
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		static List<Collider> Live(int mask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.IsLive && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
			}
			return list;
		}

		internal static Collider[] Blockers(CharacterController self)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Live(1))
			{
				if (c.gameObject != self.gameObject) list.Add(c);
			}
			return list.ToArray();
		}

		// How far an AABB may move along axis a by d before touching one of the colliders.
		internal static float SweepAxis(Bounds box, int a, float d, Collider[] others)
		{
			const float eps = 1E-04f;
			float allowed = Math.Abs(d);
			foreach (Collider c in others)
			{
				Bounds b = c.bounds;
				bool across = true;
				for (int i = 0; i < 3; i++)
				{
					if (i != a && !(box.min[i] < b.max[i] - eps && box.max[i] > b.min[i] + eps)) across = false;
				}
				if (!across) continue;
				float gap = d > 0f ? b.min[a] - box.max[a] : box.min[a] - b.max[a];
				if (gap >= -eps) allowed = Math.Min(allowed, Math.Max(gap, 0f));
			}
			return d > 0f ? allowed : -allowed;
		}

		static float BoxDistance(Bounds a, Bounds b)
		{
			float s = 0f;
			for (int i = 0; i < 3; i++)
			{
				float g = Math.Max(0f, Math.Max(a.min[i] - b.max[i], b.min[i] - a.max[i]));
				s += g * g;
			}
			return (float)Math.Sqrt(s);
		}

		static Bounds Segment(Vector3 p0, Vector3 p1)
		{
			Bounds b = new Bounds(p0, Vector3.zero);
			b.Encapsulate(p1);
			return b;
		}

		static Bounds Box(Vector3 center, Vector3 halfExtents, Quaternion q)
		{
			Matrix4x4 m = Matrix4x4.Rotate(q);
			Vector3 e = halfExtents;
			Vector3 w = new Vector3(
				Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
				Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
				Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
			return new Bounds(center, w * 2f);
		}

		/// <summary>
		/// Each live collider is tested only by the gap between its world axis-aligned core box and
		/// the query's core box, measured against the two sphere radii added together. A rotated
		/// box, on either side, therefore counts as its enclosing axis-aligned box here, unlike
		/// Unity, which tests the exact shapes.
		/// </summary>
		static Collider[] Overlap(Bounds core, float r, int mask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Live(mask))
			{
				float cr;
				Bounds b = c.CoreBounds(out cr);
				if (BoxDistance(core, b) <= r + cr) list.Add(c);
			}
			return list.ToArray();
		}

		// Ray against an AABB: entry distance and entry axis, or false.
		static bool Slab(Vector3 o, Vector3 d, Bounds b, float maxDist, out float tIn, out float tOut, out int axis)
		{
			tIn = 0f;
			tOut = maxDist;
			axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
					continue;
				}
				float t1 = (b.min[i] - o[i]) / d[i];
				float t2 = (b.max[i] - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tIn) { tIn = t1; axis = i; }
				if (t2 < tOut) tOut = t2;
				if (tIn > tOut) return false;
			}
			return true;
		}

		// Moves the shape (core, r) along dir and returns the first collider it touches; colliders it already touches are skipped.
		static bool Cast(Bounds core, float r, Vector3 dir, float maxDist, int mask, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 d = dir.normalized;
			if (d == Vector3.zero) return false;
			Vector3 o = core.center;
			bool found = false;
			foreach (Collider c in Live(mask))
			{
				float cr;
				Bounds b = c.CoreBounds(out cr);
				// The collider's core box grown by the cast's core box, so a rotated box or a
				// tilted capsule is hit as its axis-aligned hull here, unlike Unity, which sweeps
				// against the exact shapes.
				Bounds m = new Bounds(b.center, b.size + core.size);
				float R = r + cr;
				if (m.SqrDistance(o) <= R * R) continue;
				Bounds mr = m;
				mr.Expand(R * 2f);
				float tIn, tOut;
				int axis;
				if (!Slab(o, d, mr, found ? hit.distance : maxDist, out tIn, out tOut, out axis)) continue;
				float t = tIn;
				Vector3 n;
				if (R > 0f)
				{
					float lo = tIn, hi = tOut;
					for (int k = 0; k < 50; k++)
					{
						float a = lo + (hi - lo) / 3f, bb = hi - (hi - lo) / 3f;
						if (m.SqrDistance(o + d * a) <= m.SqrDistance(o + d * bb)) hi = bb; else lo = a;
					}
					float tMin = (lo + hi) * 0.5f;
					if (m.SqrDistance(o + d * tMin) > R * R) continue;
					lo = tIn;
					hi = tMin;
					for (int k = 0; k < 50; k++)
					{
						float mid = (lo + hi) * 0.5f;
						if (m.SqrDistance(o + d * mid) > R * R) lo = mid; else hi = mid;
					}
					t = hi;
					Vector3 p = o + d * t;
					n = (p - m.ClosestPoint(p)).normalized;
				}
				else
				{
					n = Vector3.zero;
					if (axis >= 0) n[axis] = d[axis] > 0f ? -1f : 1f;
				}
				Vector3 at = o + d * t;
				Vector3 point = b.ClosestPoint(at) + n * cr;
				if (core.size == Vector3.zero && r == 0f) point = at;
				hit = new RaycastHit(c, point, n, t);
				found = true;
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Bounds(origin, Vector3.zero), 0f, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Bounds(origin, Vector3.zero), radius, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(Segment(point1, point2), radius, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return CapsuleCast(point1, point2, radius, direction, out hit, maxDistance, layerMask);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(new Bounds(position, Vector3.zero), radius, layerMask).Length > 0;
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(Box(center, halfExtents, orientation), 0f, layerMask).Length > 0;
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(Segment(start, end), radius, layerMask).Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Overlap(new Bounds(position, Vector3.zero), radius, layerMask);
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
		{
			return Overlap(Box(center, halfExtents, orientation), 0f, layerMask);
		}

		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers)
		{
			return Overlap(Segment(point0, point1), radius, layerMask);
		}
	}
}
