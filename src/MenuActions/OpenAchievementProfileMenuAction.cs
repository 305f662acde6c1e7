/*
 * Opens the achievement profile popup on the main view model, either from the menu or through the
 * static Go helpers.
 */
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    public class OpenAchievementProfileMenuAction : MenuActionBase
    {
        public const float PercentageWidth = 0.75f;

        public const float PercentageHeight = 0.9f;

        public OpenAchievementProfileMenuAction(Game game) : base(game)
        {
        }

        public override void OnEnter()
        {
            Go();
        }

        public static void Go()
        {
            App.MainViewModel.ShowPopup(new AchievementProfilePopupViewModel());
        }

        /// <summary>
        /// A null view model falls back to a new one, so passing null behaves like Go().
        /// </summary>
        public static void Go(AchievementProfilePopupViewModel viewModel)
        {
            App.MainViewModel.ShowPopup(viewModel ?? new AchievementProfilePopupViewModel());
        }
    }
}
