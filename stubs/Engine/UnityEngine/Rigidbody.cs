// Stand-in for UnityEngine.Rigidbody (engine stand-in, headless): integrates gravity and velocity each fixed step, each body in the world; lands and slides to a stop on the headless ground, no other collision response.
namespace UnityEngine
{
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component
	{
		static Rigidbody() { Headless.Engine.FixedStep += Simulate; }

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public RigidbodyInterpolation interpolation { get; set; }
		public bool detectCollisions { get; set; } = true;
		public int solverIterationCount { get; set; } = 6;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>A force over one fixed step (ForceMode.Force).</summary>
		public void AddForce(Vector3 force)
		{
			if (!isKinematic) velocity += force / Mathf.Max(mass, 1e-7f) * Time.fixedDeltaTime;
		}

		/// <summary>A force away from explosionPosition, falling off linearly to nothing at explosionRadius (0: no fall-off).</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = position - explosionPosition;
			float distance = away.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			AddForce(away.normalized * explosionForce * falloff);
		}

		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		bool landed;

		void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
			// A falling body lands on the headless ground: it stops going down and is told of the collision once.
			if (transform.position.y < Headless.Ground.level && velocity.y < 0f)
			{
				transform.position = new Vector3(transform.position.x, Headless.Ground.level, transform.position.z);
				velocity = new Vector3(velocity.x, 0f, velocity.z);
				if (!landed) Headless.Engine.SendMessage(gameObject, "OnCollisionEnter", new object[] { new Collision() });
				landed = true;
				// and slides to a stop.
				velocity = new Vector3(velocity.x, 0f, velocity.z) * Mathf.Max(0f, 1f - 10f * dt);
			}
			else if (transform.position.y > Headless.Ground.level) landed = false;
			float speed = angularVelocity.magnitude;
			if (speed > 0f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}

		static void Simulate()
		{
			// Each body moves on from where the step found it in the world, as Unity's do: a body under another (a ragdoll's
			// bones) is not carried along by its parent body's move as well.
			var bodies = new System.Collections.Generic.List<(Rigidbody body, Vector3 position, Quaternion rotation)>();
			foreach (GameObject go in Headless.Engine.LiveObjects())
				if (go.owner == null && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Rigidbody rb && !rb.destroyed && !rb.isKinematic) bodies.Add((rb, rb.transform.position, rb.transform.rotation));
			foreach (var (body, position, rotation) in bodies)
			{
				body.transform.position = position;
				body.transform.rotation = rotation;
				body.Integrate(Time.fixedDeltaTime);
			}
		}
	}
}
