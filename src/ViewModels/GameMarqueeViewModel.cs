/*
 * Backs the marquee display for one game: it exposes the game and its marquee image path, and
 * shows the title only when that path is null. After a view is attached, its first Loaded event
 * marks each FlowVideo found inside it as in the marquee. Turning IsActive off mutes those videos
 * and remembers each one's audio setting; turning it back on restores them. Dispose clears image
 * sources and disposes disposable visual children through Threading.Invoke, then drops the view.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public class GameMarqueeViewModel : PropertyChangedBase, IViewAware, IDisposable
	{
		public bool IsActive
		{
			get => isActive;
			set
			{
				// Repeated sets are ignored, so a second false cannot overwrite the saved audio
				// states with the already-muted false values.
				if (isActive == value) return;
				isActive = value;

				if (isActive)
				{
					// Restores the states saved at the last deactivation; entries stay in the
					// dictionary until the next deactivation clears them.
					foreach (var oldAudio in oldAudios)
						oldAudio.Key.PlayAudio = oldAudio.Value;
				}
				else
				{
					// Cleared first so that videos no longer in the view are not restored later.
					oldAudios.Clear();
					if (View is UserControl uc)
					{
						foreach (FlowVideo flow in ChildViewModelBase.FindVisualChildren<FlowVideo>(uc))
						{
							oldAudios[flow] = flow.PlayAudio;
							flow.PlayAudio = false;
						}
					}
				}

				NotifyOfPropertyChange(() => IsActive);
			}
		}

		public GameMarqueeViewModel(Game game)
		{
			oldAudios = new Dictionary<FlowVideo, bool>();
			SelectedGame = game;
			// Starts active, so the first deactivation is the one that records and mutes audio.
			isActive = true;
		}

		/// <summary>
		/// Maps each muted video to the PlayAudio value it had before muting.
		/// </summary>
		readonly Dictionary<FlowVideo, bool> oldAudios;
		bool isActive;
		bool disposed;
		Game? selectedGame;

		public event EventHandler<ViewAttachedEventArgs>? ViewAttached;
		public object? View { get; private set; }

		public Game? SelectedGame
		{
			get => selectedGame;
			set
			{
				if (ReferenceEquals(selectedGame, value)) return;
				selectedGame = value;
				NotifyOfPropertyChange(() => SelectedGame);
			}
		}

		/// <summary>The game's marquee image, or null when it has none.</summary>
		public string? MarqueeImagePath => SelectedGame?.GetActualRandomMarqueeImage();

		/// <summary>The title is shown only when the game has no marquee image.</summary>
		public Visibility TitleVisibility => MarqueeImagePath == null ? Visibility.Visible : Visibility.Collapsed;

		public void AttachView(object view, object? context = null)
		{
			// The Loaded handler moves from the old view to the new one, so only the current view
			// is flagged.
			if (View is UserControl oldUserControl)
				oldUserControl.Loaded -= UserControl_Loaded;
			View = view;
			ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
			if (View is UserControl newUserControl)
				newUserControl.Loaded += UserControl_Loaded;
		}

		public object GetView(object? context = null) => View!;

		private void UserControl_Loaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (!(sender is UserControl uc)) return;
			// Unsubscribes at once, so the flagging runs a single time per attach.
			uc.Loaded -= UserControl_Loaded;
			foreach (FlowVideo flow in ChildViewModelBase.FindVisualChildren<FlowVideo>(uc))
			{
				flow.IsInMarquee = true;
			}
		}

		private void Dispose(bool disposing)
		{
			// Only the first explicit Dispose does any work.
			if (disposed || !disposing) return;
			disposed = true;
			Threading.Invoke(() => {
				// Images lose their sources, and other disposable children are disposed.
				foreach (DependencyObject child in ChildViewModelBase.GetAllVisualChildren(View as DependencyObject))
				{
					Image? image = child as Image;
					if (image != null)
						image.Source = null;
					else if (child is IDisposable d)
						d.Dispose();
				}
			}, DispatcherPriority.Input);
			View = null;
			GarbageCollection.Process();
		}

		public void Dispose() => Dispose(true);
	}
}
