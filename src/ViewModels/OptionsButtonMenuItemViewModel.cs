using System.Windows;
using System.Windows.Controls;

using Caliburn.Micro;

using Unbroken.ValtaLor.Windows.BigBox.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Options button menu item view model.
    /// </summary>
    public class OptionsButtonMenuItemViewModel : OptionsMenuItemViewModelBase
    {
        private readonly OptionsButtonItem m_Item;

        public OptionsButtonMenuItemViewModel(OptionsButtonItem item)
        {
            m_Item = item;
            RequiresPremium = item.RequiresPremium;
        }

        public string Name
        {
            get { return m_Item.Name; }
        }

        /// <summary>
        /// Premium-only items show the trial prompt instead of running the action. Both paths
        /// return true, whereas the list and checkbox items return their item's PlayDefaultSound.
        /// </summary>
        public override bool OnEnter()
        {
            if (RequiresPremium && !Root.StateManager.IsPremium)
            {
                Telemetry.TrialPopupShown("OptionChange", Name);
                App.MainViewModel.ShowTrialRestrictionPopup();
            }
            else
            {
                // PressAction may be null. It receives both the options item and this view model,
                // so the action can call RefreshName after renaming the item.
                m_Item.PressAction?.Invoke(m_Item, this);
            }

            return true;
        }

        /// <summary>
        /// Name reads straight from the item, so nothing raises a change for it on its own. Call
        /// this after the item's name changes.
        /// </summary>
        public void RefreshName()
        {
            NotifyOfPropertyChange(() => Name);
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            var content = (View as UserControl)?.Content;
            if (!(content is FrameworkElement element))
            {
                return;
            }

            var screenHeight = WpfTools.ScreenHeight;
            if (element.FindName("Text") is TextBlock block)
            {
                // Sizes scale with screen height. At 1080 pixels the font is about 33.2, and the
                // padding is about 11.4, 5.7, 17.1 and 5.7.
                block.FontSize = screenHeight / 32.5;
            }

            if (element is Border border)
            {
                border.Padding = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
            }
        }

    }

}
