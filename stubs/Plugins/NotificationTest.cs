// Stand-in for the local notifications plug-in: notifications are kept by id (a later one with the
// same id replaces it) and logged; the device is never asked. See README.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationTest : Singleton<NotificationTest>
{
    /// <summary>The scheduled notifications by id: "title: message (after delay[, every interval])".</summary>
    public readonly Dictionary<int, string> Scheduled = new Dictionary<int, string>();

    public void Repeating(int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 color)
    {
        Schedule(id, title + ": " + message + " (after " + delay + ", every " + timeout + ")");
    }

    public void OneTimeBigIcon(int id, TimeSpan delay, string title, string message, Color32 color)
    {
        Schedule(id, title + ": " + message + " (after " + delay + ")");
    }

    void Schedule(int id, string notification)
    {
        Scheduled[id] = notification;
        Debug.Log("Notification " + id + " scheduled: " + notification);
    }
}
