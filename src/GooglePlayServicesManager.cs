using SmokeTest;
using UnityEngine;

/// <summary>
/// Sends scores to the games service's leaderboard.
/// </summary>
public class GooglePlayServicesManager : Singleton<GooglePlayServicesManager>
{
    private void Awake()
    {
        Immortalize();
    }

    public void SubmitLeaderboardScore(int score)
    {
        Social.ReportScore(score, GPGSIds.leaderboard_leaders_in_smoketesting, success => { });
    }
}
