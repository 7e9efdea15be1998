// Stand-in for UnityEngine's NavMesh, NavMeshPath and UnityEngine.AI.NavMeshAgent (engine stand-in, headless): paths are straight lines.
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
	}
}
