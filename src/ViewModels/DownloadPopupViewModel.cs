/*
 * Shows a popup that starts a file download as soon as it is constructed and shows its progress
 * through bindable properties. The downloader's Progress event copies the file length and bytes
 * received into the progress bar properties and then raises change notifications. Completed and
 * Failed hand the destination path to the caller's callbacks. When a view attaches, the text and
 * progress bar sizes are scaled once to the screen height.
 */
using System;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class DownloadPopupViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Set on the first FrameworkElement view attach, so the sizing in AttachView runs only
        /// once even if views are attached again.
        /// </summary>
        private bool isInit;

        private double _ProgressBarMaximum;

        private double _ProgressBarValue;

        private string _Text;

        /// <summary>
        /// These setters raise no change notifications; the Progress handler raises them itself
        /// after both values are updated.
        /// </summary>
        public double ProgressBarMaximum
        {
            get
            {
                return this._ProgressBarMaximum;
            }
            set
            {
                this._ProgressBarMaximum = value;
            }
        }

        public double ProgressBarValue
        {
            get
            {
                return this._ProgressBarValue;
            }
            set
            {
                this._ProgressBarValue = value;
            }
        }

        public string Text
        {
            get
            {
                return this._Text;
            }
            set
            {
                this._Text = value;
            }
        }

        /// <summary>
        /// The download starts inside the constructor, and the bar shows 0 of 100 until the first
        /// Progress event replaces the maximum with the real file length. Either callback may be
        /// null, because both are called with ?.Invoke.
        /// </summary>
        public DownloadPopupViewModel(string text, string url, string destinationFilePath, Action<string> successAction, Action<string> errorAction)
        {
            this.Text = text;
            this.ProgressBarMaximum = 100.0;
            this.ProgressBarValue = 0.0;

            var downloader = new RushDownloader(url, destinationFilePath, 16, 1048576L, null, default(TimeSpan));
            downloader.Progress += delegate (object sender, EventArgs args)
            {
                // The maximum is reset on every event, so the bar follows the downloader's
                // reported length. For example, a length of 5,000,000 with 1,250,000 bytes
                // received gives a quarter-full bar.
                this.ProgressBarMaximum = downloader.FileLength;
                this.ProgressBarValue = downloader.ProgressBytes;
                this.NotifyOfPropertyChange(() => this.ProgressBarMaximum);
                this.NotifyOfPropertyChange(() => this.ProgressBarValue);
            };
            downloader.Completed += delegate (object sender, EventArgs args)
            {
                // Both callbacks receive the destination path, not the URL.
                successAction?.Invoke(destinationFilePath);
            };
            downloader.Failed += delegate (object sender, EventArgs args)
            {
                errorAction?.Invoke(destinationFilePath);
            };
            downloader.DownloadFile(false);
        }

        /// <summary>
        /// Every key override below returns false and does nothing else.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            return false;
        }

        public override bool OnEnter()
        {
            return false;
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            return false;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            return false;
        }

        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            return false;
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            return false;
        }

        public override bool OnPageDown()
        {
            return false;
        }

        public override bool OnPageUp()
        {
            return false;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            switch (this.View)
            {
                case System.Windows.FrameworkElement frameworkElement:
                    if (this.isInit)
                        return;
                    this.isInit = true;

                    // All sizes are fractions of the screen height. With a height of 1080, the
                    // font is about 37.9, the horizontal padding and margins are 36, and the
                    // vertical padding is about 5.7.
                    var height = WpfTools.ScreenHeight;
                    if (frameworkElement.FindName("Text") is TextBlock textBlock)
                    {
                        textBlock.FontSize = height / 28.5;
                        textBlock.Padding = new System.Windows.Thickness(height / 30, height / 189.5, height / 30, height / 189.5);
                    }
                    if (frameworkElement.FindName("ProgressBar") is ProgressBar progressBar)
                    {
                        progressBar.Margin = new System.Windows.Thickness(height / 30, 0, height / 30, 0);
                        break;
                    }
                    break;
                // A view that is not a FrameworkElement leaves isInit false, so a later
                // FrameworkElement attach still gets the sizing.
                default:
                    return;
            }
        }
    }
}
