using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Unbroken.ValtaLor.Windows.Integrations.Steam
{
    /// <summary>The Steam Web API, signed with the user name and key from the settings.</summary>
    public class SteamApi
    {
        /// <summary>
        /// The game's achievements from ISteamUserStats/GetSchemaForGame, each with the user's unlock date from
        /// ISteamUserStats/GetPlayerAchievements (null when not earned). steamId is the user's 64-bit id: the user name
        /// when it is one, else its id from ISteamUser/ResolveVanityURL. Empty when no address or account is set, or a
        /// request fails.
        /// </summary>
        public List<(SteamAchievement Achievement, DateTime? EarnedDate)> GetGameAchievements(string appId, out string steamId)
        {
            var address = ServiceAddresses.Steam;
            var user = Root.DataManager?.Settings?.SteamUserName?.Trim();
            var key = Root.DataManager?.Settings?.SteamApiKey?.Trim();
            steamId = null;
            if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(user) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(appId))
            {
                return new List<(SteamAchievement, DateTime?)>();
            }
            try
            {
                steamId = ulong.TryParse(user, out _) ? user : Get(address, "ISteamUser/ResolveVanityURL/v1/", key, "vanityurl=" + Uri.EscapeDataString(user))
                    .GetProperty("response").GetProperty("steamid").GetString();
                var game = Get(address, "ISteamUserStats/GetSchemaForGame/v2/", key, "appid=" + Uri.EscapeDataString(appId)).GetProperty("game");
                // A game without achievements has no list, and Steam refuses the player's achievements of it.
                if (!game.TryGetProperty("availableGameStats", out var stats) || !stats.TryGetProperty("achievements", out var list))
                {
                    return new List<(SteamAchievement, DateTime?)>();
                }
                var player = Get(address, "ISteamUserStats/GetPlayerAchievements/v1/", key, "steamid=" + Uri.EscapeDataString(steamId) + "&appid=" + Uri.EscapeDataString(appId));
                var earned = player.GetProperty("playerstats").GetProperty("achievements").EnumerateArray().Where(a => a.GetProperty("achieved").GetInt32() == 1)
                    .ToDictionary(a => a.GetProperty("apiname").GetString(), a => DateTimeOffset.FromUnixTimeSeconds(a.GetProperty("unlocktime").GetInt64()).LocalDateTime);
                return list.Deserialize<List<SteamAchievement>>().Select(a => (a, earned.TryGetValue(a.name, out var date) ? date : (DateTime?)null)).ToList();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException)
            {
                Root.Logging.PublishIgnoredException(ex, "Reading the Steam achievements of app " + appId);
                return new List<(SteamAchievement, DateTime?)>();
            }
        }

        private static JsonElement Get(string address, string method, string key, string query)
        {
            var url = ServiceAddresses.Combine(address, method) + "?key=" + Uri.EscapeDataString(key) + "&" + query;
            return JsonSerializer.Deserialize<JsonElement>(ServiceAddresses.Http.GetStringAsync(url).GetAwaiter().GetResult());
        }
    }
}
