using System;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// A yes/no question. Left, right, up and down move between the two answers (Yes first);
    /// Enter answers, Escape closes without an answer. onPopupClosed runs once when it closes.
    /// </summary>
    public class ConfirmPopupViewModel : ChildViewModelBase
    {
        private readonly Action yesAction;
        private readonly Action noAction;
        private readonly bool hidePopupOnYes;
        private readonly double percentageWidth;
        private readonly double percentageHeight;
        private Action onPopupClosed;
        private bool yesSelected = true;

        public ConfirmPopupViewModel(string title, string message, Action yesAction, bool hidePopupOnYes = true, Action noAction = null, string yesText = null, string noText = null, double percentageWidth = 0.5, double percentageHeight = 0.34, Action onPopupClosed = null)
        {
            Title = title;
            Message = message;
            this.yesAction = yesAction;
            this.hidePopupOnYes = hidePopupOnYes;
            this.noAction = noAction;
            YesText = yesText ?? Strings.ValueYes;
            NoText = noText ?? Strings.ValueNo;
            this.percentageWidth = percentageWidth;
            this.percentageHeight = percentageHeight;
            this.onPopupClosed = onPopupClosed;
        }

        public string Title { get; }

        public string Message { get; }

        public string YesText { get; }

        public string NoText { get; }

        /// <summary>True while Yes is the highlighted answer.</summary>
        public bool YesButton
        {
            get { return yesSelected; }
            set
            {
                yesSelected = value;
                NotifyOfPropertyChange(() => YesButton);
                NotifyOfPropertyChange(() => NoButton);
            }
        }

        public bool NoButton
        {
            get { return !yesSelected; }
            set { YesButton = !value; }
        }

        public override bool OnLeft(bool held, bool onlyLeftPressed) => Toggle();

        public override bool OnRight(bool held, bool onlyRightPressed) => Toggle();

        public override bool OnUp(bool held, bool onlyUpPressed) => Toggle();

        public override bool OnDown(bool held, bool onlyDownPressed) => Toggle();

        private bool Toggle()
        {
            YesButton = !YesButton;
            return true;
        }

        /// <summary>
        /// Yes runs its action and then closes the popup when hidePopupOnYes is set; No closes the
        /// popup and then runs its action.
        /// </summary>
        public override bool OnEnter()
        {
            if (YesButton)
            {
                yesAction?.Invoke();
                // The Yes action may have opened a popup of its own in this one's place.
                if (hidePopupOnYes && (MainScreen?.PopupViewModel == this || MainScreen?.SecondaryPopupViewModel == this))
                    HidePopup();
            }
            else
            {
                HidePopup();
                noAction?.Invoke();
            }
            return true;
        }

        public override bool OnEscape(bool held)
        {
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
            closed?.Invoke();
        }
    }
}
