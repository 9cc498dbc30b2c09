// Stand-in for the Unity engine (UnityEngine.dll), written for this project: plain 2D physics.
// Rigid bodies integrate gravity, forces, torque and drag each fixed step; box and circle colliders
// that overlap a body raise the collision messages (solid: the body is pushed out and its velocity
// into the other removed, less a little friction along it) or the trigger messages, on both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps static lists of tracked colliders and bodies. Each Step first moves every active body,
	/// then tests each live collider on a body against the other live colliders, pushing solid
	/// pairs apart. It then compares the touching pairs, keyed by the two collider instance ids,
	/// with the previous step's pairs to choose Enter, Stay or Exit messages. Raycast walks the
	/// same collider list to find the nearest solid hit.
	/// </summary>
	public class Rigidbody2D : Component
	{
		[SerializeField]
		float m_mass = 1f;
		[SerializeField]
		float m_drag;
		[SerializeField]
		float m_angularDrag = 0.05f;
		[SerializeField]
		float m_gravityScale = 1f;
		[SerializeField]
		bool m_isKinematic;

		internal Vector2 m_force;
		internal float m_torque;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }

		public float mass
		{
			get { return m_mass; }
			set { m_mass = value; }
		}

		public float drag
		{
			get { return m_drag; }
			set { m_drag = value; }
		}

		public float angularDrag
		{
			get { return m_angularDrag; }
			set { m_angularDrag = value; }
		}

		public float gravityScale
		{
			get { return m_gravityScale; }
			set { m_gravityScale = value; }
		}

		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}

		public void AddForce(Vector2 force)
		{
			m_force += force;
		}

		public void AddForceAtPosition(Vector2 force, Vector2 position)
		{
			m_force += force;
			Vector2 r = position - (Vector2)transform.position;
			m_torque += r.x * force.y - r.y * force.x;
		}

		/// <summary>
		/// Bodies here have no sleep state, so this does nothing, while in Unity it wakes a
		/// sleeping body.
		/// </summary>
		public void WakeUp()
		{
		}
	}

	public class Collider2D : Behaviour
	{
		[SerializeField]
		bool m_isTrigger;

		public Vector2 center;

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		internal Vector2 WorldCenter
		{
			get { return transform.TransformPoint(center); }
		}

		internal float Angle
		{
			get { return transform.eulerAngles.z * Mathf.Deg2Rad; }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal Vector2 HalfExtents
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector2(Mathf.Abs(size.x * s.x) * 0.5f, Mathf.Abs(size.y * s.y) * 0.5f);
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	// What one object is told of the other in a collision.
	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }

		public Transform transform
		{
			get { return collider.transform; }
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public static class Physics2D
	{
		const float Skin = 0.01f;
		const float Friction = 0.4f;

		static readonly List<Collider2D> s_colliders = new List<Collider2D>();
		static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
		static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		public static Vector2 gravity = new Vector2(0f, -9.81f);

		class Contact
		{
			internal Collider2D a;
			internal Collider2D b;
			internal bool trigger;
			internal Vector2 point;
			internal Vector2 normal;
		}

		internal static void Track(Component c)
		{
			if (c is Collider2D)
			{
				s_colliders.Add((Collider2D)c);
			}
			else if (c is Rigidbody2D)
			{
				s_bodies.Add((Rigidbody2D)c);
			}
		}

		internal static void Forget(Component c)
		{
			s_colliders.Remove(c as Collider2D);
			s_bodies.Remove(c as Rigidbody2D);
		}

		internal static void Clear()
		{
			s_colliders.Clear();
			s_bodies.Clear();
			s_contacts.Clear();
			gravity = new Vector2(0f, -9.81f);
		}

		static bool Live(Collider2D c)
		{
			return !c.m_destroyed && c.enabled && c.gameObject.activeInHierarchy;
		}

		internal static void Step(float dt)
		{
			List<Collider2D> colliders = s_colliders.FindAll(Live);
			foreach (Rigidbody2D body in s_bodies.ToArray())
			{
				if (!body.m_destroyed && body.gameObject.activeInHierarchy)
				{
					Integrate(body, colliders, dt);
				}
			}

			Dictionary<long, Contact> touching = new Dictionary<long, Contact>();
			foreach (Collider2D a in colliders)
			{
				Rigidbody2D bodyA = a.attachedRigidbody;
				if (bodyA == null || !bodyA.gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Collider2D b in colliders)
				{
					Rigidbody2D bodyB = b.attachedRigidbody;
					if (b == a || bodyB == bodyA || (bodyB != null && b.GetInstanceID() < a.GetInstanceID()))
					{
						continue;
					}
					Vector2 normal, point;
					float depth;
					if (!Overlap(a, b, out normal, out depth, out point))
					{
						continue;
					}
					Contact contact = new Contact { a = a, b = b, point = point, normal = normal, trigger = a.isTrigger || b.isTrigger };
					if (!contact.trigger)
					{
						bool dynamicA = !bodyA.isKinematic;
						bool dynamicB = bodyB != null && !bodyB.isKinematic;
						if (!dynamicA && !dynamicB)
						{
							continue;
						}
						Resolve(dynamicA ? bodyA : null, dynamicB ? bodyB : null, normal, depth);
					}
					touching[Key(a, b)] = contact;
				}
			}

			Dictionary<long, Contact> previous = s_contacts;
			s_contacts = touching;
			foreach (KeyValuePair<long, Contact> pair in touching)
			{
				Raise(pair.Value, previous.ContainsKey(pair.Key) ? "Stay2D" : "Enter2D");
			}
			foreach (KeyValuePair<long, Contact> pair in previous)
			{
				if (!touching.ContainsKey(pair.Key) && Live(pair.Value.a) && Live(pair.Value.b))
				{
					Raise(pair.Value, "Exit2D");
				}
			}
		}

		static long Key(Collider2D a, Collider2D b)
		{
			return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
		}

		static void Integrate(Rigidbody2D body, List<Collider2D> colliders, float dt)
		{
			if (body.isKinematic)
			{
				body.m_force = Vector2.zero;
				body.m_torque = 0f;
				return;
			}
			float mass = body.mass > 0f ? body.mass : 1f;
			float inertia = mass * 0.5f;
			BoxCollider2D box = body.GetComponent<BoxCollider2D>();
			if (box != null)
			{
				Vector2 h = box.HalfExtents;
				inertia = mass * (h.x * h.x + h.y * h.y) / 3f;
			}
			Vector2 v = body.velocity + (gravity * body.gravityScale + body.m_force / mass) * dt;
			float w = body.angularVelocity + body.m_torque / Mathf.Max(inertia, 1e-4f) * Mathf.Rad2Deg * dt;
			v = v * (1f / (1f + dt * body.drag));
			w = w * (1f / (1f + dt * body.angularDrag));
			body.velocity = v;
			body.angularVelocity = w;
			body.m_force = Vector2.zero;
			body.m_torque = 0f;
			Transform t = body.transform;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
			if (w != 0f)
			{
				t.rotation = Quaternion.Euler(0f, 0f, t.eulerAngles.z + w * dt);
			}
		}

		// normal points from b to a; a dynamic body is moved out along it.
		static void Resolve(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
		{
			float share = a != null && b != null ? 0.5f : 1f;
			if (depth > 0f)
			{
				if (a != null)
				{
					a.transform.position += (Vector3)(normal * depth * share);
				}
				if (b != null)
				{
					b.transform.position -= (Vector3)(normal * depth * share);
				}
			}
			Vector2 relative = (a != null ? a.velocity : Vector2.zero) - (b != null ? b.velocity : Vector2.zero);
			float into = Vector2.Dot(relative, normal);
			if (into >= 0f)
			{
				return;
			}
			if (a != null)
			{
				a.velocity = Slow(a.velocity - normal * into * share, normal, -into * share);
			}
			if (b != null)
			{
				b.velocity = Slow(b.velocity + normal * into * share, normal, -into * share);
			}
		}

		static Vector2 Slow(Vector2 v, Vector2 normal, float impulse)
		{
			Vector2 along = v - normal * Vector2.Dot(v, normal);
			float speed = along.magnitude;
			float loss = Friction * impulse;
			return v - (speed <= loss ? along : along * (loss / speed));
		}

		static void Raise(Contact c, string phase)
		{
			if (c.trigger)
			{
				Tell(c.a, "OnTrigger" + phase, c.b);
				Tell(c.b, "OnTrigger" + phase, c.a);
				return;
			}
			Tell(c.a, "OnCollision" + phase, Describe(c.b, c.point));
			Tell(c.b, "OnCollision" + phase, Describe(c.a, c.point));
		}

		static Collision2D Describe(Collider2D other, Vector2 point)
		{
			Collision2D collision = new Collision2D();
			collision.collider = other;
			collision.contacts = new ContactPoint2D[] { new ContactPoint2D { point = point } };
			return collision;
		}

		// The message goes to the collider's object and, when it differs, to its body's object.
		static void Tell(Collider2D target, string message, object arg)
		{
			if (target.m_destroyed)
			{
				return;
			}
			GameObject go = target.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D body = target.attachedRigidbody;
			if (body != null && body.gameObject != go && !body.m_destroyed)
			{
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		static void Axes(Collider2D c, out Vector2 u, out Vector2 v)
		{
			float angle = c.Angle;
			u = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			v = new Vector2(-u.y, u.x);
		}

		static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth, out Vector2 point)
		{
			if (a is CircleCollider2D && b is CircleCollider2D)
			{
				Vector2 d = a.WorldCenter - b.WorldCenter;
				float r = ((CircleCollider2D)a).WorldRadius + ((CircleCollider2D)b).WorldRadius;
				float distance = d.magnitude;
				normal = distance > 1e-5f ? d / distance : Vector2.up;
				depth = r - distance;
				point = b.WorldCenter + normal * ((CircleCollider2D)b).WorldRadius;
				return depth > -Skin;
			}
			if (a is CircleCollider2D)
			{
				bool hit = CircleBox((CircleCollider2D)a, (BoxCollider2D)b, out normal, out depth, out point);
				return hit;
			}
			if (b is CircleCollider2D)
			{
				bool hit = CircleBox((CircleCollider2D)b, (BoxCollider2D)a, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			return BoxBox((BoxCollider2D)a, (BoxCollider2D)b, out normal, out depth, out point);
		}

		static float Radius(Vector2 h, Vector2 u, Vector2 v, Vector2 axis)
		{
			return h.x * Mathf.Abs(Vector2.Dot(u, axis)) + h.y * Mathf.Abs(Vector2.Dot(v, axis));
		}

		static bool BoxBox(BoxCollider2D a, BoxCollider2D b, out Vector2 normal, out float depth, out Vector2 point)
		{
			Vector2 ua, va, ub, vb;
			Axes(a, out ua, out va);
			Axes(b, out ub, out vb);
			Vector2 ha = a.HalfExtents;
			Vector2 hb = b.HalfExtents;
			Vector2 d = b.WorldCenter - a.WorldCenter;
			normal = Vector2.up;
			depth = float.MaxValue;
			foreach (Vector2 axis in new Vector2[] { ub, vb, ua, va })
			{
				float ra = Radius(ha, ua, va, axis);
				float rb = Radius(hb, ub, vb, axis);
				float distance = Vector2.Dot(d, axis);
				float overlap = ra + rb - Mathf.Abs(distance);
				if (overlap < depth)
				{
					depth = overlap;
					normal = distance > 0f ? -axis : axis;
				}
			}
			point = a.WorldCenter - normal * Radius(ha, ua, va, normal);
			return depth > -Skin;
		}

		static bool CircleBox(CircleCollider2D circle, BoxCollider2D box, out Vector2 normal, out float depth, out Vector2 point)
		{
			Vector2 u, v;
			Axes(box, out u, out v);
			Vector2 h = box.HalfExtents;
			Vector2 d = circle.WorldCenter - box.WorldCenter;
			Vector2 local = new Vector2(Vector2.Dot(d, u), Vector2.Dot(d, v));
			Vector2 clamped = new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y));
			float r = circle.WorldRadius;
			if (clamped == local)
			{
				// The centre is inside the box: out through the nearest side.
				float dx = h.x - Mathf.Abs(local.x);
				float dy = h.y - Mathf.Abs(local.y);
				Vector2 localNormal = dx < dy ? new Vector2(Math.Sign(local.x) >= 0 ? 1f : -1f, 0f) : new Vector2(0f, Math.Sign(local.y) >= 0 ? 1f : -1f);
				normal = u * localNormal.x + v * localNormal.y;
				depth = Mathf.Min(dx, dy) + r;
				point = circle.WorldCenter;
				return true;
			}
			Vector2 closest = box.WorldCenter + u * clamped.x + v * clamped.y;
			Vector2 away = circle.WorldCenter - closest;
			float distance = away.magnitude;
			normal = distance > 1e-5f ? away / distance : Vector2.up;
			depth = r - distance;
			point = closest;
			return depth > -Skin;
		}

		// The nearest solid collider along the ray; one that holds the origin is hit there.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			RaycastHit2D best = new RaycastHit2D();
			float nearest = float.PositiveInfinity;
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in s_colliders)
			{
				// Trigger colliders are always skipped here, while Unity's default physics
				// settings let raycasts hit triggers.
				if (!Live(c) || c.isTrigger)
				{
					continue;
				}
				float t;
				if (Cast(c, origin, dir, out t) && t <= nearest)
				{
					nearest = t;
					best.collider = c;
					best.point = origin + dir * t;
				}
			}
			return best;
		}

		static bool Cast(Collider2D c, Vector2 origin, Vector2 dir, out float t)
		{
			t = 0f;
			if (c is CircleCollider2D)
			{
				Vector2 m = origin - c.WorldCenter;
				float r = ((CircleCollider2D)c).WorldRadius;
				float cc = Vector2.Dot(m, m) - r * r;
				if (cc <= 0f)
				{
					return true;
				}
				float bb = Vector2.Dot(m, dir);
				float disc = bb * bb - cc;
				if (bb > 0f || disc < 0f)
				{
					return false;
				}
				t = -bb - Mathf.Sqrt(disc);
				return true;
			}
			Vector2 u, v;
			Axes(c, out u, out v);
			Vector2 h = ((BoxCollider2D)c).HalfExtents;
			Vector2 d = origin - c.WorldCenter;
			float[] o = { Vector2.Dot(d, u), Vector2.Dot(d, v) };
			float[] s = { Vector2.Dot(dir, u), Vector2.Dot(dir, v) };
			float[] e = { h.x, h.y };
			float tMin = 0f;
			float tMax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++)
			{
				if (Mathf.Abs(s[i]) < 1e-8f)
				{
					if (Mathf.Abs(o[i]) > e[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (-e[i] - o[i]) / s[i];
				float t2 = (e[i] - o[i]) / s[i];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tMin)
				{
					tMin = t1;
				}
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
				{
					return false;
				}
			}
			t = tMin;
			return true;
		}
	}
}
