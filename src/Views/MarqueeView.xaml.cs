/*
 * Keeps a secondary marquee window on the monitor named in the global BigBox settings, maximized
 * there and mirrored left to right when that setting is on. Both update methods read the settings
 * afresh and do their work through Threading.Invoke at Input priority. Placement runs once on the
 * first activation and can be called again later. When the index is out of range or matches the
 * main view's monitor, the window is hidden and App.MarqueeVisible is cleared. Every activation
 * hands focus back to the main view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Native;

namespace Unbroken.ValtaLor.Windows.BigBox.Views;

public partial class MarqueeView : Window, IComponentConnector
{
  private bool _isFirstActivated;

  public MarqueeView()
  {
    InitializeComponent();
    SourceInitialized += delegate
    {
      // The window handle exists only once SourceInitialized fires, so the hook is attached here
      // and not earlier in the constructor.
      HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(NativeMethods.MaximizedSizeFixWindowProc);
    };
    App.MarqueeView = this;
  }

  public void UpdateMirrorDisplays()
  {
    Threading.Invoke(delegate
    {
      BigBoxSettings globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
      if (!globalBigBoxSettings.MirrorDisplays)
      {
        // With the origin at the top-left corner, ScaleX 1.0 draws the grid unflipped.
        Grid.RenderTransformOrigin = new Point(0.0, 0.0);
        MarqueeFlipTransform.ScaleX = 1.0;
      }
      else
      {
        // Centring the origin makes ScaleX -1 flip the grid about its middle, so the mirrored
        // content stays inside the window.
        Grid.RenderTransformOrigin = new Point(0.5, 0.5);
        MarqueeFlipTransform.ScaleX = -1.0;
      }
    }, DispatcherPriority.Input);
  }

  public void UpdateScreenPlacement()
  {
    Threading.Invoke(delegate
    {
      BigBoxSettings globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
      // Guards the AllScreens index. For example, index 2 with two screens attached falls through
      // to the hidden branch.
      if (globalBigBoxSettings.MarqueeMonitorIndex >= 0 && globalBigBoxSettings.MarqueeMonitorIndex < System.Windows.Forms.Screen.AllScreens.Length)
      {
        if (App.MainView == null || globalBigBoxSettings.MarqueeMonitorIndex != App.MainView.ActualMonitorIndex)
        {
          base.Visibility = Visibility.Hidden;
          base.Visibility = Visibility.Visible;
          App.MarqueeVisible = true;
          InvalidateArrange();
          InvalidateMeasure();
          InvalidateVisual();
          // The window is put back to Normal so the new bounds take effect, then maximized again
          // on the target monitor.
          base.WindowState = WindowState.Normal;
          int marqueeMonitorIndex = globalBigBoxSettings.MarqueeMonitorIndex;
          base.Left = System.Windows.Forms.Screen.AllScreens[marqueeMonitorIndex].Bounds.Left;
          base.Top = System.Windows.Forms.Screen.AllScreens[marqueeMonitorIndex].Bounds.Top;
          base.Width = System.Windows.Forms.Screen.AllScreens[marqueeMonitorIndex].Bounds.Width;
          base.Height = System.Windows.Forms.Screen.AllScreens[marqueeMonitorIndex].Bounds.Height;
          base.WindowState = WindowState.Maximized;
          InvalidateArrange();
          InvalidateMeasure();
          InvalidateVisual();
          return;
        }
      }
      // Reached when the index is invalid or equals the main view's monitor.
      base.Visibility = Visibility.Hidden;
      App.MarqueeVisible = false;
    }, DispatcherPriority.Input);
  }

  private void MarqueeView_OnActivated(object sender, EventArgs e)
  {
    // Placement runs only on the first activation.
    if (!_isFirstActivated)
    {
      UpdateScreenPlacement();
      _isFirstActivated = true;
    }
    MainView mainView = App.MainView;
    if (mainView != null)
    {
      // Runs on every activation, so the main view gets focus back.
      mainView.Activate();
    }
  }
}
