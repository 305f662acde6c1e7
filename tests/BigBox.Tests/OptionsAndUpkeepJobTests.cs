using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.GameControllers;
using Unbroken.ValtaLor.Windows.Integrations;
using Xunit;

namespace BigBox.Tests
{
    // The options, recordings and backup jobs' parts that run without WPF. The options screen, the image cache,
    // the attract mode timer, the PIN keypad, the themes demo, the marquee window, the shell toggle, the volume
    // keys and the keyboard hooks are WPF or Win32 and are not run here.
    public class OptionsAndUpkeepJobTests : TempRootTests
    {
        public OptionsAndUpkeepJobTests() : base("bigbox-options")
        {
            Load();
        }

        private static T Item<T>(OptionsPage page, string name) where T : IOptionsItem =>
            page.MenuItems.OfType<T>().First(i => (string)i.GetType().GetProperty("Name").GetValue(i) == name);

        // Options (J35): the pages write the settings the key handler, attract mode and the controller loop read;
        // the theme lists hold folder names; the themes demo items stay premium-only.
        [Fact]
        public void OptionsPagesWriteWhatTheProgramReads()
        {
            var s = new BigBoxSettings();
            Item<OptionsKeyboardMappingItem>(OptionsPages.GetKeyboardMappingsPage(s), Strings.LabelUp).SetAllValues(24, 25, 0, 0);
            Assert.Equal(new[] { 24, 25, 0, 0 }, new[] { s.KeyboardUp, s.KeyboardUp2, s.KeyboardUp3, s.KeyboardUp4 });

            var wait = Item<OptionsListItem>(OptionsPages.GetAttractModePage(s), Strings.LabelWaitTime);
            wait.Next();
            Assert.Equal(120, s.AttractModeDelay);

            Assert.All(OptionsPages.GetThemesDemoPage(s).MenuItems, i => Assert.True((bool)i.GetType().GetProperty("RequiresPremium").GetValue(i)));

            Directory.CreateDirectory(Path.Combine(_root, "Themes", "Default"));
            Directory.CreateDirectory(Path.Combine(_root, "Themes", "Neon"));
            Assert.Equal(new[] { "Default", "Neon" }, OptionsPages.Themes.Keys.OrderBy(k => k));

            var select = Item<OptionsControllerBindingItem>(OptionsPages.GetGameControllerMappingsPage(), Strings.LabelSelect);
            select.AddBindingPair(ControllerBinding.Button1, ControllerBinding.None);
            Assert.Equal("Button1", select.Text);
            var pressed = new GameControllerStatus(new GamepadState(), new GamepadState { Buttons = 0x1000 }, Root.DataManager.InputBindings.Values);
            Assert.True(pressed.GetWasBindingJustPressedForAction(InputAction.Accept));
        }

        // Recordings (J43): the videos OBS wrote into its profile's folder after the launch are the new ones.
        [Fact]
        public void RecordingsMadeSinceTheLaunchAreFound()
        {
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            var videos = Directory.CreateDirectory(Path.Combine(_root, "Videos")).FullName;
            File.WriteAllText(Path.Combine(videos, "before.mkv"), "");
            File.SetCreationTime(Path.Combine(videos, "before.mkv"), DateTime.Now.AddHours(-1));
            var profile = Directory.CreateDirectory(Path.Combine(_root, "config", "obs-studio", "basic", "profiles", "Main")).FullName;
            File.WriteAllText(Path.Combine(_root, "config", "obs-studio", "global.ini"), "[Basic]\nProfileDir=Main\n");
            File.WriteAllText(Path.Combine(profile, "basic.ini"), $"[Output]\nMode=Simple\n[SimpleOutput]\nFilePath={videos}\n");
            try
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_root, "config"));
                ObsStudio.PrepareBeforeGameLaunch();
                // File times come from the kernel's coarse clock, which may lag the launch time by a tick.
                Thread.Sleep(50);
                File.WriteAllText(Path.Combine(videos, "run.mkv"), "");
                File.WriteAllText(Path.Combine(videos, "notes.txt"), "");

                Assert.Equal(new[] { Path.Combine(videos, "run.mkv") }, ObsStudio.GetNewVideos());
                Assert.Empty(ObsStudio.GetNewVideos());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        // Backups (J46): the data folder is zipped and only the ten newest backups of a name are kept.
        [Fact]
        public void AutomaticBackupZipsTheDataAndKeepsTheNewestTen()
        {
            Directory.CreateDirectory(Path.Combine(_root, "Data"));
            File.WriteAllText(Path.Combine(_root, "Data", "Settings.xml"), "<Settings />");
            var backups = Directory.CreateDirectory(Path.Combine(_root, "Backups")).FullName;
            for (var i = 0; i < 10; i++)
            {
                File.WriteAllText(Path.Combine(backups, $"Start 2020-01-01 00-00-0{i}.zip"), "");
            }

            DataBackup.AutoBackup("Start");

            var kept = Directory.GetFiles(backups, "Start *.zip").Select(Path.GetFileName).ToList();
            Assert.Equal(10, kept.Count);
            Assert.DoesNotContain("Start 2020-01-01 00-00-00.zip", kept);
            using var zip = ZipFile.OpenRead(Path.Combine(backups, kept.Max(StringComparer.Ordinal)));
            Assert.Equal("Settings.xml", zip.Entries.Single().FullName);
        }
    }
}
