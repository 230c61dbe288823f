// Stand-in for UnityEngine's physics: Rigidbody, box and sphere colliders, triggers, collisions, raycasts, layers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component {
		Vector3 m_velocity;
		Vector3 m_angularVelocity;
		bool m_sleeping;

		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public float maxAngularVelocity = 7f;
		public Quaternion inertiaTensorRotation = Quaternion.identity;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; m_sleeping = false; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; m_sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode) {
			if (isKinematic) return;
			m_velocity += Change(force, mode);
			m_sleeping = false;
		}

		Vector3 Change(Vector3 f, ForceMode mode) {
			float m = mass > 0f ? mass : 1f;
			switch (mode) {
				case ForceMode.Force: return f / m * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / m;
				default: return f;
			}
		}

		public void WakeUp() { m_sleeping = false; }
		/// <summary>
		/// Nothing in this stub ever sets m_sleeping to true, so this returns false and a body
		/// never comes to rest, unlike Unity, which puts slow bodies to sleep.
		/// </summary>
		public bool IsSleeping() { return m_sleeping; }

		// One fixed step: gravity, drag, then moving and turning by the velocities.
		internal void Step(float dt) {
			// Bodies here only integrate their velocities and get no contact response, so they
			// pass through colliders, while Unity's solver pushes overlapping bodies apart.
			if (isKinematic || m_sleeping) return;
			if (useGravity) m_velocity += Physics.gravity * dt;
			m_velocity *= Mathf.Clamp01(1f - drag * dt);
			m_angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (m_angularVelocity.magnitude > maxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * maxAngularVelocity;
			Transform t = transform;
			if (m_velocity != Vector3.zero) t.position = t.position + m_velocity * dt;
			float speed = m_angularVelocity.magnitude;
			if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, m_angularVelocity / speed) * t.rotation;
		}
	}

	public class Collider : Component {
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// World axis-aligned box around the collider.
		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// Distance along the ray to the surface, with the surface normal there.
		internal virtual bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) {
			distance = 0f; normal = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds() {
			Transform t = transform;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++) {
				Vector3 c = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				b.Encapsulate(t.TransformPoint(center + c));
			}
			return b;
		}

		// Slab test in the box's own space; the ray parameter is the same there as in the world.
		internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) {
			distance = 0f; normal = Vector3.zero;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(origin) - center;
			Vector3 d = t.InverseTransformPoint(origin + dir) - center - o;
			Vector3 e = size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0f;
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1e-12f) {
					if (o[i] < -e[i] || o[i] > e[i]) return false;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmax < 0f || axis < 0) return false;
			if (tmin < 0f) {
				// The origin is inside the box: Unity reports no hit.
				return false;
			}
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			distance = tmin;
			normal = t.TransformDirection(n).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override Bounds WorldBounds() {
			float r = WorldRadius;
			return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
		}

		internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) {
			distance = 0f; normal = Vector3.zero;
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, dir);
			float k = Vector3.Dot(m, m) - r * r;
			if (k > 0f && b > 0f) return false;
			float disc = b * b - k;
			if (disc < 0f || k <= 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			if (distance < 0f) return false;
			normal = (origin + dir * distance - c).normalized;
			return true;
		}
	}

	/// <summary>
	/// These 2D colliders have empty bodies and take no part in Simulate or Raycast, while Unity
	/// runs them in its own 2D physics.
	/// </summary>
	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D { }

	public struct ContactPoint {
		internal Vector3 m_point;
		public Vector3 point { get { return m_point; } }
	}

	// What a receiver learns about the other side of a collision.
	public class Collision {
		internal Collider m_collider;
		internal ContactPoint[] m_contacts;
		public Collider collider { get { return m_collider; } }
		public GameObject gameObject { get { return m_collider != null ? m_collider.gameObject : null; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public struct RaycastHit {
		Collider m_collider;
		Vector3 m_point, m_normal;
		float m_distance;

		internal RaycastHit(Collider c, Vector3 p, Vector3 n, float d) { m_collider = c; m_point = p; m_normal = n; m_distance = d; }

		public Collider collider { get { return m_collider; } }
		public Vector3 point { get { return m_point; } set { m_point = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
	}

	public struct LayerMask {
		// Unity's built-in layers, then the layers the game names (its tag manager is not here).
		static readonly string[] s_names = {
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"3D_Player", "3D_Player_tutorial", "goalkeeper", "goalie_obstacle", "goal_net_cloth"
		};

		int m_mask;

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int mask) { LayerMask m = new LayerMask(); m.m_mask = mask; return m; }

		public static int NameToLayer(string layerName) {
			for (int i = 0; i < s_names.Length; i++) if (s_names[i] != null && s_names[i] == layerName) return i;
			return -1;
		}
	}

	public static class Physics {
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static Physics() {
			Engine.ResetHooks += () => { gravity = new Vector3(0f, -9.81f, 0f); s_touching.Clear(); };
		}

		// Pairs overlapping after the last step, and whether each one was a trigger pair.
		static Dictionary<Pair, bool> s_touching = new Dictionary<Pair, bool>();

		struct Pair : IEquatable<Pair> {
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) {
				return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			}
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		static bool Live(Component c) {
			return c != null && c.gameObject.activeInHierarchy;
		}

		static List<Collider> LiveColliders() {
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Engine.AllObjects<Collider>()) {
				if (Live(c) && c.enabled) list.Add(c);
			}
			return list;
		}

		// Called by the engine after every FixedUpdate: moves bodies, then raises trigger and collision messages.
		internal static void Simulate(float dt) {
			foreach (Rigidbody rb in Engine.AllObjects<Rigidbody>()) {
				if (Live(rb)) rb.Step(dt);
			}

			List<Collider> cols = LiveColliders();
			int n = cols.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++) {
				bounds[i] = cols[i].WorldBounds();
				bodies[i] = cols[i].attachedRigidbody;
			}

			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
			List<Pair> entered = new List<Pair>();
			for (int i = 0; i < n; i++) {
				if (bodies[i] == null) continue;
				for (int j = 0; j < n; j++) {
					if (j == i || (bodies[j] != null && j < i)) continue;
					if (ReferenceEquals(bodies[i], bodies[j])) continue;
					if (!Overlap(cols[i], bounds[i], cols[j], bounds[j])) continue;
					bool trigger = cols[i].isTrigger || cols[j].isTrigger;
					if (!trigger && !Dynamic(bodies[i]) && !Dynamic(bodies[j])) continue;
					Pair p = new Pair(cols[i], cols[j]);
					now[p] = trigger;
					bool was;
					if (!s_touching.TryGetValue(p, out was) || was != trigger) entered.Add(p);
				}
			}

			List<Pair> exited = new List<Pair>();
			foreach (KeyValuePair<Pair, bool> kv in s_touching) {
				// Unity sends no exit when a collider is switched off or destroyed; only when it moves apart.
				if (!kv.Value || now.ContainsKey(kv.Key)) continue;
				Pair p = kv.Key;
				if (Live(p.a) && p.a.enabled && Live(p.b) && p.b.enabled && (p.a.isTrigger || p.b.isTrigger)) exited.Add(p);
			}
			s_touching = now;

			// Only OnTriggerEnter, OnTriggerExit and OnCollisionEnter are raised in this stub,
			// whereas Unity also sends OnTriggerStay, OnCollisionStay and OnCollisionExit.
			foreach (Pair p in entered) {
				if (now[p]) {
					Send(p.a, "OnTriggerEnter", p.b);
					Send(p.b, "OnTriggerEnter", p.a);
				} else {
					SendCollision(p.a, p.b);
					SendCollision(p.b, p.a);
				}
			}
			foreach (Pair p in exited) {
				Send(p.a, "OnTriggerExit", p.b);
				Send(p.b, "OnTriggerExit", p.a);
			}
		}

		static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

		static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb) {
			if (!ba.Intersects(bb)) return false;
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null) {
				float r = sa.WorldRadius + sb.WorldRadius;
				return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
			}
			if (sa != null) return bb.SqrDistance(sa.WorldCenter) <= sa.WorldRadius * sa.WorldRadius;
			if (sb != null) return ba.SqrDistance(sb.WorldCenter) <= sb.WorldRadius * sb.WorldRadius;
			return true;
		}

		// The message goes to the collider's object and, if it differs, to its rigidbody's object.
		static void Send(Collider to, string message, object arg) {
			if (!Live(to)) return;
			GameObject go = to.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != go && Live(rb)) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static void SendCollision(Collider self, Collider other) {
			if (!Live(self) || !Live(other)) return;
			ContactPoint cp = new ContactPoint();
			// The single contact point is the nearest point of the other collider's bounds to the
			// centre of this collider's bounds, an estimate from axis-aligned boxes, while Unity
			// reports points computed on the actual shapes.
			cp.m_point = other.WorldBounds().ClosestPoint(self.WorldBounds().center);
			Collision col = new Collision();
			col.m_collider = other;
			col.m_contacts = new ContactPoint[] { cp };
			Send(self, "OnCollisionEnter", col);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			RaycastHit[] hits = Cast(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		// Every collider on a layer in the mask that the ray meets within maxDistance, nearest first.
		static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f) return hits.ToArray();
			Vector3 dir = direction.normalized;
			foreach (Collider c in LiveColliders()) {
				int layer = c.gameObject.layer;
				if ((layerMask & (1 << layer)) == 0) continue;
				float d; Vector3 nrm;
				if (c.RayHit(origin, dir, out d, out nrm) && d <= maxDistance) hits.Add(new RaycastHit(c, origin + dir * d, nrm, d));
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}
	}
}
