using Unbroken.ValtaLor.Windows.ViewModels;
using Xunit;

namespace BigBox.Tests
{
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
