using System;

namespace Unbroken.ValtaLor.Windows.Integrations.Steam
{
    /// <summary>A game of the user's Steam library with its play statistics.</summary>
    public class OwnedSteamGameData
    {
        /// <summary>The time played, in minutes.</summary>
        public int PlayTime { get; set; }

        public DateTime LastPlayed { get; set; }

        public bool HasAchievements { get; set; }
    }
}
