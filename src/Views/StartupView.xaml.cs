/*
 * A UserControl subclass, named through the WinControl alias, with an empty constructor and no
 * members.
 */
using CefSharp;
using System.Collections.Concurrent;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using WinControl = System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
    public class StartupView : WinControl.UserControl
    {
        public StartupView()
        {
        }
    }
}
