/*
 * Records one or more keyboard keys for an options item, with a five-second limit. OnEnter routes
 * key-down events to ReadKey through App.HandleKeyDownOverride and starts a thread that runs
 * TimeoutThread. A Guid token shared by the two decides which one acts. ReadKey replaces the
 * token, so a later timeout sees a mismatch and returns, while a timeout whose token still matches
 * clears the item's values. Both paths end capture, raise changes for TakingInput and Text, and
 * remove the override.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Caliburn.Micro;

using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class OptionsKeyboardMappingMenuItemViewModel : OptionsMenuItemViewModelBase
    {
        private readonly OptionsKeyboardMappingItem m_Item;

        /// <summary>
        /// Identifies the current capture. Each OnEnter stores a fresh token and ReadKey overwrites
        /// it, so only the timer of the newest unanswered capture can act.
        /// </summary>
        private Guid m_CancelToken;

        private bool m_TakingInput;

        public OptionsKeyboardMappingMenuItemViewModel(OptionsKeyboardMappingItem item)
        {
            m_Item = item;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return m_Item.Name; }
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Text
        {
            // While capturing, the label shows the prompt in place of the bound keys.
            get { return m_TakingInput ? Strings.LabelPressKeyOrWait : m_Item.Text; }
        }

        /// <summary>
        /// Gets whether taking input.
        /// </summary>
        public bool TakingInput
        {
            get => m_TakingInput;
            set => m_TakingInput = value;
        }

        public override bool OnEnter()
        {
            // A second Enter during capture neither restarts the timer nor starts another thread.
            if (TakingInput)
            {
                return true;
            }

            TakingInput = true;
            NotifyOfPropertyChange(() => TakingInput);
            NotifyOfPropertyChange(() => Text);
            App.HandleKeyDownOverride = ReadKey;
            var cancelToken = Guid.NewGuid();
            m_CancelToken = cancelToken;
            var thread = new System.Threading.Thread(() => TimeoutThread(cancelToken));
            thread.Start();

            return true;
        }

        /// <summary>
        /// After 5000 ms this acts only if no key arrived and no newer capture began. It then sets
        /// all four values to 0, so a capture with no key pressed leaves the mapping empty.
        /// </summary>
        private void TimeoutThread(Guid cancelToken)
        {
            System.Threading.Thread.Sleep(5000);
            if (m_CancelToken != cancelToken || !TakingInput)
            {
                return;
            }
            TakingInput = false;
            m_Item.SetAllValues(0, 0, 0, 0);
            NotifyOfPropertyChange(() => TakingInput);
            NotifyOfPropertyChange(() => Text);
            App.HandleKeyDownOverride = null;
        }

        public void ReadKey(Key key)
        {
            m_CancelToken = Guid.NewGuid();
            TakingInput = false;
            // Keys are stored as integers, and 0 (Key.None) counts as an empty slot.
            var intKey = (int)key;

            // A single-key item always holds just the pressed key.
            if (!m_Item.Multiple)
            {
                m_Item.SetAllValues(intKey, 0, 0, 0);
                NotifyOfPropertyChange(() => TakingInput);
                NotifyOfPropertyChange(() => Text);
                App.HandleKeyDownOverride = null;
                return;
            }

            // Pressing a key that is already in any slot resets the mapping to that key alone. For
            // example, (A, B, 0, 0) with A pressed becomes (A, 0, 0, 0).
            if (m_Item.Value1 == intKey || m_Item.Value2 == intKey || m_Item.Value3 == intKey || m_Item.Value4 == intKey)
            {
                m_Item.SetAllValues(intKey, 0, 0, 0);
            }
            else
            {
                // A new key goes into the first empty slot, so (A, B, 0, 0) with C pressed becomes
                // (A, B, C, 0). When all four slots are full, the mapping restarts with the new
                // key alone.
                if (m_Item.Value1 == 0)
                {
                    m_Item.SetAllValues(intKey, m_Item.Value2, m_Item.Value3, m_Item.Value4);
                }
                else if (m_Item.Value2 == 0)
                {
                    m_Item.SetAllValues(m_Item.Value1, intKey, m_Item.Value3, m_Item.Value4);
                }
                else if (m_Item.Value3 == 0)
                {
                    m_Item.SetAllValues(m_Item.Value1, m_Item.Value2, intKey, m_Item.Value4);
                }
                else if (m_Item.Value4 == 0)
                {
                    m_Item.SetAllValues(m_Item.Value1, m_Item.Value2, m_Item.Value3, intKey);
                }
                else
                {
                    m_Item.SetAllValues(intKey, 0, 0, 0);
                }
            }

            NotifyOfPropertyChange(() => TakingInput);
            NotifyOfPropertyChange(() => Text);
            App.HandleKeyDownOverride = null;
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

            if (element.FindName("Name") is TextBlock name)
            {
                name.FontSize = screenHeight / 32.5;
                name.Margin = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
                name.Padding = new Thickness(0);
            }

            if (element.FindName("Text") is TextBlock text)
            {
                text.FontSize = screenHeight / 32.5;
                text.Margin = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
                text.Padding = new Thickness(0);
            }
        }

    }

}
