/*
 * A WPF UserControl type that declares no fields, properties or event handlers, only a
 * parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
  /// <summary>
  /// Interaction logic for ThemeDetailsView.xaml
  /// </summary>
  public partial class ThemeDetailsView : UserControl
  {
    /// <summary>
    /// The body is empty, so construction does only what the base UserControl constructor does.
    /// </summary>
    public ThemeDetailsView()
    {
    }
  }
}
