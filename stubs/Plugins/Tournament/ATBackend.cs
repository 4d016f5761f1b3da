// Stand-in for the tournament server, run in process. It reads a JSON file that the user edits
// (TOURNAMENT_BACKEND_FILE, else tournament-backend.json in the data folder) and keeps the player's
// state in tournament-state.json in the data folder. Every answer is computed from those files and
// the current time. See README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

static class ATBackend
{
    class PrizeData { public string id, title; }
    class Score { public string name; public long score; }

    class Tournament
    {
        public string id, title, start, end;
        public List<GetMatchDetailsResponse_PrizeBundle> prizeBundles = new List<GetMatchDetailsResponse_PrizeBundle>();
        public List<Score> players = new List<Score>();
        public DateTime Start { get { return ParseDate(start); } }
        public DateTime End { get { return ParseDate(end); } }
        public bool IsLive { get { return Start <= DateTime.Now && DateTime.Now < End; } }
    }

    class Data
    {
        public Dictionary<string, JObject> definitions = new Dictionary<string, JObject>();
        public List<PrizeData> prizes = new List<PrizeData>();
        public List<Tournament> tournaments = new List<Tournament>();
    }

    internal class Entry { public string tournamentId; public long? score; }
    internal class Award { public string tournamentId, prizeId; public bool claimed; }

    internal class PlayerState
    {
        public string playerId, playerName;
        public List<Entry> entries = new List<Entry>();
        public List<Award> awards = new List<Award>();
    }

    /// <summary>Dates are ISO 8601; one without a zone is UTC.</summary>
    internal static DateTime ParseDate(string date)
    {
        return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
    }

    static string DataFile
    {
        get
        {
            var file = Environment.GetEnvironmentVariable("TOURNAMENT_BACKEND_FILE");
            return string.IsNullOrEmpty(file) ? Path.Combine(Application.persistentDataPath, "tournament-backend.json") : file;
        }
    }
    static string StateFile { get { return Path.Combine(Application.persistentDataPath, "tournament-state.json"); } }

