/*
 * Shows a confirmation popup for removing the game from a playlist and hands it
 * RemoveFromPlaylist, which removes the game, saves data and then calls the optional OnRemoved
 * callback.
 */
using System;
using System.Globalization;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class RemoveFromPlaylistMenuAction : MenuActionBase
	{
		private Action m_OnRemoved;
		private readonly Playlist m_Playlist;

		public RemoveFromPlaylistMenuAction(Game game, Playlist playlist)
			: base(game)
		{
			m_Playlist = playlist;
		}

		public Action OnRemoved
		{
			get { return m_OnRemoved; }
			set { m_OnRemoved = value; }
		}

		public Playlist Playlist => m_Playlist;

		public override void OnEnter()
		{
			// RemoveFromPlaylist is handed to the popup, not called here; the message is filled
			// with the game title and the playlist name.
			App.MainViewModel.ShowPopup(
				new ConfirmPopupViewModel(
					null,
					string.Format(CultureInfo.CurrentCulture, Properties.Strings.MessageConfirmRemoveFromPlaylist, Game.Title, Playlist.Name),
					RemoveFromPlaylist
				)
			);
		}

		private void RemoveFromPlaylist()
		{
			// Remove the game from the playlist and call the callback so the list is updated
			Playlist.RemoveGame(Game);
			// Data is saved before OnRemoved runs, and a null OnRemoved is skipped.
			Root.DataManager.Save(false);
			OnRemoved?.Invoke();
		}
	}
}
