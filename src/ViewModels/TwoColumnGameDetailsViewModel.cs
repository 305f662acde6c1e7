/*
 * Lays out a two-column game details screen and chooses between a clear logo image and a text
 * title. The constructor picks a random "Clear Logo" file. If one exists, the title is hidden and
 * the logo's visibility follows the theme's ShowGameTitle setting; otherwise the title follows
 * that setting. The logo bitmap is queued on ImageLoader only when both a path and the view's Logo
 * element are known, so both LogoPath and AttachView call LoadLogo. Remeasure sizes fonts, margins
 * and widths in proportion to the screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public class TwoColumnGameDetailsViewModel : GameDetailsViewModelBase
	{
		private double ScreenHeight;
		private double ScreenWidth;

		public TwoColumnGameDetailsViewModel(Game game, FilterType filterType) : base(game, filterType)
		{
			string clearLogo = game.GetRandomImageFilePath("Clear Logo");
			if (!string.IsNullOrEmpty(clearLogo))
			{
				LogoPath = clearLogo;
				TitleVisibility = Visibility.Hidden;
				LogoVisibility = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowGameTitle ? Visibility.Visible : Visibility.Hidden;
			}
			else
			{
				TitleVisibility = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowGameTitle ? Visibility.Visible : Visibility.Hidden;
				LogoVisibility = Visibility.Hidden;
			}
		}

		public string LogoPath {
			get => logoPath;
			set
			{
				if (value == logoPath) return;
				logoPath = value;
				// A new path starts a load instead of raising a change notification.
				LoadLogo();
			}
		}

		public Visibility LogoVisibility {
			get => logoVisibility;
			set {
				logoVisibility = value;
				NotifyOfPropertyChange(() => LogoVisibility);
			}
		}

		string logoPath;
		Visibility logoVisibility;
		Image? logo_image;
		bool disposed;
		/// <summary>
		/// Set when a load is queued and not cleared anywhere here, so each instance queues at most
		/// one logo load.
		/// </summary>
		bool loading_logo;

		/// <summary>
		/// Every size is derived from the screen. At a height of 1080, the title font is 1080/24.5
		/// ≈ 44.1 and its margin is 1080/113.7 ≈ 9.5. The details font is 1080/32.5 ≈ 33.2 and the
		/// canvas margin is 1080/56.85 ≈ 19.0. At a width of 1920, the notes width is 1920/3.8 ≈
		/// 505.3. Any named element that is missing is skipped.
		/// </summary>
		public override void Remeasure()
		{
			ContentControl? userControl = View as UserControl;
			FrameworkElement? root = userControl?.Content as FrameworkElement;
			if (root != null)
			{
				ScreenHeight = WpfTools.ScreenHeight;
				ScreenWidth = WpfTools.ScreenWidth;
				TextBlock title = root.FindName("Title") as TextBlock;
				if(title != null)
				{
					title.FontSize = ScreenHeight / 24.5;
					title.Margin = new Thickness(0, 0, 0, ScreenHeight / 113.7);
				}
				Image logo = root.FindName("Logo") as Image;
				if (logo != null)
				{
					logo.Margin = new Thickness(0, 0, 0, ScreenHeight / 113.7);
				}
				TextBlock details = root.FindName("Details") as TextBlock;
				if(details != null)
					details.FontSize = ScreenHeight / 32.5;
				Canvas detail_canvas = root.FindName("DetailsCanvas") as Canvas; 
				if(detail_canvas != null)
					detail_canvas.Margin = new Thickness(0, 0, 0, ScreenHeight / 56.85);
				TextBlock scrollingDetails = root.FindName("ScrollingDetails") as TextBlock;
				if(scrollingDetails != null)
				{
					scrollingDetails.FontSize = ScreenHeight / 32.5;
					scrollingDetails.Margin = new Thickness(0, 0, 0, ScreenHeight / 56.85);
				}
				TextBlock notes = root.FindName("GameNotes") as TextBlock;
				if(notes != null)
					notes.Width = ScreenWidth / 3.8;
			}
		}

		public override void AttachView(object view, object context = null)
		{
			base.AttachView(view, context);
			ContentControl? userControl = View as UserControl;
			FrameworkElement? root = userControl?.Content as FrameworkElement;
			if (root != null)
			{
				logo_image = root.FindName("Logo") as Image;
				// The path may already be set by the constructor before the view exists, so the
				// load is retried here once the Logo element is found.
				LoadLogo();
			}
		}

		void LoadLogo()
		{
			// Skips the load when no Logo element or path is known yet, or when a load is already
			// queued.
			if(!loading_logo && logo_image != null && !String.IsNullOrEmpty(logoPath))
			{
				loading_logo = true;
				ImageLoader.Enqueue(logoPath, SetLogo);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed || !disposing)
				return;
			disposed = true;
			// The rating image is disposed before the visual tree is cleared.
			RatingImage?.Dispose();
			Threading.Invoke(() => {
				if (View is FrameworkElement view)
				{
					foreach (DependencyObject child in ChildViewModelBase.GetAllVisualChildren(view))
					{
						Image? image = child as Image;
						if (image != null)
							image.Source = null;
						else if (child is IDisposable d)
							d.Dispose();
					}
				}
			}, DispatcherPriority.Input);
			// Nulling this lets a late SetLogo callback find nothing to update.
			logo_image = null;
			View = null;
			GarbageCollection.Process();
		}

		void SetLogo(ImageSource i)
		{
			// ImageLoader calls this as its completion callback, and the image is assigned through
			// Threading.Invoke; the null check covers a view that has already been disposed.
			Threading.Invoke(() => {
				if (logo_image is not null)
					logo_image.Source = i;
			}, DispatcherPriority.Input);
		}
	}
}
