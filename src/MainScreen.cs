/*
 * Home screen, loaded by scene name. Play and shop buttons play a click sound and exit both panels
 * before loading the next screen; credits open in place.
 */
using DarkTonic.MasterAudio;
using UI.Abstract;
using UnityEngine;

/// <summary>
/// The home screen. Opening it ends tournament mode.
/// </summary>
public class MainScreen : Screen<MainScreen>
{
    [SerializeField]
    private HomePanel homePanel;
    [SerializeField]
    private NavigationPanel navPanel;
    [SerializeField]
    private GameObject creditsPanel;

    public static void Load()
    {
        ScreenManager.Instance.Load("MainScene");
    }

    private void Awake()
    {
        // Set in Awake, so tournament mode is cleared as soon as the home scene loads, before any
        // button can be pressed.
        TournamentManager.IsTournamentMode = false;
    }

    public void OnPlayClick()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");
        Leave();
        UI.BoosterScreen.Load();
    }

    public void OnShopClick()
    {
        MasterAudio.PlaySoundAndForget("ui_buttonclick");
        Leave();
        UI.ShopScreen.Load(string.Empty);
    }

    public void OnCreditsScreenClick()
    {
        // Credits open on top without leaving the screen, so neither Leave nor the click sound is
        // used here.
        creditsPanel.SetActive(true);
    }

    void Leave()
    {
        homePanel.Exit();
        navPanel.Exit();
    }
}
