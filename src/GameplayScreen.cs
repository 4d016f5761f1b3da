using System.Collections;
using UI.Abstract;
using UnityEngine;

/// <summary>
/// The run's screen: the revive offer, the payout at game over, retry and exit, and the pause when
/// the app goes to the background.
/// </summary>
public class GameplayScreen : Screen<GameplayScreen>
{
    public GameplayPanel gameplayPanel;
    [SerializeField]
    private UI.Panel.PayoutPanel payoutPanel;
    [SerializeField]
    private float reviveTime = 5;

    /// <summary>
    /// Set while an ad may show or the run is over, when the app going to the background must not pause.
    /// </summary>
    internal bool isIgnoreAutoPause;
    bool isPaused;

    public static void Load()
    {
        ScreenManager.Instance.Load("GameplayScene");
    }

    public void Retry()
    {
        Time.timeScale = 1;
        UI.BoosterScreen.Load();
    }

    public void Exit()
    {
        Time.timeScale = 1;
        MainScreen.Load();
    }

    public void GameOver(float delay)
    {
        isIgnoreAutoPause = true;
        StartCoroutine(ShowingPayout(delay));
    }

    IEnumerator ShowingPayout(float delay)
    {
        yield return new WaitForSeconds(delay);
        Time.timeScale = 1;
        gameplayPanel.gameObject.SetActive(false);
        payoutPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops time and offers a revive through a rewarded ad; declining, a failed ad or the end of the
    /// countdown ends the run.
    /// </summary>
    public void ShowReviveOption(System.Action onRevive)
    {
        isIgnoreAutoPause = true;
        Time.timeScale = 0;
        RevivePanel.Instance.Show(reviveTime, () =>
        {
            Singleton<IronSourceManager>.Instance.ShowRewardedAds(() =>
            {
                Time.timeScale = 1;
                onRevive();
            }, () => GameOver(0));
        }, () => GameOver(0));
    }

    public void OnDeclineReviveClick()
    {
        RevivePanel.Instance.timeRemaining = 0;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause && !isIgnoreAutoPause && !isPaused)
        {
            isPaused = true;
            Time.timeScale = 0;
        }
        else if (!pause && isPaused)
        {
            ContinuePanel.Instance.Show(() =>
            {
                isPaused = false;
                Time.timeScale = 1;
            });
        }
    }
}
