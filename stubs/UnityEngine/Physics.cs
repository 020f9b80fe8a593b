// Stand-in for Unity's physics: colliders as world-space boxes (AABBs), raycasts against them, plain rigidbody integration and contacts.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { Rigidbody rb = collider.attachedRigidbody; return rb != null ? rb.gameObject : collider.gameObject; } }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// The collider's box in the object's local space (before scale), centred at center.
		internal virtual void LocalBox(out Vector3 center, out Vector3 size, out bool rotates) { center = Vector3.zero; size = Vector3.zero; rotates = true; }

		public Bounds bounds
		{
			get
			{
				LocalBox(out Vector3 c, out Vector3 size, out bool rotates);
				Vector3 s = transform.lossyScale;
				Quaternion r = transform.rotation;
				Vector3 e = Vector3.Scale(size * 0.5f, s);
				if (!rotates) { float m = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); e = size * 0.5f * m; }
				else e = Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
				return new Bounds(transform.position + r * Vector3.Scale(c, s), e * 2f);
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void LocalBox(out Vector3 c, out Vector3 s, out bool rotates) { c = center; s = size; rotates = true; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override void LocalBox(out Vector3 c, out Vector3 s, out bool rotates) { c = center; s = Vector3.one * (2f * radius); rotates = false; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		internal override void LocalBox(out Vector3 c, out Vector3 s, out bool rotates)
		{
			c = center; rotates = true;
			// The capsule always lies along local y here; Unity's CapsuleCollider has a direction
			// setting, which is y by default.
			s = new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius);
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		/// <summary>
		/// Every solid contact uses these fixed values: a bounce of 0.2 when the approach is faster
		/// than 2 m/s, and a 0.9 slide factor on ground-like contacts. Unity instead takes bounce
		/// and friction from the colliders' physic materials, and the default material has no
		/// bounce.
		/// </summary>
		const float BounceThreshold = 2f, Restitution = 0.2f, Friction = 0.9f, TouchMargin = 0.01f;

		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>(new PairComparer());
		internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());
		internal static readonly HashSet<(Collider, Collider)> triggering = new HashSet<(Collider, Collider)>(new PairComparer());

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Engine.AllComponents<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// Each collider is tested as its world axis-aligned bounds, so spheres, capsules
				// and rotated boxes are hit on that box and get its face normals; Unity tests the
				// real shape.
				Bounds b = c.bounds;
				// As in Unity, a ray that starts inside a collider does not hit it.
				if (b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > maxDistance) continue;
				maxDistance = d;
				found = true;
				Vector3 p = ray.origin + ray.direction * d;
				hitInfo = new RaycastHit { collider = c, point = p, distance = d, normal = FaceNormal(b, p) };
			}
			return found;
		}

		/// <summary>Host: a click at a screen point; OnMouseDown goes to the object whose collider the main camera's ray hits first.</summary>
		public static Collider ClickAt(Vector2 screenPoint)
		{
			Camera cam = Camera.main;
			if (cam == null) return null;
			// Unity's mouse events skip the Ignore Raycast layer (2).
			if (!Raycast(cam.ScreenPointToRay(screenPoint), out RaycastHit hit, float.PositiveInfinity, ~(1 << 2))) return null;
			hit.collider.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			return hit.collider;
		}

		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 d = p - b.center, e = b.extents;
			float rx = e.x > 0 ? Mathf.Abs(d.x) / e.x : 0, ry = e.y > 0 ? Mathf.Abs(d.y) / e.y : 0, rz = e.z > 0 ? Mathf.Abs(d.z) / e.z : 0;
			if (rx >= ry && rx >= rz) return new Vector3(Mathf.Sign(d.x), 0, 0);
			return ry >= rz ? new Vector3(0, Mathf.Sign(d.y), 0) : new Vector3(0, 0, Mathf.Sign(d.z));
		}

		static (Collider, Collider) Key(Collider a, Collider b)
		{
			return RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b) ? (a, b) : (b, a);
		}

		static bool Overlap(Bounds a, Bounds b, float margin)
		{
			Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
			return alo.x < bhi.x + margin && ahi.x > blo.x - margin && alo.y < bhi.y + margin && ahi.y > blo.y - margin
				&& alo.z < bhi.z + margin && ahi.z > blo.z - margin;
		}

		// Sends a contact message to the collider's object and, when it differs, to its rigidbody's object.
		static void Send(Collider c, string message, object arg)
		{
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Contacts of one body after it moved: triggers always, solid contacts only for a dynamic body (solid).</summary>
		internal static void Contacts(Rigidbody body, bool solid)
		{
			var live = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
			foreach (Collider c in Engine.AllComponents<Collider>()) if (c.enabled) live.Add(c);
			var mine = new List<Collider>();
			foreach (Collider c in body.GetComponentsInChildren<Collider>()) if (live.Contains(c) && ReferenceEquals(c.attachedRigidbody, body)) mine.Add(c);

			// Pairs that ended: triggers raise OnTriggerExit, contacts are forgotten; pairs with a gone collider are dropped.
			foreach (var set in new[] { touching, triggering })
				foreach (var pair in new List<(Collider, Collider)>(set))
				{
					if (!mine.Contains(pair.Item1) && !mine.Contains(pair.Item2)) continue;
					if (!live.Contains(pair.Item1) || !live.Contains(pair.Item2)) { set.Remove(pair); continue; }
					if (Overlap(pair.Item1.bounds, pair.Item2.bounds, set == touching ? TouchMargin : 0f)) continue;
					// Ended solid contacts raise no OnCollisionExit here, and no Stay message is
					// ever sent; Unity sends OnCollisionExit, OnCollisionStay and OnTriggerStay.
					set.Remove(pair);
					if (set == triggering) { Send(pair.Item1, "OnTriggerExit", pair.Item2); Send(pair.Item2, "OnTriggerExit", pair.Item1); }
				}

			foreach (Collider c in mine)
				foreach (Collider o in live)
				{
					Rigidbody other = o.attachedRigidbody;
					if (ReferenceEquals(other, body) || ignored.Contains(Key(c, o))) continue;
					Bounds a = c.bounds, b = o.bounds;
					if (!Overlap(a, b, 0f)) continue;
					var key = Key(c, o);
					if (c.isTrigger || o.isTrigger)
					{
						if (triggering.Add(key)) { Send(c, "OnTriggerEnter", o); Send(o, "OnTriggerEnter", c); }
						continue;
					}
					if (!solid) continue;
					Solid(body, c, o, other, a, b, touching.Add(key));
				}
		}

		static void Solid(Rigidbody body, Collider c, Collider o, Rigidbody other, Bounds a, Bounds b, bool isNew)
		{
			// Push out along the axis of least penetration; the normal points from the other collider to this body.
			Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
			float px = Mathf.Min(ahi.x, bhi.x) - Mathf.Max(alo.x, blo.x), py = Mathf.Min(ahi.y, bhi.y) - Mathf.Max(alo.y, blo.y);
			float pz = Mathf.Min(ahi.z, bhi.z) - Mathf.Max(alo.z, blo.z), depth;
			Vector3 n;
			if (px <= py && px <= pz) { n = new Vector3(a.center.x >= b.center.x ? 1 : -1, 0, 0); depth = px; }
			else if (py <= pz) { n = new Vector3(0, a.center.y >= b.center.y ? 1 : -1, 0); depth = py; }
			else { n = new Vector3(0, 0, a.center.z >= b.center.z ? 1 : -1); depth = pz; }
			Vector3 point = new Vector3((Mathf.Max(alo.x, blo.x) + Mathf.Min(ahi.x, bhi.x)) * 0.5f,
				(Mathf.Max(alo.y, blo.y) + Mathf.Min(ahi.y, bhi.y)) * 0.5f, (Mathf.Max(alo.z, blo.z) + Mathf.Min(ahi.z, bhi.z)) * 0.5f);
			body.transform.position += n * depth;

			bool dynamicOther = other != null && !other.isKinematic;
			Vector3 relative = body.linear - (other != null ? other.linear : Vector3.zero);
			float vn = Vector3.Dot(relative, n);
			if (vn < 0f)
			{
				// Impulse that cancels the approach (with a small bounce when fast), shared by mass with a dynamic other body.
				float e = -vn > BounceThreshold ? Restitution : 0f;
				float inv = 1f / body.mass + (dynamicOther ? 1f / other.mass : 0f);
				float j = -(1f + e) * vn / inv;
				body.linear += n * (j / body.mass);
				if (dynamicOther) { other.linear -= n * (j / other.mass); other.WakeUp(); }
			}
			if (n.y > 0.7f)
			{
				Vector3 v = body.linear;
				body.linear = new Vector3(v.x * Friction, v.y, v.z * Friction);
				body.angularVelocity *= Friction;
			}
			if (!isNew) return;
			var mineSide = new Collision { collider = o, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = point, normal = n } } };
			var otherSide = new Collision { collider = c, relativeVelocity = -relative, contacts = new[] { new ContactPoint { point = point, normal = -n } } };
			Send(c, "OnCollisionEnter", mineSide);
			Send(o, "OnCollisionEnter", otherSide);
		}

		sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) x, (Collider, Collider) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
			public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f;
		bool gravity = true;
		// As in Unity, turning gravity on or off wakes a sleeping body.
		public bool useGravity { get { return gravity; } set { if (gravity != value) WakeUp(); gravity = value; } }
		public Vector3 angularVelocity, centerOfMass;
		public Quaternion inertiaTensorRotation = Quaternion.identity;
		internal Vector3 linear;
		Vector3 accel, deltaV, angAccel, deltaW, restPosition;
		bool kinematic, sleeping;
		int calmSteps;
		const int StepsToSleep = 10;
		const float MaxMove = 0.05f;

		public Vector3 velocity { get { return linear; } set { linear = value; if (value != Vector3.zero) WakeUp(); } }
		// As in Unity, a body made kinematic is at rest, and so it is when made dynamic again.
		public bool isKinematic { get { return kinematic; } set { if (value) linear = angularVelocity = Vector3.zero; else if (kinematic) WakeUp(); kinematic = value; } }
		/// <summary>
		/// Position and rotation write the transform at once here; in Unity, setting
		/// Rigidbody.position or rotation moves the body, and the transform follows after the next
		/// physics step.
		/// </summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public bool IsSleeping() { return sleeping; }
		public void WakeUp() { sleeping = false; calmSteps = 0; }
		public void Sleep() { sleeping = true; linear = angularVelocity = Vector3.zero; restPosition = transform.position; }

		// Forces and torques wait for the next fixed step, as in Unity: accelerations scale by the step, velocity changes do not.
		static void Add(Vector3 v, ForceMode mode, float mass, ref Vector3 acceleration, ref Vector3 change)
		{
			if (mode == ForceMode.Force) acceleration += v * (1f / mass);
			else if (mode == ForceMode.Acceleration) acceleration += v;
			else if (mode == ForceMode.Impulse) change += v * (1f / mass);
			else change += v;
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { Add(force, mode, mass, ref accel, ref deltaV); WakeUp(); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force, ForceMode.Force); }
		public void AddRelativeForce(float x, float y, float z, ForceMode mode) { AddForce(transform.rotation * new Vector3(x, y, z), mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			AddForce(force, ForceMode.Force);
			AddTorque(Vector3.Cross(position - (transform.position + transform.rotation * centerOfMass), force), ForceMode.Force);
		}

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) { Add(mode == ForceMode.Force || mode == ForceMode.Impulse ? PerInertia(torque) : torque, mode, 1f, ref angAccel, ref deltaW); WakeUp(); }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }
		public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.rotation * torque, ForceMode.Force); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }
		public void AddRelativeTorque(float x, float y, float z) { AddTorque(transform.rotation * new Vector3(x, y, z), ForceMode.Force); }

		// As in Unity, a torque turns a body by its inertia, not its mass: here that of a solid box the size of its solid
		// colliders, about the body's axes (a body without any keeps its mass).
		Vector3 PerInertia(Vector3 torque)
		{
			Vector3 s = Vector3.zero;
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				if (c.isTrigger || c.attachedRigidbody != this) continue;
				c.LocalBox(out _, out Vector3 b, out _);
				b = Vector3.Scale(b, c.transform.lossyScale);
				s = new Vector3(Mathf.Max(s.x, Mathf.Abs(b.x)), Mathf.Max(s.y, Mathf.Abs(b.y)), Mathf.Max(s.z, Mathf.Abs(b.z)));
			}
			if (s == Vector3.zero) return torque * (1f / mass);
			Vector3 t = Quaternion.Inverse(rotation) * torque * (12f / mass);
			return rotation * new Vector3(t.x / (s.y * s.y + s.z * s.z), t.y / (s.x * s.x + s.z * s.z), t.z / (s.x * s.x + s.y * s.y));
		}

		internal override void EngineFixed()
		{
			float dt = Time.deltaTime;
			if (kinematic || (sleeping && transform.position == restPosition))
			{
				accel = deltaV = angAccel = deltaW = Vector3.zero;
				Physics.Contacts(this, false);
				return;
			}
			sleeping = false;
			if (useGravity) linear += Physics.gravity * dt;
			linear = (linear + accel * dt + deltaV) * (1f / (1f + drag * dt));
			angularVelocity = Vector3.ClampMagnitude((angularVelocity + angAccel * dt + deltaW) * (1f / (1f + angularDrag * dt)), maxAngularVelocity);
			accel = deltaV = angAccel = deltaW = Vector3.zero;
			float w = angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity * (1f / w)) * transform.rotation;
			// A fast body moves in parts of at most MaxMove, so that it meets a wall rather than passing it in one step.
			int parts = Mathf.Max(1, (int)System.MathF.Ceiling(linear.magnitude * dt / MaxMove));
			for (int i = 0; i < parts; i++)
			{
				transform.position += linear * (dt / parts);
				Physics.Contacts(this, true);
			}

			// A body whose kinetic energy per mass stays below sleepThreshold for a few steps goes to sleep.
			if (0.5f * (linear.sqrMagnitude + angularVelocity.sqrMagnitude) < sleepThreshold) calmSteps++; else calmSteps = 0;
			if (calmSteps >= StepsToSleep) Sleep();
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, connectedAnchor;
	}

	public class SpringJoint : Joint
	{
		public float spring = 10f, damper = 0.2f;

		// Pulls the body's anchor toward the connected anchor (world point when there is no connected body).
		internal override void EngineFixed()
		{
			Rigidbody body = GetComponent<Rigidbody>();
			if (body == null || body.isKinematic) return;
			Vector3 target = connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
			Vector3 relative = body.velocity - (connectedBody != null ? connectedBody.velocity : Vector3.zero);
			Vector3 force = (target - transform.TransformPoint(anchor)) * spring - relative * damper;
			// Only this body gets the force here. In Unity the joint also pulls the connected body
			// the opposite way, and by default it sets connectedAnchor from the starting pose, so
			// the spring starts at rest.
			if (force.sqrMagnitude > 1e-8f) body.AddForce(force);
		}
	}
}
