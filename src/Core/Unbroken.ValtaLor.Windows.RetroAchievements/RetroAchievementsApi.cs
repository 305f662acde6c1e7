using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Unbroken.ValtaLor.Plugins.RetroAchievements;

namespace Unbroken.ValtaLor.Windows.RetroAchievements
{
    /// <summary>The achievements service's web API, signed with the user name and key from the settings; handed to plugins.</summary>
    public class RetroAchievementsApi
    {
        /// <summary>
        /// The game's achievements with the user's earned dates, from API/API_GetGameInfoAndUserProgress.php. Empty
        /// when no address or account is set, or the request fails.
        /// </summary>
        public List<Achievement> GetGameAchievements(int gameId)
        {
            var address = ServiceAddresses.RetroAchievements;
            var user = Root.DataManager?.Settings?.RetroAchievementsUsername;
            var key = Root.DataManager?.Settings?.RetroAchievementsApiKey;
            if (string.IsNullOrEmpty(address) || string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(key))
            {
                return new List<Achievement>();
            }
            var url = ServiceAddresses.Combine(address, "API/API_GetGameInfoAndUserProgress.php") + "?z=" + Uri.EscapeDataString(user) +
                "&y=" + Uri.EscapeDataString(key) + "&u=" + Uri.EscapeDataString(user) + "&g=" + gameId.ToString(CultureInfo.InvariantCulture);
            try
            {
                return ParseGameAchievements(ServiceAddresses.Http.GetStringAsync(url).GetAwaiter().GetResult());
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
            {
                Root.Logging.PublishIgnoredException(ex, "Reading the achievements of game " + gameId);
                return new List<Achievement>();
            }
        }

        /// <summary>The answer's "Achievements" is an object keyed by id, or an empty array when the game has none.</summary>
        internal static List<Achievement> ParseGameAchievements(string json)
        {
            using var document = JsonDocument.Parse(json);
            if (!document.RootElement.TryGetProperty("Achievements", out var list))
            {
                return new List<Achievement>();
            }
            return Values(list).Select(a => new Achievement
            {
                Title = Text(a, "Title"),
                Description = Text(a, "Description"),
                Points = int.TryParse(Text(a, "Points"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var points) ? points : 0,
                BadgeName = Text(a, "BadgeName"),
                DateEarned = Text(a, "DateEarned"),
                DateEarnedHardcore = Text(a, "DateEarnedHardcore"),
            }).ToList();
        }

        /// <summary>
        /// The id of the game whose ROM has this MD5 hash, from dorequest.php?r=gameid. 0 when the hash is unknown, no
        /// address is set, or the request fails.
        /// </summary>
        public int GetGameId(string md5)
        {
            var address = ServiceAddresses.RetroAchievements;
            if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(md5))
            {
                return 0;
            }
            try
            {
                using var document = JsonDocument.Parse(ServiceAddresses.Http.GetStringAsync(ServiceAddresses.Combine(address, "dorequest.php") + "?r=gameid&m=" + Uri.EscapeDataString(md5)).GetAwaiter().GetResult());
                return int.TryParse(Text(document.RootElement, "GameID"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
            {
                Root.Logging.PublishIgnoredException(ex, "Looking up the achievements game of hash " + md5);
                return 0;
            }
        }

        /// <summary>
        /// The user's recently earned achievements by game, newest first, from API/API_GetUserSummary.php. Empty when no
        /// address or account is set, or the request fails.
        /// </summary>
        public List<(int GameId, string GameTitle, List<Achievement> Achievements)> GetRecentAchievements()
        {
            var address = ServiceAddresses.RetroAchievements;
            var user = Root.DataManager?.Settings?.RetroAchievementsUsername;
            var key = Root.DataManager?.Settings?.RetroAchievementsApiKey;
            if (string.IsNullOrEmpty(address) || string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(key))
            {
                return new List<(int, string, List<Achievement>)>();
            }
            var url = ServiceAddresses.Combine(address, "API/API_GetUserSummary.php") + "?z=" + Uri.EscapeDataString(user) +
                "&y=" + Uri.EscapeDataString(key) + "&u=" + Uri.EscapeDataString(user) + "&g=10&a=50";
            try
            {
                return ParseRecentAchievements(ServiceAddresses.Http.GetStringAsync(url).GetAwaiter().GetResult());
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
            {
                Root.Logging.PublishIgnoredException(ex, "Reading the recent achievements of " + user);
                return new List<(int, string, List<Achievement>)>();
            }
        }

        /// <summary>
        /// "RecentAchievements" maps each game's id to its achievements keyed by id, each with GameTitle, DateAwarded and
        /// HardcoreAchieved; it is an empty array when there are none.
        /// </summary>
        internal static List<(int GameId, string GameTitle, List<Achievement> Achievements)> ParseRecentAchievements(string json)
        {
            using var document = JsonDocument.Parse(json);
            if (!document.RootElement.TryGetProperty("RecentAchievements", out var games) || games.ValueKind != JsonValueKind.Object)
            {
                return new List<(int, string, List<Achievement>)>();
            }
            return games.EnumerateObject().Select(g =>
            {
                var items = Values(g.Value).OrderByDescending(a => Text(a, "DateAwarded"), StringComparer.Ordinal).ToList();
                var achievements = items.Select(a => new Achievement
                {
                    Title = Text(a, "Title"),
                    Description = Text(a, "Description"),
                    Points = int.TryParse(Text(a, "Points"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var points) ? points : 0,
                    BadgeName = Text(a, "BadgeName"),
                    DateEarned = Text(a, "DateAwarded"),
                    DateEarnedHardcore = Text(a, "HardcoreAchieved") is "1" or "True" or "true" ? Text(a, "DateAwarded") : null,
                }).ToList();
                var id = int.TryParse(g.Name, NumberStyles.Integer, CultureInfo.InvariantCulture, out var gameId) ? gameId : 0;
                return (GameId: id, GameTitle: items.Select(a => Text(a, "GameTitle")).FirstOrDefault(), Achievements: achievements);
            }).Where(g => g.Achievements.Count > 0).OrderByDescending(g => g.Achievements[0].DateEarned, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// The service's leaderboard, the ten users with the most points, best first, from API/API_GetTopTenUsers.php.
        /// Empty when no address or account is set, or the request fails.
        /// </summary>
        public List<(string User, int Points)> GetTopUsers()
        {
            var address = ServiceAddresses.RetroAchievements;
            var user = Root.DataManager?.Settings?.RetroAchievementsUsername;
            var key = Root.DataManager?.Settings?.RetroAchievementsApiKey;
            if (string.IsNullOrEmpty(address) || string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(key))
            {
                return new List<(string, int)>();
            }
            var url = ServiceAddresses.Combine(address, "API/API_GetTopTenUsers.php") + "?z=" + Uri.EscapeDataString(user) + "&y=" + Uri.EscapeDataString(key);
            try
            {
                return ParseTopUsers(ServiceAddresses.Http.GetStringAsync(url).GetAwaiter().GetResult());
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
            {
                Root.Logging.PublishIgnoredException(ex, "Reading the achievements leaderboard");
                return new List<(string, int)>();
            }
        }

        /// <summary>The answer is an array of users, each an object of "1" (the name) and "2" (the points).</summary>
        internal static List<(string User, int Points)> ParseTopUsers(string json)
        {
            using var document = JsonDocument.Parse(json);
            return document.RootElement.ValueKind != JsonValueKind.Array ? new List<(string, int)>() : document.RootElement.EnumerateArray().Where(u => u.ValueKind == JsonValueKind.Object)
                .Select(u => (Text(u, "1"), int.TryParse(Text(u, "2"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var points) ? points : 0)).ToList();
        }

        // The service lists keyed records as an object, or as an array (empty when there are none).
        private static IEnumerable<JsonElement> Values(JsonElement list)
        {
            return list.ValueKind == JsonValueKind.Object ? list.EnumerateObject().Select(p => p.Value) : list.ValueKind == JsonValueKind.Array ? list.EnumerateArray() : Enumerable.Empty<JsonElement>();
        }

        private static string Text(JsonElement e, string name)
        {
            return e.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null ? v.ToString() : null;
        }
    }
}
