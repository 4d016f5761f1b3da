// Stand-in for the tournament SDK's client types and calls (the AT* types). It answers from the
// in-process backend in ATBackend.cs instead of a server. See README.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ATP.AT_Tournament
{
}

/// <summary>A definition the SDK moves as JSON.</summary>
public class ATDefinition<T> where T : ATDefinition<T>
{
    public string ToJson() { return JsonUtility.ToJson(this); }
    public static T FromJson(string json) { return JsonUtility.FromJson<T>(json); }
}

[Serializable]
public class GetMatchDetailsResponse_PrizeBundle
{
    public int rankFrom;
    public int rankTo;
    public string[] prizeIds;
}

[Serializable]
public class GetTournamentListResponse_Tournament : ATDefinition<GetTournamentListResponse_Tournament>
{
    public string id;
    public string title;
    public string dateStart;
    public string dateEnd;
    public GetMatchDetailsResponse_PrizeBundle[] prizeBundles;

    public DateTime DateStart { get { return ATBackend.ParseDate(dateStart); } }
}

[Serializable]
public class GetMatchDetailsResponse_TournamentDetails : ATDefinition<GetMatchDetailsResponse_TournamentDetails>
{
    public string id;
    public string title;
    public string dateStart;
    public string dateEnd;
    public GetMatchDetailsResponse_PrizeBundle[] prizeBundles;

    public DateTime DateEnd { get { return ATBackend.ParseDate(dateEnd); } }
}

[Serializable]
public class GetMatchDetailsResponse : ATDefinition<GetMatchDetailsResponse>
{
    public string matchId;
    public GetMatchDetailsResponse_TournamentDetails tournamentDetails;
}

[Serializable]
public class GetMatchDetailsResponse_AwardedPrize
{
    public string awardedPrizeId;
    public string prizeTitle;
}

[Serializable]
public class GetPrizeDetailsResponse
{
    public string id;
    public string title;
}

public class LeaderboardItemWithPrize
{
    public int rank;
    public string playerName;
    public long score;
    public bool isCurrentPlayer;
    public GetPrizeDetailsResponse prize;

    public bool HasPrize { get { return prize != null; } }
    public string DisplayPrizeInfo { get { return HasPrize ? prize.title : string.Empty; } }
}

public class ATCredential
{
    public string PlayerName { get { return ATBackend.State.playerName; } }
    public string sessionId;
}

/// <summary>The SDK's connection: it signs in when it starts, and the server's answers arrive a frame
/// after each call, as over a network.</summary>
public class ATNetwork : Singleton<ATNetwork>
{
    public ATCredential credential = new ATCredential();
    public bool IsAuthenticated { get; private set; }
    public bool IsRegistered { get { return !string.IsNullOrEmpty(ATBackend.State.playerName); } }
    readonly Queue<Action> answers = new Queue<Action>();

    internal static void Answer(Action answer) { Instance.answers.Enqueue(answer); }

    private void Start()
    {
        credential.sessionId = ATBackend.SignIn();
        IsAuthenticated = true;
    }

    private void Update()
    {
        for (int i = answers.Count; i > 0; i--) answers.Dequeue()();
    }
}

public class ATPrizeDepot
{
    public static ATPrizeDepot Instance { get; } = new ATPrizeDepot();

    public GetPrizeDetailsResponse GetPrizeDetails(string prizeId) { return ATBackend.Prize(prizeId); }
}

/// <summary>The SDK's calls; each answers through its callback, a frame later.</summary>
public static class ATSampleFlowHelper
{
    public static GetMatchDetailsResponse currentMatch;
    public static GetTournamentListResponse_Tournament liveTournament;

    public static void FindUnclaimedPrize(Action<GetMatchDetailsResponse_AwardedPrize> onComplete)
    {
        ATNetwork.Answer(() => onComplete(ATBackend.UnclaimedPrize()));
    }

    public static void ClaimPrize(string awardedPrizeId, Action<bool> onComplete)
    {
        ATNetwork.Answer(() => onComplete(ATBackend.Claim(awardedPrizeId)));
    }

    /// <summary>The match the player has entered in a live tournament, if any.</summary>
    public static void FindLiveMatch(Action<GetMatchDetailsResponse, bool> onComplete)
    {
        ATNetwork.Answer(() =>
        {
            var match = ATBackend.EnteredLiveMatch();
            if (match != null) currentMatch = match;
            onComplete(match, match != null);
        });
    }

    public static void FindLiveTournament(Action<GetTournamentListResponse_Tournament> onComplete)
    {
        ATNetwork.Answer(() => onComplete(ATBackend.LiveTournament()));
    }

    public static void FindUpcomingTournament(Action<GetTournamentListResponse_Tournament> onComplete)
    {
        ATNetwork.Answer(() => onComplete(ATBackend.UpcomingTournament()));
    }

    public static void RequestLeaderboardWithPrize(GetMatchDetailsResponse match, int count, Action<LeaderboardItemWithPrize[]> onComplete)
    {
        ATNetwork.Answer(() => onComplete(ATBackend.Leaderboard(match.tournamentDetails.id, count)));
    }

    /// <summary>Answers the name kept, or null when the server refuses it.</summary>
    public static void AssignPlayerName(string name, Action<string> onComplete)
    {
        ATNetwork.Answer(() => onComplete(ATBackend.AssignName(name)));
    }

    /// <summary>Enters the live tournament and makes its match the current one; null when none is live.</summary>
    public static void JoinLiveTournament(Action<GetMatchDetailsResponse> onComplete)
    {
        ATNetwork.Answer(() =>
        {
            var match = ATBackend.Enter();
            if (match != null) currentMatch = match;
            onComplete(match);
        });
    }

    public static void SubmitScore(long score, Action onSuccess, Action onFailure)
    {
        ATNetwork.Answer(() =>
        {
            if (currentMatch != null && ATBackend.Submit(currentMatch.tournamentDetails.id, score)) onSuccess();
            else onFailure();
        });
    }

    /// <summary>The server's definition of T, or null when it has none.</summary>
    public static void RequestDefinition<T>(Action<T> onComplete) where T : ATDefinition<T>
    {
        ATNetwork.Answer(() =>
        {
            var json = ATBackend.Definition(typeof(T).Name);
            onComplete(json == null ? null : ATDefinition<T>.FromJson(json));
        });
    }
}
