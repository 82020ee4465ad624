/*
 * Sends kill, score, survive-time and combo values, each to its own leaderboard ID, through
 * Unity's Social API, and opens the platform's leaderboard screen.
 */
using UnityEngine;

// The game's leaderboards on Game Center or Google Play.
public class SocialPlatformsManager : MonoBehaviour
{
    public static SocialPlatformsManager instance;

    /// <summary>
    /// These initializers are only defaults; values set in the Inspector replace them.
    /// </summary>
    public string killCountLeaderboardId = "facepunch_kills";
    public string highscoreLeaderboardId = "facepunch_highscore";
    public string surviveTimeLeaderboardId = "facepunch_survive_time";
    public string maxComboLeaderboardId = "facepunch_max_combo";

    void Awake()
    {
        instance = this;
    }

    public void SendKillCount(int killCount)
    {
        ReportScore(killCount, killCountLeaderboardId);
    }

    public void SendHighscore(int score)
    {
        ReportScore(score, highscoreLeaderboardId);
    }

    public void SendBestSurviveTime(int surviveTime)
    {
        ReportScore(surviveTime, surviveTimeLeaderboardId);
    }

    public void SendMaxCombo(int maxCombo)
    {
        ReportScore(maxCombo, maxComboLeaderboardId);
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    void ReportScore(long score, string leaderboardId)
    {
        // Reporting finishes later through the callback; a failure is only logged and not retried,
        // and a success is silent.
        Social.ReportScore(score, leaderboardId, success =>
        {
            if (!success)
                Debug.Log("Score not reported to " + leaderboardId);
        });
    }
}
