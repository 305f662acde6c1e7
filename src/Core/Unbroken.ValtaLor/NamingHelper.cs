using System.IO;
using System.Linq;

namespace Unbroken.ValtaLor
{
    public static class NamingHelper
    {
        /// <summary>The program's root folder: the parent of the folder that holds the executable.</summary>
        public static string RootFolder { get; set; }

        /// <summary>Replaces the characters that a file name cannot hold with underscores.</summary>
        public static string CoerceValidFileName(this string name)
        {
            if (name == null)
            {
                return null;
            }
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
