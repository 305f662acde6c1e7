/*
 * Runs the main Big Box window and passes its window events to MainViewModel, App and State. Key
 * and mouse input from the root grid goes straight to the view model. Activation sets the shared
 * active flags, picks the monitor from the global settings, fits the window to that monitor and
 * tries to take focus. Source initialization hooks the window procedure and waits on the startup
 * video marker. Load and first render start telemetry, the startup sound, a delayed backup and the
 * end of the startup video, and closing while App.Exiting is false runs the exit menu action.
 */
using CefSharp;
using System;
using System.IO;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using WinApp = System.Windows.Application;
using WinControl = System.Windows.Controls;
using WinForms = System.Windows.Forms;
using WPoint = System.Windows.Point;

namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// DateTime.MinValue means BigBoxActivated has never tried to set focus; afterwards this
        /// holds the time of the last activation that did.
        /// </summary>
        private DateTime m_LastSetFocusTimeStamp = DateTime.MinValue;

        /// <summary>
        /// Index into Screen.AllScreens that BigBoxActivated actually used after range-checking the
        /// configured index, so it can differ from the setting.
        /// </summary>
        private int m_ActualPrimaryMonitorIndex;

        public int ActualMonitorIndex
        {
            get { return m_ActualPrimaryMonitorIndex; }
            private set { m_ActualPrimaryMonitorIndex = value; }
        }

        public MainView()
        {
            this.InitializeComponent();
            SourceInitialized += OnSourceInitialized;           
            // This overrides the default DesiredFrameRate for every Timeline in the process, not
            // only for this window's animations, using the FrameRate from the global Big Box
            // settings.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = Root.DataManager.GetGlobalBigBoxSettings().FrameRate });

            // Publishes this window on App so that other code can reach it.
            App.MainView = this;
        }

        /// <summary>
        /// Moves the marquee window first and then runs the full activation path, which places this
        /// window on the chosen monitor again.
        /// </summary>
        public void UpdateScreenPositions()
        {
            var marqueeView = App.MarqueeView;
            if (marqueeView != null)
            {
                marqueeView.UpdateScreenPlacement();
            }

            BigBoxActivated(this, EventArgs.Empty);
        }

        private void GridPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The bool from the view model becomes e.Handled, so a key the view model uses stops
            // routing to controls inside the grid.
            e.Handled = ((MainViewModel)DataContext).HandleKeyDown(e);
        }

        private void GridPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = ((MainViewModel)DataContext).HandleKeyUp(e);
        }

        private void GridPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((MainViewModel)DataContext).HandleMouseMove(e);
        }

        private void BigBoxDeactivated(object sender, EventArgs e)
        {
            // No flags or view model calls are made while the app is shutting down.
            if (App.Exiting)
                return;

            State.MainWindowActive = false;
            if (App.MarqueeViewModel != null)
            {
                App.MarqueeViewModel.IsActive = false;
            }

            ((MainViewModel)DataContext).OnDeactivated();
        }

        public void UpdateMirrorDisplays()
        {
            // CheckMirrorDisplays runs through Threading.Invoke at Input priority instead of being
            // called directly.
            Threading.Invoke(this.CheckMirrorDisplays, DispatcherPriority.Input);
        }

        private void BigBoxActivated(object sender, EventArgs e)
        {
            // Activation events that arrive during shutdown are ignored, just as deactivation
            // events are.
            if (App.Exiting)
            {
                return;
            }

            // While the startup window is showing, it is brought to the front and this window
            // skips all of its activation work, so it cannot cover the startup window.
            if (Unbroken.ValtaLor.Windows.Views.MainStartupView.Instance?.IsVisible == true)
            {
                Unbroken.ValtaLor.Windows.Views.MainStartupView.Instance?.Activate();
                return;
            }

            State.MainWindowActive = true;

            if (App.MarqueeViewModel != null)
            {
                App.MarqueeViewModel.IsActive = true;
            }

            UpdateMirrorDisplays();

            var screens = System.Windows.Forms.Screen.AllScreens;
            System.Windows.Forms.Screen primaryScreen = null;

            if (screens.Length > 0)
            {
                var bigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
                // An out-of-range setting falls back to the first screen. For example, with 2
                // screens a setting of 2 or -1 gives 0, and a setting of 1 gives 1.
                int monitorIndex = (screens.Length <= bigBoxSettings.PrimaryMonitorIndex || bigBoxSettings.PrimaryMonitorIndex < 0)
                    ? 0
                    : bigBoxSettings.PrimaryMonitorIndex;

                ActualMonitorIndex = monitorIndex;
                primaryScreen = screens[monitorIndex];
            }
            else
            {
                // With no screens reported, primaryScreen stays null, so the resize below is
                // skipped and only maximizing is done.
                ActualMonitorIndex = 0;
                Root.Logging.PublishWarning("Windows did not report to us any screens at all!");
            }

            // The view model notification and the window resize are queued at Render priority
            // through Threading.Invoke.
            Threading.Invoke(() =>
            {
                ((MainViewModel)DataContext).OnActivated();

                // Under Wine the window is not resized or moved at all.
                if (!Root.IsLinuxWine)
                {
                    InvalidateArrange();
                    InvalidateMeasure();
                    InvalidateVisual();
                    // The window is set to Normal first so that Left, Top, Width and Height take
                    // effect. It is then maximized, which fills the monitor the window now sits
                    // on.
                    this.WindowState = WindowState.Normal;

                    // Bounds is a struct, so this check is false only when primaryScreen itself is
                    // null.
                    if (primaryScreen?.Bounds != null)
                    {
                        this.Left = primaryScreen.Bounds.Left;
                        this.Top = primaryScreen.Bounds.Top;
                        this.Width = primaryScreen.Bounds.Width;
                        this.Height = primaryScreen.Bounds.Height;
                    }

                    this.WindowState = WindowState.Maximized;

                    InvalidateArrange();
                    InvalidateMeasure();
                    InvalidateVisual();
                }
            },
                DispatcherPriority.Render
            );

            App.MainViewModel.CheckForRecordings();

            var bbHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            // A zero handle means the process has no main window yet, so there is nothing to
            // focus.
            if (bbHandle == IntPtr.Zero)
            {
                return;
            }

            // The first activation records the time and goes on to focus. A later one focuses only
            // if the last focusing activation was at most 5 seconds earlier. For example, focus
            // happens at t=0 and t=3; at t=10 the stamp 3 is older than 5 seconds, so the method
            // returns. The stamp stays at 3 after that, so no later activation sets focus.
            if (m_LastSetFocusTimeStamp == DateTime.MinValue)
            {
                m_LastSetFocusTimeStamp = DateTime.Now;
            }
            else if (m_LastSetFocusTimeStamp < DateTime.Now.AddSeconds(-5))
            {
                return;
            }
            else
            {
                m_LastSetFocusTimeStamp = DateTime.Now;
            }

            try
            {
                // Focus is requested through UI Automation on the process main window handle. Any
                // exception is swallowed, so a failed focus does not stop activation.
                var automationElement = AutomationElement.FromHandle(bbHandle);
                if (automationElement != null)
                {
                    automationElement.SetFocus();
                }
            }
            catch (Exception ex)
            {
                // ignore
            }
        }

        private void OnSourceInitialized(object sender, System.EventArgs e)
        {
            // The HWND exists by SourceInitialized, so the window procedure hook can be added
            // here, before the window is shown.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source != null)
            {
                source.AddHook(Unbroken.ValtaLor.Windows.Native.NativeMethods.MaximizedSizeFixWindowProc);
            }

            // This loop runs on the UI thread and polls every 100 ms, so the window does not go
            // further until the wait ends.
            var videoActivePath = Path.Combine(Unbroken.ValtaLor.NamingHelper.RootFolder, "Metadata", "videoActive");
            // A marker left by a startup video process that has closed, or with none started, ends
            // the wait.
            while (File.Exists(videoActivePath) && App.StartupVideoProcess?.HasClosed() == false)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded order: telemetry, then bring the window forward, then the view model's
            // OnLoaded, then store the HWND for Root, then the startup sound.
            Unbroken.Telemetry.MainWindowOpened();

            Activate();

            ((MainViewModel)DataContext).OnLoaded();

            Root.MainWindowHandle = new WindowInteropHelper((Window)this).Handle;

            App.MainViewModel.Sound?.PlayStartup();

            // The five-second delay happens inside the queued work, not in this handler, and it
            // delays the automatic data backup.
            Threading.Queue(() =>
            {
                System.Threading.Thread.Sleep(5000);
                DataBackup.AutoBackup("Automatic Big Box Startup Data Backup");
            });
        }

        private void BigBoxContentRendered(object sender, System.EventArgs e)
        {
            // Half a second after rendering, a startup video process that is still running is
            // killed and cleared. One that has already closed is left referenced on App.
            Threading.Queue(() =>
            {
                System.Threading.Thread.Sleep(500);
                if (App.StartupVideoProcess != null)
                {
                    if (!App.StartupVideoProcess.HasClosed())
                    {
                        App.StartupVideoProcess.Kill();
                        App.StartupVideoProcess = null;
                    }
                }
            });
        }

        private void BigBoxClosed(object sender, EventArgs e)
        {
            // The Battery object from the view model is disposed when the window closes, if it
            // exists.
            var disp = App.MainViewModel?.Battery;
            if (disp != null)
            {
                disp.Dispose();
            }

            if (App.Exiting == false)
            {
                // If it kills itself without having run our exit code, there is no window to go back to!
                // So we have to resurrect it by running the system menu action.
                var exitaction = new MenuActions.ExitMenuAction(null);
                exitaction.OnEnter();
            }
        }

        private void CheckMirrorDisplays()
        {
            // Scaling X by -1 around the centre (0.5, 0.5) mirrors the grid in place. Around (0,
            // 0) the mirrored content would move off the left edge. The non-mirrored case resets
            // both the origin and the scale.
            if (Root.DataManager.GetGlobalBigBoxSettings().MirrorDisplays == true)
            {
                Grid.RenderTransformOrigin = new Point(0.5, 0.5);
                _GridFlipTransform.ScaleX = -1;
            }
            else
            {
                Grid.RenderTransformOrigin = new Point(0, 0);
                _GridFlipTransform.ScaleX = 1;
            }

            // The marquee window then updates its own mirroring, if a marquee window exists.
            App.MarqueeView?.UpdateMirrorDisplays();
        }
    }
}
