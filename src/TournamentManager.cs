using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match as the game keeps it, copied from the tournament SDK's match details.
/// </summary>
[Serializable]
public class CachedMatchDetails
{
    public string matchId;
    public GetMatchDetailsResponse_TournamentDetails tournamentDetails;
}

/// <summary>
/// Tournament mode, the current match and the analytics records of the first tournament game. The
/// record flags are saved, so each first-time record is made once per install.
/// </summary>
public static class TournamentManager
{
    public static bool IsTournamentMode;
    public static CachedMatchDetails CurrentMatch;
    public static Dictionary<string, string> tournamentGameStartDatas = new Dictionary<string, string>();
    public static Dictionary<string, string> tournamentGameEndDatas = new Dictionary<string, string>();

    public static int WillTournamentGameRecordData
    {
        get { return PlayerPrefs.GetInt("WillTournamentGameRecordData", 0); }
        set { PlayerPrefs.SetInt("WillTournamentGameRecordData", value); }
    }

    public static int WillTournamentEndRecordData
    {
        get { return PlayerPrefs.GetInt("WillTournamentEndRecordData", 0); }
        set { PlayerPrefs.SetInt("WillTournamentEndRecordData", value); }
    }

    public static int IsTournamentFirstTime
    {
        get { return PlayerPrefs.GetInt("IsTournamentFirstTime", 0); }
        set { PlayerPrefs.SetInt("IsTournamentFirstTime", value); }
    }

    /// <summary>
    /// Enters the live tournament and makes its match current. With none live the loading overlay
    /// is hidden and, if asked, a popup says so.
    /// </summary>
    public static void EnterTournament(Action onComplete, bool showError)
    {
        ATSampleFlowHelper.JoinLiveTournament(match =>
        {
            if (match != null)
            {
                CurrentMatch = JsonUtility.FromJson<CachedMatchDetails>(match.ToJson());
                onComplete();
                return;
            }
            LoadingPanel.Instance.HideLoading();
            if (showError)
            {
                GenericPopupManager.Instance.Show(new PopupMessage(string.Empty, "THERE IS NO TOURNAMENT TO ENTER NOW", "OK"), MainScreen.Load);
            }
        });
    }
}
