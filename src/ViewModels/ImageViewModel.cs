/*
 * Shows either a fixed image source or, for a game, a FlowModel cover control inside a
 * Caliburn.Micro view. The game constructor builds the FlowModel through Threading.Invoke, and
 * AttachView picks its path by whether that model is set. With a model, AttachView wraps it in a
 * uniformly stretching Viewbox as the view's content; otherwise it puts the source into an Image
 * found in the view. Dispose clears image sources and disposes the model and any disposable visual
 * children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class ImageViewModel : PropertyChangedBase, IViewAware, IDisposable
{
	private FlowModel theModel;

	private ImageSource theImageSource;

	private Image theImage;

	private bool isAttached;

	private bool isDisposed;

	private object theView;

	public event EventHandler<ViewAttachedEventArgs>? ViewAttached;

	public ImageViewModel(Game game)
	{
		var dataContextGame = game;
		MaxHeight = double.PositiveInfinity;
		// theModel is only assigned inside this Threading.Invoke call at Input priority.
		Threading.Invoke(() =>
		{
			theModel = new FlowModel(resetCover: true)
			{
				SizeMatchMultiplier = 500,
				CanManuallyRotate = true
			};
			theModel.DataContext = dataContextGame;
		}, DispatcherPriority.Input);
	}

	public ImageViewModel(ImageSource imageSource)
	{
		theImageSource = imageSource;
		MaxHeight = double.PositiveInfinity;
	}

	public ImageViewModel(ImageSource imageSource, double maxHeight)
	{
		theImageSource = imageSource;
		MaxHeight = maxHeight;
	}

	public double MaxHeight { get; set; }

	public void AttachView(object newView, object? context = null)
	{
		// Only the first call attaches, so GetView keeps returning the first view.
		if (isAttached)
		{
			return;
		}
		isAttached = true;
		theView = newView;
		// The content is used if it is itself an Image, otherwise the first Image in its visual
		// tree; if none is found the method returns without raising ViewAttached, with isAttached
		// left true.
		if (theModel == null)
		{
			var contentControl = ((UserControl) theView)?.Content;
			theImage = contentControl as Image;
			if (theImage == null)
			{
				if (((UserControl) theView)?.Content is not DependencyObject contentDependencyObject)
				{
					return;
				}
				var images = ChildViewModelBase.FindVisualChildren<Image>(contentDependencyObject).ToList();
				if (images.Count <= 0)
				{
					return;
				}
				theImage = images[0];
			}
			theImage.Source = theImageSource;
			this.ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
		}
		else
		{
			// A view that is not a UserControl gets no content, but ViewAttached is still raised.
			var view = theView as UserControl;
			if (view != null)
			{
				var vb = new Viewbox
				{
					Stretch = Stretch.Uniform,
					StretchDirection = StretchDirection.Both,
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = VerticalAlignment.Stretch,
					Child = theModel
				};
				view.Content = vb;
			}
			this.ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
		}
	}

	public object GetView(object? context = null)
	{
		return theView;
	}

	protected virtual void Dispose(bool disposing)
	{
		// Repeat calls and calls with disposing false do nothing.
		if (isDisposed || !disposing)
		{
			return;
		}
		Threading.Invoke(Dispose, DispatcherPriority.Input);
		theImageSource = null;
		theView = null;
		GarbageCollection.Process();
		isDisposed = true;
		return;

		void Dispose()
		{
			if (theImage != null)
			{
				theImage.Source = null;
				theImage = null;
			}
			if (theModel != null)
			{
				theModel.Dispose();
			}
			theModel = null;
			if (theView is not FrameworkElement fe)
			{
				return;
			}
			var visualChildren = ChildViewModelBase.GetAllVisualChildren(fe);
			foreach (var dep in visualChildren)
			{
				// The switch takes the first matching case, so an Image only has its source
				// cleared and is never disposed here.
				switch (dep)
				{
					case Image img:
						img.Source = null;
						break;
					case IDisposable disposable:
						disposable.Dispose();
						break;
				}
			}
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
	}
}
