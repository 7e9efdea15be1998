/*
 * Round-end screen: shows the win or lose text and the scoreboard, then a vote between two maps.
 * SetMaps names and pictures the two candidates, and ShowMapVotedFor appends a dot for each
 * incoming vote. VoteForMap sends this player's single vote through the player script, and
 * GetHighestVotedMap picks the winner by comparing dot counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RoundOverStats : MonoBehaviour {
    public static RoundOverStats singleton;
    public UnityEngine.UI.Text winLostText;
    public Transform leftSideContent;
    public Transform rightSideContent;

    public GameObject scoreboardScreen;
    public GameObject voteForMapScreen;
    public UnityEngine.UI.Text mapOneName;
    public UnityEngine.UI.Text mapTwoName;
    public UnityEngine.UI.Text mapOneVotes;
    public UnityEngine.UI.Text mapTwoVotes;
    public UnityEngine.UI.Image mapOneImage;
    public UnityEngine.UI.Image mapTwoImage;
    public UnityEngine.UI.Image mapOneVotesBG;
    public UnityEngine.UI.Image mapTwoVotesBG;

    public Sprite office;
    public Sprite prison;
    public Sprite ruins;
    public Sprite park;
    public Sprite urban;
    public Sprite woods;

    /// <summary>
    /// Built in Awake. SetMaps throws KeyNotFoundException for any map name outside these six keys.
    /// </summary>
    Dictionary<string, Sprite> mapSprites;

    private bool hasVoted;

    /// <summary>
    /// Each vote appends this to a votes label, so the label's length counts its votes.
    /// </summary>
    private string voteString = "•";

    void Awake()
    {
        singleton = this;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        PopulateDictionary();
    }

    public void SetWinLoseText(string text)
    {
        winLostText.text = text;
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

    public void ShowVoteMapScreen()
    {
        scoreboardScreen.SetActive(false);
        voteForMapScreen.SetActive(true);
    }

    public void SetMaps(string mapOne, string mapTwo)
    {
        mapOneName.text = mapOne;
        mapTwoName.text = mapTwo;
        mapOneImage.sprite = mapSprites[mapOne];
        mapTwoImage.sprite = mapSprites[mapTwo];
    }

    /// <summary>
    /// Any name other than map one's is counted for map two.
    /// </summary>
    public void ShowMapVotedFor(string mapName)
    {
        if (mapName == mapOneName.text)
        {
            mapOneVotes.text += voteString;
        }
        else
        {
            mapTwoVotes.text += voteString;
        }
    }

    /// <summary>
    /// Map one wins only with strictly more characters; a tie, e.g. three dots each, returns map
    /// two.
    /// </summary>
    public string GetHighestVotedMap()
    {
        string mapName = String.Empty;
        if (mapOneVotes.text.Length > mapTwoVotes.text.Length)
        {
            mapName = mapOneName.text;
        }
        else
        {
            mapName = mapTwoName.text;
        }
        return mapName;
    }

    /// <summary>
    /// Allows one vote per instance; later calls return at once. 1 picks map one and any other
    /// number picks map two. The chosen background turns green, and GameManager.playerScript must
    /// be set.
    /// </summary>
    public void VoteForMap(int mapNumber)
    {
        if (hasVoted)
        {
            return;
        }
        hasVoted = true;

        string mapVotedFor = String.Empty;
        if (mapNumber == 1)
        {
            mapVotedFor = mapOneName.text;
            mapOneVotesBG.color = new Color(0.2f, 1f, 0.2f, 0.7f);
        }
        else
        {
            mapVotedFor = mapTwoName.text;
            mapTwoVotesBG.color = new Color(0.2f, 1f, 0.2f, 0.7f);
        }

        GameManager.playerScript.VoteForMap(mapVotedFor);
    }
}
