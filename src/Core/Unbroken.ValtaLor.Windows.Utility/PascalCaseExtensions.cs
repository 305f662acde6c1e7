using System;
using System.Globalization;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.Utility
{
    public static class PascalCaseExtensions
    {
        /// <summary>The value as text in PascalCase: words split at spaces, underscores and dashes, each capitalised, joined ("image quality" gives "ImageQuality", 400 gives "400").</summary>
        public static string ToStandardPascalCaseString(this object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            return string.Concat(text.Split(new[] { ' ', '_', '-' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(word => char.ToUpperInvariant(word[0]) + word.Substring(1)));
        }
    }
}
