/*
 * A UserControl subclass with an empty constructor, adding no members and no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
    public class OptionsPageView : UserControl
    {
        public OptionsPageView()
        {
        }
    }
}
