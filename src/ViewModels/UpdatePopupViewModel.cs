/*
 * A yes/no popup that either starts an update file that is already present or downloads one and
 * then starts it. The constructor used picks the mode: the two-argument one sets globalMode and
 * keeps a file name for the updater, while the three-argument one keeps a URL to download. The
 * selected button is tracked only by which brush object sits in YesBackground. OnLeft and OnRight
 * swap the two brushes, mouse hover and click go through the same handlers, and OnEnter reads that
 * state. Once the progress bar is visible, Escape, Enter, Left and Right all return false, so
 * input is ignored while the download runs.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  public class UpdatePopupViewModel : ChildViewModelBase
  {
    /// <summary>
    /// yesBorder is the opaque highlight brush and noBorder is fully transparent (alpha 0).
    /// Selection is tested by reference equality against these exact instances, so only these
    /// objects may be assigned to YesBackground and NoBackground, never new brushes that merely
    /// look the same.
    /// </summary>
    private readonly Brush yesBorder;
    private readonly Brush noBorder;
    private readonly string DownloadUrl;
    private readonly string m_FileName;
    private readonly bool globalMode;
    /// <summary>
    /// Set in OnEnter just before the download starts and read in OnDownloadCompleted to move the
    /// finished file.
    /// </summary>
    private string m_TempFilePath;
    /// <summary>
    /// Keeps the sizing and mouse wiring in AttachView to a single run, so the border handlers are
    /// not subscribed twice if a view is attached again.
    /// </summary>
    private bool _borderAttached;
    private Brush m_YesBackground;
    private Brush m_NoBackground;
    private double m_ProgressBarMaximum;
    private double m_ProgressBarValue;
    private string m_Text;
    private Visibility m_ProgressBarVisibility;
    private Visibility m_ButtonsVisibility;

    /// <summary>
    /// Global mode: filePath goes to the updater command line and to CreateUpdateStatus. No URL is
    /// stored and the progress range is left at 0. Yes starts out selected.
    /// </summary>
    public UpdatePopupViewModel(string text, string filePath)
    {
      globalMode = true;
      this.m_FileName = filePath;
      this.Text = text;
      yesBorder = new SolidColorBrush(Color.FromArgb(byte.MaxValue, (byte) 0, (byte) 122, (byte) 204));
      noBorder = new SolidColorBrush(Color.FromArgb((byte) 0, (byte) 0, (byte) 0, (byte) 0));
      this.YesBackground = this.yesBorder;
      this.NoBackground = this.noBorder;
      this.ButtonsVisibility = Visibility.Visible;
      this.ProgressBarVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Download mode: the bar starts at 0 of 100 until the first Progress event replaces the
    /// maximum with the real file length.
    /// </summary>
    public UpdatePopupViewModel(string text, string url, string fileName)
    {
      globalMode = false;
      this.m_FileName = fileName;
      this.Text = text;
      this.DownloadUrl = url;
      this.yesBorder = (Brush) new SolidColorBrush(Color.FromArgb(byte.MaxValue, (byte) 0, (byte) 122, (byte) 204));
      this.noBorder = (Brush) new SolidColorBrush(Color.FromArgb((byte) 0, (byte) 0, (byte) 0, (byte) 0));
      this.YesBackground = this.yesBorder;
      this.NoBackground = this.noBorder;
      this.ButtonsVisibility = Visibility.Visible;
      this.ProgressBarVisibility = Visibility.Collapsed;
      this.ProgressBarMaximum = 100.0;
      this.ProgressBarValue = 0.0;
    }

    /// <summary>
    /// These setters raise no change notification, so every caller that changes a value after the
    /// view is bound must call NotifyOfPropertyChange itself, as OnLeft, OnRight and OnEnter do.
    /// </summary>
    public Brush YesBackground
    {
      get => this.m_YesBackground;
      set => this.m_YesBackground = value;
    }

    public Brush NoBackground
    {
      get => this.m_NoBackground;
      set => this.m_NoBackground = value;
    }

    public double ProgressBarMaximum
    {
      get => this.m_ProgressBarMaximum;
      set => this.m_ProgressBarMaximum = value;
    }

    public double ProgressBarValue
    {
      get => this.m_ProgressBarValue;
      set => this.m_ProgressBarValue = value;
    }

    public string Text
    {
      get => this.m_Text;
      set => this.m_Text = value;
    }

    public string YesText => Unbroken.ValtaLor.Properties.Strings.ValueYes;

    public string NoText => Unbroken.ValtaLor.Properties.Strings.ValueNo;

    public Visibility ProgressBarVisibility
    {
      get => this.m_ProgressBarVisibility;
      set => this.m_ProgressBarVisibility = value;
    }

    public Visibility ButtonsVisibility
    {
      get => this.m_ButtonsVisibility;
      set => this.m_ButtonsVisibility = value;
    }

    /// <summary>
    /// Hover reuses the keyboard Left/Right logic, so mouse and keys share one selection state.
    /// </summary>
    public void OnYesHover() => this.OnLeft(false, false);

    public void OnNoHover() => this.OnRight(false, false);

    /// <summary>
    /// Selects first and then confirms, because OnEnter decides what to do purely from which brush
    /// is highlighted.
    /// </summary>
    public void OnYesClick()
    {
      this.OnYesHover();
      this.OnEnter();
    }

    public void OnNoClick()
    {
      this.OnNoHover();
      this.OnEnter();
    }

    /// <summary>
    /// Refused while downloading, so the popup cannot be closed before OnDownloadCompleted runs.
    /// </summary>
    public override bool OnEscape(bool held)
    {
      if (this.ProgressBarVisibility == Visibility.Visible)
        return false;
      App.MainViewModel.HidePopup();
      return true;
    }

    public override bool OnEnter()
    {
      if (this.ProgressBarVisibility == Visibility.Visible)
        return false;
      // Global mode: Yes exits the program through ExitMenuAction with StartUpdate as the
      // callback, while No records an update status for the file and only closes the popup.
      if (globalMode)
      {
        if (this.YesBackground == this.yesBorder)
          new ExitMenuAction((Game)null, new Action(this.StartUpdate)).OnEnter();
        else
        {
          BackgroundUpdater.CreateUpdateStatus(this.m_FileName);
          App.MainViewModel.HidePopup();
        }
      }
      else if (this.YesBackground == this.yesBorder)
      {
        // Expired-update messages are recognised by comparing the shown Text with the localized
        // strings. For them, Yes opens the account web page instead of downloading.
        if (this.Text == Unbroken.ValtaLor.Properties.Strings.MessageNewBetaUpdateExpired || this.Text == Unbroken.ValtaLor.Properties.Strings.MessageNewOfficialUpdateExpired)
        {
          App.MainViewModel.HidePopup();
          Root.OpenWebLink(ServiceAddresses.Account);
          return true;
        }
        // Switches the popup into its progress state and announces all three properties
        // explicitly, since the setters do not notify.
        this.ProgressBarVisibility = Visibility.Visible;
        this.ButtonsVisibility = Visibility.Collapsed;
        this.Text = Unbroken.ValtaLor.Properties.Strings.MessagePleaseWaitWhileDownloading;
        this.NotifyOfPropertyChange<Visibility>((Expression<Func<Visibility>>) (() => this.ProgressBarVisibility));
        this.NotifyOfPropertyChange<Visibility>((Expression<Func<Visibility>>) (() => this.ButtonsVisibility));
        this.NotifyOfPropertyChange<string>((Expression<Func<string>>) (() => this.Text));
        this.m_TempFilePath = Paths.GetTempFilePath();
        // 1048576 is 1024 × 1024. Completed, Failed and Progress are all subscribed before
        // DownloadFile is called.
        RushDownloader downloader = new RushDownloader(this.DownloadUrl, this.m_TempFilePath, 8, 1048576L, "Auto-Updates");
        downloader.Completed += new EventHandler(this.OnDownloadCompleted);
        // A failure shows the update error text formatted with "Connection error" through the main
        // view model.
        downloader.Failed += (EventHandler) ((sender, args) => App.MainViewModel.ShowMessage(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Unbroken.ValtaLor.Properties.Strings.ErrorUnableToDownloadUpdate, (object) "Connection error"), null, true, 0.5f, 0.34f, null, null));
        // Each event copies the totals straight into the bar. For example, 5,000,000 of 20,000,000
        // bytes gives a bar 25% full.
        downloader.Progress += (EventHandler) ((sender, args) =>
        {
          this.ProgressBarMaximum = downloader.FileLength;
          this.ProgressBarValue = downloader.ProgressBytes;
          this.NotifyOfPropertyChange<double>((Expression<Func<double>>) (() => this.ProgressBarMaximum));
          this.NotifyOfPropertyChange<double>((Expression<Func<double>>) (() => this.ProgressBarValue));
        });
        downloader.DownloadFile(false);
      }
      else
        App.MainViewModel.HidePopup();
      return true;
    }

    public override bool OnUp(bool held, bool onlyUpPressed) => false;

    public override bool OnDown(bool held, bool onlyDownPressed) => false;

    /// <summary>
    /// Acts only when No is highlighted, which means NoBackground holds yesBorder. It then moves
    /// the highlight back to Yes. Pressing Left while Yes is already selected returns false, so it
    /// is reported as unhandled.
    /// </summary>
    public override bool OnLeft(bool held, bool onlyLeftPressed)
    {
      if (this.ProgressBarVisibility == Visibility.Visible)
        return false;
      if (this.yesBorder != this.NoBackground)
        return false;
      this.YesBackground = this.yesBorder;
      this.NoBackground = this.noBorder;
      this.NotifyOfPropertyChange<Brush>((Expression<Func<Brush>>) (() => this.YesBackground));
      this.NotifyOfPropertyChange<Brush>((Expression<Func<Brush>>) (() => this.NoBackground));
      return true;
    }

    public override bool OnRight(bool held, bool onlyRightPressed)
    {
      // The mirror of OnLeft: it acts only when Yes is highlighted and then moves the highlight to
      // No.
      if (this.ProgressBarVisibility == Visibility.Visible || this.yesBorder != this.YesBackground)
        return false;
      this.YesBackground = this.noBorder;
      this.NoBackground = this.yesBorder;
      this.NotifyOfPropertyChange<Brush>((Expression<Func<Brush>>) (() => this.YesBackground));
      this.NotifyOfPropertyChange<Brush>((Expression<Func<Brush>>) (() => this.NoBackground));
      return true;
    }

    public override bool OnPageDown() => false;

    public override bool OnPageUp() => false;

    /// <summary>
    /// All sizes scale with screen height. At 1080 px the font is 1080/28.5 ≈ 37.9, the side
    /// padding and margins are 36, and the vertical text padding is about 5.7.
    /// </summary>
    public override void AttachView(object view, object context = null)
    {
      base.AttachView(view, context);
      if (!(base.View is FrameworkElement element))
        return;
      if (!this._borderAttached)
      {
        this._borderAttached = true;
        double screenHeight = WpfTools.ScreenHeight;
        if (element.FindName("Yes") is TextBlock textBlock1)
          textBlock1.FontSize = screenHeight / 28.5;
        if (element.FindName("No") is TextBlock textBlock2)
          textBlock2.FontSize = screenHeight / 28.5;
        if (element.FindName("Text") is TextBlock textBlock3)
        {
          textBlock3.FontSize = screenHeight / 28.5;
          textBlock3.Padding = new Thickness(screenHeight / 30.0, screenHeight / 189.5, screenHeight / 30.0, screenHeight / 189.5);
        }
        if (element.FindName("ProgressBar") is ProgressBar progressBar)
          progressBar.Margin = new Thickness(screenHeight / 30.0, 0.0, screenHeight / 30.0, 0.0);
        if (element.FindName("YesBorder") is Border border1)
        {
          border1.MouseEnter += new MouseEventHandler(this.YesBorder_MouseEnter);
          border1.MouseLeftButtonUp += new MouseButtonEventHandler(this.YesBorder_MouseLeftButtonUp);
        }
        // This is the last step, so a missing NoBorder simply ends the method.
        if (!(element.FindName("NoBorder") is Border border2))
          return;
        border2.MouseEnter += new MouseEventHandler(this.NoBorder_MouseEnter);
        border2.MouseLeftButtonUp += new MouseButtonEventHandler(this.NoBorder_MouseLeftButtonUp);
      }
    }

    /// <summary>
    /// Runs Core\ValtaLor.exe with -updatebigbox and the quoted file name as passed to the
    /// global-mode constructor.
    /// </summary>
    private void StartUpdate() => Process.Start(Path.Combine(NamingHelper.RootFolder, "Core", "ValtaLor.exe"), "-updatebigbox \"" + this.m_FileName + "\"");

    /// <summary>
    /// Makes sure the Updates folder exists and deletes any file with the same name first, so that
    /// File.Move does not fail on an existing target.
    /// </summary>
    private void OnDownloadCompleted(object sender, EventArgs e)
    {
      string path = Path.Combine(NamingHelper.RootFolder, "Updates");
      if (!Directory.Exists(path))
        Paths.CreateDirectory(path);
      string destFileName = Path.Combine(path, this.m_FileName);
      if (File.Exists(destFileName))
        File.Delete(destFileName);
      File.Move(this.m_TempFilePath, destFileName);
      DataManager dataManager = Root.DataManager;
      // Starts a cloud data sync, then polls every 500 ms until the saving thread ends. This
      // blocks the thread that raised Completed until saving is finished.
      dataManager?.SyncCloudData(false, true);
      for (; DataManager.SavingThreadStillAlive; Thread.Sleep(500))
      {
      }
      // Unlike StartUpdate, this passes the full destination path of the moved file to the
      // updater.
      new ExitMenuAction(null, () => Process.Start(Path.Combine(NamingHelper.RootFolder, "Core", "ValtaLor.exe"), "-updatebigbox \"" + destFileName + "\"")).OnEnter();
    }

    private void YesBorder_MouseEnter(object sender, MouseEventArgs e) => this.OnYesHover();

    private void YesBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => this.OnYesClick();

    private void NoBorder_MouseEnter(object sender, MouseEventArgs e) => this.OnNoHover();

    private void NoBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => this.OnNoClick();
  }
}
