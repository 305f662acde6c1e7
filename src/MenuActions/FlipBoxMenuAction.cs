/*
 * Flips the game's box between front and back: with the theme's 3D model view turned on it hands
 * off to a new RotateModelsMenuAction, and otherwise it toggles Game.ShowBack and calls the
 * supplied image-update callback.
 */
using System;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class FlipBoxMenuAction : MenuActionBase
	{
		private readonly Action m_UpdateImageAction;

		public FlipBoxMenuAction(Game game, Action updateImageAction)
			: base(game)
		{
			m_UpdateImageAction = updateImageAction;
		}

		public override void OnEnter()
		{
			// With the 3D model image view, the flip is handed to RotateModelsMenuAction
			// instead.
			if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()?.Use3dModelImageView ?? false)
			{
				new RotateModelsMenuAction().OnEnter();
			}
			else
			{
				Game.ShowBack = !Game.ShowBack;

				m_UpdateImageAction();
			}
		}
	}
}
