/// <summary>
/// The tournament panel as the main screen shows it: it takes the player's name and pays out prizes.
/// </summary>
public class TournamentPanelMainScreen : TournamentPanel
{
    /// <summary>
    /// Null outside the main screen.
    /// </summary>
    public static new TournamentPanelMainScreen Instance
    {
        get { return UI.Abstract.Screen<TournamentPanel>.Instance as TournamentPanelMainScreen; }
    }

    public void ReceiveCoinReward(int coins)
    {
        Singleton<UserDataManager>.Instance.Coin += coins;
    }

    public void OnRegisterNameClick()
    {
        RegisterName();
    }

    public void OnCloseEnterNameClick()
    {
        CloseEnterNamePanel();
    }
}
