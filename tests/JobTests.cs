using System.Linq;
using UnityEngine;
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
            Assert.True(play.CanTap(button), button);
        Assert.Equal("0", play.Text("CoinText"));
        Assert.Equal("LOADING TOURNAMENT LEADERBOARD...", play.Text("TournamentOverlayText"));
        play.NoErrors();
    });

    [Fact]
    public void First_time_tutorial_runs_through_its_gated_steps() => Fresh.Run(() =>
    {
        var play = Play.Start().Do("tap PlayButton", "wait 1");
        Assert.NotNull(play.Text("TutorialStep0"));
        Assert.False(play.CanTap("PlayButton"));
        Assert.False(play.CanTap("MoreCoinsBooster"));
        play.Do("tap FullPowerBooster");
        Assert.Equal(200, play.Coins);
        play.Do("tap PlayButton").Until(() => play.Text("TutorialStep0") != null);
        for (int step = 0; step < 4; step++) play.Do("tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep4") != null).Do("tap RightPunchButton");
        play.Until(() => play.Text("TutorialStep5") != null).Do("tap NextTutorialButton", "tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep7") != null).Do("tap LeftPunchButton");
        play.Until(() => play.Text("TutorialStep8") != null).Do("tap NextTutorialButton", "tap NextTutorialButton", "tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep11") != null).Do("tap SkyDragonButton");
        play.Until(() => play.Text("TutorialStep12") != null).Do("tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep13") != null).Until(() => play.Text("TutorialStep14") != null);
        Assert.Equal(2, play.Hero.PlayerHealth);
        play.Do("tap NextTutorialButton", "tap LeftPunchButton").Until(() => play.Text("TutorialStep16") != null);
        Assert.False(TutorialManager.IsTutorialDone);
        play.Do("tap NextTutorialButton");
        Assert.True(TutorialManager.IsTutorialDone);
        play.Until(() => play.Text("ScoreText") == "50", 2);

        play.Until(() => EnemyManager.Instance.Enemies.Count > 0, 10);
        play.Until(() => play.Text("PayoutScore") != null, 60);
        Assert.False(play.CanTap("PayoutPlayButton"));
        Assert.False(play.CanTap("PayoutMainMenuButton"));
        play.Do("wait 7.5");
        Assert.Contains("scene: MainScene", play.Screen);
    });
}
