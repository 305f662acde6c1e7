/*
 * Drives a text-style game list view through Caliburn's IViewAware. AttachView keeps the view and
 * hooks the Items and Index list boxes so that each selection scrolls into view. It also grabs the
 * Logo image, starts loading it, sizes the named elements from the screen height and then raises
 * ViewAttached. ItemsVisible works out the visible row count lazily, and only once a view is
 * attached. The logo is loaded asynchronously and lands in ImageLoaded, which sets the image and
 * re-scrolls the item list. Dispose releases the items, the index entries and the view references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class TextListViewModel : ListViewModelBase, IViewAware
    {
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public TextListViewModel() 
        {
            // The factory lambda turns each text/action pair into a MenuItemViewModel, and the out
            // argument stores the index's visibility in the indexVisibility field.
            Index = MainViewModel.CreateIndex(
                (text, action) => new MenuItemViewModel(text, action, false),
                out indexVisibility,
                true);
        }

        public override int ItemsVisible
        {
            get
            {
                // While the count is still 0 and a view exists, InstantiateItems runs through
                // Threading.Invoke at Input priority, and the getter returns whatever the field
                // holds afterward. If the measurement leaves the count at 0, every later read
                // tries again.
                if (_visibleItemCount == 0 && View != null)
                    Threading.Invoke(InstantiateItems, System.Windows.Threading.DispatcherPriority.Input);
                return _visibleItemCount;
            }
        }

        object View { get; set; }
        Image _logoImage;
        int _visibleItemCount;

        public void AttachView(object view, object context = null)
        {
            View = view;

            // Named elements are looked up inside the UserControl's Content. A view that is not a
            // UserControl, or whose content is not a FrameworkElement, gets no hooks or logo, but
            // it is still remeasured and still raises ViewAttached.
            var control = View as UserControl;
            var frameworkElement = (control?.Content) as FrameworkElement;
            if (frameworkElement != null)
            {
                if (frameworkElement.FindName("Items") is ListBox listItems)
                    listItems.SelectionChanged += ListBoxSelectionChanged;

                if (frameworkElement.FindName("Index") is ListBox listIndex)
                    listIndex.SelectionChanged += ListBoxSelectionChanged;

                if (frameworkElement.FindName("Logo") is Image logoImage)
                {
                    // The reference is kept so that the asynchronous load can assign the Source
                    // later, and so that InitializeLogoImage has a target.
                    _logoImage = logoImage;
                    InitializeLogoImage();
                }
            }

            // Sizing happens before ViewAttached fires, so handlers see elements that already have
            // their screen-relative sizes.
            Remeasure();

            this.ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
        }

        static void ListBoxSelectionChanged(object sender, object e)
        {
            // The event args are never read, which is why ImageLoaded can call this with null. Any
            // exception from ScrollIntoView is swallowed.
            if (sender is ListBox listBox)
                try
                {
                    listBox?.ScrollIntoView(listBox.SelectedItem);
                }
                catch { }
        }

        public object GetView(object context = null)
        {
            return View;
        }

        public override void Remeasure()
        {
            var control = View as UserControl;
            var frameworkElement = (control?.Content) as FrameworkElement;
            if (frameworkElement != null)
            {
                // Every size is a fraction of the screen height. For example, with a height of
                // 1080 the title font is 1080/32.5 ≈ 33.2 and the index width is 1080/15 = 72.
                var screenHeight = WpfTools.ScreenHeight;


                if (frameworkElement.FindName("Logo") is Image logoImage)
                    logoImage.Margin = new Thickness(screenHeight / 45.48);

                if (frameworkElement.FindName("Title") is TextBlock titleText)
                {
                    titleText.FontSize = screenHeight / 32.5;
                    titleText.Padding = new Thickness(screenHeight / 94.75, 0, screenHeight / 63.167, screenHeight / 189.5);
                    titleText.Margin = new Thickness(0, screenHeight / 90.96, 0, screenHeight / 90.96);
                }

                if (frameworkElement.FindName("Index") is ListBox index)
                    index.Width = screenHeight / 15d;
            }

            // Items are remeasured even when no view is attached. TextGameViewModel and
            // MenuItemViewModel entries each get their own Remeasure call.
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is TextGameViewModel textGameVM)
                    {
                        textGameVM.Remeasure();
                    }

                    (item as MenuItemViewModel)?.Remeasure();
                }
            }
        }

        public override void InitializeLogoImage()
        {
            // The flag is set before enqueuing so that repeated calls never queue the logo twice.
            // The load also needs the Logo element to have been found and a non-empty logoPath.
            if (!logoImageLoaded &&  _logoImage != null && !string.IsNullOrEmpty(logoPath))
            {
                logoImageLoaded = true;
                ImageLoader.Enqueue(logoPath, ImageLoaded);
            }
        }



        bool disposed;
        /// <summary>
        /// Work happens only when disposing is true, so a call with false leaves disposed unset.
        /// Items and index entries are disposed, the lists cleared, and the collections nulled
        /// before GarbageCollection.Process runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (Items != null)
                    {
                        foreach (var item in Items)
                        {
                            if (item is IDisposable disposable)
                                disposable.Dispose();
                        }

                        Items.Clear();
                        Items = null;
                    }

                    if (Index != null)
                    {
                        foreach (var item in Index)
                        {
                            (item as IDisposable)?.Dispose();
                        }

                        Index.Clear();
                        Index = null;
                    }

                    _logoImage = null;
                    View = null;

                    GarbageCollection.Process();

                    disposed = true;   
                }
            }
        }

        public override void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The count comes from "Items" itself when it is a ListBox. Otherwise it comes from a
        /// logical descendant named "CenteredLB". If neither exists, the count stays unchanged.
        /// </summary>
        void InstantiateItems()
        {
            var control = View as UserControl;
            if (!((control?.Content) is FrameworkElement frameworkElement && frameworkElement.FindName("Items") is DependencyObject listItems))
                return;

            if (listItems is ListBox lb)
                _visibleItemCount = ListBoxHelper.GetNumberOfVerticalVisibleItems(lb);
            else if (LogicalTreeHelper.FindLogicalNode(listItems, "CenteredLB") is ListBox lo)
                _visibleItemCount = ListBoxHelper.GetNumberOfVerticalVisibleItems(lo);
        }

        void ImageLoaded(ImageSource value)
        {
            Threading.Invoke(() =>
            {
                // Dispose may have cleared _logoImage before this delegate runs, so the check
                // skips the assignment in that case.
                if (_logoImage == null)
                    return;
                _logoImage.Source = value;

                var control = View as UserControl;
                var frameworkElement = (control?.Content) as FrameworkElement;
                if (frameworkElement != null && frameworkElement.FindName("Items") is ListBox listBox)
                {
                    // After the logo is shown, the Items list re-scrolls its current selection
                    // into view.
                    ListBoxSelectionChanged(listBox, null);
                }
            }, System.Windows.Threading.DispatcherPriority.Input);
        }
    }
}
