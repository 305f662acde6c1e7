namespace Unbroken.ValtaLor.Plugins.RetroAchievements
{
    /// <summary>An achievement of the achievements service, with the user's earned dates (empty when not earned).</summary>
    public class Achievement
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public int Points { get; set; }

        /// <summary>The badge image's name; the locked image adds "_lock".</summary>
        public string BadgeName { get; set; }

        public string DateEarned { get; set; }

        public string DateEarnedHardcore { get; set; }
    }
}
