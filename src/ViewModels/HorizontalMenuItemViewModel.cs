/*
 * View-model for one item of a horizontal menu, pairing display text with a menu action and,
 * through the second constructor, an options page. Text raises a change notice when set, while
 * Action and OptionsPageViewModel are fixed at construction. AttachView stores the view and at
 * once sizes it to the screen height through Remeasure.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class HorizontalMenuItemViewModel : PropertyChangedBase, IViewAware
    {
        private object m_View;

        private OptionsPageViewModel m_OptionsPageViewModel;

        private MenuActionBase m_Action;

        private string m_Text;

        public string Text
        {
            get {
                return m_Text;
            }
            set {
                m_Text = value;
                ((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => Text));
            }
        }

        public MenuActionBase Action
        {
            get {
                return m_Action;
            }
            private set {
                m_Action = value;
            }
        }

        public OptionsPageViewModel OptionsPageViewModel
        {
            get {
                return m_OptionsPageViewModel;
            }
            private set {
                m_OptionsPageViewModel = value;
            }
        }

        private object View
        {
            get {
                return m_View;
            }
            set {
                m_View = value;
            }
        }

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        /// <summary>
        /// Leaves OptionsPageViewModel null.
        /// </summary>
        public HorizontalMenuItemViewModel(string text, MenuActionBase action)
        {
            Text = text;
            Action = action;
        }

        public HorizontalMenuItemViewModel(string text, OptionsPageViewModel optionsPageViewModel, MenuActionBase action)
        {
            Text = text;
            OptionsPageViewModel = optionsPageViewModel;
            Action = action;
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
        /// View is cast directly, so it must be null or a UserControl. The text block is found by
        /// the name Text, and padding applies only when the content itself is a Border.
        /// </summary>
        public void Remeasure()
        {
            if (((UserControl)View)?.Content is FrameworkElement frameworkElement)
            {
                TextBlock textBlock = frameworkElement.FindName("Text") as TextBlock;
                Border border = frameworkElement as Border;
                double screenHeight = WpfTools.ScreenHeight;
                if (textBlock != null)
                {
                    // On a 1080-pixel screen the font size is about 33.2.
                    textBlock.FontSize = screenHeight / 32.5;
                }
                if (border != null)
                {
                    // Left, top, right, bottom: at 1080 pixels about 11.4, 5.7, 17.1 and 5.7, so
                    // the right side gets the widest padding.
                    border.Padding = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
                }
            }
        }
    }
}
