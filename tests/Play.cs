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
        play.Game.Start(scene);
        return play;
    }

    /// <summary>Runs the commands; a command that answers (a missing button) fails the test.</summary>
    public Play Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            var answer = Game.Command(command);
            Assert.True(answer.Length == 0 || command == "show", command + ": " + answer);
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
