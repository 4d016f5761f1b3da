/*
 * Checks the tournament flow against server answers scripted through Backend.Tournament, which a
 * test can change partway through to move the tournament into another phase. Tests tap through the
 * tournament screens and check popups, scheduled notifications, registration, retry counts and
 * coins. The last test spreads its steps over three runs that share one data directory.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tournament's rules: what the server's answers show, names, versions, score submission and prizes.
/// </summary>
public class TournamentRulesTests
{
    [Fact]
    public void An_upcoming_tournament_shows_its_countdown_and_schedules_its_start() => Fresh.Run(() =>
    {
        // A tournament starting in 1.5 days, so the countdown reads one day and twelve hours and
        // begins with 1D 1.
        Backend.Tournament(1.5, 3);
        var play = Play.Returning().Do("wait 0.5");
        Assert.StartsWith("SUPER BHEEM WILL BE BACK IN... 1D 1", play.Text("TournamentOverlayText"));
        Assert.StartsWith("Tournament begins!", NotificationTest.Instance.Scheduled[2]);
        // The lower bound allows for the time that passes before the reminder is scheduled.
        Assert.InRange(Backend.ReminderDelay(2), System.TimeSpan.FromDays(1.49), System.TimeSpan.FromDays(1.5));
        Assert.False(play.CanTap("TournamentPlayButton"));
        play.NoErrors();
    });

    [Fact]
    public void A_blank_name_is_refused_and_an_outdated_app_is_offered_its_download_page() => Fresh.Run(() =>
    {
        // The third argument marks the app as out of date, which shows when the tournament is
        // entered again below.
        Backend.Tournament(-1, 2, "1.10");
        var play = Play.Returning().Do("wait 0.5", "tap PopupOkButton", "wait 0.5");
        // A name made only of spaces must be refused and must leave the player unregistered.
        play.Do("tap TournamentPlayButton", "type NameInput    ", "tap SubmitNameButton", "wait 0.1");
        Assert.Equal("PLEASE ENTER VALID NAME", play.Text("PopupMessage"));
        Assert.False(ATNetwork.Instance.IsRegistered);
        play.Do("tap PopupCloseButton", "wait 0.5", "type NameInput Ace", "tap SubmitNameButton", "wait 0.1", "tap PopupCancelButton", "wait 1");
        Assert.Equal("Ace", ATNetwork.Instance.credential.PlayerName);
        play.Do("tap BackButton", "wait 1", "tap TournamentPlayButton", "wait 0.1");
        Assert.Equal("You need to update this game to play further", play.Text("PopupMessage"));
        play.Do("tap PopupOkButton");
        Assert.True(play.Logged("OpenURL: " + Scenes.DownloadPage));
        Assert.Contains("scene: MainScene", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void A_score_the_server_refuses_is_offered_again_until_the_player_gives_up() => Fresh.Run(() =>
    {
        Backend.Tournament(-1, 2);
        var play = Play.Returning().Do("wait 0.5", "tap PopupOkButton", "wait 0.5", "tap TournamentPlayButton", "type NameInput Ace",
            "tap SubmitNameButton", "wait 0.1", "tap PopupOkButton", "wait 1", "tap CompeteButton", "wait 1");
        // Scripting a different server answer at this point makes the server refuse the score
        // submitted when this run ends.
        Backend.Tournament(-2, -1);
        play.Until(() => play.CanTap("NoThanksButton"), 60).Do("tap NoThanksButton").Until(() => play.Text("PopupTitle") == "ERROR!", 2);
        Assert.False(play.CanTap("PayoutCompeteButton"));
        // Each OK resends the score; after one resend the count is 2 and a cancel button appears.
        play.Do("tap PopupOkButton").Until(() => play.Text("PopupTitle") == "ERROR!" && play.CanTap("PopupCancelButton"), 2);
        Assert.Equal(2, AnalyticsData.SubmitScoreAttempt);
        play.Do("tap PopupCancelButton", "wait 0.5");
        // Giving up leads to a screen with the leaderboard and no loading text left over.
        Assert.True(play.CanTap("LeaderboardButton"));
        Assert.Null(play.Text("LoadingText"));
        play.NoErrors();
    });

    [Fact]
    public void The_prize_won_in_an_ended_tournament_is_offered_once_and_paid_in_coins()
    {
        // All three runs get the same directory, so data saved in one run is seen by the next.
        var data = System.IO.Directory.CreateTempSubdirectory("game-test-").FullName;
        Fresh.Run(() =>
        {
            Backend.Tournament(-1, 2);
            var play = Play.Returning().Do("wait 0.5");
            // Registers and submits a score of 50 through the helper, then moves the server past
            // the tournament's end.
            ATSampleFlowHelper.AssignPlayerName("Ace", name => { });
            ATSampleFlowHelper.JoinLiveTournament(match => ATSampleFlowHelper.SubmitScore(50, () => { }, () => { }));
            play.Do("wait 0.2");
            Backend.Tournament(-3, -1);
        }, data);
        Fresh.Run(() =>
        {
            var play = Play.Returning(10).Do("wait 0.5");
            Assert.Equal("YOU HAVE WON / 500 Coins", play.Text("PopupMessage").Replace("\n", " / "));
            play.Do("tap PopupOkButton", "wait 0.5");
            // The 500-coin prize plus the starting 10 gives 510.
            Assert.Equal(510, play.Coins);
        }, data);
        Fresh.Run(() =>
        {
            var play = Play.Returning(10).Do("wait 0.5");
            Assert.Null(play.Text("PopupMessage"));
            // Starting again at 10, the absent popup and unchanged balance show the prize is not
            // paid twice.
            Assert.Equal(10, play.Coins);
        }, data);
    }
}
