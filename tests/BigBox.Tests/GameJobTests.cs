using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace BigBox.Tests
{
    // The game jobs' parts that run without WPF, joined as the game menu's actions join them. The premium gate
    // and the startup, pause and popup screens around them are WPF and are not run here.
    public class GameJobTests : TempRootTests
    {
        public GameJobTests() : base("bigbox-games")
        {
        }

        // Play: a missing emulator stops the launch; a present one runs, its end is reported, and the play time
        // tracked from the launch to the return is saved.
        [Fact]
        public void PlayRunsThePresentEmulatorAndTheTimePlayedIsSaved()
        {
            var rom = Write("Games/Alpha.rom", "rom");
            Write("Data/Emulators.xml", "<Emulators><Emulator><Id>e1</Id><Title>Multi</Title><ApplicationPath>Emulators/none.exe</ApplicationPath>" +
                "<Platforms><EmulatorPlatform><Platform>Arcade</Platform><CommandLine>/c rem</CommandLine></EmulatorPlatform></Platforms></Emulator></Emulators>");
            Write("Data/Platforms/Arcade.xml", "<PlatformGames><Games><Game><Id>a1</Id><Title>Alpha</Title><Platform>Arcade</Platform>" +
                $"<EmulatorId>e1</EmulatorId><ApplicationPath>{rom}</ApplicationPath></Game></Games></PlatformGames>");
            var data = Load();
            var game = (Game)data.Games["a1"];

            Assert.Equal(Strings.LabelMissingDependencyFiles, game.Play(false, true, false, false, data, null, null, null, 0, false));

            data.Emulators["e1"].ApplicationPath = OperatingSystem.IsWindows() ? Path.Combine(Environment.SystemDirectory, "cmd.exe") : "/bin/true";
            var exited = new TaskCompletionSource<string>();
            Action<string> onExit = id => exited.TrySetResult(id);
            Game.GameExited += onExit;
            try
            {
                Assert.Null(game.Play(false, true, false, false, data, null, null, null, 0, false));
                Assert.True(exited.Task.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("a1", exited.Task.Result);
            }
            finally
            {
                Game.GameExited -= onExit;
            }

            GameTimeTracker.Start(game);
            Thread.Sleep(1100);
            GameTimeTracker.Stop(null);
            WaitForSaves();
            Assert.True(Load().Games["a1"].PlayTime >= 1);
        }

        // The game's media are found by its title: the manual, else a manual among its additional
        // applications; its music; the images of the full-screen viewer in image type order, and the flip box
        // offered only with a back image.
        [Fact]
        public void ManualMusicAndImagesAreTheGamesOwnFiles()
        {
            var manual = Write("Manuals/Arcade/Alpha.pdf", "%PDF");
            var music = Write("Music/Arcade/Alpha-01.mp3", "");
            Write("Music/Arcade/Alphabet.mp3", "");
            var shot = Write("Images/Arcade/Screenshot - Gameplay/a1.png", "");
            var front = Write("Images/Arcade/Box - Front/Alpha-01.png", "");
            var game = new Game { Id = "a1", Title = "Alpha", Platform = "Arcade" };
            game.AdditionalApplications.Add(new AdditionalApplication { Name = "Manual (Japan)", ApplicationPath = "Docs/Alpha JP.pdf" });

            Assert.Equal(manual, game.GetManualPath());
            Assert.Equal(music, game.GetMusicPath());
            Assert.Equal(new[] { front, shot }, ImageTypes.GetList().SelectMany(t => game.GetImageFilePaths(t, false, false)));
            Assert.Null(game.GetActualRandomBackImage());

            File.Delete(manual);
            Assert.Equal("Docs/Alpha JP.pdf", game.GetManualPath());
        }

        // Marking a game refills the auto-populated playlists that filter on the flag; a playlist made, filled
        // and emptied by hand is saved each time.
        [Fact]
        public void FlagsRefillAutoPlaylistsAndHandMadePlaylistsAreSaved()
        {
            Write("Data/Platforms/Arcade.xml", "<PlatformGames><Games><Game><Id>a1</Id><Title>Alpha</Title><Platform>Arcade</Platform></Game>" +
                "<Game><Id>a2</Id><Title>Beta</Title><Platform>Arcade</Platform></Game></Games></PlatformGames>");
            Write("Data/Playlists/Picks.xml", "<Playlist><PlaylistId>p1</PlaylistId><Name>Picks</Name><AutoPopulate>true</AutoPopulate>" +
                $"<Filters><PlaylistFilter><FieldKey>{Fields.Favorite.Key}</FieldKey><ComparisonTypeKey>{FieldComparisonTypes.IsTrue.Key}</ComparisonTypeKey>" +
                "</PlaylistFilter></Filters></Playlist>");
            var data = Load();
            string[] Picks() => Root.DataManager.Playlists["p1"].GetGames(true, false, false, false, false, false, false, false).Select(g => g.Id).ToArray();
            Assert.Empty(Picks());

            data.BackgroundReloadSave(() =>
            {
                data.Games["a2"].Favorite = true;
                foreach (var p in data.Playlists.Values.Where(p => p.AutoPopulate && p.Filters.Any(f => f.FieldKey == Fields.Favorite.Key)))
                {
                    p.UpdateGameCache();
                }
            });
            WaitForSaves();
            Assert.Equal(new[] { "a2" }, Picks());

            var mine = new Playlist("Mine");
            mine.AddGame((Game)data.Games["a1"], -1);
            data.Playlists.TryAdd(mine.PlaylistId, mine);
            data.Save(false);
            var reloaded = Load();
            Assert.Equal(new[] { "a1" }, reloaded.Playlists[mine.PlaylistId].PlaylistGames.Select(g => g.GameId));

            reloaded.Playlists[mine.PlaylistId].RemoveGame((Game)reloaded.Games["a1"]);
            reloaded.Save(false);
            Assert.Empty(Load().Playlists[mine.PlaylistId].PlaylistGames);
        }

        // The community high scores come from the games database, best first.
        [Fact]
        public void HighScoresAreReadBestFirst()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            var served = Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/games/42/highscores"
                    ? "<HighScores><HighScore><Player>ANN</Player><Score>900</Score></HighScore><HighScore><Player>BOB</Player><Score>1500</Score></HighScore></HighScores>"
                    : "<HighScores/>");
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            });
            ServiceAddresses.GamesDatabase = address;
            try
            {
                Assert.Equal(new[] { ("BOB", 1500L), ("ANN", 900L) }, GamesDatabase.GetHighScores(42));
                Assert.True(served.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                ServiceAddresses.GamesDatabase = string.Empty;
            }
        }

        // Pause key: with keyboard automation off (the default), the plain pause key alone installs the keyboard hook.
        // The hook is Win32's, so off Windows its installation shows as that library missing; the keys it reads are
        // WPF's and are not run here.
        [Fact]
        public void PlainPauseKeyInstallsTheKeyboardHookWithoutAutomation()
        {
            var s = new BigBoxSettings();
            Action initialize = () => KeyboardAutomation.Initialize(s.EnableKeyboardAutomation, s.KeyboardAutomationHoldKey, 0, 0, 0, 0,
                s.KeyboardGamePause, s.KeyboardAutomationGamePauseKey, null, null, 0, s.KeyboardAutomationScreenshot);
            initialize();

            s.KeyboardGamePause = 19;
            var installed = Record.Exception(initialize);
            KeyboardAutomation.Kill();
            Assert.True(OperatingSystem.IsWindows() ? installed == null : installed is DllNotFoundException);
        }
    }
}
