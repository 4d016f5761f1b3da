// Stand-in for the Flurry analytics SDK: each event is logged with its parameters and kept; nothing
// is sent. See README.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAnalytics
{
    public static FlurryAnalytics Instance { get; } = new FlurryAnalytics();

    /// <summary>Every event logged, as "name {key=value, ...}".</summary>
    public readonly List<string> Events = new List<string>();

    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
    {
        var line = eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        Events.Add(line);
        Debug.Log("Analytics: " + line);
    }
}
