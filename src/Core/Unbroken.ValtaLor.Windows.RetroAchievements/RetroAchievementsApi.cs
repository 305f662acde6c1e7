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
            var items = list.ValueKind == JsonValueKind.Object ? list.EnumerateObject().Select(p => p.Value) : list.ValueKind == JsonValueKind.Array ? list.EnumerateArray() : Enumerable.Empty<JsonElement>();
            string Text(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null ? v.ToString() : null;
            return items.Select(a => new Achievement
            {
                Title = Text(a, "Title"),
                Description = Text(a, "Description"),
                Points = int.TryParse(Text(a, "Points"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var points) ? points : 0,
                BadgeName = Text(a, "BadgeName"),
                DateEarned = Text(a, "DateEarned"),
                DateEarnedHardcore = Text(a, "DateEarnedHardcore"),
            }).ToList();
        }
    }
}
