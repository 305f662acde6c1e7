/*
 * Menu action that opens the selected game's folder through Game.OpenFolder.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class OpenFolderMenuAction : MenuActionBase
	{
		public OpenFolderMenuAction(Game game) : base(game) {}

		public override void OnEnter()
		{
			Game.OpenFolder();
		}
	}
}
