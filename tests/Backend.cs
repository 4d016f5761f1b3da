using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writes the tournament server's file in the data folder, as its user would.
/// </summary>
static class Backend
{
    /// <summary>One tournament, "Weekly Cup", between the given days from now: 1st wins 1,000 and 500
    /// coins, 2nd to 5th 500, 6th to 9th nothing; Asha has 120 and Ravi 5.</summary>
    public static void Tournament(double startDays, double endDays, string requiredVersion = "1.9")
    {
        Func<double, string> date = days => DateTime.UtcNow.AddDays(days).ToString("yyyy-MM-ddTHH:mm:ssZ");
        var file = new JObject
        {
            ["definitions"] = new JObject { ["BheemVersion"] = new JObject { ["bheemRequiredVersion"] = requiredVersion } },
            ["prizes"] = JArray.Parse("[{'id':'gold','title':'1,000 Coins'},{'id':'silver','title':'500 Coins'}]"),
            ["tournaments"] = new JArray(new JObject
            {
                ["id"] = "week1", ["title"] = "Weekly Cup", ["start"] = date(startDays), ["end"] = date(endDays),
                ["prizeBundles"] = JArray.Parse("[{'rankFrom':1,'rankTo':1,'prizeIds':['gold','silver']},{'rankFrom':2,'rankTo':5,'prizeIds':['silver']},{'rankFrom':6,'rankTo':9,'prizeIds':[]}]"),
                ["players"] = JArray.Parse("[{'name':'Asha','score':120},{'name':'Ravi','score':5}]"),
            }),
        };
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "tournament-backend.json"), file.ToString());
    }

    /// <summary>The delay of the reminder scheduled under that id.</summary>
    public static TimeSpan ReminderDelay(int id)
    {
        var notification = NotificationTest.Instance.Scheduled[id];
        return TimeSpan.Parse(notification.Substring(notification.LastIndexOf("(after ") + 7).TrimEnd(')'));
    }
}
