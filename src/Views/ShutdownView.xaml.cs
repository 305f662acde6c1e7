/*
 * A UserControl subclass, named through the WinControl alias, with an empty constructor; it adds
 * no members and no behavior.
 */
using CefSharp;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using WinControl = System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
    public class ShutdownView : WinControl.UserControl
    {
        public ShutdownView()
        {
        }
    }
}
