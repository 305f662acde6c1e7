namespace Unbroken.ValtaLor.Windows.Integrations
{
    /// <summary>A Steam game's achievement as the store's web API describes it (its own field names).</summary>
    public class SteamAchievement
    {
        /// <summary>The achievement's API name.</summary>
        public string name { get; set; }

        public string displayName { get; set; }

        public string description { get; set; }

        /// <summary>1 when the achievement is hidden until earned.</summary>
        public int hidden { get; set; }

        /// <summary>The address of the earned icon.</summary>
        public string icon { get; set; }

        /// <summary>The address of the not-yet-earned icon.</summary>
        public string icongray { get; set; }
    }
}
