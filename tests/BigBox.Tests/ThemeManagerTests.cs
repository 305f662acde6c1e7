/*
 * Checks that themes parsed from catalogue XML are merged with theme folders on disk by
 * ManageThemesFilter.AddInstalled: catalogue themes keep their order and count as installed when a
 * matching folder exists, an unlisted folder is appended, and the empty Theme element is absent
 * from the result.
 */
using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Themes;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace BigBox.Tests
{
    public class ThemeManagerTests
    {
        [Fact]
        public void CatalogueAndThemeFoldersMakeTheManagersThemes()
        {
            var themes = ThemeCatalogue.Parse("<Themes><Theme><ThemeId>7</ThemeId><Name>Neon</Name><Popularity>12</Popularity>" +
                "<LatestVersion><Number>3</Number><DateApproved>2030-02-03</DateApproved><DownloadUrl>http://127.0.0.1/neon.zip</DownloadUrl></LatestVersion>" +
                "<Screenshot><DownloadFileName>n.png</DownloadFileName><BigBoxViewName>WheelGamesView</BigBoxViewName><GamesView>true</GamesView></Screenshot>" +
                "</Theme><Theme><Name>Retro</Name></Theme><Theme/></Themes>");
            var folder = Directory.CreateTempSubdirectory("bigbox-themes").FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "neon"));
                // The folder is lower-case neon yet matches the catalogue's Neon, and the 2 in
                // this file becomes its InstalledVersion.
                File.WriteAllText(Path.Combine(folder, "neon", "ThemeVersion.txt"), "2");
                // With no catalogue entry and no ThemeVersion.txt, Default ends up installed with
                // a null InstalledVersion.
                Directory.CreateDirectory(Path.Combine(folder, "Default"));
                ManageThemesFilter.AddInstalled(themes, folder);
            }
            finally
            {
                // The folder is gone before the asserts run, so they check only what AddInstalled
                // already put into themes.
                Directory.Delete(folder, true);
            }

            Assert.Equal(new[] { "Neon", "Retro", "Default" }, themes.Select(t => t.Name));
            Assert.Equal(new[] { true, false, true }, themes.Select(t => t.Installed));
            var neon = themes[0];
            Assert.Equal((7, 12, 2, 3, new DateTime(2030, 2, 3)), (neon.ThemeId, neon.Popularity, neon.InstalledVersion.Value, neon.LatestApplicableVersionNumber, neon.LatestApplicableVersion.DateApproved));
            Assert.Equal(("WheelGamesView", true, false), (neon.Screenshots.Single().BigBoxViewName, neon.Screenshots[0].GamesView, neon.Screenshots[0].FiltersView));
            Assert.Null(themes[1].LatestApplicableVersion);
            Assert.Null(themes[2].InstalledVersion);
        }
    }
}
