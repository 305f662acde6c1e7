/*
 * Handles the Big Box main window gaining and losing focus: it pauses and resumes music, screen
 * videos and scrolling text, and stops game time tracking on return. It also offers a theme-switch
 * popup, hides an idle mouse cursor, saves a screenshot of the current monitor, and maps
 * controller input to the pause view. OnDeactivated and OnActivated share startTime to skip part
 * of their work under Wine shortly after start. They also share NonPopupActiveViewModel to reach
 * the screen under a popup. Video and cursor work is passed to Threading.Invoke at Input priority
 * rather than run inline.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;
using System.Windows.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.GameControllers;
using Unbroken.ValtaLor.Windows.Views;
using Action = System.Action;
using Screen = System.Windows.Forms.Screen;

#nullable disable

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
  {
    /// <summary>
    /// The popup preselects the global theme. On a games view filtered by a platform that has its
    /// own theme, it preselects that theme instead. The chosen key from OptionsPages.Themes goes to
    /// OnSwitchTheme.
    /// </summary>
    private void ShowSwitchThemePopup()
    {
      string label = Strings.LabelSelectNewGlobalTheme;
      string selectedTheme = Root.CurrentBigBoxTheme;
      if (this.NonPopupActiveViewModel is GamesViewModelBase nonPopupActiveViewModel)
      {
        Platform platform = nonPopupActiveViewModel.Platform;
        if (nonPopupActiveViewModel.FilterType == FilterType.Platform && platform != null && !string.IsNullOrEmpty(platform.BigBoxTheme))
          selectedTheme = platform.BigBoxTheme;
        // This return comes after selectedTheme is computed, so a text games view showing game
        // details opens no popup at all.
        if (this.NonPopupActiveViewModel is TextGamesViewModel nonPopupActiveViewModel1 && nonPopupActiveViewModel1.IsInGameDetails)
          return;
        // For a platform filter, the label names PlatformTitle, or the view's Name when
        // PlatformTitle is null or empty.
        if (nonPopupActiveViewModel.FilterType == FilterType.Platform)
          label = string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.LabelSelectNewThemeFor, (object) (string.IsNullOrEmpty(nonPopupActiveViewModel.PlatformTitle) ? nonPopupActiveViewModel.Name : nonPopupActiveViewModel.PlatformTitle));
      }
      this.ShowPopup(new SelectOptionPopupViewModel<string>(label, new Action<string>(this.OnSwitchTheme), (IEnumerable<string>) OptionsPages.Themes.Keys, selectedTheme));
    }

    /// <summary>
    /// The poll start is handed to Threading.Invoke at Input priority rather than run on the
    /// calling thread.
    /// </summary>
    public void InitializeController()
    {
      Threading.Invoke(new Action(this.StartControllerPolling), DispatcherPriority.Input);
    }

    public void InitializeMouse()
    {
      Threading.Invoke(new Action(this.UpdateMouseCursor), DispatcherPriority.Input);
    }

    /// <summary>
    /// A disabled mouse hides the cursor. Otherwise the cursor shows, and when the theme hides an
    /// idle cursor, hideCursorTimer hides it after 2 seconds without movement.
    /// </summary>
    private void UpdateMouseCursor()
    {
      // Stopping first means any running countdown is dropped, so a restart below begins a fresh
      // interval.
      this.hideCursorTimer.Stop();
      // A null override restores the normal cursor, while Cursors.None hides it.
      System.Windows.Input.Mouse.OverrideCursor = this.MouseEnabled ? (System.Windows.Input.Cursor) null : System.Windows.Input.Cursors.None;
      if (this.MouseEnabled && Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().HideMouseCursor)
        this.hideCursorTimer.Start();
    }

    private void ResumeScreenVideoOnUiThread()
    {
      Threading.Invoke(new Action(this.ResumeScreenVideo), DispatcherPriority.Input);
    }

    private void PauseScreenVideoOnUiThread()
    {
      Threading.Invoke(new Action(this.PauseScreenVideo), DispatcherPriority.Input);
    }

    /// <summary>
    /// Resume (ResumeScreenVideo) or pause (PauseScreenVideo) the videos of the screen under any popup, per
    /// view type as NavigationManager does for the view it leaves.
    /// </summary>
    private void ResumeScreenVideo()
    {
      (this.NonPopupActiveViewModel as GamesViewModelBase)?.ResumeVideo();
      (this.NonPopupActiveViewModel as FiltersViewModelBase)?.ResumeVideo();
      (this.NonPopupActiveViewModel as DiscoveryPageViewModel)?.ResumeVideo();
    }

    /// <summary>
    /// Each cast gives null for any other view type, so a view of none of these types gets no call.
    /// </summary>
    private void PauseScreenVideo()
    {
      (this.NonPopupActiveViewModel as GamesViewModelBase)?.PauseVideo();
      (this.NonPopupActiveViewModel as FiltersViewModelBase)?.PauseVideo();
      (this.NonPopupActiveViewModel as DiscoveryPageViewModel)?.PauseVideo();
    }

    public void OnDeactivated()
    {
      // Under Wine, the pause and PauseScreenVideoOnUiThread are skipped while startTime is less than 10
      // seconds old. For example, a value 5 s ago skips them and one 11 s ago runs them.
      // Everywhere else they always run.
      if (!Root.IsLinuxWine || this.startTime < DateTime.Now.AddSeconds(-10.0))
      {
        // This is paired with ResumeAllScrollableTextBlocks and ResumeScreenVideoOnUiThread in
        // OnActivated, which use the same Wine condition.
        this.ActiveViewModel?.PauseAllScrollableTextBlocks();
        this.PauseScreenVideoOnUiThread();
      }
      // Music is paused on every platform, even when the steps above are skipped.
      Music.Pause();
      // Under Wine the active view's OnDeactivated is never called, whatever the time since
      // startTime.
      if (!Root.IsLinuxWine)
        this.ActiveViewModel?.OnDeactivated();
      // The popup is hidden only when there is none or it is the startup popup; any other popup
      // stays open across the focus change.
      if (this.PopupViewModel == null || this.PopupViewModel is StartupViewModel)
        App.MainViewModel.HidePopup();
    }

    public void OnActivated()
    {
      // Returning focus ends any running game time tracking, with a null callback.
      if (GameTimeTracker.IsActive)
        GameTimeTracker.Stop((Action<string>) null);
      App.AttractMode.Initialize();
      // This is the same startTime rule as in OnDeactivated: under Wine, resuming is skipped
      // during the first 10 seconds.
      if (!Root.IsLinuxWine || this.startTime < DateTime.Now.AddSeconds(-10.0))
      {
        this.ActiveViewModel?.ResumeAllScrollableTextBlocks();
        this.ResumeScreenVideoOnUiThread();
      }
      Music.Resume();
      if (this.PopupViewModel == null || this.PopupViewModel is StartupViewModel)
        App.MainViewModel.HidePopup();
      // The active view is remeasured on every activation, after the popup check.
      this.ActiveViewModel?.Remeasure();
      // Keeping the screenshots only forgets them: setting LastGameLaunched again starts a new, empty set.
      if (ScreenCapture.HasScreenshots)
        this.Confirm(string.Format(Strings.MessageWouldYouLikeToKeepScreenshots, ScreenCapture.ScreenshotCount, ScreenCapture.LastGameLaunched.Title), Strings.LabelKeepScreenshotsQuestion, () => ScreenCapture.LastGameLaunched = ScreenCapture.LastGameLaunched, true, new Action(ScreenCapture.ClearScreenshots));
      // updateCheckQueued makes sure QueueUpdateCheck is queued only on the first activation.
      if (!this.updateCheckQueued)
      {
        this.updateCheckQueued = true;
        Threading.PriorityQueue(new Action(this.QueueUpdateCheck));
      }
      // This is the condition at 119 written negated. RefreshAction is one-shot: when set, it
      // replaces the active view's OnActivated and is then cleared, so the next activation calls
      // OnActivated again. Under Wine within 10 seconds, neither runs and RefreshAction stays
      // pending.
      if (!Root.IsLinuxWine || !(this.startTime >= DateTime.Now.AddSeconds(-10.0)))
      {
        if (this.RefreshAction != null)
        {
          this.RefreshAction();
          this.RefreshAction = (Action) null;
        }
        else
          this.ActiveViewModel?.OnActivated();
      }
    }

    private void SaveScreenshot()
    {
      object nonPopupActiveViewModel = this.NonPopupActiveViewModel;
      string viewName;
      if (nonPopupActiveViewModel == null)
      {
        viewName = (string) null;
      }
      else
      {
        // Every "Model" in the type name is removed, so TextGamesViewModel becomes TextGamesView.
        // With no view, this segment is empty.
        viewName = nonPopupActiveViewModel.GetType().Name.Replace("Model", string.Empty);
      }
      // The name holds the theme, view and a timestamp to the second, in invariant culture, e.g.
      // "Big Box Screenshot - T - TextGamesView - 2000-01-02 03.04.05.jpg".
      string fileName = $"Big Box Screenshot - {this.currentTheme} - {viewName} - {DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss", (IFormatProvider) CultureInfo.InvariantCulture)}.jpg";
      string screenshotsFolder = Path.Combine(NamingHelper.RootFolder, "Screenshots");
      string path = Path.Combine(screenshotsFolder, fileName);
      if (!Directory.Exists(screenshotsFolder))
        Directory.CreateDirectory(screenshotsFolder);
      // A second capture in the same second with the same theme and view would reuse the name, so
      // it returns without writing and the first file is kept.
      if (File.Exists(path))
        return;
      // Only the monitor at ActualMonitorIndex is captured. Its bounds give the bitmap size, and
      // CopyFromScreen copies from that monitor's X,Y origin to the bitmap's 0,0 before the bitmap
      // is saved as JPEG.
      using (Bitmap bitmap = new Bitmap(Screen.AllScreens[App.MainView.ActualMonitorIndex].Bounds.Width, Screen.AllScreens[App.MainView.ActualMonitorIndex].Bounds.Height, PixelFormat.Format32bppArgb))
      {
        using (Graphics graphics = Graphics.FromImage((Image) bitmap))
          graphics.CopyFromScreen(Screen.AllScreens[App.MainView.ActualMonitorIndex].Bounds.X, Screen.AllScreens[App.MainView.ActualMonitorIndex].Bounds.Y, 0, 0, Screen.AllScreens[App.MainView.ActualMonitorIndex].Bounds.Size, CopyPixelOperation.SourceCopy);
        bitmap.Save(path, ImageFormat.Jpeg);
      }
    }

    /// <summary>
    /// This is the timer callback; both arguments are ignored and HideCursor is passed to
    /// Threading.Invoke at Input priority.
    /// </summary>
    private static void HideCursorTimer_Elapsed(object reference, object b)
    {
      Threading.Invoke(new Action(MainViewModel.HideCursor), DispatcherPriority.Input);
    }

    /// <summary>
    /// The idle cursor is hidden until the mouse moves again (HandleMouseMove).
    /// </summary>
    private static void HideCursor() => System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.None;

    private static void HandlePauseViewInput(object instance, object state)
    {
      // state must be a GameControllerStatus and instance a MainPauseView, or the casts throw.
      GameControllerStatus result = (GameControllerStatus) state;
      // Held beats just-pressed and Up beats Down in this else-if chain, so at most one vertical
      // call is made per poll; holding both Up and Down moves up. The bool tells the view whether
      // the binding is held (true) or freshly pressed (false).
      if (result.GetIsBindingHeldForAction(InputAction.MenuUp))
        ((MainPauseView) instance).ControllerUp(true);
      else if (result.GetIsBindingHeldForAction(InputAction.MenuDown))
        ((MainPauseView) instance).ControllerDown(true);
      else if (result.GetWasBindingJustPressedForAction(InputAction.MenuUp))
        ((MainPauseView) instance).ControllerUp(false);
      else if (result.GetWasBindingJustPressedForAction(InputAction.MenuDown))
        ((MainPauseView) instance).ControllerDown(false);
      // Horizontal input is a separate chain with the same precedence, so one vertical and one
      // horizontal move can happen in the same poll.
      if (result.GetIsBindingHeldForAction(InputAction.MenuLeft))
        ((MainPauseView) instance).ControllerLeft(true);
      else if (result.GetIsBindingHeldForAction(InputAction.MenuRight))
        ((MainPauseView) instance).ControllerRight(true);
      else if (result.GetWasBindingJustPressedForAction(InputAction.MenuLeft))
        ((MainPauseView) instance).ControllerLeft(false);
      else if (result.GetWasBindingJustPressedForAction(InputAction.MenuRight))
        ((MainPauseView) instance).ControllerRight(false);
      // The remaining actions are checked independently and only on a fresh press, so several can
      // fire in one poll.
      if (result.GetWasBindingJustPressedForAction(InputAction.Return))
        ((MainPauseView) instance).ControllerBack();
      if (result.GetWasBindingJustPressedForAction(InputAction.Accept))
        ((MainPauseView) instance).ControllerSelect();
      if (result.GetWasBindingJustPressedForAction(InputAction.Previous))
        ((MainPauseView) instance).ControllerPageUp();
      if (result.GetWasBindingJustPressedForAction(InputAction.Next))
        ((MainPauseView) instance).ControllerPageDown();
      if (result.GetWasBindingJustPressedForAction(InputAction.ZoomIn))
        ((MainPauseView) instance).ControllerZoomIn();
      // This inverted early return behaves like the if statements above: ZoomOut fires only on a
      // fresh press.
      if (!result.GetWasBindingJustPressedForAction(InputAction.ZoomOut))
        return;
      ((MainPauseView) instance).ControllerZoomOut();
    }
  }
}
