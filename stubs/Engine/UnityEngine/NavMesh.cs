// Stand-in for UnityEngine's NavMesh, NavMeshPath and UnityEngine.AI.NavMeshAgent (engine stand-in, headless): paths are straight lines, which agents walk.
namespace UnityEngine
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>The straight path: its corners are the two ends.</summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			return true;
		}
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}
}

namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public Vector3 velocity { get; set; }

		// An agent walks its straight path to the destination at speed, turning to face its way, each fixed step.
		static NavMeshAgent() { Headless.Engine.FixedStep += Simulate; }

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }
		public bool hasPath { get; private set; }
		public Vector3 destination { get { return hasPath ? target : transform.position; } set { SetDestination(value); } }
		Vector3 target;

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasPath = true;
			return true;
		}

		public void ResetPath() { hasPath = false; }

		/// <summary>How far the agent has yet to go along its path (on the ground plane).</summary>
		public float remainingDistance
		{
			get { return hasPath ? new Vector3(target.x - transform.position.x, 0f, target.z - transform.position.z).magnitude : 0f; }
		}

		void Step(float dt)
		{
			float left = remainingDistance;
			if (!hasPath || isStopped || left <= stoppingDistance || left < 1e-4f)
			{
				velocity = Vector3.zero;
				return;
			}
			Vector3 way = new Vector3(target.x - transform.position.x, 0f, target.z - transform.position.z) / left;
			float step = Mathf.Min(speed * dt, left);
			transform.position += way * step;
			velocity = way * (dt > 0f ? step / dt : 0f);
			if (updateRotation) transform.rotation = Quaternion.LookRotation(way);
		}

		static void Simulate()
		{
			foreach (GameObject go in Headless.Engine.LiveObjects())
				if (go.owner == null && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is NavMeshAgent agent && agent.enabled && !agent.destroyed) agent.Step(Time.fixedDeltaTime);
		}
	}
}
