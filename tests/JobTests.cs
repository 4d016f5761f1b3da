using Xunit;

/// <summary>
/// One test a job of the game, played through the start as the typed commands play it.
/// </summary>
public class JobTests
{
    [Fact]
    public void Start_shows_the_main_screen() => Fresh.Run(() =>
    {
        var play = Play.Start().Do("wait 1");
        Assert.Contains("scene: MainScene", play.Screen);
        foreach (var button in new[] { "PlayButton", "ShopButton", "OptionsButton", "WorldsButton" })
            Assert.Contains("button " + button, play.Screen);
        Assert.True(play.CanTap("PlayButton"));
        Assert.Equal("LOADING TOURNAMENT LEADERBOARD...", play.Text("TournamentOverlayText"));
        Assert.Equal("0", play.Text("CoinText"));
        play.NoErrors();
    });
}
