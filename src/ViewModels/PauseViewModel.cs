/*
 * Supplies the pause screen's behaviour on top of PauseViewModelBase. Resuming calls the main view
 * model's GamePause and reports false. The three sound hooks forward to the main view model's
 * sound player and do nothing when either one is null.
 */
using System.Windows;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class PauseViewModel : PauseViewModelBase
    {
        #region Constructors

        public PauseViewModel(Game game)
            : base(game)
        {
        }

        #endregion

        #region Methods

        public override bool ResumeGame()
        {
            App.MainViewModel.GamePause();
            return false;
        }

        public override void PlaySelectSound()
        {
            App.MainViewModel?.Sound?.PlaySelect();
        }

        public override void PlayMoveSound()
        {
            // Passes false to PlayMove; what that flag selects is decided by the sound player.
            App.MainViewModel?.Sound?.PlayMove(false);
        }

        public override void PlayBackSound() => App.MainViewModel?.Sound?.PlayBack();
        #endregion
    }
}
