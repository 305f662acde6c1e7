/*
 * Opens the current game's manual, following the global BigBox setting for the built-in PDF
 * reader. With the setting off, the game's own OpenManual does the opening. With it on, the manual
 * path is made full and handed to ShowWeb along with the view model given to the constructor.
 */
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
    public class ViewManualMenuAction : MenuActionBase
    {
        private readonly Game _game;
        private readonly ChildViewModelBase _fromViewModel;

        public ViewManualMenuAction(Game game, ChildViewModelBase fromViewModel) : base(game)
        {
            _game = game;
            _fromViewModel = fromViewModel;
        }

        public override void OnEnter()
        {
            if (!Root.DataManager.GetGlobalBigBoxSettings().UseBuiltInPdfReaderForManuals)
            {
                _game.OpenManual();
                return;
            }
            string fullPath = FileHelper.GetFullPath(_game.GetManualPath());
            App.MainViewModel.ShowWeb(fullPath, _fromViewModel);
        }
    }
}
