using SmokeTest;
using UnityEngine;

/// <summary>
/// Reports achievements at the end of a run: a run with a kill unlocks one, and the incremental one
/// follows the lifetime kills up to 100.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
    private void Awake()
    {
        Immortalize();
    }

    public void EvaluateEndGame()
    {
        var user = Singleton<UserDataManager>.Instance;
        if (user.gameResult.kills > 0)
        {
            Social.ReportProgress(GPGSIds.achievement_achievementtounlock, 100, success => { });
        }
        Social.ReportProgress(GPGSIds.achievement_achievementtoincrement, Mathf.Min(100, user.overallResult.kills), success => { });
    }
}
