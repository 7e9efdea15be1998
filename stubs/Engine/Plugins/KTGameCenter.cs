// Stand-in for the KTGameCenter plugin (Game Center sign-in, headless): one shared instance that keeps what it is given and signs in to nothing.
using System.Collections.Generic;

public class KTGameCenter
{
	public struct Achievement { public float percent; public string id; public bool showBanner; }
	public struct Score { public int score; public string leaderboardId; }

	static KTGameCenter shared;

	public static KTGameCenter SharedCenter() { return shared ?? (shared = new KTGameCenter()); }

	KTGameCenter() { }

	public int authenticateCalls { get; private set; }
	public int leaderboardsShown { get; private set; }
	public string lastLeaderboardId { get; private set; }
	public readonly List<Achievement> achievements = new List<Achievement>();
	public readonly List<Score> scores = new List<Score>();

	public void Authenticate() { authenticateCalls++; }

	public void ShowLeaderboard(string leaderboardId)
	{
		leaderboardsShown++;
		lastLeaderboardId = leaderboardId;
	}

	public void SubmitAchievement(float percent, string id, bool showBanner)
	{
		achievements.Add(new Achievement { percent = percent, id = id, showBanner = showBanner });
	}

	public void SubmitScore(int score, string leaderboardId)
	{
		scores.Add(new Score { score = score, leaderboardId = leaderboardId });
	}

	internal static void ResetAll() { shared = null; }
}
