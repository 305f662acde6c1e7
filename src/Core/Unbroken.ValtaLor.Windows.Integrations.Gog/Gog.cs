using System;

namespace Unbroken.ValtaLor.Windows.Integrations.Gog
{
    public static class Gog
    {
        /// <summary>A GOG game's play statistics for the user.</summary>
        public class GameData
        {
            public string GogAppId { get; set; }

            /// <summary>The time played, in seconds.</summary>
            public int Playtime { get; set; }

            public DateTime LastPlayed { get; set; }

            public bool HasAchievements { get; set; }
        }
    }
}
