// Stand-in for Unity's physics (UnityEngine): bodies move by their velocity and are damped each fixed step; no colliders are ever hit.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public bool isKinematic;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		private const float Friction = 1f;
		private const float RestSpeed = 0.005f;

		// Moves and turns the body, then damps both speeds so a pushed ball slows down and stops.
		internal void Step(float dt)
		{
			if (isKinematic) return;
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			transform.position = transform.position + velocity * dt;
			float turn = angularVelocity.magnitude;
			if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, angularVelocity / turn) * transform.rotation;
			velocity = velocity * Mathf.Clamp01(1f - (drag + Friction) * dt);
			angularVelocity = angularVelocity * Mathf.Clamp01(1f - (angularDrag + Friction) * dt);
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

	public class Collider : Component
	{
		private PhysicMaterial m_Material;
		public PhysicMaterial material { get { return m_Material ?? (m_Material = new PhysicMaterial()); } set { m_Material = value; } }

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
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1f, 1f, 1f);
		public Vector3 center;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	// What the physics engine hands OnCollisionEnter; the host or a test fills it in and sends it with SendMessage.
	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		internal static void Simulate(float dt)
		{
			foreach (Component c in Engine.awake.ToArray())
				if (c is Rigidbody r && !r.destroyed && r.gameObject.activeInHierarchy) r.Step(dt);
		}
	}
}
