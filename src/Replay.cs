/*
 * A pointer-up button that stays active only when the saved "level" and "demo" preferences meet
 * its condition; releasing it resets the saved level and reloads that scene index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;
using UnityEngine.EventSystems;

public class Replay : MonoBehaviour, IPointerUpHandler, IEventSystemHandler
{
    private bool mButtonEnabled;

    void Start()
    {
        if (PlayerPrefs.GetInt("level") >= 9 && PlayerPrefs.GetInt("demo") == 1)
            mButtonEnabled = true;
        if (!mButtonEnabled)
            gameObject.SetActive(false);
    }




    public void OnPointerUp(PointerEventData data)
    {
        if (mButtonEnabled)
        {
            // The scene loaded below is read back from this same preference, so the two stay in
            // step.
            PlayerPrefs.SetInt("level", 7);
            GC.Collect();
            Resources.UnloadUnusedAssets();
            Application.LoadLevel(PlayerPrefs.GetInt("level"));
        }
    }
}
