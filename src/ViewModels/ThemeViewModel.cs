/*
 * View model for one theme, or for a named group of child theme view models, that Caliburn.Micro
 * pairs with a view. When the view attaches, it keeps the view, scales the view's name text and
 * border padding to the screen height, then raises ViewAttached.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Caliburn.Micro;

using Unbroken.ValtaLor.Themes;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class ThemeViewModel : PropertyChangedBase, IViewAware
    {
        /// <summary>
        /// Set only by the group constructor; Name falls back to Theme.Name when this is null.
        /// </summary>
        private readonly string m_OverrideName;
        private EventHandler<ViewAttachedEventArgs> m_ViewAttached;
        private readonly BindableCollection<ThemeViewModel> m_Children;
        private readonly Theme m_Theme;
        private readonly string m_ChildrenTitle;
        private object view;

        public event EventHandler<ViewAttachedEventArgs> ViewAttached
        {
            add { m_ViewAttached += value; }
            remove { m_ViewAttached -= value; }
        }

        /// <summary>
        /// A theme entry has no Children or ChildrenTitle; they stay null.
        /// </summary>
        public ThemeViewModel(Theme theme)
        {
            m_Theme = theme;
        }

        /// <summary>
        /// A group entry has no Theme; it stays null.
        /// </summary>
        public ThemeViewModel(string name, string childrenTitle,
            BindableCollection<ThemeViewModel> children)
        {
            m_OverrideName = name;
            m_ChildrenTitle = childrenTitle;
            m_Children = children;
        }

        public BindableCollection<ThemeViewModel> Children => m_Children;
        public Theme Theme => m_Theme;
        public string Name => m_OverrideName ?? Theme.Name;
        public string ChildrenTitle => m_ChildrenTitle;

        public object View {
            get { return view; }
            private set { view = value; }
        }

        public virtual void AttachView(object view, object context = null)
        {
            // View must be stored before Remeasure, which reads it, and handlers see the sized
            // view.
            this.View = view;
            this.Remeasure();
            m_ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
        }

        public object GetView(object context = null)
        {
            return this.View;
        }

        public void Remeasure()
        {
            // Does nothing unless View is a UserControl whose Content is a FrameworkElement.
            var container = (View as UserControl)?.Content as FrameworkElement;
            if(container != null)
            {
                var height = WpfTools.ScreenHeight;

                var name = container.FindName("Name") as TextBlock;
                if(name != null)
                {
                    // At a screen height of 1080, the size is 1080 / 32.5 ≈ 33.2.
                    name.FontSize = height / (520f / 16);
                }

                if (container is Border border)
                {
                    // Thickness runs left, top, right, bottom. At a height of 1080, that gives
                    // about 11.4, 5.7, 14.2 and 5.7.
                    border.Padding = new Thickness(
                        height / (760f / 8),
                        height / (1520f / 8),
                        height / (1520f / 20),
                        height / (1520f / 8)
                    );
                }
            }
        }
    }
}
