using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// A text entry popup typed on the keyboard. Enter keeps the typed text, Escape restores the
    /// text it opened with; either way it closes and raises Closed.
    /// </summary>
    public class TextBoxPopupViewModel : ChildViewModelBase
    {
        private readonly string initialText;
        private string text;
        private bool closed;

        public event Action<TextBoxPopupViewModel> Closed;

        public TextBoxPopupViewModel(string title, string buttonText, string text)
        {
            Title = title;
            ButtonText = buttonText;
            initialText = text;
            this.text = text;
            // Keys other than Select, Back and the directions reach the text box only while typing is on.
            App.MainViewModel.TypingEnabled = true;
        }

        public string Title { get; }

        public string ButtonText { get; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                NotifyOfPropertyChange(() => Text);
            }
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (((view as UserControl)?.Content as System.Windows.FrameworkElement)?.FindName("Text") is TextBox box)
                Threading.Invoke(() =>
                {
                    box.Focus();
                    box.SelectAll();
                }, DispatcherPriority.Input);
        }

        public override bool OnEnter()
        {
            HidePopup();
            return true;
        }

        public override bool OnEscape(bool held)
        {
            Text = initialText;
            HidePopup();
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (closed)
                return;
            closed = true;
            App.MainViewModel.TypingEnabled = false;
            Closed?.Invoke(this);
        }
    }
}
