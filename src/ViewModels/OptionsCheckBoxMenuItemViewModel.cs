using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Caliburn.Micro;

using Unbroken.ValtaLor.Windows.BigBox.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Options checkbox menu item view model.
    /// </summary>
    public class OptionsCheckBoxMenuItemViewModel : OptionsMenuItemViewModelBase
    {
        private readonly OptionsCheckBoxItem m_Item;

        private string m_Name;

        public OptionsCheckBoxMenuItemViewModel(OptionsCheckBoxItem item)
        {
            m_Item = item;
            RequiresPremium = item.RequiresPremium;

            // The name carries " * " only when an original-value function exists and reports a
            // value other than the current one. The unmarked form keeps one leading space.
            if (m_Item.GetOriginalValueFunction != null && m_Item.GetOriginalValueFunction() != m_Item.Value)
            {
                Name = " * " + m_Item.Name;
            }
            else
            {
                Name = " " + m_Item.Name;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get => m_Name;
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the option is checked.
        /// </summary>
        public bool IsChecked
        {
            get => m_Item.Value;
            set
            {
                // The value goes to the item at once. The marker is rebuilt on every set, so
                // toggling back to the original value removes the " * ".
                m_Item.Value = value;
                NotifyOfPropertyChange(() => IsChecked);
                if (m_Item.GetOriginalValueFunction != null && m_Item.GetOriginalValueFunction() != m_Item.Value)
                {
                    Name = " * " + m_Item.Name;
                }
                else
                {
                    Name = " " + m_Item.Name;
                }
            }
        }

        /// <summary>
        /// A premium-locked item returns true without toggling. Otherwise the return value is the
        /// item's PlayDefaultSound.
        /// </summary>
        public override bool OnEnter()
        {
            if (RequiresPremium && !Root.StateManager.IsPremium)
            {
                Telemetry.TrialPopupShown("OptionChange", Name);
                App.MainViewModel.ShowTrialRestrictionPopup();
                return true;
            }
            else
            {
                IsChecked = !IsChecked;
            }

            return m_Item.PlayDefaultSound;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // The checkbox is enlarged by this ratio through LayoutTransform, so the font is
            // divided by the same ratio. At 1080 pixels the ratio is about 2.375 and the font is
            // about 14.0, which renders at about 33.2 like the other items.
            var widthRatio = WpfTools.ScreenHeight / 454.8;

            if (!(((View as UserControl)?.Content) is CheckBox content))
            {
                return;
            }

            var screenHeight = WpfTools.ScreenHeight;
            content.LayoutTransform = new ScaleTransform(widthRatio, widthRatio);
            content.FontSize = screenHeight / (32.5 * widthRatio);
            content.Margin = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
            content.Padding = new Thickness(0);
        }
    }
}
