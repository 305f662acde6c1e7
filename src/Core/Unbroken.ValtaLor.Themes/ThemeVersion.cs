using System;

namespace Unbroken.ValtaLor.Themes
{
    /// <summary>One published version of a theme.</summary>
    public class ThemeVersion
    {
        public DateTime DateApproved { get; set; }

        /// <summary>The address of the version's ZIP file, which holds the theme folder's contents.</summary>
        public string DownloadUrl { get; set; }
    }
}
