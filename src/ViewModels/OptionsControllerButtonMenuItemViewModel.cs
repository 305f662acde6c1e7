/*
 * Binds a controller input to an options item through a two-stage capture. OnEnter shows a waiting
 * message and hands every controller status to ProcessGameControllers through
 * App.ProcessGameControllersOverride. Capture ends in one of two ways. When a combination is read,
 * it is added as a binding pair. When OnEscape runs, the item's bindings are cleared instead. Both
 * endings hide the popup, reset both flags, raise changes for TakingInput and Text, and remove the
 * override.
 */
using System.Windows;
using System.Windows.Controls;

using Caliburn.Micro;

using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.GameControllers;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class OptionsControllerButtonMenuItemViewModel : OptionsMenuItemViewModelBase
    {
        private readonly OptionsControllerBindingItem m_Item;

        /// <summary>
        /// Set only once a status reports no input at all, and combinations are ignored until then.
        /// Input still held when capture begins, such as the press that opened the prompt, is
        /// therefore not taken as the binding.
        /// </summary>
        private bool m_WaitingForInput;

        private bool m_TakingInput;

        public OptionsControllerButtonMenuItemViewModel(OptionsControllerBindingItem item)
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
            get { return m_Item.Text; }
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
            // A repeat Enter while capture is running changes nothing, and true is returned either
            // way.
            if (!TakingInput)
            {
                TakingInput = true;
                App.MainViewModel.ShowMessage(Strings.MessagePressControllerAssign, Strings.LabelAwaitingControllerInput, true, 0.5f, 0.5f, null, OnEscape);
                NotifyOfPropertyChange(() => TakingInput);
                NotifyOfPropertyChange(() => Text);
                App.ProcessGameControllersOverride = ProcessGameControllers;
            }

            return true;
        }

        /// <summary>
        /// Ends capture with no new binding and clears the item's existing bindings. Does nothing
        /// when capture is not running.
        /// </summary>
        public void OnEscape()
        {
            if (TakingInput)
            {
                TakingInput = false;
                m_WaitingForInput = false;
                App.MainViewModel.HidePopup();
                m_Item.ClearBindings();
                NotifyOfPropertyChange(() => TakingInput);
                NotifyOfPropertyChange(() => Text);
                App.ProcessGameControllersOverride = null;
            }
        }

        /// <summary>
        /// Works in two steps across calls. It first waits for a status with no input, then takes
        /// the first status that yields a button and modifier combination.
        /// </summary>
        public void ProcessGameControllers(GameControllerStatus status)
        {
            if (m_WaitingForInput)
            {
                if (status.GetInputCombination(out var button, out var modifier))
                {
                    TakingInput = false;
                    m_WaitingForInput = false;
                    App.MainViewModel.HidePopup();
                    m_Item.AddBindingPair(button, modifier);
                    NotifyOfPropertyChange(() => TakingInput);
                    NotifyOfPropertyChange(() => Text);
                    App.ProcessGameControllersOverride = null;
                }
            }
            else
            {
                if (status.GetIsThereNoInput())
                {
                    m_WaitingForInput = true;
                }
            }
        }

        /// <summary>
        /// Sizes both labels from screen height. At a height of 1080 the font is about 33.2 and the
        /// left margin about 11.4.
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
