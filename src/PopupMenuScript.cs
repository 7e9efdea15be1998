/*
 * Queues popups: showPopup starts a coroutine that waits for a delay, takes a PopupMenuItem from
 * the pool, fills it in and plays it. timeUntilNextPopup grows by 0.12 seconds with each request
 * and UpdateFast drains it over time, so three requests in the same frame wait 0, 0.12 and 0.24
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupMenuScript : MonoBehaviour
{
    public static PopupMenuScript Instance;
    public GameObject popupMenuItemPrefab;
    [HideInInspector]
    public Transform content;
    float timeUntilNextPopup;

    void Awake()
    {
        Instance = this;
        content = transform.GetChild(0);
    }

    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    void UpdateFast()
    {
        timeUntilNextPopup = Mathf.Max(timeUntilNextPopup - Time.deltaTime, 0);
    }

    IEnumerator MakePopup(float delayTime, string text, string nameText, int points, PlayerScript.WeaponType weaponType, float size)
    {
        yield return new WaitForSeconds(delayTime);
        if (PhotonNetwork.inRoom)
        {
            // Points are shown as 0 in rooms for fewer than 6 players or in rooms with a non-empty
            // password property.
            if (PhotonNetwork.room.maxPlayers < 6 || (string)PhotonNetwork.room.customProperties["password"] != string.Empty)
            {
                points = 0;
            }
        }
        GameObject go = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.PopupMenuItem, popupMenuItemPrefab, Vector3.zero, Quaternion.identity);
        // Making it the first sibling puts the newest popup at the top of the content list.
        go.transform.SetAsFirstSibling();
        PopupMenuItem p = go.GetComponent<PopupMenuItem>();
        p.SetFirstPhaseText(text);
        p.SetPoints(points);
        p.SetSecondPhaseName(nameText);
        p.SetSize(size);
        if (GameManager.playerScript)
        {
            p.SetSecondPhaseWeaponName(GameManager.playerScript.getWeaponName(weaponType));
        }
        bool twoPhases = false;
        // Only a non-empty name gives the two-phase animation.
        if (!nameText.Equals(string.Empty))
        {
            twoPhases = true;
        }
        p.Play(twoPhases);
    }
    public void showPopup(string text, string nameText, int points, PlayerScript.WeaponType weaponType, float size)
    {
        // StartCoroutine needs an active object, so requests made while the menu is inactive are
        // dropped and add no delay.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(this.MakePopup(timeUntilNextPopup, text, nameText, points, weaponType, size));
            timeUntilNextPopup += 0.12f;
        }
    }
}
