/*
 * Runs a caller-supplied work action inside a popup, either after a Yes/No confirmation or
 * straight away, and shows its progress. The work action receives ProgressCallback to report
 * progress and CancelOperation to poll for cancellation, which Escape triggers by setting _Cancel.
 * Before work starts, the popup shows the two radio buttons, moved between by Left/Right and
 * confirmed by Enter or a click. Once work is queued, the buttons are hidden and the progress bar
 * is shown, and that visibility switch makes Enter, Left and Right ignore input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class ForcePopulateViewModel
        : ChildViewModelBase
    {
        /// <summary>
        /// Called with a progress reporter taking (current, max) and a function that returns true
        /// once cancellation is requested.
        /// </summary>
        private readonly Action<Action<int, int>, Func<bool>> _WorkAction;
        private bool _Cancel;
        /// <summary>
        /// Guards AttachView so the button handlers are subscribed only once, even if a view is
        /// attached again.
        /// </summary>
        private bool _Registered;
        private RadioButton _NoButton;
        private RadioButton _YesButton;

        public Visibility ButtonsVisibility { get; set; }

        public double FontSize { get; private set; }

        public string NoText
        {
            get { return Properties.Strings.ValueNo; }
        }

        public Thickness ProgressBarMargin { get; private set; }

        public double ProgressBarMaximum { get; set; }

        public double ProgressBarValue { get; set; }

        public Visibility ProgressBarVisibility { get; set; }

        public string Text { get; set; }

        public Thickness TextPadding { get; private set; }

        public string YesText
        {
            get { return Properties.Strings.ValueYes; }
        }

        public ForcePopulateViewModel(string text, Action<Action<int, int>, Func<bool>> workAction, bool confirm)
        {
            Text = text;
            _WorkAction = workAction;

            ButtonsVisibility = Visibility.Visible;
            ProgressBarVisibility = Visibility.Hidden;
            ProgressBarMaximum = 100;
            ProgressBarValue = 0;

            // With confirm set, the popup waits on the Yes/No choice. Otherwise the question is
            // skipped: the progress view is shown and the work is queued at once.
            if (confirm)
            {
                return;
            }
            ProgressBarVisibility = Visibility.Visible;
            ButtonsVisibility = Visibility.Hidden;

            NotifyOfPropertyChange(() => ProgressBarVisibility);
            NotifyOfPropertyChange(() => ButtonsVisibility);
            NotifyOfPropertyChange(() => Text);
            
            Threading.Queue(Execute);
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            var element = base.View as FrameworkElement;
            if (element == null)
            {
                return;
            }
            if (_Registered)
            {
                return;
            }
            _Registered = true;
            RadioButton button;
            // Yes starts checked, so pressing Enter without moving the selection confirms the
            // work.
            if ((_YesButton = element.FindName("YesButton") as RadioButton) != null)
            {
                _YesButton.IsChecked = true;
                _YesButton.PreviewMouseLeftButtonDown += YesButton_PreviewMouseLeftButtonDown;
            }
            button = element.FindName("NoButton") as RadioButton;
            if (button != null)
            {
                _NoButton = button;
                _NoButton.PreviewMouseLeftButtonDown += NoButton_PreviewMouseLeftButtonDown;
            }
        }

        private bool CancelOperation()
        {
            return _Cancel;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            return false;
        }

        public override bool OnEnter()
        {
            // While work is running, Enter is not handled here and returns false.
            if (ProgressBarVisibility == Visibility.Visible)
            {
                return false;
            }
            // A null _YesButton or an unchecked one counts as No, and the popup just closes
            // without running the work.
            if (_YesButton?.IsChecked != true)
            {
                App.MainViewModel.HidePopup();
            }
            else
            {
                ProgressBarVisibility = Visibility.Visible;
                ButtonsVisibility = Visibility.Hidden;
                // Text is replaced by the wait message, since the question no longer applies once
                // work starts.
                Text = Properties.Strings.MessagePleaseWaitWhilePopulatingImages;

                NotifyOfPropertyChange(() => ProgressBarVisibility);
                NotifyOfPropertyChange(() => ButtonsVisibility);
                NotifyOfPropertyChange(() => Text);
                
                Threading.Queue(RunWorkAfterConfirm);
            }
            return true;
        }

        public override bool OnEscape(bool held)
        {
            // Setting _Cancel before closing lets a running work action see true from
            // CancelOperation on its next poll.
            _Cancel = true;
            App.MainViewModel.HidePopup();
            return true;
        }

        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (ProgressBarVisibility == Visibility.Visible)
            {
                return false;
            }
            // flag is read after Invoke returns, so the method reports true only if the lambda has
            // run and actually changed the selection. It returns false if Yes was already checked
            // or is missing.
            var flag = false;
            Threading.Invoke(() =>
            {
                if (_YesButton != null)
                {
                    if (!_YesButton.IsChecked.GetValueOrDefault())
                    {
                        _YesButton.IsChecked = true;
                        flag = true;
                    }
                }
            }, DispatcherPriority.Input);
            return flag;
        }

        public override bool OnPageDown()
        {
            return false;
        }

        public override bool OnPageUp()
        {
            return false;
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (ProgressBarVisibility == Visibility.Visible)
            {
                return false;
            }
            var flag = false;
            // Same as OnLeft but moves the selection to No.
            Threading.Invoke(() =>
            {
                if (_NoButton != null)
                {
                    if (!_NoButton.IsChecked.GetValueOrDefault())
                    {
                        _NoButton.IsChecked = true;
                        flag = true;
                    }
                }
            }, DispatcherPriority.Input);
            return flag;
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            return false;
        }

        public override void Remeasure()
        {
            base.Remeasure();
            // Sizes scale with screen height. At 1080 pixels, the font is about 37.9, the
            // horizontal margins and padding are 36, and the vertical text padding is about 5.7.
            var screenHeight = WpfTools.ScreenHeight;
            FontSize = screenHeight / 28.5;
            ProgressBarMargin = new Thickness(screenHeight / 30, 0, screenHeight / 30, 0);
            TextPadding = new Thickness(screenHeight / 30, screenHeight / 189.5, screenHeight / 30, screenHeight / 189.5);
            
            NotifyOfPropertyChange(() => FontSize);
            NotifyOfPropertyChange(() => ProgressBarMargin);
            NotifyOfPropertyChange(() => TextPadding);
        }
        
        private void ProgressCallback(int current, int max)
        {
            // Maximum is set before value, so a value above the previous maximum is not applied
            // against the old range. For example, (3, 10) shows the bar 30% full.
            ProgressBarMaximum = max;
            ProgressBarValue = current;

            NotifyOfPropertyChange(() => ProgressBarMaximum);
            NotifyOfPropertyChange(() => ProgressBarValue);
        }

        private void Execute()
        {
            // Used for the unconfirmed path queued by the constructor. It passes the same
            // callbacks as RunWorkAfterConfirm.
            _WorkAction(ProgressCallback, CancelOperation);
        }

        private void NoButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking a button both selects it and confirms. This means a click on No closes the
            // popup at once.
            _NoButton.IsChecked = true;
            OnEnter();
        }

        private void YesButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _YesButton.IsChecked = true;
            OnEnter();
        }

        private void RunWorkAfterConfirm()
        {
            // Queued from OnEnter only after Yes is confirmed and the progress view is showing.
            _WorkAction(ProgressCallback, CancelOperation);
        }
    }
}
