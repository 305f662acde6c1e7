using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
    /// <summary>
    /// Holds no logic; the theme's CoverFlowGameDetailsPopupView.xaml gives it its content.
    /// </summary>
    public class CoverFlowGameDetailsPopupView : UserControl
    {
    }
}
