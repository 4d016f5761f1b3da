using DarkTonic.MasterAudio;
using UI.Abstract;
using UnityEngine;

/// <summary>
/// The tournament's own screen, with its leaderboard panel.
/// </summary>
public class TournamentScreen : Screen<TournamentScreen>
{
    [SerializeField]
    private NavigationPanel navPanel;

    public static void Load()
    {
        ScreenManager.Instance.Load("TournamentScene");
    }

    public void OnBackClick()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");
        navPanel.Exit();
        MainScreen.Load();
    }
}
