/*
 * Drives the game through whole player journeys. Each test runs inside Fresh.Run, so it starts
 * from newly loaded assemblies and, unless a data folder is passed, an empty save. A test builds a
 * Play from Play.Start or Play.Returning, feeds it typed commands such as "tap", "wait", "slide"
 * or "gui" through Do, and waits on game state with Until, which fails after a bound in game
 * seconds. Assertions read the screen dump, UI texts, PlayerPrefs coins and game singletons, and
 * most tests end with NoErrors, so any engine exception during the journey fails them. The two
 * tests that pass one data folder to two runs check what survives a restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, played through the start as the typed commands play it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A fresh start with no save, and with no Backend file written in this test. After one second
    /// the main scene must offer all four entry buttons, show a zero balance, and leave the
    /// tournament overlay on its loading text.
    /// </summary>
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

    /// <summary>
    /// With no tutorial flags saved, tapping Play leads into the gated tutorial. Only the booster
    /// the tutorial points at can be tapped, and picking FullPowerBooster leaves the balance at
    /// 200. Each Until waits for the next TutorialStepN text before its button is tapped, because
    /// Do fails on any command that answers, such as a tap on a button that is not there yet.
    /// </summary>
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
        // Retrying from the options mid-tutorial must lead back through the booster screen into
        // step 0 again, so the tutorial starts over rather than ending.
        play.Do("tap RightPunchButton", "wait 0.6", "tap OptionsButton", "tap RetryButton", "wait 1", "tap FullPowerBooster", "tap PlayButton");
        play.Until(() => play.Text("TutorialStep0") != null);
        for (int step = 0; step < 4; step++) play.Do("tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep4") != null).Do("tap RightPunchButton");
        play.Until(() => play.Text("TutorialStep5") != null).Do("tap NextTutorialButton", "tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep7") != null).Do("tap LeftPunchButton");
        play.Until(() => play.Text("TutorialStep8") != null).Do("tap NextTutorialButton", "tap NextTutorialButton", "tap NextTutorialButton");
        play.Until(() => play.Text("TutorialStep11") != null).Do("tap SkyDragonButton");
        play.Until(() => play.Text("TutorialStep12") != null).Do("tap NextTutorialButton");
        // Step 13 hands over to step 14 without a tap. By then the hero is expected to have taken
        // one hit, from 3 health down to 2.
        play.Until(() => play.Text("TutorialStep13") != null).Until(() => play.Text("TutorialStep14") != null);
        Assert.Equal(2, play.Hero.PlayerHealth);
        play.Do("tap NextTutorialButton", "tap LeftPunchButton").Until(() => play.Text("TutorialStep16") != null);
        // IsTutorialDone is set only by the last Next tap, not by reaching step 16.
        Assert.False(TutorialManager.IsTutorialDone);
        play.Do("tap NextTutorialButton");
        Assert.True(TutorialManager.IsTutorialDone);
        // The tutorial run shows a score of 50 within two seconds, then the run carries on as
        // normal: enemies spawn and the payout appears within a minute.
        play.Until(() => play.Text("ScoreText") == "50", 2);

        play.Until(() => EnemyManager.Instance.Enemies.Count > 0, 10);
        play.Until(() => play.Text("PayoutScore") != null, 60);
        // After the tutorial run the payout hides its play and main-menu buttons, and after 7.5
        // seconds the game returns to the main scene by itself.
        Assert.False(play.CanTap("PayoutPlayButton"));
        Assert.False(play.CanTap("PayoutMainMenuButton"));
        play.Do("wait 7.5");
        Assert.Contains("scene: MainScene", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void Friend_boosters_are_bought_sold_refunded_and_work_in_the_run() => Fresh.Run(() =>
    {
        var boosters = new[] { "MoreCoinsBooster", "MorePowerBooster", "ShieldBooster", "FullPowerBooster", "MoreHealthBooster" };
        // Returning(400) saves 400 coins, yet the booster screen is expected to show 600, 200 more
        // than the save.
        var play = Play.Returning(400).Do("tap PlayButton", "wait 1");
        Assert.Equal(600, play.Coins);
        // A tap charges a booster and a second tap refunds it: MoreCoinsBooster takes the balance
        // from 600 to 550 and back to 600.
        play.Do("tap MoreCoinsBooster");
        Assert.Equal(550, play.Coins);
        play.Do("tap MoreCoinsBooster");
        Assert.Equal(600, play.Coins);
        // All five boosters cost 310 in all, taking 600 down to 290. Back refunds every charge,
        // and reopening the booster screen charges the same 310 again, so the choice is kept.
        foreach (var booster in boosters) play.Do("tap " + booster);
        Assert.Equal(290, play.Coins);
        play.Do("tap BackButton", "wait 1");
        Assert.Equal(600, play.Coins);
        Assert.Contains("scene: MainScene", play.Screen);

        play.Do("tap PlayButton", "wait 1");
        Assert.Equal(290, play.Coins);
        // In the run each chosen booster shows in GameManager: double coin chance, two power per
        // hit, the shield, a full sky dragon gauge and five max health. The full gauge is why the
        // dragon button turns tappable within a second.
        play.Do("tap PlayButton", "wait 1").Until(() => play.Hero.IsIntroDone);
        var game = GameManager.Instance;
        Assert.Equal(2f, game.CoinChanceMultiplier);
        Assert.Equal(2, game.SkyDragonPowerGainPerHit);
        Assert.True(game.HasShield);
        Assert.Equal(SkyDragonPowerManager.Instance.SkyDragonPowerMaxAmount, SkyDragonPowerManager.Instance.SkyDragonPowerAmount);
        Assert.Equal(5, game.PlayerMaxHealth);
        play.Until(() => play.CanTap("SkyDragonButton"), 1);
        play.NoErrors();
    });

    /// <summary>
    /// With no boosters, the test waits up to 15 s for enemies on both sides of x = 0, then punches
    /// one in right range for score 10 and combo 1. An unanswered enemy later hits the hero, and
    /// that hit is expected to reset the combo to 0.
    /// </summary>
    [Fact]
    public void A_run_brings_enemies_from_both_sides_to_punch_and_be_hit_by() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun();
        play.Until(() => play.Enemies.Any(e => e.transform.position.x < 0) && play.Enemies.Any(e => e.transform.position.x > 0), 15);
        var control = play.Hero.PlayerControl;
        play.Until(() => control.RightRangeProperties.EnemyTargetTransform != null, 15).Do("tap RightPunchButton");
        play.Until(() => play.Text("ScoreText") == "10", 2);
        Assert.Equal(1, GameManager.Instance.ComboCounter);
        play.Until(() => play.Hero.PlayerHealth < 3, 20);
        Assert.Equal(0, GameManager.Instance.ComboCounter);
        play.NoErrors();
    });

    /// <summary>
    /// With no boosters, four kills leave the sky dragon button untappable and the fifth makes it
    /// tappable.
    /// </summary>
    [Fact]
    public void Kills_fill_the_sky_dragon_gauge_and_the_dragon_clears_the_enemies_near_the_hero() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun();
        for (int kill = 0; kill < 4; kill++) play.Kill();
        Assert.False(play.CanTap("SkyDragonButton"));
        play.Kill();
        Assert.True(play.CanTap("SkyDragonButton"));

        // The enemies within 5 units of the hero are captured before the tap, because only they
        // must be dead within one second; enemies farther out are not checked.
        play.Until(() => play.Enemies.Any(e => Mathf.Abs(e.transform.position.x - play.Hero.transform.position.x) < 5), 20);
        var near = play.Enemies.Where(e => Mathf.Abs(e.transform.position.x - play.Hero.transform.position.x) < 5).ToList();
        play.Do("tap SkyDragonButton");
        Assert.True(play.Hero.IsJumpedOut);
        play.Until(() => near.All(e => e.IsDead), 1);
        // After jumping out, the hero must land within 4 s and leave the landed state within 2. It
        // then stands in the idle animation with the gauge spent.
        play.Until(() => play.Hero.PlayerControl.HasLanded, 4).Until(() => !play.Hero.PlayerControl.HasLanded, 2);
        Assert.True(play.Hero.CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle"));
        Assert.False(play.CanTap("SkyDragonButton"));
        play.NoErrors();
    });

    [Fact]
    public void Death_offers_one_revive_through_an_ad_then_ends_the_run() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun();
        // At zero health time slows below 1 instead of the run ending. A punch tap then brings up
        // the revive button within 5 s.
        play.Until(() => play.Hero.PlayerHealth == 0, 60);
        Assert.True(Time.timeScale < 1);
        play.Do("tap RightPunchButton").Until(() => play.CanTap("ReviveButton"), 5);
        // After 1.5 more seconds the label's countdown reads 4 seconds.
        play.Do("wait 1.5");
        Assert.Equal("Revive ( 4 secs)", play.Text("ReviveButtonLabel"));
        // Reviving shows a rewarded IronSource ad, as the host log records, restores one health
        // and clears the Death animator flag. Time returns to 1 within 2 s.
        play.Do("tap ReviveButton");
        Assert.True(play.Logged("IronSource: rewarded video shown"));
        Assert.Equal(1, play.Hero.PlayerHealth);
        Assert.False(play.Hero.CharacterAnimator.GetBool("Death"));
        play.Until(() => Time.timeScale == 1, 2).Kill();

        // The second death leads to the payout within 10 s with no revive button, so only one
        // revive is offered per run.
        play.Until(() => play.Hero.PlayerHealth == 0, 60).Until(() => play.Text("PayoutScore") != null, 10);
        Assert.False(play.CanTap("ReviveButton"));
        play.NoErrors();
    });

    [Fact]
    public void Going_to_the_background_pauses_the_run_and_options_retry_or_exit_it() => Fresh.Run(() =>
    {
        // From a 0-coin save, choosing FullPowerBooster leaves the balance at 120.
        var play = Play.Returning().Do("tap PlayButton", "wait 1", "tap FullPowerBooster", "tap PlayButton", "wait 1");
        play.Until(() => play.Hero.IsIntroDone);
        Assert.Equal(120, play.Coins);
        // "pause" sends the app to the background, and an enemy's x must stay put over a second of
        // frames.
        play.Until(() => play.Enemies.Any(), 10).Do("pause");
        var enemy = play.Enemies.First();
        float x = enemy.transform.position.x;
        play.Do("wait 1");
        Assert.Equal(x, enemy.transform.position.x);
        // "resume" starts a countdown that shows 3 and then 2 while enemies stay frozen. Only
        // after it clears do they move again.
        play.Do("resume", "wait 0.5");
        Assert.Equal("3", play.Text("CountdownText"));
        play.Do("wait 1");
        Assert.Equal("2", play.Text("CountdownText"));
        Assert.Equal(x, enemy.transform.position.x);
        play.Do("wait 2");
        Assert.Null(play.Text("CountdownText"));
        Assert.NotEqual(x, enemy.transform.position.x);

        // Retry from the options returns to the booster screen and charges the chosen booster
        // again, 120 down to 40. The new run starts with no enemies, and Exit leads to the main
        // scene.
        play.Do("tap OptionsButton", "tap RetryButton", "wait 1");
        Assert.Contains("scene: BoosterScene", play.Screen);
        Assert.Equal(40, play.Coins);
        play.Do("tap PlayButton", "wait 1");
        Assert.Contains("scene: GameplayScene", play.Screen);
        Assert.Empty(play.Enemies);
        play.Do("tap OptionsButton", "tap ExitButton", "wait 1");
        Assert.Contains("scene: MainScene", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void The_payout_shows_the_run_credits_its_coins_and_doubles_them_through_an_ad() => Fresh.Run(() =>
    {
        // Kills go on until the run has earned at least one coin, so the coin checks below compare
        // against a nonzero amount. Score, coins and balance are read before the payout credits
        // anything.
        var play = Play.Returning(100).IntoRun();
        var result = UserDataManager.Instance.gameResult;
        while (result.coin.amount == 0) play.Kill();
        int score = result.score.amount, coins = result.coin.amount, balance = play.Coins;
        // Declining the revive with NoThanks opens the payout. On this first run the best score
        // equals the run's score, both on screen and in PlayerPrefs, and the run's coins are
        // already credited.
        play.Until(() => play.CanTap("NoThanksButton"), 60).Do("tap NoThanksButton").Until(() => play.Text("PayoutScore") != null, 2).Do("wait 0.1");
        Assert.Equal(score.ToString(), play.Text("PayoutScore"));
        Assert.Equal(score.ToString(), play.Text("PayoutBest"));
        Assert.Equal(score, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(result.maxCombo.ToString(), play.Text("PayoutMaxCombo"));
        Assert.Equal(coins.ToString(), play.Text("PayoutCoins"));
        Assert.Equal(balance + coins, play.Coins);
        // After 8 s the total-coins label has caught up with the balance. The score has gone to
        // Social as its only entry, and some achievement progress is reported.
        play.Do("wait 8");
        Assert.Equal(play.Coins.ToString(), play.Text("PayoutTotalCoins"));
        Assert.Equal(score, Social.Scores.Values.Single());
        Assert.NotEmpty(Social.Progress);

        // Doubling through the ad adds the run's coins a second time and hides its button, so it
        // can be used only once.
        play.Do("tap DoubleCoinsButton", "tap PopupOkButton", "wait 0.5");
        Assert.Equal(balance + 2 * coins, play.Coins);
        Assert.False(play.CanTap("DoubleCoinsButton"));
        foreach (var button in new[] { "PayoutShopButton", "PayoutMainMenuButton" }) Assert.True(play.CanTap(button), button);
        play.Do("tap PayoutPlayButton", "wait 1");
        Assert.Contains("scene: BoosterScene", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void The_shop_sells_for_coins_and_sends_cash_items_to_the_store() => Fresh.Run(() =>
    {
        // From 520 coins, Health Recovery 2 stays locked until tier 1 is bought. Tier 1 costs 100,
        // taking 520 down to 420, and its entry then reads UNLOCKED.
        var play = Play.Returning(520).Do("tap ShopButton", "wait 1", "tap Upgrades");
        Assert.False(play.CanTap("Health Recovery 2"));
        play.Do("tap Health Recovery 1", "tap PopupOkButton", "tap PopupOkButton", "wait 0.5");
        Assert.Equal(420, play.Coins);
        Assert.True(play.CanTap("Health Recovery 2"));
        Assert.Contains("EntryTitle \"Health Recovery 1\", EntryCostText \"UNLOCKED\"", play.Screen);

        // Both costumes together cost 300, taking 420 down to 120. The last one bought is
        // equipped, and the earlier one offers EQUIP.
        play.Do("tap BackButton", "tap Costumes", "tap Dark Costume", "tap PopupOkButton", "tap PopupOkButton", "wait 0.5");
        play.Do("tap Honey Costume", "tap PopupOkButton", "tap PopupOkButton", "wait 0.5");
        Assert.Equal(120, play.Coins);
        Assert.Contains("EntryTitle \"Dark Costume\", EntryCostText \"EQUIP\"", play.Screen);
        Assert.Contains("EntryTitle \"Honey Costume\", EntryCostText \"EQUIPPED\"", play.Screen);
        Assert.Equal("Honey", UserDataManager.Instance.costumeEquip.equippedItemCode);

        // The Coin Chest raises the balance from 120 to 150. That is still too little for Health
        // Recovery 2, which answers NOT ENOUGH COINS and sends the player to the COINS page.
        play.Do("tap BackButton", "tap Coins", "tap Coin Chest", "tap PopupOkButton", "tap PopupOkButton", "wait 0.5");
        Assert.Equal(150, play.Coins);
        play.Do("tap BackButton", "tap Upgrades", "tap Health Recovery 2", "tap PopupOkButton");
        Assert.Equal("NOT ENOUGH COINS", play.Text("PopupTitle"));
        play.Do("tap PopupOkButton", "wait 0.5");
        Assert.Equal("COINS", play.Text("ShopTitle"));
        // Bag of Coins goes through the store, the purchase fails, and the balance stays at 150.
        play.Do("tap Bag of Coins", "tap PopupOkButton");
        Assert.Equal("FAILED TO BUY: ", play.Text("PopupTitle"));
        Assert.Equal(150, play.Coins);
        play.Do("tap PopupOkButton", "wait 0.5", "tap BackButton", "tap BackButton", "wait 1");
        Assert.Contains("scene: MainScene", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void Worlds_are_unlocked_for_coins_selected_played_and_kept_and_a_world_score_earns_its_key()
    {
        // One data folder is shared by both Fresh.Run calls, so the second start reads what the
        // first saved.
        var data = System.IO.Directory.CreateTempSubdirectory("game-test-").FullName;
        Fresh.Run(() =>
        {
            // With 200 coins, Sky Islands is active, Frozen Peaks costs 300, Lava Caves waits for
            // its key, and Cloud Castle shows no text at all.
            var play = Play.Returning(200).Do("tap WorldsButton", "wait 0.5");
            Assert.Contains("button World_skyislands: WorldTitle \"SKY ISLANDS\", WorldCostText \"ACTIVE\"", play.Screen);
            Assert.Contains("button World_frozenpeaks: WorldTitle \"FROZEN PEAKS\", WorldCostText \"300\"", play.Screen);
            Assert.Contains("button World_lavacaves: WorldTitle \"FIND THE LAVA KEY\"\n", play.Screen);
            Assert.Contains("button World_cloudcastle\n", play.Screen);

            play.Do("tap CloseWorldsButton").IntoRun();
            Assert.Equal("Sky Islands 1", LevelManager.Instance.CurrentLevelName);
            // Setting the score straight to ScoreNeededToGetKey earns the lava key. Leaving the
            // run through Exit keeps the key, and Lava Caves then shows its 500 price.
            GameManager.Instance.ScoreCounter = WorldManager.Instance.ScoreNeededToGetKey;
            play.Do("tap OptionsButton", "tap ExitButton", "wait 1", "tap WorldsButton", "wait 0.5");
            Assert.Contains("button World_lavacaves: WorldTitle \"LAVA CAVES\", WorldCostText \"500\"", play.Screen);

            // Unlocking Frozen Peaks leaves 100 coins and reveals Cloud Castle at 600, which is
            // then refused. Tapping Frozen Peaks again makes it active and shows its description.
            play.Do("tap World_frozenpeaks", "tap PopupOkButton", "wait 0.5");
            Assert.Equal(100, play.Coins);
            Assert.Contains("button World_cloudcastle: WorldTitle \"CLOUD CASTLE\", WorldCostText \"600\"", play.Screen);
            play.Do("tap World_cloudcastle", "tap PopupOkButton");
            Assert.Equal("NOT ENOUGH COINS", play.Text("PopupTitle"));
            play.Do("tap PopupCloseButton", "wait 0.5", "tap World_frozenpeaks");
            Assert.Contains("button World_frozenpeaks: WorldTitle \"FROZEN PEAKS\", WorldCostText \"ACTIVE\"", play.Screen);
            Assert.Equal("Icy peaks with faster enemies.", play.Text("WorldDescription"));
            play.NoErrors();
        }, data);
        // The second start runs without Returning, yet it keeps the unlocked worlds, the key and
        // the selection, so the run opens on Frozen Peaks 1.
        Fresh.Run(() =>
        {
            var play = Play.Start().Do("tap WorldsButton", "wait 0.5");
            Assert.Contains("button World_frozenpeaks: WorldTitle \"FROZEN PEAKS\", WorldCostText \"ACTIVE\"", play.Screen);
            Assert.Contains("button World_cloudcastle: WorldTitle \"CLOUD CASTLE\", WorldCostText \"600\"", play.Screen);
            Assert.Contains("button World_lavacaves: WorldTitle \"LAVA CAVES\", WorldCostText \"500\"", play.Screen);
            play.Do("tap CloseWorldsButton").IntoRun();
            Assert.Equal("Frozen Peaks 1", LevelManager.Instance.CurrentLevelName);
            play.NoErrors();
        }, data);
    }

    [Fact]
    public void Options_keep_the_volumes_across_starts_show_credits_and_close_on_escape()
    {
        // The shared folder carries the slider values into the second start.
        var data = System.IO.Directory.CreateTempSubdirectory("game-test-").FullName;
        Fresh.Run(() =>
        {
            var play = Play.Start().Do("tap OptionsButton", "wait 0.5");
            Assert.Contains("slider MusicSlider: 1", play.Screen);
            // Escape closes the options panel, so its close button is gone.
            play.Do("slide MusicSlider 0.3", "slide SoundSlider 0.6", "key escape", "wait 0.5");
            Assert.False(play.CanTap("CloseOptionsButton"));
            play.Do("tap OptionsButton", "tap CreditsButton", "wait 0.5");
            Assert.NotNull(play.Text("CreditsText"));
        }, data);
        Fresh.Run(() =>
        {
            // Reopened after a restart, both sliders show the values set before: 0.3 and 0.6.
            var play = Play.Start().Do("tap OptionsButton");
            Assert.Contains("slider MusicSlider: 0.3", play.Screen);
            Assert.Contains("slider SoundSlider: 0.6", play.Screen);
        }, data);
    }

    [Fact]
    public void The_free_coin_button_grants_coins_through_a_rewarded_ad() => Fresh.Run(() =>
    {
        // On a fresh save, the rewarded ad behind the free coin button grants 50 coins, shown in
        // both the popup and the coin text.
        var play = Play.Start().Do("tap FreeCoinButton");
        Assert.True(play.Logged("IronSource: rewarded video shown"));
        Assert.Equal(50, play.Coins);
        Assert.Equal("You received 50 coins!", play.Text("PopupMessage"));
        Assert.Contains("CoinText \"50\"", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void The_ads_test_screen_inits_validates_and_shows_ads_then_exits_to_the_main_scene() => Fresh.Run(() =>
    {
        // Showing a rewarded ad before INIT logs neither an init nor a shown ad. After init,
        // validate, both shows and the AppNext load, every IronSource event is logged and the INIT
        // button is gone; EXIT leads to the main scene.
        var play = Play.Start(Scenes.AdsTest).Do("gui SHOW IRONSOURCE REWARDED", "wait 0.2");
        Assert.False(play.Logged("IronSource: init"));
        Assert.False(play.Logged("IronSource: rewarded video shown"));
        play.Do("gui INIT IRONSOURCE", "gui VALIDATE IRONSOURCE", "gui SHOW IRONSOURCE REWARDED", "gui SHOW IRONSOURCE INTERSTITIAL", "gui LOAD APPNEXT", "wait 0.2");
        Assert.True(play.Logged("IronSource: integration valid"));
        Assert.True(play.Logged("IronSource: rewarded video shown"));
        Assert.True(play.Logged("IronSource: interstitial shown"));
        Assert.Contains("gui rewardedVideoAvailability True", play.Screen);
        Assert.Contains("APPNEXT SHOW / APPNEXT ADLOADED / APPNEXT LOAD REQUEST", play.Screen);
        Assert.DoesNotContain("[INIT IRONSOURCE]", play.Screen);
        play.Do("gui EXIT", "wait 0.5");
        Assert.Contains("scene: MainScene", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void A_live_tournament_is_entered_played_scored_and_ranked() => Fresh.Run(() =>
    {
        // Backend writes a tournament that started a day ago and ends in two days, so it is live
        // when the game starts.
        Backend.Tournament(-1, 2);
        var play = Play.Returning().Do("wait 0.5");
        // The WELCOME popup comes first. The prize list then shows 1500 for 1st, where the bundle
        // holds the 1,000 and 500 prizes, and 500 for 2nd to 5th.
        Assert.Equal("WELCOME!", play.Text("PopupTitle"));
        play.Do("tap PopupOkButton", "wait 0.5");
        Assert.Contains("text PrizeRank: 1st\ntext PrizeText: 1500", play.Screen);
        Assert.Contains("text PrizeRank: 2nd - 5th", play.Screen);
        Assert.Contains("text PrizeText: 500", play.Screen);
        // Entering asks for a name. After that the normal PlayButton is gone, and CompeteButton
        // starts a run in the tournament's own level.
        play.Do("tap TournamentPlayButton", "type NameInput Ace", "tap SubmitNameButton", "wait 0.1", "tap PopupOkButton", "wait 1");
        Assert.False(play.CanTap("PlayButton"));
        play.Do("tap CompeteButton", "wait 1").Until(() => play.Hero.IsIntroDone);
        Assert.Equal("Tournament Arena 1", LevelManager.Instance.CurrentLevelName);

        // One kill and a declined revive end the run with 10 points. The payout then shows a
        // leaderboard button in place of the main-menu button.
        play.Kill().Until(() => play.CanTap("NoThanksButton"), 60).Do("tap NoThanksButton").Until(() => play.CanTap("LeaderboardButton"), 2);
        Assert.False(play.CanTap("PayoutMainMenuButton"));
        play.Do("tap LeaderboardButton", "wait 1");
        Assert.Contains("scene: TournamentScene", play.Screen);
        Assert.Equal("WEEKLY CUP", play.Text("TournamentTitle"));
        // Rows are found by name prefix and read through their non-prize texts. The player's 10
        // ranks between Asha's 120 and Ravi's 5 from the Backend file, and only the player's row
        // has its image enabled.
        var rows = Object.FindObjectsOfType<UnityEngine.UI.Image>().Where(i => i.name.StartsWith("LeaderboardRow(")).ToList();
        Assert.Equal(new[] { "1 Asha 120", "2 Ace 10", "3 Ravi 5" }, rows.Select(r => string.Join(" ", r.GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => !t.name.StartsWith("Prize")).Select(t => t.text))));
        Assert.Equal(new[] { false, true, false }, rows.Select(r => r.enabled));

        // Back home the saved name shows, and reminder 2 is scheduled for the tournament's end.
        // Its delay falls just under two days because time has passed since Backend stamped the
        // end.
        play.Do("tap TournamentHomeButton", "wait 1");
        Assert.Contains("text PlayerName: Ace", play.Screen);
        Assert.Contains("Tournament has ended!", NotificationTest.Instance.Scheduled[2]);
        Assert.InRange(Backend.ReminderDelay(2), System.TimeSpan.FromDays(1.99), System.TimeSpan.FromDays(2));
        play.NoErrors();
    });
}
