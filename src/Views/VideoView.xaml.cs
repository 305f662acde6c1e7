/*
 * A WPF UserControl type that declares no state or handlers, only a parameterless constructor.
 */
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
  /// <summary>
  /// Interaction logic for VideoView.xaml
  /// </summary>
  public partial class VideoView : UserControl
  {
    
    /// <summary>
    /// The body is empty, so construction does only what the base UserControl constructor does.
    /// </summary>
    public VideoView()
    {
    }
  }
}
