/*
 * A WPF UserControl type whose own code adds nothing to the base control.
 */
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
  public partial class UpdatePopupView : UserControl
  {
    /// <summary>
    /// The body is empty, so only the base UserControl constructor runs.
    /// </summary>
    public UpdatePopupView()
    {
    }
  }
}
