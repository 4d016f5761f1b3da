using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as a player drives it: typed commands through the start, and what the screen shows.
/// </summary>
sealed class Play
{
    public readonly HostGame Game = new HostGame();

    public static Play Start(string scene = Scenes.Main)
    {
        var play = new Play();
        Random.InitState(7);
        play.Game.Start(scene);
        return play;
    }

    /// <summary>A save that has been through the tutorial, with the given coins.</summary>
    public static Play Returning(int coins = 0, string scene = Scenes.Main)
    {
        TutorialManager.IsTutorialDone = TutorialManager.IsTutorialPayoutDone = true;
        SaveCore.SaveCoins(coins);
        return Start(scene);
    }

    /// <summary>Plays on until the condition holds; fails after the given game seconds.</summary>
    public Play Until(System.Func<bool> condition, float seconds = 30)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < seconds / HostGame.FrameTime, "still waiting after " + seconds + " s\n" + Screen);
            Game.Frames(1);
        }
        return this;
    }

    /// <summary>From the main screen into a run, with no boosters.</summary>
    public Play IntoRun()
    {
        return Do("tap PlayButton", "wait 1", "tap PlayButton", "wait 1").Until(() => Hero.IsIntroDone);
    }

    /// <summary>Waits for an enemy in reach and punches it until the run's kills go up.</summary>
    public Play Kill()
    {
        var control = Hero.PlayerControl;
        int kills = UserDataManager.Instance.gameResult.kills;
        for (int tries = 0; UserDataManager.Instance.gameResult.kills == kills; tries++)
        {
            Assert.True(tries < 10, "no kill");
            Until(() => control.LeftRangeProperties.EnemyTargetTransform || control.RightRangeProperties.EnemyTargetTransform, 20);
            Do(control.RightRangeProperties.EnemyTargetTransform ? "tap RightPunchButton" : "tap LeftPunchButton", "wait 0.5");
        }
        return this;
    }

    /// <summary>Stops the spawners, so a test brings its own enemies.</summary>
    public Play Quiet()
    {
        EnemySpawnManager.Instance.enabled = false;
        foreach (var enemy in Enemies.ToList()) enemy.Disable();
        return this;
    }

    /// <summary>Spawns one enemy through the spawner on that side and stands it x from the hero.</summary>
    public EnemyBehaviour Spawn(float x, float speed = 0)
    {
        int count = EnemyManager.Instance.Enemies.Count;
        for (int tries = 0; EnemyManager.Instance.Enemies.Count == count; tries++)
        {
            Assert.True(tries < 3, "nothing spawned");
            if (x < 0) EnemySpawnManager.Instance.LeftSpawn(speed, 1000 + 10 * count);
            else EnemySpawnManager.Instance.RightSpawn(speed, 1000 + 10 * count);
        }
        var enemy = Enemies.Last();
        enemy.transform.position = new Vector3(Hero.transform.position.x + x, 0, 0);
        return enemy;
    }

    public System.Collections.Generic.IEnumerable<EnemyBehaviour> Enemies { get { return EnemyManager.Instance.Enemies; } }

    public PlayerBehaviour Hero { get { return GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>(); } }

    /// <summary>Runs the commands; a command that answers (a missing button) fails the test.</summary>
    public Play Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            var answer = Game.Command(command);
            Assert.True(answer.Length == 0 || command == "show", command + ": " + answer + "\n" + Screen);
        }
        return this;
    }

    public string Screen { get { return Game.Show(); } }

    /// <summary>The text on the object of that name, or null when none shows.</summary>
    public string Text(string name)
    {
        var text = Object.FindObjectsOfType<UnityEngine.UI.Text>().FirstOrDefault(t => t.name == name && t.enabled);
        return text == null ? null : text.text;
    }

    public bool CanTap(string button) { return HostGame.FindButton(button) != null; }

    public int Coins { get { return PlayerPrefs.GetInt("Coins"); } }

    public bool Logged(string line) { return Game.Log.Any(l => l.Contains(line)); }

    public void NoErrors() { Assert.Empty(EngineLoop.Exceptions); }
}
