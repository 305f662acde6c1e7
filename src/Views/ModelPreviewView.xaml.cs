/*
 * A WPF UserControl type that declares no fields, properties or handlers, only a parameterless
 * constructor.
 */
using Caliburn.Micro;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
  /// <summary>
  /// Interaction logic for ModelPreviewView.xaml
  /// </summary>
  public partial class ModelPreviewView : UserControl
  {
    /// <summary>
    /// The body is empty, so construction does only what the base UserControl constructor does.
    /// </summary>
    public ModelPreviewView()
    {
    }
  }
}
