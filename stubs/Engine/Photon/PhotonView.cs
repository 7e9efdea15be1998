// Stand-in for PUN's PhotonView, PhotonTransformView and the PunRPC attribute (Photon stand-in, in-process server).
using System;
using UnityEngine;

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

/// <summary>A networked object's identity: its view id and owner. RPCs run on the [PunRPC] methods of its object's scripts.</summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
	int viewIdField;
	internal int ownerId;              // the owning player's ID; 0 for a scene object
	internal bool isRuntimeInstantiated;
	internal object[] instantiationDataField;

	public int viewID { get { return viewIdField; } set { viewIdField = value; } }

	/// <summary>The player who owns this view, or null for a scene object (or an owner who is not in the room).</summary>
	public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }

	/// <summary>Owned by the local player, or the local player is master and the owner is not in the room (scene objects).</summary>
	public bool isMine
	{
		get
		{
			if (ownerId != 0 && ownerId == PhotonNetwork.player.ID) return true;
			return owner == null && PhotonNetwork.isMasterClient;
		}
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRPC(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.SendRPC(this, methodName, null, targetPlayer, parameters);
	}

	public override string ToString()
	{
		return "View (0)" + viewID + " on " + (gameObject != null ? gameObject.name : "null") + (ownerId == 0 ? " (scene)" : "");
	}
}

/// <summary>Smooths a remote object's movement in PUN; here it keeps the values it is given.</summary>
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
	public Vector3 synchronizedSpeed { get; private set; }
	public float synchronizedTurnSpeed { get; private set; }

	public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
	{
		synchronizedSpeed = speed;
		synchronizedTurnSpeed = turnSpeed;
	}
}
