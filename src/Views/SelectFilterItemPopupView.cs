using System.Windows;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
    /// <summary>The please-wait popup shown while the theme manager gathers its themes; built here, as themes have no view of this name.</summary>
    public class SelectFilterItemPopupView : UserControl
    {
        public SelectFilterItemPopupView()
        {
            Content = new StackPanel { Children = { new TextBlock { Name = "Title" }, new TextBlock { Name = "Message", TextWrapping = TextWrapping.Wrap } } };
        }
    }
}
