using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	/// <summary>
	/// Opens the full details page of the game; does nothing without a game.
	/// </summary>
	public class FullDetailsMenuAction : MenuActionBase
	{
		public FullDetailsMenuAction(Game game)
			: base(game)
		{
		}

		public override void OnEnter()
		{
			if (Game != null)
			{
				Threading.Invoke(() => App.MainViewModel.ShowGame(Game, FilterType.Platform));
			}
		}
	}
}