    static Data Load()
    {
        return File.Exists(DataFile) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(DataFile)) : new Data();
    }

    internal static PlayerState State
    {
        get { return File.Exists(StateFile) ? JsonConvert.DeserializeObject<PlayerState>(File.ReadAllText(StateFile)) : new PlayerState(); }
    }

    static void Save(PlayerState state) { File.WriteAllText(StateFile, JsonConvert.SerializeObject(state, Formatting.Indented)); }

    /// <summary>Signs the device's player in and answers a new session id.</summary>
    internal static string SignIn()
    {
        var state = State;
        if (state.playerId == null)
        {
            state.playerId = SystemInfo.deviceUniqueIdentifier;
            Save(state);
        }
        return Guid.NewGuid().ToString("N");
    }

    internal static GetPrizeDetailsResponse Prize(string prizeId)
    {
        var prize = Load().prizes.FirstOrDefault(p => p.id == prizeId);
        return prize == null ? null : new GetPrizeDetailsResponse { id = prize.id, title = prize.title };
    }

    static T Describe<T>(Tournament t) where T : ATDefinition<T>
    {
        var json = new JObject
        {
            ["id"] = t.id, ["title"] = t.title, ["dateStart"] = t.start, ["dateEnd"] = t.end,
            ["prizeBundles"] = JArray.FromObject(t.prizeBundles),
        };
        return ATDefinition<T>.FromJson(json.ToString());
    }

    static GetMatchDetailsResponse Match(Tournament t, PlayerState state)
    {
        return new GetMatchDetailsResponse { matchId = t.id + "-" + state.playerId, tournamentDetails = Describe<GetMatchDetailsResponse_TournamentDetails>(t) };
    }

    internal static GetTournamentListResponse_Tournament LiveTournament()
    {
        var t = Load().tournaments.FirstOrDefault(x => x.IsLive);
        return t == null ? null : Describe<GetTournamentListResponse_Tournament>(t);
    }

    internal static GetTournamentListResponse_Tournament UpcomingTournament()
    {
        var t = Load().tournaments.Where(x => x.Start > DateTime.Now).OrderBy(x => x.Start).FirstOrDefault();
        return t == null ? null : Describe<GetTournamentListResponse_Tournament>(t);
    }

    internal static GetMatchDetailsResponse EnteredLiveMatch()
    {
        var state = State;
        var t = Load().tournaments.FirstOrDefault(x => x.IsLive && state.entries.Any(e => e.tournamentId == x.id));
        return t == null ? null : Match(t, state);
    }

    internal static GetMatchDetailsResponse Enter()
    {
        var state = State;
        var t = Load().tournaments.FirstOrDefault(x => x.IsLive);
        if (t == null) return null;
        if (!state.entries.Any(e => e.tournamentId == t.id))
        {
            state.entries.Add(new Entry { tournamentId = t.id });
            Save(state);
        }
        return Match(t, state);
    }

    internal static string AssignName(string name)
    {
        if (name == null || name.Trim().Length == 0) return null;
        var state = State;
        state.playerName = name.Trim();
        Save(state);
        return state.playerName;
    }

    /// <summary>Keeps the best score; refused unless the player entered the tournament and it is live.</summary>
    internal static bool Submit(string tournamentId, long score)
    {
        var state = State;
        var entry = state.entries.FirstOrDefault(e => e.tournamentId == tournamentId);
        var t = Load().tournaments.FirstOrDefault(x => x.id == tournamentId);
        if (entry == null || t == null || !t.IsLive) return false;
        entry.score = Math.Max(entry.score ?? 0, score);
        Save(state);
        return true;
    }

    /// <summary>The listed scores and the player's, best first; ties keep the listed players ahead.</summary>
    static List<LeaderboardItemWithPrize> Ranking(Tournament t, PlayerState state)
    {
        var rows = t.players.Select(p => new LeaderboardItemWithPrize { playerName = p.name, score = p.score }).ToList();
        var entry = state.entries.FirstOrDefault(e => e.tournamentId == t.id);
        if (entry != null && entry.score.HasValue)
            rows.Add(new LeaderboardItemWithPrize { playerName = state.playerName, score = entry.score.Value, isCurrentPlayer = true });
        rows = rows.OrderByDescending(r => r.score).ThenBy(r => r.isCurrentPlayer).ToList();
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].rank = i + 1;
            var bundle = t.prizeBundles.FirstOrDefault(b => b.rankFrom <= i + 1 && i + 1 <= b.rankTo);
            rows[i].prize = bundle == null || bundle.prizeIds.Length == 0 ? null : Prize(bundle.prizeIds[0]);
        }
        return rows;
    }

    internal static LeaderboardItemWithPrize[] Leaderboard(string tournamentId, int count)
    {
        var t = Load().tournaments.FirstOrDefault(x => x.id == tournamentId);
        return t == null ? new LeaderboardItemWithPrize[0] : Ranking(t, State).Take(count).ToArray();
    }

    /// <summary>Awards the prizes of tournaments that have ended by the player's rank, then answers the
    /// first one not yet claimed.</summary>
    internal static GetMatchDetailsResponse_AwardedPrize UnclaimedPrize()
    {
        var state = State;
        foreach (var t in Load().tournaments.Where(x => x.End <= DateTime.Now && !state.awards.Any(a => a.tournamentId == x.id)))
        {
            var own = Ranking(t, state).FirstOrDefault(r => r.isCurrentPlayer);
            if (own != null && own.HasPrize) state.awards.Add(new Award { tournamentId = t.id, prizeId = own.prize.id });
        }
        Save(state);
        var award = state.awards.FirstOrDefault(a => !a.claimed);
        return award == null ? null : new GetMatchDetailsResponse_AwardedPrize { awardedPrizeId = award.tournamentId + "/" + award.prizeId, prizeTitle = Prize(award.prizeId).title };
    }

    internal static bool Claim(string awardedPrizeId)
    {
        var state = State;
        var award = state.awards.FirstOrDefault(a => a.tournamentId + "/" + a.prizeId == awardedPrizeId && !a.claimed);
        if (award == null) return false;
        award.claimed = true;
        Save(state);
        return true;
    }

    internal static string Definition(string name)
    {
        return Load().definitions.TryGetValue(name, out var json) ? json.ToString() : null;
    }
}
