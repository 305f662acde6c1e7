/*
 * Wraps an options page for display by turning each of its items into a matching menu-item view
 * model when constructed, and tracks the selected one with change notification. Once a view is
 * attached, it looks for a list box named "MenuItems" inside the user control's content and
 * scrolls each newly selected entry into view. It then raises ViewAttached. GetView hands back
 * whichever view was attached last, so it returns null until AttachView has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.BigBox.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class OptionsPageViewModel : PropertyChangedBase, IViewAware
    {
        private OptionsMenuItemViewModelBase m_SelectedMenuItem;
        public event System.EventHandler<Caliburn.Micro.ViewAttachedEventArgs> ViewAttached;

        public OptionsPageViewModel(OptionsPage page)
        {
            this.Page = page;
            this.MenuItems = new List<OptionsMenuItemViewModelBase>();

            // Items matching none of the five types are skipped, so MenuItems can be shorter than
            // page.MenuItems, but the page's order is kept.
            foreach (IOptionsItem item in page.MenuItems)
            {
                OptionsCheckBoxItem checkBoxItem = item as OptionsCheckBoxItem;
                OptionsListItem listItem = item as OptionsListItem;
                OptionsButtonItem buttonItem = item as OptionsButtonItem;
                OptionsControllerBindingItem controllerItem = item as OptionsControllerBindingItem;
                OptionsKeyboardMappingItem mappingItem = item as OptionsKeyboardMappingItem;

                // The chain tests in a fixed order, so an item castable to several of these types
                // gets the view model of the first match.
                if (checkBoxItem != null)
                {
                    MenuItems.Add(new OptionsCheckBoxMenuItemViewModel(checkBoxItem));
                }
                else if (listItem != null)
                {
                    MenuItems.Add(new OptionsListMenuItemViewModel(listItem));
                }
                else if (buttonItem != null)
                {
                    MenuItems.Add(new OptionsButtonMenuItemViewModel(buttonItem));
                }
                else if (controllerItem != null)
                {
                    MenuItems.Add(new OptionsControllerButtonMenuItemViewModel(controllerItem));
                }
                else if (mappingItem != null)
                {
                    MenuItems.Add(new OptionsKeyboardMappingMenuItemViewModel(mappingItem));
                }
            }
        }

        public OptionsMenuItemViewModelBase SelectedMenuItem
        {
            get => m_SelectedMenuItem;
            set
            {
                m_SelectedMenuItem = value;
                // Raised on every set, even when the value is unchanged, because there is no
                // equality check.
                NotifyOfPropertyChange(() => SelectedMenuItem);
            }
        }

        public List<OptionsMenuItemViewModelBase> MenuItems { get; }

        public OptionsPage Page { get; }

        public void ClearTakingInput()
        {
            // Only controller-binding entries are reset; the other kinds of entries have no
            // TakingInput state here.
            foreach (OptionsControllerButtonMenuItemViewModel optionsControllerButtonMenuItemViewModel in MenuItems.OfType<OptionsControllerButtonMenuItemViewModel>())
            {
                optionsControllerButtonMenuItemViewModel.TakingInput = false;
            }
        }

        public object View { get; private set; }

        public void AttachView(object view, object context = null)
        {
            View = view;

            // If the view is not a UserControl, or its content has no list box named "MenuItems",
            // no handler is hooked, but ViewAttached is still raised.
            UserControl userControl = View as UserControl;
            FrameworkElement frameworkElement = userControl?.Content as FrameworkElement;
            ListBox listBox = frameworkElement?.FindName("MenuItems") as ListBox;

            if (listBox != null)
            {
                listBox.SelectionChanged += MenuItems_SelectionChanged;
            }

            ViewAttached?.Invoke(this, new Caliburn.Micro.ViewAttachedEventArgs { View = view });
        }

        /// <summary>
        /// Static and driven by the sender, so it works for whichever list box it is attached to.
        /// </summary>
        private static void MenuItems_SelectionChanged(object sender, object e)
        {
            if (sender is ListBox box)
            {
                box.ScrollIntoView(box.SelectedItem);
            }
        }

        /// <summary>
        /// The context argument is ignored; a single view is kept regardless of context.
        /// </summary>
        public object GetView(object context = null)
        {
            return View;
        }
    }
}
