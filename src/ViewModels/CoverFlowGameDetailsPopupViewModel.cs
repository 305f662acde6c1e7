namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>A popup that shows one piece of a game's details as text; Enter or Escape closes it.</summary>
    public class CoverFlowGameDetailsPopupViewModel : ChildViewModelBase
    {
        public CoverFlowGameDetailsPopupViewModel(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override bool OnEnter() => OnEscape(false);

        public override bool OnEscape(bool held)
        {
            HidePopup();
            return true;
        }
    }
}
