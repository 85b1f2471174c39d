// Stand-in for Unity's physics (UnityEngine): Rigidbody, colliders (sphere, box), Collision, ContactPoint, RaycastHit and
// Physics.SphereCast. Each fixed step moves the bodies by their velocity in short moves, after each move: sphere bodies that
// meet bounce elastically by mass, a sphere body bounces off a collider without a body (or a box), both sides get
// OnCollisionEnter; a body whose centre comes inside an isTrigger collider gets OnTriggerEnter once, and so does the trigger.
// Then the speeds are damped, so a pushed ball slows and stops. Plain: spin only makes a ball follow or draw after it meets
// another; no layers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float maxAngularVelocity = 7f;

		private const float Friction = 1f;
		private const float RestSpeed = 0.005f;

		internal void Move(float dt)
		{
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			transform.position = transform.position + velocity * dt;
		}

		// Turns the body, then damps both speeds so a pushed ball slows down and stops.
		internal void Damp(float dt)
		{
			float turn = angularVelocity.magnitude;
			if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, angularVelocity / turn) * transform.rotation;
			velocity = velocity * Mathf.Clamp01(1f - Friction * dt);
			angularVelocity = angularVelocity * Mathf.Clamp01(1f - Friction * dt);
			if (velocity.magnitude < RestSpeed) velocity = Vector3.zero;
			if (angularVelocity.magnitude < RestSpeed) angularVelocity = Vector3.zero;
		}
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float bounciness;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		private PhysicMaterial m_Material;
		public PhysicMaterial material { get { return m_Material ?? (m_Material = new PhysicMaterial()); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		// The point of this collider nearest to p (p itself when inside).
		internal abstract Vector3 Closest(Vector3 p);

		// Where a sphere of radius r moving from o along unit d first touches this collider: distance and normal; false if never.
		internal abstract bool Cast(Vector3 o, float r, Vector3 d, out float distance, out Vector3 normal);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 c = transform.position;
			return (p - c).magnitude <= WorldRadius ? p : c + (p - c).normalized * WorldRadius;
		}

		internal override bool Cast(Vector3 o, float r, Vector3 d, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.position;
			float reach = WorldRadius + r, along = Vector3.Dot(c - o, d);
			float side = (c - o).sqrMagnitude - along * along;
			distance = along - Mathf.Sqrt(Mathf.Max(0f, reach * reach - side));
			normal = (o + d * distance - c).normalized;
			return side <= reach * reach && distance >= 0f;
		}
	}

	// A box turned with its transform, sized by size times scale.
	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1f, 1f, 1f);

		private Vector3 Half { get { Vector3 h = Vector3.Scale(transform.lossyScale, size) * 0.5f; return new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z)); } }

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(transform.rotation) * (p - transform.position), h = Half;
			q = new Vector3(Mathf.Clamp(q.x, -h.x, h.x), Mathf.Clamp(q.y, -h.y, h.y), Mathf.Clamp(q.z, -h.z, h.z));
			return transform.position + transform.rotation * q;
		}

		// Against the box grown by r on each side (its rounded corners taken as square).
		internal override bool Cast(Vector3 o, float r, Vector3 d, out float distance, out Vector3 normal)
		{
			Quaternion back = Quaternion.Inverse(transform.rotation);
			Vector3 q = back * (o - transform.position), v = back * d, h = Half + Vector3.one * r;
			float[] qs = { q.x, q.y, q.z }, vs = { v.x, v.y, v.z }, hs = { h.x, h.y, h.z };
			Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
			float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(vs[i]) < 1e-6f)
				{
					if (Mathf.Abs(qs[i]) > hs[i]) enter = float.PositiveInfinity;
					continue;
				}
				float t1 = (-hs[i] - qs[i]) / vs[i], t2 = (hs[i] - qs[i]) / vs[i];
				if (Mathf.Min(t1, t2) > enter)
				{
					enter = Mathf.Min(t1, t2);
					normal = transform.rotation * axes[i] * -Mathf.Sign(vs[i]);
				}
				leave = Mathf.Min(leave, Mathf.Max(t1, t2));
			}
			distance = enter;
			return enter <= leave && enter >= 0f;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	// What the physics step hands OnCollisionEnter.
	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public static class Physics
	{
		// The longest move of a body between two contact checks, well under a ball's radius.
		private const float MaxMove = 0.5f;
		private static HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();

		// The nearest non-trigger collider along the ray; colliders the sphere already touches at origin are passed, as in Unity.
		// Every collider counts as in the cast's layers (the host gives objects no layers).
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			bool found = false;
			foreach (Collider c in Colliders().Where(c => !c.isTrigger && (c.Closest(origin) - origin).magnitude > radius))
			{
				float distance;
				Vector3 normal;
				if (c.Cast(origin, radius, d, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
				{
					hitInfo = new RaycastHit { normal = normal, distance = distance, collider = c };
					found = true;
				}
			}
			return found;
		}

		private static List<Collider> Colliders()
		{
			return Engine.awake.OfType<Collider>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
		}

		internal static void Simulate(float dt)
		{
			List<Rigidbody> bodies = Engine.awake.OfType<Rigidbody>().Where(r => !r.destroyed && r.gameObject.activeInHierarchy).ToList();
			float fastest = bodies.Select(r => r.velocity.magnitude).DefaultIfEmpty(0f).Max();
			int moves = Mathf.Max(1, Mathf.CeilToInt(fastest * dt / MaxMove));
			for (int i = 0; i < moves; i++)
			{
				foreach (Rigidbody r in bodies.Where(r => r.gameObject.activeInHierarchy))
					r.Move(dt / moves);
				Contacts();
			}
			foreach (Rigidbody r in bodies)
				r.Damp(dt);
		}

		private static void Contacts()
		{
			List<Collider> all = Colliders();
			List<SphereCollider> balls = all.OfType<SphereCollider>().Where(s => !s.isTrigger && s.attachedRigidbody != null).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < balls.Count; i++)
			{
				SphereCollider a = balls[i];
				if (!a.gameObject.activeInHierarchy) continue;
				Rigidbody body = a.attachedRigidbody;
				for (int j = i + 1; j < balls.Count; j++)
					if (balls[j].gameObject.activeInHierarchy && balls[j].attachedRigidbody != body)
						Meet(a, balls[j]);
				foreach (Collider c in all.Where(c => !balls.Contains(c) && c.attachedRigidbody != body))
				{
					if (!c.gameObject.activeInHierarchy || !a.gameObject.activeInHierarchy) continue;
					Vector3 p = a.transform.position, off = p - c.Closest(p);
					if (c.isTrigger)
					{
						if (off != Vector3.zero) continue;
						now.Add((a, c));
						if (!inside.Contains((a, c)))
						{
							Message(a.gameObject, "OnTriggerEnter", c);
							Message(c.gameObject, "OnTriggerEnter", a);
						}
					}
					else if (off != Vector3.zero && off.magnitude < a.WorldRadius)
					{
						Vector3 n = off.normalized;
						a.transform.position = p + n * (a.WorldRadius - off.magnitude);
						float into = Vector3.Dot(body.velocity, n);
						if (into >= 0f) continue;
						body.velocity -= n * 2f * into;
						Touched(a, c, p - n * a.WorldRadius);
					}
				}
			}
			inside = now;
		}

		// Two sphere bodies that overlap are set apart if they met long ago, or taken back to where they touched; closing, the
		// speeds along the line of centres are exchanged by mass, and they go on for the time taken back.
		private static void Meet(SphereCollider a, SphereCollider b)
		{
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			Vector3 off = b.transform.position - a.transform.position, u = rb.velocity - ra.velocity;
			float reach = a.WorldRadius + b.WorldRadius, along = Vector3.Dot(off, u);
			if (off.magnitude >= reach || off == Vector3.zero) return;
			float back = along >= 0f ? 0f : (along + Mathf.Sqrt(along * along - u.sqrMagnitude * (off.sqrMagnitude - reach * reach))) / u.sqrMagnitude;
			if (along >= 0f || back * u.magnitude > 2f * MaxMove)
			{
				float gap = reach - off.magnitude;
				a.transform.position -= off.normalized * gap * rb.mass / (ra.mass + rb.mass);
				b.transform.position += off.normalized * gap * ra.mass / (ra.mass + rb.mass);
				if (along >= 0f) return;
				back = 0f;
			}
			a.transform.position -= ra.velocity * back;
			b.transform.position -= rb.velocity * back;
			Vector3 n = (b.transform.position - a.transform.position).normalized;
			float impulse = 2f * Vector3.Dot(ra.velocity - rb.velocity, n) / (1f / ra.mass + 1f / rb.mass);
			ra.velocity -= n * impulse / ra.mass;
			rb.velocity += n * impulse / rb.mass;
			Follow(ra, a.WorldRadius);
			Follow(rb, b.WorldRadius);
			Vector3 point = a.transform.position + n * a.WorldRadius;
			a.transform.position += ra.velocity * back;
			b.transform.position += rb.velocity * back;
			Touched(a, b, point);
		}

		// Top or back spin, once a ball has met another, turns into speed forward or back (a solid ball's share of it), as
		// rolling on cloth would.
		private static void Follow(Rigidbody body, float radius)
		{
			Vector3 w = body.angularVelocity;
			body.velocity += new Vector3(-w.z, 0f, w.x) * radius * 2f / 7f;
			body.angularVelocity = new Vector3(0f, w.y, 0f);
		}

		private static void Touched(Collider a, Collider b, Vector3 point)
		{
			ContactPoint[] contacts = { new ContactPoint { point = point } };
			Message(a.gameObject, "OnCollisionEnter", new Collision { collider = b, contacts = contacts });
			Message(b.gameObject, "OnCollisionEnter", new Collision { collider = a, contacts = contacts });
		}

		// As the engine sends these: to each script of an active object that has the method, none needed.
		private static void Message(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed) Engine.Send(c, name, arg, true);
		}
	}
}
