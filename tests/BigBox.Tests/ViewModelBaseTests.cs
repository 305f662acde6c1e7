/*
 * Exercises PauseViewModelBase through TestPause, whose sound hooks only count calls, so the tests
 * can check where the selection lands and how often each sound plays. The second test puts a live
 * process in the static GameBase.LaunchingProcess, hence the shared-state collection, and checks
 * that choosing Exit ends it.
 */
using System;
using System.Diagnostics;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.ViewModels;
using Xunit;

namespace BigBox.Tests
{
    [Collection("Shared static state")]
    public class ViewModelBaseTests
    {
        [Fact]
        public void PauseMenuMovesAndRunsTheChosenOption()
        {
            var pause = new TestPause();
            var chosen = "";
            pause.AddOption("Resume", () => chosen = "Resume");
            pause.AddOption("Save", () => chosen = "Save");
            pause.AddOption("Exit", () => chosen = "Exit");

            // From Resume, -1 with false wraps to Exit, while with true +1 stays on Exit and -3
            // stops at Resume. The blocked move plays no sound, so Moves is 2.
            pause.MoveSelection(-1, false);
            Assert.Equal("Exit", pause.SelectedOption);
            pause.MoveSelection(1, true);
            Assert.Equal("Exit", pause.SelectedOption);
            pause.MoveSelection(-pause.Options.Count, true);
            Assert.Equal("Resume", pause.SelectedOption);
            Assert.Equal(2, pause.Moves);

            pause.MoveSelection(1, false);
            pause.SelectOption();
            Assert.Equal("Save", chosen);
            Assert.Equal(1, pause.Selects);
        }

        // Exit on the pause screen of a game whose emulator has no exit script ends the game's process.
        [Fact]
        public void PauseExitWithoutAnExitScriptEndsTheGame()
        {
            using var game = Process.Start(OperatingSystem.IsWindows() ? "powershell.exe" : "sleep", OperatingSystem.IsWindows() ? "-c Start-Sleep 60" : "60");
            GameBase.LaunchingProcess = game;
            var pause = new TestPause();
            // Only the constructor's effect on pause is used, and the instance itself is
            // discarded.
            new MainPauseViewModel(pause, null, null, null, null, null, null, null, true, true);

            pause.SelectedOption = Strings.LabelExit;
            pause.SelectOption();

            // The process would otherwise sleep for 60 seconds, so its exit within 10 shows that
            // the Exit option ended it.
            Assert.True(game.WaitForExit(10000));
        }

        private class TestPause : PauseViewModelBase
        {
            public TestPause()
                : base(null)
            {
            }

            public int Moves { get; private set; }

            public int Selects { get; private set; }

            public override bool ResumeGame() => false;

            public override void PlaySelectSound() => Selects++;

            public override void PlayMoveSound() => Moves++;

            public override void PlayBackSound()
            {
            }
        }
    }
}
