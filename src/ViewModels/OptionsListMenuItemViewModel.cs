/*
 * Presents a list option as one label, built with Strings.LabelColonPair from the item's name and
 * Text. The user changes it by stepping left or right or by picking from a popup. OnLeft, OnRight
 * and OnValueSelected each update the item, then rebuild Text the same way. The name gets a "* "
 * prefix when the value differs from what GetOriginalValueFunction returns. Enter, Left and Right
 * each first check RequiresPremium against the premium state and show the trial popup instead when
 * locked.
 */
using System.Windows;
using System.Windows.Controls;

using Caliburn.Micro;

using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Options list menu item view model.
    /// </summary>
    public class OptionsListMenuItemViewModel : OptionsMenuItemViewModelBase
    {
        private readonly OptionsListItem m_Item;

        private string m_Text;

        public OptionsListMenuItemViewModel(OptionsListItem item)
        {
            m_Item = item;
            RequiresPremium = item.RequiresPremium;

            // The "* " goes before the name inside the colon pair. Strings are compared by value,
            // and the label shows the item's Text rather than the raw Value.
            if (m_Item.GetOriginalValueFunction != null && m_Item.GetOriginalValueFunction() != m_Item.Value)
            {
                Text = string.Format(Strings.LabelColonPair, "* " + m_Item.Name, m_Item.Text);
            }
            else
            {
                Text = string.Format(Strings.LabelColonPair, m_Item.Name, m_Item.Text);
            }
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Text
        {
            get => m_Text;
            set
            {
                // Equal strings raise no change, so a rebuild that yields the same label stays
                // silent.
                if (m_Text != value)
                {
                    m_Text = value;
                    NotifyOfPropertyChange(() => Text);
                }
            }
        }

        /// <summary>
        /// With an empty Values list, Enter returns false and shows nothing. Otherwise the popup
        /// opens on the current value and reports the choice to OnValueSelected.
        /// </summary>
        public override bool OnEnter()
        {
            if (RequiresPremium && !Root.StateManager.IsPremium)
            {
                // Telemetry receives the item's bare name here, not the formatted Text label.
                Telemetry.TrialPopupShown("OptionChange", m_Item.Name);
                App.MainViewModel.ShowTrialRestrictionPopup();
                return true;
            }

            if (m_Item.Values.Count > 0)
            {
                App.MainViewModel.ShowPopup(new SelectOptionPopupViewModel<string>(string.Format(Strings.LabelSetValue, m_Item.Name), OnValueSelected, m_Item.Values, m_Item.Value));
                return m_Item.PlayDefaultSound;
            }

            return false;
        }

        /// <summary>
        /// Steps to the previous value through the item. It returns true when locked, false for an
        /// empty list, and PlayDefaultSound otherwise, matching OnEnter.
        /// </summary>
        public bool OnLeft()
        {
            if (RequiresPremium && !Root.StateManager.IsPremium)
            {
                Telemetry.TrialPopupShown("OptionChange", m_Item.Name);
                App.MainViewModel.ShowTrialRestrictionPopup();
                return true;
            }

            if (m_Item.Values.Count == 0)
            {
                return false;
            }

            m_Item.Previous();
            if (m_Item.GetOriginalValueFunction != null && m_Item.GetOriginalValueFunction() != m_Item.Value)
            {
                Text = string.Format(Strings.LabelColonPair, "* " + m_Item.Name, m_Item.Text);
            }
            else
            {
                Text = string.Format(Strings.LabelColonPair, m_Item.Name, m_Item.Text);
            }

            return m_Item.PlayDefaultSound;
        }

        /// <summary>
        /// Mirror of OnLeft, using the item's Next instead.
        /// </summary>
        public bool OnRight()
        {
            if (RequiresPremium && !Root.StateManager.IsPremium)
            {
                Telemetry.TrialPopupShown("OptionChange", m_Item.Name);
                App.MainViewModel.ShowTrialRestrictionPopup();
                return true;
            }

            if (m_Item.Values.Count > 0)
            {
                m_Item.Next();
                if (m_Item.GetOriginalValueFunction != null && m_Item.GetOriginalValueFunction() != m_Item.Value)
                {
                    Text = string.Format(Strings.LabelColonPair, "* " + m_Item.Name, m_Item.Text);
                }
                else
                {
                    Text = string.Format(Strings.LabelColonPair, m_Item.Name, m_Item.Text);
                }

                return m_Item.PlayDefaultSound;
            }

            return false;
        }

        /// <summary>
        /// Font and border padding scale with screen height. At a height of 1080 the vertical
        /// padding is 1080 / 189.5, about 5.7.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            var content = (View as UserControl)?.Content;
            if (!(content is FrameworkElement element))
            {
                return;
            }

            var screenHeight = WpfTools.ScreenHeight;
            if (element.FindName("Text") is TextBlock text)
            {
                text.FontSize = screenHeight / 32.5;
            }

            if (element is Border border)
            {
                border.Padding = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
            }
        }

        /// <summary>
        /// Hides the popup before storing the value. The label is rebuilt afterwards so the "* "
        /// marker matches the new choice.
        /// </summary>
        private void OnValueSelected(string value)
        {
            App.MainViewModel.HidePopup();

            m_Item.Value = value;
            if (m_Item.GetOriginalValueFunction != null && m_Item.GetOriginalValueFunction() != m_Item.Value)
            {
                Text = string.Format(Strings.LabelColonPair, "* " + m_Item.Name, m_Item.Text);
            }
            else
            {
                Text = string.Format(Strings.LabelColonPair, m_Item.Name, m_Item.Text);
            }
        }

    }

}
