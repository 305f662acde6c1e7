using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Cloud
{
    /// <summary>The online games database's write side: the user's star ratings.</summary>
    public static class GamesDatabase
    {
        /// <summary>
        /// Posts {"user","rating"} to games/&lt;id&gt;/rating, signed with the account's token. A failed upload is
        /// logged; the local rating is already saved.
        /// </summary>
        public static void SetStarRating(string authenticationToken, string userId, int databaseId, float rating)
        {
            var address = ServiceAddresses.GamesDatabase;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }
            try
            {
                var url = ServiceAddresses.Combine(address, "games/" + databaseId.ToString(CultureInfo.InvariantCulture) + "/rating");
                var json = JsonSerializer.Serialize(new { user = userId, rating });
                using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
                if (!string.IsNullOrEmpty(authenticationToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationToken);
                }
                using var response = ServiceAddresses.Http.Send(request);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                Root.Logging.PublishIgnoredException(ex, "Uploading the star rating of game " + databaseId);
            }
        }
    }
}
