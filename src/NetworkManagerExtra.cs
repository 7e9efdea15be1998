/*
 * Holds two public long identifiers and a host flag, with no behaviour.
 */
using UnityEngine;

public class NetworkManagerExtra : MonoBehaviour {

  public long m_networkID;
  public long m_nodeID;
  public bool isHost;
}
