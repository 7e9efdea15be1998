/*
 * Runs the in-game scoreboard: it creates, removes and ranks player rows under a left and a right
 * content area, and shows them only while Tab is held. Show state is kept by enabling or disabling
 * cached Image and Text components rather than deactivating objects. Re-sorts requested while
 * hidden are deferred until the board is next shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TabList : MonoBehaviour {
    public static TabList Instance;

    public Transform leftSideContent;
    public Transform rightSideContent;

    Image[] images;
    Text[] texts;
    bool isShown;
    bool needsResorting;

    /// <summary>
    /// Setting isShown to true first makes show(false) take its hide branch, since show only acts
    /// when the state changes.
    /// </summary>
    void Awake () {
        Instance = this;

        images = GetComponentsInChildren<Image>();
        texts = GetComponentsInChildren<Text>();
        isShown = true;
        show(false);
    }

    void Start() {
        // Registers the per-tick input check; OnDestroy removes it again.
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    /// <summary>
    /// New rows always go to the right side, or to the round-over screen's right side when that
    /// screen exists.
    /// </summary>
    public TabListItem addItem(string username, int kills, int deaths, PlayerScript player) {
      GameObject item = Instantiate(PrefabManager.Instance.tabListItem);
        item.transform.SetParent(rightSideContent);

        if (RoundOverStats.singleton) {
            item.transform.SetParent(RoundOverStats.singleton.rightSideContent);
        }

        TabListItem itemScript = item.GetComponent<TabListItem>();
        itemScript.updateUsername(username);
        itemScript.updateNumberOfKills(kills);
        itemScript.updateNumberOfDeaths(deaths);
        itemScript.player = player;

        // Re-caches the components so the new row's graphics are included, then forces them hidden
        // the same way Awake does.
        images = GetComponentsInChildren<Image>();
        texts = GetComponentsInChildren<Text>();
        isShown = true;
        show(false);

        return itemScript;
    }

    public int GetKillCountForTeam(byte teamNumber) {
        TabListItem[] sideItems;
        // Picks the left side when the local player is on the requested team, then counts only
        // rows whose player is on that team.
        if (GameManager.playerScript && GameManager.playerScript.teamNumber == teamNumber) {
            sideItems = leftSideContent.GetComponentsInChildren<TabListItem>();
        } else {
            sideItems = rightSideContent.GetComponentsInChildren<TabListItem>();
        }

        int killCount = 0;
        for (int i = 0; i < sideItems.Length; i++) {
            if (sideItems[i].player.teamNumber == teamNumber) {
                killCount += sideItems[i].kills;
            }
        }

        return killCount;
    }

    public void removeItem(TabListItem item) {
        Destroy(item.gameObject);
        images = GetComponentsInChildren<Image>();
        texts = GetComponentsInChildren<Text>();
    }

    public void ResortDataForSide(bool teamSide) {
        TabListItem[] sideItems;
        if (teamSide) {
            sideItems = leftSideContent.GetComponentsInChildren<TabListItem>();
        } else {
            sideItems = rightSideContent.GetComponentsInChildren<TabListItem>();
        }

        // Rows whose player no longer exists are destroyed, but Destroy is deferred, so they still
        // take part in the sort below.
        List<TabListItem> sortedItems = new List<TabListItem>();
        for (int i = 0; i < sideItems.Length; i++) {
            if (!sideItems[i].player) {
                Destroy(sideItems[i].gameObject);
            }
        }
        for (int i = 0; i < sideItems.Length; i++) {
            sortedItems.Add(sideItems[i]);
        }
        // Sorts ascending, then moves each row to the front, so the highest kill count ends up
        // first. For kills 3, 7, 1 the order becomes 7, 3, 1, ranked 1, 2, 3.
        sortedItems.Sort((TabListItem x, TabListItem y) => x.kills.CompareTo(y.kills));
        for (int i = 0; i < sortedItems.Count; i++) {
            sortedItems[i].transform.SetAsFirstSibling();
        }
        for (int i = 0; i < sortedItems.Count; i++) {
            sortedItems[i].SetRankOnScoreboard(sortedItems[i].transform.GetSiblingIndex() + 1);
        }
    }

    public void resortData() {
        if (GameManager.Instance.matchOver) { return; }

        // While hidden, only a flag is set; show(true) runs the pending re-sort.
        if (!isShown) {
            needsResorting = true;
            return;
        }

        ResortDataForSide(true);
        ResortDataForSide(false);
    }

    /// <summary>
    /// Expects each side to have at least one row. After sorting, compares the top row of each
    /// side; on a tie the right side's player is returned.
    /// </summary>
    public PlayerScript GetTopPlayer() {
        ResortDataForSide(true);
        ResortDataForSide(false);
        TabListItem left = leftSideContent.GetChild(0).GetComponent<TabListItem>();
        TabListItem right = rightSideContent.GetChild(0).GetComponent<TabListItem>();
        if (left.player.multiplayerNumberOfKills > right.player.multiplayerNumberOfKills) {
            return left.player;
        } else {
            return right.player;
        }
    }

    public void show(bool shouldShow) {
        // While the round-over screen exists, show leaves visibility unchanged.
        if (RoundOverStats.singleton) { return; }

        if (shouldShow && !isShown) {
            isShown = true;
            for(int i = 0; i < images.Length; i++) {
                // The check skips cached components whose objects have been destroyed.
                if (images[i]) { images[i].enabled = true; }
            }
            for (int i = 0; i < texts.Length; i++) {
                if (texts[i]) { texts[i].enabled = true; }
            }

            if (needsResorting) {
                needsResorting = false;
                resortData();
            }
        } else if (!shouldShow && isShown) {
            isShown = false;
            for (int i = 0; i < images.Length; i++) {
                if (images[i]) { images[i].enabled = false; }
            }
            for (int i = 0; i < texts.Length; i++) {
                if (texts[i]) { texts[i].enabled = false; }
            }
        }
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    void UpdateFast() {
        // Mobile builds never toggle the board here; elsewhere it is visible only while Tab is
        // held.
        if (!GameManager.mobile) {
            if (Input.GetKey(KeyCode.Tab)) {
                show(true);
            } else {
                show(false);
            }
        }
    }
}
