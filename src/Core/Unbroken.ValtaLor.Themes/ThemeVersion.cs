using System;

namespace Unbroken.ValtaLor.Themes
{
    /// <summary>One published version of a theme.</summary>
    public class ThemeVersion
    {
        public DateTime DateApproved { get; set; }
    }
}
