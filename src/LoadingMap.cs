/*
 * Shows and hides a loading panel that names the map being loaded and shows a sprite for the six
 * known maps. Awake publishes the instance as singleton and builds the name-to-sprite table that
 * ShowLoadingScreen looks up.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LoadingMap : MonoBehaviour
{
    public static LoadingMap singleton;
    public Text mapNameText;
    public Image mapImage;

    public Sprite office;
    public Sprite prison;
    public Sprite ruins;
    public Sprite park;
    public Sprite urban;
    public Sprite woods;

    Dictionary<string, Sprite> mapSprites;
	
	// Use this for initialization
	void Awake ()
	{
        Debug.Log("LOADING MAP AWAKE!");
	    singleton = this;
        PopulateDictionary();
	}

    void PopulateDictionary()
    {
        mapSprites = new Dictionary<string, Sprite>();
        mapSprites.Add("Office", office);
        mapSprites.Add("Prison", prison);
        mapSprites.Add("Ruins", ruins);
        mapSprites.Add("Park", park);
        mapSprites.Add("Urban", urban);
        mapSprites.Add("Woods", woods);

    }

    public void ShowLoadingScreen(string mapName)
    {
        // Resetting scale, position and both offsets stretches the panel to fill its anchors
        // before it is shown.
        GetComponent<RectTransform>().localScale = Vector3.one;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        gameObject.SetActive(true);
        transform.GetChild(0).gameObject.SetActive(true);
        mapNameText.text = mapName;
        // The lookup is exact and case-sensitive, so an unknown name such as "office" keeps
        // whatever sprite was shown before.
        if (mapSprites.ContainsKey(mapName))
        {
            mapImage.sprite = mapSprites[mapName];
        }
    }

    public void HideLoadingScreen()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
