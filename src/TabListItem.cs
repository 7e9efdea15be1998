/*
 * Manages one scoreboard row per player. Setters write ping, name, kills, deaths and rank text.
 * Colour setters grey out dead players and highlight the local player's rank badge. UpdateIsOnTeam
 * moves the row into the left column for its own team or the right column, using the round-over
 * screen when it exists and TabList otherwise, and then asks TabList to re-sort.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabListItem : MonoBehaviour 
{
	public Text pingText;
    public Text mUsernameText;
	public Text mKillsText;
    public Text mDeathsText;
	public Image rankOnScoreboardImage;
	public Text rankOnScoreboardText;
	public Text rankNumberText;

    public int kills;
    public int deaths;

	public bool onPlayerTeam;

    /// <summary>
    /// Stored so that removing the local highlight can restore the matching rank text colour.
    /// </summary>
    private bool _isLiving;

	private bool _isLocalPlayer;
	public bool isLocalPlayer
	{
		get
		{
			return _isLocalPlayer;
		}
		set
		{
			// Colours change only on a real transition. Assigning the same value only stores it
			// again.
			if (_isLocalPlayer != value) {
				if (value) {
					// The local player gets an orange badge with black rank text.
					rankOnScoreboardImage.color = new Color(255/255f, 154/255f, 58/255f, 1f);
					rankOnScoreboardText.color = Color.black;
				}
				else {
					// A badge without the highlight is black at about 20% alpha.
					rankOnScoreboardImage.color = new Color(0/255f, 0/255f, 0/255f, 50/255f);
					if (_isLiving)
						rankOnScoreboardText.color = new Color(255/255f, 255/255f, 255/255f, 255/255f);
					else
						rankOnScoreboardText.color = new Color(163/255f, 163/255f, 163/255f, 255/255f);	
				}
			}
			_isLocalPlayer = value;
		}
	}

	public PlayerScript player;

	public void UpdateRank(int rank) {
		rankNumberText.text = rank.ToString ();
	}

    public void UpdateLivingStatus(bool isLiving)
    {
        if (isLiving)
        {
            pingText.color = new Color(180 / 255f, 180 / 255f, 180 / 255f, 255 / 255f);
            mKillsText.color = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);
            mUsernameText.color = Color.white;
            mDeathsText.color = Color.white;
			// The local player's rank text stays black on its orange badge whether alive or dead.
			if (!_isLocalPlayer)
            	rankOnScoreboardText.color = Color.white;
        }
        else
        {
            pingText.color = new Color(100 / 255f, 100 / 255f, 100 / 255f, 255 / 255f);
			if (!_isLocalPlayer)
            	rankOnScoreboardText.color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 255 / 255f);
            mUsernameText.color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 255 / 255f);
            mKillsText.color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 255 / 255f);
            mDeathsText.color = new Color(163 / 255f, 163 / 255f, 163 / 255f, 255 / 255f);
        }
        _isLiving = isLiving;
    }

	public void SetRankOnScoreboard(int rank) {
		this.rankOnScoreboardText.text = rank.ToString();
	}

	void Awake() {
        kills = 0;
        deaths = 0;
		onPlayerTeam = false;
	}

	public void UpdateIsOnTeam(bool onTeam) {
		// Reparenting and re-sorting happen only when membership changes. Because onPlayerTeam
		// starts false, a first call with false leaves the row where it is.
		if (onPlayerTeam != onTeam) {
			if (RoundOverStats.singleton) {
				if (onTeam) {
					this.transform.SetParent(RoundOverStats.singleton.leftSideContent);
				}
				else {
					this.transform.SetParent(RoundOverStats.singleton.rightSideContent);
				}
			}
			else
			{
				if (onTeam)
				{
					this.transform.SetParent(TabList.Instance.leftSideContent);
				}
				else
				{
					this.transform.SetParent(TabList.Instance.rightSideContent);
				}
			}

			TabList.Instance.resortData();
		}
		onPlayerTeam = onTeam;
	}

	void Start()
	{
        // Forces a local scale of one on the row's RectTransform.
        this.transform.GetComponent<RectTransform>().localScale = Vector3.one;
	}

	public void UpdatePing(int ping)
	{
		pingText.text = ping.ToString();
	}

	public void updateUsername(string name)
	{
		mUsernameText.text = name;
	}

	public void updateNumberOfKills(int k)
	{
		// Stores the numeric count as well as the label.
		this.kills = k;
		mKillsText.text = k.ToString();
	}

	public void updateNumberOfDeaths(int d)
	{
		this.deaths = d;
		mDeathsText.text = d.ToString();
	}

}
