using System;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// A message popup. Enter or Escape closes it unless closing is not allowed (as for "please
    /// wait"); onPopupClosed runs once after it has closed.
    /// </summary>
    public class ErrorPopupViewModel : ChildViewModelBase
    {
        private readonly bool allowClose;
        private readonly double percentageWidth;
        private readonly double percentageHeight;
        private Action onPopupClosed;

        public ErrorPopupViewModel(string title, string message, bool allowClose = true, float percentageWidth = 0.5f, float percentageHeight = 0.34f, Action onPopupClosed = null)
        {
            Title = title;
            Message = message;
            this.allowClose = allowClose;
            this.percentageWidth = percentageWidth;
            this.percentageHeight = percentageHeight;
            this.onPopupClosed = onPopupClosed;
        }

        public string Title { get; }

        public string Message { get; }

        public override bool OnEnter() => Close();

        public override bool OnEscape(bool held) => Close();

        private bool Close()
        {
            if (!allowClose)
                return false;
            HidePopup();
            return true;
        }

        public override void Remeasure()
        {
            SizeView(percentageWidth, percentageHeight);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            var closed = onPopupClosed;
            onPopupClosed = null;
            // It runs once the popup is gone, so a popup it opens is not closed with this one.
            if (closed != null)
                System.Windows.Application.Current.Dispatcher.BeginInvoke(closed);
        }
    }
}
