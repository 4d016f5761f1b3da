// The engine's part of the start: registers the scenes (the main scene's first load also builds what
// lives across scenes), loads the first scene and runs frames of 1/30 s; the typed commands stand in
// for the touch screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public sealed class HostGame
{
    /// <summary>
    /// One frame is 1/30 s, about 0.033 s; Wait and every command that acts on the game step by
    /// this amount.
    /// </summary>
    public const float FrameTime = 1f / 30;

    /// <summary>Every log line so far.</summary>
    public readonly List<string> Log = new List<string>();
    readonly Action<string> output;

    /// <summary>
    /// Without a callback, lines are still kept in Log; the null case becomes a handler that drops
    /// them.
    /// </summary>
    public HostGame(Action<string> output = null)
    {
        this.output = output ?? (line => { });
    }

    /// <summary>
    /// The log handler is set before Boot, so lines written while prefabs and scenes are built are
    /// kept too. One frame runs after the load, so the scene has been stepped once before the first
    /// command.
    /// </summary>
    public void Start(string scene)
    {
        EngineLoop.LogHandler = line =>
        {
            Log.Add(line);
            output(line);
        };
        Application.version = Scenes.AppVersion;
        Scenes.Boot();
        EngineLoop.LoadSceneNow(scene);
        Frames(1);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(FrameTime);
    }

    /// <summary>
    /// Rounds to whole frames: 0.5 s gives 15 frames, 0.01 s gives 0.3 and rounds to none, and a
    /// negative time runs nothing.
    /// </summary>
    public void Wait(float seconds) { Frames((int)Math.Round(seconds / FrameTime)); }

    /// <summary>Runs one typed command; answers what it has to say (nothing for most).</summary>
    public string Command(string line)
    {
        // Splits only once, so "tap PLAY AGAIN" gives the verb "tap" and keeps "PLAY AGAIN" whole.
        var parts = line.Trim().Split(new[] { ' ' }, 2);
        string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (verb)
        {
            case "tap":
                var button = FindButton(rest);
                if (button == null) return "no tappable button: " + rest;
                button.onClick.Invoke();
                break;
            case "key":
                if (rest != "escape") return "unknown key: " + rest;
                Input.Press(KeyCode.Escape);
                break;
            case "type":
                // "type NameInput some text" fills NameInput with "some text"; with nothing after
                // the field name, the field is cleared.
                var typed = rest.Split(new[] { ' ' }, 2);
                var field = Find<InputField>(typed[0]);
                if (field == null) return "no input field: " + typed[0];
                field.text = typed.Length > 1 ? typed[1] : string.Empty;
                break;
            case "slide":
                var slid = rest.Split(' ');
                var slider = Find<Slider>(slid[0]);
                // A missing value also gives "no slider", and a value that is not a number throws
                // from float.Parse. The invariant culture reads "0.5" the same way on every
                // machine.
                if (slider == null || slid.Length < 2) return "no slider: " + slid[0];
                slider.normalizedValue = float.Parse(slid[1], CultureInfo.InvariantCulture);
                break;
            case "gui":
                GUILayout.Press(rest);
                break;
            case "wait":
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                return string.Empty;
            case "pause":
            case "resume":
                EngineLoop.Broadcast("OnApplicationPause", verb == "pause");
                return string.Empty;
            case "show":
                return Show();
            case "":
                return string.Empty;
            default:
                return "unknown command: " + verb;
        }
        Frames(1);
        return string.Empty;
    }

    static T Find<T>(string name) where T : Component
    {
        // Matches the exact, case-sensitive object name; when several share it, the first one
        // found wins.
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
    }

    static Text[] Labels(Button button)
    {
        return button.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text.Length > 0).ToArray();
    }

    /// <summary>An active, interactable button on the object of that name, else one showing that label.</summary>
    public static Button FindButton(string name)
    {
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(CanTap).ToList();
        return buttons.FirstOrDefault(b => b.name == name)
            ?? buttons.FirstOrDefault(b => Labels(b).Any(l => string.Equals(l.text.Trim(), name, StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>A button takes a tap when it is active, enabled and interactable, its canvas takes
    /// raycasts, and no overlay (the loading screen, a popup) covers it.</summary>
    public static bool CanTap(Button button)
    {
        if (!button.isActiveAndEnabled || !button.interactable) return false;
        // Any ancestor with a disabled GraphicRaycaster blocks the tap.
        for (var t = button.transform; t != null; t = t.parent)
        {
            var raycaster = t.GetComponent<GraphicRaycaster>();
            if (raycaster != null && !raycaster.enabled) return false;
        }
        // Only the first active overlay in the list counts, so while the popup and the loading
        // screen both show, popup buttons still take taps. When an overlay is active, the button
        // must sit inside it.
        var overlay = Scenes.Overlays.FirstOrDefault(o => o != null && o.activeInHierarchy);
        if (overlay == null) return true;
        for (var t = button.transform; t != null; t = t.parent)
            if (t.gameObject == overlay) return true;
        return false;
    }

    /// <summary>What a player sees.</summary>
    public string Show()
    {
        var text = new StringBuilder("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
        // Labels inside a button are skipped here because they are printed with their button
        // below.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.enabled && t.GetComponentInParent<Button>() == null && t.text.Length > 0)
                text.Append("text " + t.name + ": " + t.text.Replace("\n", " / ") + "\n");
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            var labels = Labels(b).Select(t => t.name + " \"" + t.text.Replace("\n", " / ") + "\"").ToArray();
            text.Append("button " + b.name + (CanTap(b) ? "" : " (can't tap)") + (labels.Length > 0 ? ": " + string.Join(", ", labels) : "") + "\n");
        }
        foreach (var s in UnityEngine.Object.FindObjectsOfType<Slider>())
            text.Append("slider " + s.name + ": " + s.normalizedValue.ToString("0.##", CultureInfo.InvariantCulture) + "\n");
        foreach (var g in GUILayout.Drawn.Where(g => g.Length > 0)) text.Append("gui " + g.Replace("\n", " / ") + "\n");
        var hero = GameObject.FindGameObjectWithTag("Player");
        // Hero and enemy positions appear only where a Player-tagged object exists, as in the
        // gameplay scene.
        if (hero != null)
        {
            text.Append("hero x=" + hero.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + "\n");
            foreach (var enemy in EnemyManager.Instance.Enemies)
                text.Append("enemy " + enemy.name + " x=" + enemy.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + "\n");
        }
        return text.ToString().TrimEnd('\n');
    }
}
