/*
 * Supplies a game thumbnail for the filter box lists and creates missing thumbnails in the
 * background. The constructor only sets up the shared pending list. Init must then supply Game and
 * ImageGroup, because the constructor assigns ImageGroup before Game exists and so leaves the path
 * null. Image checks the path, then .png, then .jpg. If none exists, it queues one build per path,
 * waits half a second, builds the file, and then on the dispatcher notifies every item with that
 * path in both the top and bottom box lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public class ThumbnailGameViewModel : GameViewModelBase, IViewAware, IDisposable
	{
		private readonly FiltersViewModelBase m_FiltersViewModel;

		private bool m_Disposed;

		private string m_ThumbnailPath;

		/// <summary>
		/// Shared across instances: a path listed here makes Image return UnsetValue without
		/// queuing again.
		/// </summary>
		private static List<string> s_PendingThumbnails;

		private object m_View;

		private string m_ImageGroup;

		public string ImageGroup
		{
			get
			{
				return m_ImageGroup;
			}
			set
			{
				m_ImageGroup = value;
				m_ThumbnailPath = Game?.GetBigBoxThumbnailFilePath(value);
				((PropertyChangedBase)this).NotifyOfPropertyChange<object>((Expression<Func<object>>)(() => Image));
			}
		}

		private object View
		{
			get
			{
				return m_View;
			}
			set
			{
				m_View = value;
			}
		}

		public object Image
		{
			get
			{
				// There is no display gate here, so every read can check the files.
				string thumbnailPath = m_ThumbnailPath;
				if (!File.Exists(thumbnailPath))
				{
					if (File.Exists(thumbnailPath + ".png"))
					{
						return thumbnailPath + ".png";
					}
					if (!File.Exists(thumbnailPath + ".jpg"))
					{
						if (s_PendingThumbnails.Contains(thumbnailPath))
						{
							return DependencyProperty.UnsetValue;
						}
						// Added before queuing, so reads that arrive while the build runs go
						// straight to UnsetValue.
						s_PendingThumbnails.Add(m_ThumbnailPath);
						string imageGroup = ImageGroup;
						Game game = Game;
						Threading.Queue(new System.Action(() =>
						{
							// Pauses 500 ms inside the queued work before building.
							Thread.Sleep(500);
							ThumbnailManager.CreateThumbnail(imageGroup, game, thumbnailPath, int.Parse(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().CoverFlowImageQuality), -1, 0, null);
							Threading.Invoke(new System.Action(() =>
							{
								// Both lists are checked because items with the same path may be
								// in either one.
								if (m_FiltersViewModel?.TopBoxesViewModel != null)
								{
									foreach (ThumbnailGameViewModel item in m_FiltersViewModel.TopBoxesViewModel.Items.Cast<ThumbnailGameViewModel>().Where(box => box.m_ThumbnailPath == thumbnailPath))
									{
										item.NotifyOfPropertyChange(() => Image);
									}
								}
								if (m_FiltersViewModel?.BottomBoxesViewModel != null)
								{
									foreach (ThumbnailGameViewModel item2 in m_FiltersViewModel.BottomBoxesViewModel.Items.Cast<ThumbnailGameViewModel>().Where(box => box.m_ThumbnailPath == thumbnailPath))
									{
										item2.NotifyOfPropertyChange(() => Image);
									}
								}
							}), DispatcherPriority.Input);
						}));
						return DependencyProperty.UnsetValue;
					}
					return thumbnailPath + ".jpg";
				}
				return thumbnailPath;
			}
		}

		public event EventHandler<ViewAttachedEventArgs> ViewAttached;

		public ThumbnailGameViewModel(FiltersViewModelBase filtersViewModel, string imageGroup)
		{
			// Game is still null here, so the path stays null until Init.
			ImageGroup = imageGroup;
			m_FiltersViewModel = filtersViewModel;
			if (s_PendingThumbnails == null)
			{
				s_PendingThumbnails = new List<string>();
			}
		}

		public void AttachView(object view, object context = null)
		{
			View = view;
			Remeasure();
		}

		public object GetView(object context = null)
		{
			return View;
		}

		/// <summary>
		/// Game is set first so ImageGroup can derive the path; then the Game and Image notices
		/// refresh the bindings.
		/// </summary>
		public void Init(Game game, string imageGroup)
		{
			Game = game;
			ImageGroup = imageGroup;
			((PropertyChangedBase)this).NotifyOfPropertyChange<Game>((Expression<Func<Game>>)(() => Game));
			((PropertyChangedBase)this).NotifyOfPropertyChange<object>((Expression<Func<object>>)(() => Image));
		}

		/// <summary>
		/// Makes bindings re-run the Image getter, which checks the files again and may queue a
		/// build.
		/// </summary>
		public void RefreshImage()
		{
			((PropertyChangedBase)this).NotifyOfPropertyChange<object>((Expression<Func<object>>)(() => Image));
		}

		public void Remeasure()
		{
			if (((UserControl)View)?.Content is FrameworkElement frameworkElement && frameworkElement.FindName("Image") is System.Windows.Controls.Image image)
			{
				double screenHeight = WpfTools.ScreenHeight;
				// About 191 pixels tall on a 1080-pixel screen.
				image.Height = screenHeight / 5.65;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			// Repeat calls and calls with disposing set to false do nothing.
			if (!m_Disposed && disposing)
			{
				View = null;
				GarbageCollection.Process();
				m_Disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
