namespace Unbroken.ValtaLor.Themes
{
    /// <summary>A screenshot of one of a theme's views, and the view it shows.</summary>
    public class ThemeScreenshot
    {
        /// <summary>The screenshot's file name on the theme upload server.</summary>
        public string DownloadFileName { get; set; }

        /// <summary>The view's name as the settings store it.</summary>
        public string BigBoxViewName { get; set; }

        public string HumanViewName { get; set; }

        /// <summary>True for a platforms (filters) view.</summary>
        public bool FiltersView { get; set; }

        /// <summary>True for a games view.</summary>
        public bool GamesView { get; set; }
    }
}
