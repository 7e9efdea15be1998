// Stand-in for UnityEngine.Networking's NetworkBehaviour, NetworkReader and NetworkWriter (engine stand-in, headless): no network; a plain behaviour.
namespace UnityEngine.Networking
{
	public class NetworkWriter { }

	public class NetworkReader { }

	public class NetworkBehaviour : MonoBehaviour
	{
		/// <summary>False unless a test or the start sets it: no network makes a local player here.</summary>
		public bool isLocalPlayer { get; set; }

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
	}
}
