// Stand-in for the game engine (UnityEngine): colliders, character controller and rigidbody.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// World AABB of the shape.
		public Bounds bounds
		{
			get
			{
				float r;
				Bounds b = CoreBounds(out r);
				b.Expand(r * 2f);
				return b;
			}
		}

		public Vector3 ClosestPoint(Vector3 p)
		{
			float r;
			Bounds b = CoreBounds(out r);
			Vector3 q = b.ClosestPoint(p);
			Vector3 d = p - q;
			return d.magnitude <= r ? p : q + d.normalized * r;
		}

		// The shape is this box swept by a sphere of radius r (box: r = 0, sphere: a point, capsule: a segment).
		internal virtual Bounds CoreBounds(out float r)
		{
			r = 0f;
			return new Bounds(transform.position, Vector3.zero);
		}

		internal bool IsLive { get { return m_Enabled && gameObject.activeInHierarchy; } }

		internal static Vector3 AbsScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds CoreBounds(out float r)
		{
			r = 0f;
			Transform t = transform;
			Vector3 e = Vector3.Scale(size, AbsScale(t)) * 0.5f;
			Matrix4x4 m = Matrix4x4.Rotate(t.rotation);
			Vector3 w = new Vector3(
				Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
				Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
				Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
			return new Bounds(t.TransformPoint(center), w * 2f);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Bounds CoreBounds(out float r)
		{
			Transform t = transform;
			Vector3 s = AbsScale(t);
			r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
			return new Bounds(t.TransformPoint(center), Vector3.zero);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Bounds CoreBounds(out float r)
		{
			return CapsuleCore(transform, center, radius, height, direction, out r);
		}

		internal static Bounds CapsuleCore(Transform t, Vector3 center, float radius, float height, int direction, out float r)
		{
			Vector3 s = AbsScale(t);
			Vector3 axis = direction == 0 ? Vector3.right : (direction == 2 ? Vector3.forward : Vector3.up);
			float hs = s[direction];
			float rs = 0f;
			for (int i = 0; i < 3; i++) if (i != direction) rs = Math.Max(rs, s[i]);
			r = radius * rs;
			float half = Math.Max(height * hs * 0.5f - r, 0f);
			Vector3 c = t.TransformPoint(center);
			Vector3 a = t.rotation * axis * half;
			Bounds b = new Bounds(c + a, Vector3.zero);
			b.Encapsulate(c - a);
			return b;
		}
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		CollidedSides = 1,
		Above = 2,
		CollidedAbove = 2,
		Below = 4,
		CollidedBelow = 4
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public float skinWidth = 0.08f;
		bool m_Grounded;
		Vector3 m_Velocity;
		CollisionFlags m_Flags;

		public bool isGrounded { get { return m_Grounded; } }
		public Vector3 velocity { get { return m_Velocity; } }
		public CollisionFlags collisionFlags { get { return m_Flags; } }

		internal override Bounds CoreBounds(out float r)
		{
			return CapsuleCollider.CapsuleCore(transform, center, radius, height, 1, out r);
		}

		// Moves by motion, stopping at non-trigger colliders on layer Default; axes in the order y, x, z.
		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			Vector3 start = t.position;
			Bounds box = bounds;
			Collider[] others = Physics.Blockers(this);
			CollisionFlags flags = CollisionFlags.None;
			Vector3 moved = Vector3.zero;
			int[] order = { 1, 0, 2 };
			foreach (int a in order)
			{
				float d = motion[a];
				if (d == 0f) continue;
				float allowed = Physics.SweepAxis(box, a, d, others);
				if (Math.Abs(allowed) < Math.Abs(d))
				{
					if (a != 1) flags |= CollisionFlags.Sides;
					else if (d < 0f) flags |= CollisionFlags.Below;
					else flags |= CollisionFlags.Above;
				}
				Vector3 step = Vector3.zero;
				step[a] = allowed;
				box.center += step;
				moved += step;
			}
			t.position = start + moved;
			m_Flags = flags;
			m_Grounded = (flags & CollisionFlags.Below) != 0;
			float dt = Time.deltaTime;
			m_Velocity = dt > 0f ? moved / dt : Vector3.zero;
			return flags;
		}
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	// A plain holder: forces change the stored velocities; nothing moves the transform.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += Change(torque, mode);
		}

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return Vector3.zero;
			switch (mode)
			{
				case ForceMode.Force: return f * Time.deltaTime / mass;
				case ForceMode.Impulse: return f / mass;
				case ForceMode.Acceleration: return f * Time.deltaTime;
				default: return f;
			}
		}
	}
}
