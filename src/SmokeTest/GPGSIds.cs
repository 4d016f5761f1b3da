/*
 * Groups string constants named for achievements, an event and a leaderboard of the SmokeTest
 * code, so callers refer to each by a compile-time name instead of a literal.
 */
namespace SmokeTest
{
    /// <summary>
    /// Being const, these values are copied into calling code at compile time, so changing one
    /// needs those callers rebuilt.
    /// </summary>
    public static class GPGSIds
    {
        public const string achievement_achievementtoincrement = "PLACEHOLDER - This file will be generated.";
        public const string achievement_achievementtounlock = "PLACEHOLDER - This file will be generated.";
        public const string achievement_achievementtoreveal = "PLACEHOLDER - This file will be generated.";
        public const string event_smokingevent = "PLACEHOLDER - This file will be generated.";
        public const string achievement_achievement_hidden_incremental = "PLACEHOLDER - This file will be generated.";
        public const string leaderboard_leaders_in_smoketesting = "PLACEHOLDER - This file will be generated.";
    }
   
}
