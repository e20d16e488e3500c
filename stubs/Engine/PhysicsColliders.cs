// Stand-in for the game engine (UnityEngine): colliders, character controller and rigidbody.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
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

		// The shape is this box swept by a sphere of radius r (box: r = 0, character controller: a segment).
		internal virtual Bounds CoreBounds(out float r)
		{
			r = 0f;
			return new Bounds(transform.position, Vector3.zero);
		}

		internal bool IsLive { get { return gameObject.activeInHierarchy; } }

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

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		// An upright capsule: the segment between the centres of its end spheres.
		internal override Bounds CoreBounds(out float r)
		{
			Transform t = transform;
			Vector3 s = AbsScale(t);
			r = radius * Math.Max(s.x, s.z);
			float half = Math.Max(height * s.y * 0.5f - r, 0f);
			Vector3 c = t.TransformPoint(center);
			Vector3 a = t.rotation * Vector3.up * half;
			Bounds b = new Bounds(c + a, Vector3.zero);
			b.Encapsulate(c - a);
			return b;
		}

		// Moves by motion, stopping at colliders on layer Default; axes in the order y, x, z.
		public void Move(Vector3 motion)
		{
			Transform t = transform;
			Vector3 start = t.position;
			Bounds box = bounds;
			Collider[] others = Physics.Blockers(this);
			Vector3 moved = Vector3.zero;
			int[] order = { 1, 0, 2 };
			foreach (int a in order)
			{
				float d = motion[a];
				if (d == 0f) continue;
				float allowed = Physics.SweepAxis(box, a, d, others);
				Vector3 step = Vector3.zero;
				step[a] = allowed;
				box.center += step;
				moved += step;
			}
			t.position = start + moved;
		}
	}

	public enum ForceMode
	{
		VelocityChange = 2
	}

	// A placeholder: no body is simulated, forces change nothing.
	public class Rigidbody : Component
	{
		public void AddForce(Vector3 force, ForceMode mode) { }

		public void AddTorque(Vector3 torque) { }
	}
}
