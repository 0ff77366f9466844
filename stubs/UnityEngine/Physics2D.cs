// Stand-in for Unity's 2D physics: colliders and bodies keep what the code sets and rays hit nothing. Contacts
// come from a test or the host's `contact` command through Physics2D.Contact, which sends OnTriggerEnter2D and
// the like as the engine would; each fixed step sends the Stay message of every pair still touching and moves
// each active, simulated, non-kinematic body (gravity and forces into velocity, velocity into position), since
// the game moves its player and shots by setting velocities.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		/// <summary>
		/// What the engine sends when two colliders start (or stop) touching: OnTriggerEnter2D/Exit2D when either is a
		/// trigger, else OnCollisionEnter2D/Exit2D, to each collider's object and its body's object.
		/// </summary>
		public static void Contact(Collider2D a, Collider2D b, bool exit = false)
		{
			SendBoth(a, b, exit ? "Exit" : "Enter");
			Touching(a, b, exit);
		}

		static void SendBoth(Collider2D a, Collider2D b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			string message = "On" + (trigger ? "Trigger" : "Collision") + phase + "2D";
			Send(a, b, message, trigger);
			Send(b, a, message, trigger);
		}

		static void Send(Collider2D self, Collider2D other, string message, bool trigger)
		{
			object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// Contacts last until reported gone; Stay skips a pair while either side is inactive or disabled.
		static readonly List<Collider2D[]> touching = new List<Collider2D[]>();

		static Physics2D() { Engine.FixedStep += Stay; }

		static void Touching(Collider2D a, Collider2D b, bool exit)
		{
			touching.RemoveAll(p => p[0] == a && p[1] == b || p[0] == b && p[1] == a);
			if (!exit) touching.Add(new[] { a, b });
		}

		static void Stay()
		{
			touching.RemoveAll(p => p[0] == null || p[1] == null);
			foreach (var p in touching.ToArray())
				if (p[0].enabled && p[1].enabled && p[0].gameObject.activeInHierarchy && p[1].gameObject.activeInHierarchy)
					SendBoth(p[0], p[1], "Stay");
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default(RaycastHit2D);
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => default(RaycastHit2D);
	}

	public class Rigidbody2D : Component
	{
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		Vector2 force;
		float torqueSum;

		static Rigidbody2D() { Engine.FixedStep += Step; }
		public Rigidbody2D() { bodies.Add(this); }

		public Vector2 velocity { get; set; }
		[SerializeField] float m_GravityScale = 1f, m_Mass = 1f;
		[SerializeField] bool m_IsKinematic, m_FixedAngle;
		public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
		public float mass { get => m_Mass; set => m_Mass = value; }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public bool fixedAngle { get => m_FixedAngle; set => m_FixedAngle = value; }
		/// <summary>Degrees per second about z; turns the body where its angle is not fixed.</summary>
		public float angularVelocity { get; set; }

		public void AddForce(Vector2 f) => force += f;
		public void AddTorque(float torque) => torqueSum += torque;
		[SerializeField] bool m_Simulated = true;
		/// <summary>A body not simulated is left where it is by the fixed step.</summary>
		public bool simulated { get => m_Simulated; set => m_Simulated = value; }

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			bodies.RemoveAll(b => b.destroyed);
			foreach (var b in bodies.ToArray())
			{
				if (!b.simulated || b.isKinematic || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) { b.force = Vector2.zero; b.torqueSum = 0f; continue; }
				b.velocity += (Physics2D.gravity * b.gravityScale + b.force / b.mass) * dt;
				b.angularVelocity += b.torqueSum / b.mass * dt * Mathf.Rad2Deg;
				b.force = Vector2.zero;
				b.torqueSum = 0f;
				b.transform.position += (Vector3)(b.velocity * dt);
				if (!b.fixedAngle && b.angularVelocity != 0f) b.transform.Rotate(0f, 0f, b.angularVelocity * dt);
			}
		}
	}

	public class Collider2D : Behaviour
	{
		[SerializeField] bool m_IsTrigger;
		[SerializeField] Vector2 m_Offset;
		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get => m_Radius; set => m_Radius = value; }
	}

	public class CapsuleCollider2D : Collider2D
	{
	}

	public class PolygonCollider2D : Collider2D
	{
	}

	/// <summary>A contact as the engine reports it to OnCollision*2D.</summary>
	public class Collision2D
	{
		public Collider2D collider;
		public Collider2D otherCollider;
		public GameObject gameObject => collider.gameObject;
	}

	/// <summary>A ray's hit: none here (no collider), which reads as false.</summary>
	public struct RaycastHit2D
	{
		public Collider2D collider { get; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}
}
