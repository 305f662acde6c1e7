using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
  /// <summary>
  /// Interaction logic for ThemeScreenshotView.xaml
  /// </summary>
  public partial class ThemeScreenshotView : UserControl
  {
    /// <summary>
    /// The constructor does no setup of its own; the control starts exactly as its base builds it.
    /// </summary>
    public ThemeScreenshotView()
    {
    }
  }
}
