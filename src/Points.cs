/*
 * Shows the two team scores as text labels. It keeps itself only in a multiplayer room whose mode
 * is Conquest, Team Deathmatch, Elimination or Gun Game. Otherwise it clears singleton and
 * destroys itself, so callers must check singleton for null.
 */
using UnityEngine;
using UnityEngine.UI;

public class Points : MonoBehaviour {

    public static Points singleton;

    public Text usPoints;
    public Text ruPoints;

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        if (PhotonNetwork.inRoom)
        {
            string mode = (string)PhotonNetwork.room.customProperties["modeName"];
            if (GameManager.multiplayer && (mode == "Conquest" || mode == "Team Deathmatch" || mode == "Elimination" || mode == "Gun Game"))
            {
                usPoints.text = "0";
                ruPoints.text = "0";
            }
            else
            {
                singleton = null;
                Destroy(gameObject);
                return;
            }
        }
        else {
            singleton = null;
            Destroy(gameObject);
            return;
        }
    }

    public void UpdateUSPoints(int value)
    {
        usPoints.text = value.ToString()+string.Empty;
    }

    public void UpdateRUPoints(int value)
    {
        ruPoints.text = value.ToString() + string.Empty;
    }

    /// <summary>
    /// The score is read back by parsing the label, so the label text is the only place it is
    /// stored. Text that is not an integer makes int.Parse throw.
    /// </summary>
    public int GetUSPoints()
    {
        return int.Parse(usPoints.text);
    }

    public int GetRUPoints()
    {
        return int.Parse(ruPoints.text);
    }
}
