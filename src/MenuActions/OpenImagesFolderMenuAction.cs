/*
 * Menu action that opens the selected game's images folder through Game.OpenImagesFolder.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class OpenImagesFolderMenuAction : MenuActionBase
	{
		public OpenImagesFolderMenuAction(Game game) : base(game) {}

		public override void OnEnter()
		{
			Game.OpenImagesFolder();
		}
	}
}
