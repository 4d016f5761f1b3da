/*
 * Defines the analytics event and action names and sends events through FlurryAnalytics. The
 * one-time records go through SendOnce, which checks and sets a PlayerPrefs flag before logging.
 * The tournament score attempt is logged on every call, together with a running count.
 */
using System.Collections.Generic;
using UnityEngine;

public enum GameActions
{
    Select_Raju,
    Select_Dholu_Bholu,
    Select_Kalia_Pehalwan,
    Select_Jaggu,
    Select_Chutki
}

/// <summary>
/// Each member's name, taken with ToString, is both the event name sent and part of that record's
/// saved once-flag key.
/// </summary>
public enum ParameterName
{
    First_Main_Menu_Screen,
    First_Play_Game,
    First_Tutorial,
    First_Play_End,
    First_Play_Tournament_Game,
    First_Play_Tournament_End,
    Submit_Tournament_Score_Attempt
}

public enum PayoutScreenActions
{
    Play_Again,
    Shop,
    Home
}

public enum ShopActions
{
    LifetmeCoins,
    CoinSpent,
    CurrentWalletValue,
    OpenShopCategory,
    BuyAttempt,
    BuySuccess,
    BuyFailed,
    Equipped,
    Unequipped
}

/// <summary>
/// The analytics records. Each "first" record is sent once per install; a saved flag marks it sent.
/// </summary>
public static class AnalyticsData
{
    public static Dictionary<string, string> firstPlayGameDataDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Counts submit attempts since the app started. It is static and never saved, so it starts at
    /// zero on each launch.
    /// </summary>
    public static int SubmitScoreAttempt;

    public static void SendFirstMainMenuScreenDataAnalytics(string action)
    {
        SendOnce(ParameterName.First_Main_Menu_Screen, new Dictionary<string, string> { { "Action", action } });
    }

    public static void SendFirstPlayGameDataAnalytics()
    {
        // Sends whatever entries the shared dictionary holds at the moment of the call; an empty
        // dictionary is still passed on.
        SendOnce(ParameterName.First_Play_Game, firstPlayGameDataDictionary);
    }

    public static void SendFirstTutorialDataAnalytics(int coins, int score)
    {
        SendOnce(ParameterName.First_Tutorial, new Dictionary<string, string> { { "Coins", coins.ToString() }, { "Score", score.ToString() } });
    }

    public static void SendFirstPlayEndDataAnalytics(string action)
    {
        SendOnce(ParameterName.First_Play_End, new Dictionary<string, string> { { "Action", action } });
    }

    public static void SendSubmitTournamentScoreAttempt(string sessionId)
    {
        // Incremented before logging, so the first call reports Attempt 1, the second Attempt 2,
        // and so on.
        SubmitScoreAttempt++;
        FlurryAnalytics.Instance.LogEventWithParameters(ParameterName.Submit_Tournament_Score_Attempt.ToString(),
            new Dictionary<string, string> { { "SessionID", sessionId }, { "Attempt", SubmitScoreAttempt.ToString() } });
    }

    static void SendOnce(ParameterName record, Dictionary<string, string> parameters)
    {
        // For First_Tutorial the key is "Analytics_First_Tutorial", because enum ToString gives
        // the member name.
        string key = "Analytics_" + record;
        if (PlayerPrefs.GetInt(key, 0) == 1)
        {
            return;
        }
        // The flag is set before the log call, so any later call for the same record is dropped
        // whatever the log call does.
        PlayerPrefs.SetInt(key, 1);
        FlurryAnalytics.Instance.LogEventWithParameters(record.ToString(), parameters);
    }
}
