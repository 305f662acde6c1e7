/*
 * Shows one ImageSource as a background in an attached view. AttachView uses the UserControl's
 * content when it is an Image, or else the first Image found among its visual descendants. It
 * assigns the source and raises ViewAttached. Dispose clears the view's visual tree and then drops
 * its own references.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class BackgroundViewModel : PropertyChangedBase, IViewAware, IDisposable
    {
        private ImageSource imageSource;

        private bool disposed;

        private Image image;
        private object view;

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public BackgroundViewModel(ImageSource imageSource)
        {
            this.imageSource = imageSource;
        }

        public void AttachView(object newView, object context = null)
        {
            view = newView;
            image = ((view as UserControl)?.Content) as Image;
            // The search runs only when the content is not itself an Image.
            if (image == null)
            {
                var test = view as UserControl;
                if (test?.Content is DependencyObject)
                {
                    var images = ChildViewModelBase.FindVisualChildren<Image>(test.Content as DependencyObject).ToList();
                    // With no Image found, the method returns before setting a source or raising
                    // ViewAttached, although the view stays stored.
                    if (images.Count == 0)
                        return;
                    image = images[0];
                } 
                else 
                {
                    return;
                }
            }
            image.Source = imageSource;
            ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
        }

        public object GetView(object context = null)
        {
            return view;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The clearing runs through Threading.Invoke before view is nulled, since
                    // ClearVisualChildren reads this.view.
                    Threading.Invoke(ClearVisualChildren, System.Windows.Threading.DispatcherPriority.Input);
                    // Set reference to null
                    this.imageSource = null;

                    this.image = null;
                    this.view = null;

                    GarbageCollection.Process();

                    this.disposed = true;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void ClearVisualChildren()
        {
            if (!(this.view is FrameworkElement fe))
            {
                return;
            }

            foreach (DependencyObject item in ChildViewModelBase.GetAllVisualChildren(fe))
            {
                // Only the first matching case runs, so an Image has its Source cleared but is
                // never disposed, and other IDisposable children are disposed.
                switch (item)
                {
                    case Image image:
                        image.Source = null;
                        break;
                    case IDisposable disposable:
                        disposable.Dispose();
                        break;
                }
            }
        }
    }
}
