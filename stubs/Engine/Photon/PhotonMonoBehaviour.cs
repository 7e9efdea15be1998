// Stand-in for Photon.MonoBehaviour (Photon stand-in, in-process): a MonoBehaviour that finds its PhotonView.
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		/// <summary>The PhotonView on this object, or else on the nearest parent that has one.</summary>
		public PhotonView photonView
		{
			get { return InSelfOrParents<PhotonView>(); }
		}
	}
}
