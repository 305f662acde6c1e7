/*
 * Shows a full-screen startup video on one monitor and keeps a "videoActive" marker file in a
 * Metadata folder while it plays. A key press or a newly pressed controller button deletes that
 * file. The constructor creates the folder and file, hides the cursor, sets the video path and
 * starts a background thread. That thread waits one second, builds a 25 ms repeating timer, then
 * asks the dispatcher to initialize the controller handler and start the timer. Activation moves
 * the window onto the chosen monitor, falling back to monitor 0, and sets the static
 * WindowActivated flag.
 */
using System;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Windows.GameControllers;
using Unbroken.ValtaLor.Windows.Native;
using Timer = System.Timers.Timer;

#nullable enable
namespace Unbroken.ValtaLor.Windows.BigBox.Views
{
  public partial class StartupVideoView : Window, IComponentConnector
  {
    /// <summary>
    /// Assigned on the polling thread and started only by StartController, so it stays null for
    /// about the first second.
    /// </summary>
    private Timer? _controllerTimer;
    private readonly string _videoActiveFilePath;
    private readonly int _monitorIndex;
    /// <summary>
    /// Static, so the flag is shared by every instance.
    /// </summary>
    private static bool _windowActivated;

    public static bool WindowActivated
    {
      get => StartupVideoView._windowActivated;
      private set => StartupVideoView._windowActivated = value;
    }

    public StartupVideoView(int primaryMonitorIndex)
    {
      this._monitorIndex = primaryMonitorIndex;
      string path2 = "Metadata";
      string activeFilePath = Path.Combine(NamingHelper.RootFolder, path2);
      if (!Directory.Exists(activeFilePath))
        Directory.CreateDirectory(activeFilePath);
      this._videoActiveFilePath = Path.Combine(activeFilePath, "videoActive");
      // Created only when absent, with a single space as content.
      if (!File.Exists(this._videoActiveFilePath))
        System.IO.File.WriteAllText(this._videoActiveFilePath, " ");
      this.InitializeComponent();
      this.SourceInitialized += new EventHandler(this.StartupVideoView_OnSourceInitialized);
      // Hides the mouse cursor for the whole application, not only this window.
      System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.None;
      this.VideoControl.VideoPathString = App.GetStartupVideoPath();
      // Polling setup runs on its own thread so its one-second sleep does not block the
      // constructor.
      new Thread(new ThreadStart(this.StartControllerPolling)).Start();
    }

    public void InitializeController() => Threading.Invoke(new System.Action(this.StartController), DispatcherPriority.Input);

    private void ControllerTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
      // A null status means there is nothing to read, so this tick is skipped.
      GameControllerStatus status = GameControllerHandler.GetStatus((string) null, (string) null, true, true);
      if (status == null)
        return;
      // Scans buttons 0 to 15 and deletes the marker on the first just-pressed one.
      for (int index = 0; index < 16; ++index)
      {
        if (status.GetButtonJustPressedState(index))
        {
          System.IO.File.Delete(this._videoActiveFilePath);
          break;
        }
      }
    }

    /// <summary>
    /// Every key press deletes the marker. File.Delete does not throw when the file is already
    /// gone.
    /// </summary>
    private void StartupVideoView_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => System.IO.File.Delete(this._videoActiveFilePath);

    private void StartupVideoView_OnActivated(object? sender, EventArgs e)
    {
      // An out-of-range index falls back to the first screen. For example, index 3 with two
      // screens uses screen 0.
      int index = System.Windows.Forms.Screen.AllScreens.Length <= this._monitorIndex || this._monitorIndex < 0 ? 0 : this._monitorIndex;
      this.InvalidateArrange();
      this.InvalidateMeasure();
      this.InvalidateVisual();
      this.WindowState = System.Windows.WindowState.Normal;
      this.Left = (double) System.Windows.Forms.Screen.AllScreens[index].Bounds.Left;
      this.Top = (double) System.Windows.Forms.Screen.AllScreens[index].Bounds.Top;
      this.Width = (double) System.Windows.Forms.Screen.AllScreens[index].Bounds.Width;
      this.Height = (double) System.Windows.Forms.Screen.AllScreens[index].Bounds.Height;
      this.WindowState = System.Windows.WindowState.Maximized;
      this.InvalidateArrange();
      this.InvalidateMeasure();
      this.InvalidateVisual();
      // Set only after the window has been placed and maximized.
      StartupVideoView.WindowActivated = true;
    }

    private void StartupVideoView_OnSourceInitialized(object? sender, EventArgs e) => HwndSource.FromHwnd(new WindowInteropHelper((Window) this).Handle)?.AddHook(NativeMethods.MaximizedSizeFixWindowProc);

    /// <summary>
    /// Activating on load triggers the placement handler above.
    /// </summary>
    private void StartupVideoView_OnLoaded(object sender, RoutedEventArgs e) => this.Activate();

    private void StartControllerPolling()
    {
      Thread.Sleep(1000);
      this._controllerTimer = new Timer(25.0)
      {
        AutoReset = true
      };
      this._controllerTimer.Elapsed += new ElapsedEventHandler(this.ControllerTimer_Elapsed);
      // Marshals StartController to the dispatcher, so the timer starts only after the controller
      // handler is initialized.
      this.InitializeController();
    }

    private void StartController()
    {
      GameControllerHandler.Initialize(true, true, string.Empty, string.Empty);
      // The timer is non-null here because StartControllerPolling assigns it before queueing this
      // call.
      this._controllerTimer!.Start();
    }
  }
}
