// Stand-in for the Flurry analytics SDK: each event is logged with its parameters; nothing is sent.
// See README.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAnalytics
{
    public static FlurryAnalytics Instance { get; } = new FlurryAnalytics();

    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
    {
        Debug.Log("Analytics: " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
    }
}
