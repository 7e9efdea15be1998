// Stand-in for UnityEngine.Networking's NetworkBehaviour, NetworkReader and NetworkWriter (engine stand-in, headless): the
// older networking's components ride on the network the game runs (Photon): the local player's object is the networked
// object this client owns, and their state is written and read with that object's stream.
namespace UnityEngine.Networking
{
	public class NetworkWriter { }

	public class NetworkReader { }

	public class NetworkBehaviour : MonoBehaviour
	{
		bool? localPlayer;

		/// <summary>Whether this is the local player's object: as a test or the start sets it, else whether this client owns
		/// the object's networked copy (its PhotonView is mine). False on an object that is not networked.</summary>
		public bool isLocalPlayer
		{
			get
			{
				if (localPlayer.HasValue) return localPlayer.Value;
				PhotonView view = GetComponent<PhotonView>();
				return view != null && view.viewID != 0 && view.isMine;
			}
			set { localPlayer = value; }
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

		/// <summary>The object's state as the network sends it: the owner's copy writes it, the others read it.</summary>
		internal static void Sync(GameObject go, bool writing, bool initialState)
		{
			foreach (NetworkBehaviour behaviour in go.GetComponents<NetworkBehaviour>())
				if (writing) behaviour.OnSerialize(new NetworkWriter(), initialState);
				else behaviour.OnDeserialize(new NetworkReader(), initialState);
		}
	}
}
