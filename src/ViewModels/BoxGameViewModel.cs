/*
 * Serves one game's box image to a cover-flow style list and builds a cached image when none
 * exists. ImageGroup turns the group into a cache path through the game. Image tries that path as
 * given, then with .png, then with .jpg. If none exists, it queues one build per path and returns
 * DependencyProperty.UnsetValue. When the build finishes, every list item with that path is told
 * to re-read Image. IsDisplayed gates all of this, and AttachView sizes the view before raising
 * ViewAttached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public class BoxGameViewModel : GameViewModelBase, IViewAware, IDisposable
	{
		private readonly BoxesGamesViewModel m_BoxesGamesViewModel;

		private string m_ImageGroup;

		private object m_View;

		private bool m_Disposed;

		private string m_ImagePath;

		/// <summary>
		/// Paths with a build already queued, shared by all instances, so two boxes for the same
		/// file cause only one build.
		/// </summary>
		private static List<string> s_PendingImages;

		private static string s_NoImagePath;

		private bool m_IsDisplayed;

		public string ImageGroup
		{
			get
			{
				return m_ImageGroup;
			}
			set
			{
				m_ImageGroup = value;
				// The path is null when Game is null; the constructor assigns Game first so the
				// path is ready here.
				m_ImagePath = Game?.GetBigBoxCacheFilePath(value);
				((PropertyChangedBase)this).NotifyOfPropertyChange<object>((Expression<Func<object>>)(() => Image));
			}
		}

		public object Image
		{
			get
			{
				// Hidden boxes check no files and queue no builds.
				if (!IsDisplayed)
				{
					return DependencyProperty.UnsetValue;
				}
				string imagePath = m_ImagePath;
				if (!File.Exists(imagePath))
				{
					if (!File.Exists(imagePath + ".png"))
					{
						if (!File.Exists(imagePath + ".jpg"))
						{
							// A path already in the list returns UnsetValue without queuing a
							// second build.
							if (!s_PendingImages.Contains(imagePath))
							{
								s_PendingImages.Add(imagePath);
								// Copied into locals so the queued work uses the group and game
								// current at request time.
								string imageGroup = ImageGroup;
								Game game = Game;
								Threading.Queue(new System.Action(() =>
								{
									ThumbnailManager.CreateThumbnail(imageGroup, game, imagePath, int.Parse(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().CoverFlowImageQuality), -1, 0, null);
									Threading.Invoke(new System.Action(() =>
									{
										if (m_BoxesGamesViewModel?.GamesListViewModel != null)
										{
											// Several boxes can share one cache path; each gets a
											// change notice so its binding re-reads Image and
											// finds the new file.
											foreach (BoxGameViewModel item in m_BoxesGamesViewModel.GamesListViewModel.Items.Cast<BoxGameViewModel>().Where(box => box.m_ImagePath == imagePath))
											{
												item.NotifyOfPropertyChange(() => Image);
											}
										}
									}), DispatcherPriority.Input);
								}));
								return DependencyProperty.UnsetValue;
							}
							return DependencyProperty.UnsetValue;
						}
						return imagePath + ".jpg";
					}
					return imagePath + ".png";
				}
				return imagePath;
			}
		}

		public bool IsDisplayed
		{
			get
			{
				return m_IsDisplayed;
			}
			set
			{
				// Only a real change raises Image; turning true makes the binding re-run the
				// getter and start loading.
				if (m_IsDisplayed != value)
				{
					m_IsDisplayed = value;
					((PropertyChangedBase)this).NotifyOfPropertyChange<object>((Expression<Func<object>>)(() => Image));
				}
			}
		}

		public object View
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

		public event EventHandler<ViewAttachedEventArgs> ViewAttached;

		public BoxGameViewModel(Game game, BoxesGamesViewModel boxesGamesViewModel, string imageGroup)
		{
			Game = game;
			m_BoxesGamesViewModel = boxesGamesViewModel;
			ImageGroup = imageGroup;
			// The first instance sets up the shared list and writes the NoImage resource to a temp
			// file path.
			if (s_PendingImages == null)
			{
				s_PendingImages = new List<string>();
				s_NoImagePath = Paths.GetTempFilePath();
				((System.Drawing.Image)Resources.NoImage).Save(s_NoImagePath);
			}
		}

		public void Remeasure()
		{
			// View is cast directly, so it must be null or a UserControl.
			if (((UserControl)View)?.Content is System.Windows.Controls.Image image)
			{
				// On a 1080-pixel screen the box image is 360 pixels tall.
				image.Height = WpfTools.ScreenHeight / 3.0;
			}
		}

		public void AttachView(object view, object context = null)
		{
			View = view;
			Remeasure();
			EventHandler<ViewAttachedEventArgs> viewAttached = ViewAttached;
			if (viewAttached != null)
			{
				viewAttached(this, new ViewAttachedEventArgs());
			}
		}

		public object GetView(object context = null)
		{
			return View;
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
