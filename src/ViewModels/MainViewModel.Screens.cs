/*
 * Picks, builds and switches the screens, popups and music notification of the big-screen
 * interface. GetPlaylistsView and GetGamesView first resolve the theme and store it in
 * Root.CurrentBigBoxTheme, then map a layout name from that theme's settings to a concrete view
 * model, falling back to a text list. The Show methods build a view model, hand it to
 * ShowViewModel, SwapViewModel or ActiveViewModel, and then either call OnActivated or load data
 * on work queued with Threading.Queue, returning to the UI thread through Threading.Invoke. Popups
 * use two slots, primary and secondary, and HidePopup closes the secondary one first. Many
 * navigation methods also pass LedBlinky a list name when the advanced LedBlinky setting is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Forms;
using DataManager = Unbroken.ValtaLor.Windows.Data.DataManager;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  public partial class MainViewModel : Caliburn.Micro.PropertyChangedBase, IBigBoxMainViewModel
  {
    public FiltersViewModelBase GetPlaylistsView()
    {
      // A non-blank override wins over the global theme. The result is written to
      // Root.CurrentBigBoxTheme before the theme's settings are read, so later code sees the theme
      // this playlists view was built for.
      Root.CurrentBigBoxTheme = string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride) ? Root.DataManager.GetGlobalBigBoxSettings().Theme : Root.BigBoxThemeOverride;

      FiltersViewModelBase playlistsView;
      // PlatformsListView names the theme's layout. Only the four wheel names have dedicated view
      // models. Any other value, including an unknown or empty name, falls to the text list over
      // platforms.
      switch (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).PlatformsListView)
      {
        case "PlatformWheel1":
          playlistsView = new PlatformWheel1FiltersViewModel();
          break;
        case "PlatformWheel2":
          playlistsView = new PlatformWheel2FiltersViewModel();
          break;
        case "PlatformWheel3":
          playlistsView = new PlatformWheel3FiltersViewModel();
          break;
        case "PlatformWheel4":
          playlistsView = new PlatformWheel4FiltersViewModel();
          break;
        default:
          playlistsView = new TextFiltersViewModel(FilterType.Platform);
          break;
      }
      // PlaylistsOnly is set before Populate(true), so the list is filled with playlists rather
      // than platforms. Back later reads this flag to choose the "Playlists" LedBlinky list.
      playlistsView.PlaylistsOnly = true;
      playlistsView.Populate(true);
      return playlistsView;
    }

    internal GamesViewModelBase GetGamesView(FilterType filterType, Platform platform = null)
    {
      // The theme is chosen in three steps: the override, then the platform's own BigBoxTheme,
      // then the global theme. Example: with no override and a platform whose BigBoxTheme is
      // empty, the global Theme is used.
      string theme;
      if (!string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride))
        theme = Root.BigBoxThemeOverride;
      else
        theme = string.IsNullOrWhiteSpace(platform?.BigBoxTheme) ? Root.DataManager.GetGlobalBigBoxSettings().Theme : platform.BigBoxTheme;
      Root.CurrentBigBoxTheme = theme;
      string themeName = theme;
      // The theme's GamesListView is used unless three things all hold: per-platform memory is on,
      // the filter is Platform, and the platform has a saved BigBoxView. In that case
      // GetValidGamesListView checks the saved view against the theme. Example: a Genre filter
      // always gets GamesListView.
      string newTheme = !Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberViewForEachPlatform || filterType != FilterType.Platform || string.IsNullOrEmpty(platform?.BigBoxView) ? Root.DataManager.GetThemeSettings(themeName).GamesListView : Root.DataManager.GetThemeSettings(themeName).GetValidGamesListView(platform.BigBoxView);
      // When views are remembered per platform but this platform has none saved yet, the platform
      // is saved in the background. A Playlist and any other platform are both
      // saved through Save.
      if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberViewForEachPlatform && filterType == FilterType.Platform && (platform != null && string.IsNullOrEmpty(platform.BigBoxView)))
      {
        if (platform is Playlist)
          Root.DataManager.BackgroundReloadSave(() => ((Playlist) platform).Save());
        else
          Root.DataManager.BackgroundReloadSave(() => platform.Save());
      }
      GamesViewModelBase gamesViewModelBase;
      // Names are compared as exact, case-sensitive strings. "HorizontalBoxesWithDetails" maps to
      // BoxesGamesViewModel, and "Vertical Clear Logo Wheel", spaces included, maps to
      // WheelGamesViewModel. Any unlisted name gives the text view.
      switch (newTheme)
      {
        case "CoverFlowWithDetails":
          gamesViewModelBase = new CoverFlowWithDetailsGamesViewModel(filterType, platform);
          break;
        case "HorizontalBoxesWithDetails":
          gamesViewModelBase = new BoxesGamesViewModel(filterType, platform);
          break;
        case "HorizontalWheel1":
          gamesViewModelBase = new HorizontalWheel1GamesViewModel(filterType, platform);
          break;
        case "HorizontalWheel2":
          gamesViewModelBase = new HorizontalWheel2GamesViewModel(filterType, platform);
          break;
        case "HorizontalWheel3":
          gamesViewModelBase = new HorizontalWheel3GamesViewModel(filterType, platform);
          break;
        case "Vertical Clear Logo Wheel":
          gamesViewModelBase = new WheelGamesViewModel(filterType, platform);
          break;
        case "VerticalWheel2":
          gamesViewModelBase = new Wheel2GamesViewModel(filterType, platform);
          break;
        case "VerticalWheel3":
          gamesViewModelBase = new Wheel3GamesViewModel(filterType, platform);
          break;
        case "VerticalWheel4":
          gamesViewModelBase = new Wheel4GamesViewModel(filterType, platform);
          break;
        case "WallView":
          gamesViewModelBase = new WallGamesViewModel(filterType, platform);
          break;
        case "WallView2":
          gamesViewModelBase = new Wall2GamesViewModel(filterType, platform);
          break;
        case "WallView3":
          gamesViewModelBase = new Wall3GamesViewModel(filterType, platform);
          break;
        case "WallView4":
          gamesViewModelBase = new Wall4GamesViewModel(filterType, platform);
          break;
        case "CoverFlow":
          gamesViewModelBase = new CoverFlowGamesViewModel(filterType, platform);
          break;
        default:
          gamesViewModelBase = new TextGamesViewModel(filterType, platform);
          break;
      }
      // The view model is returned without data. Callers later call Init on it, usually on queued
      // work.
      return gamesViewModelBase;
    }

    public void HideMusicNotification()
    {
      // Clearing the view model and raising the change for MusicNotificationView makes the bound
      // view drop the notification.
      this.MusicNotificationViewModel = null;
      this.NotifyOfPropertyChange(() => this.MusicNotificationView);
    }

    public void ShowMusicNotification(
      string title,
      string artist,
      string album,
      int track,
      int total,
      string image)
    {
      DataManager dataManager = Root.DataManager;
      // Because the chain is compared with != true, a missing DataManager, missing settings or a
      // disabled option all skip the notification.
      if (dataManager?.GetCurrentThemeSpecificBigBoxSettings()?.EnableMusicOnScreenDisplay != true)
        return;
      this.MusicNotificationViewModel = new MusicNotificationViewModel(title, artist, album, track, total, image);
      this.NotifyOfPropertyChange(() => this.MusicNotificationView);
      // Stop is called before Start so m_MusicNotificationTimer is restarted even when it is already
      // running.
      this.m_MusicNotificationTimer.Stop();
      this.m_MusicNotificationTimer.Start();
    }

    public void ShowMessageTimeout(string message, int milliseconds)
    {
      this.ShowMessage(message);
      // Queued work sleeps for the delay and then runs HidePopup on the UI thread at Input
      // priority. A negative delay is clamped to 0. HidePopup closes whichever popup is on top
      // when the delay ends, which is not necessarily this message.
      Threading.Queue(() =>
      {
        System.Threading.Thread.Sleep(Math.Max(0, milliseconds));
        Threading.Invoke(new Action(this.HidePopup), DispatcherPriority.Input);
      });
    }

    public void ShowMessage(
      string message,
      string title = null,
      bool allowClose = true,
      float percentageWidth = 0.5f,
      float percentageHeight = 0.34f,
      Action refreshAction = null,
      Action closeAction = null)
    {
      // RefreshAction is stored on the main view model and replaces any earlier one, with null
      // when none is passed.
      this.RefreshAction = refreshAction;
      this.ShowPopup(new ErrorPopupViewModel(title, message, allowClose, percentageWidth, percentageHeight, closeAction));
    }

    public void ShowPopup(ChildViewModelBase viewModel)
    {
      // The previous primary popup is replaced here without Dispose. Disposal happens only in
      // HidePopup.
      this.PopupViewModel = viewModel;
      this.NotifyOfPropertyChange(() => this.PopupView);
    }

    public void ShowSecondaryPopup(
      ChildViewModelBase viewModel,
      float percentageWidth = 0.5f,
      float percentageHeight = 0.34f)
    {
      // The secondary slot stacks over the primary popup, and HidePopup removes it before touching
      // the primary.
      this.SecondaryPopupViewModel = viewModel;
      this.NotifyOfPropertyChange(() => this.SecondaryPopupView);
    }

    public void ShowTrialRestrictionPopup()
    {
      this.Confirm(Strings.MessageWhoaThereValtaLorPremiumRequired, Strings.LabelUpgradeToValtaLorPremium, () => Root.LicenseForm.ShowAccountLink(), hidePopupOnYes: true);
    }

    public void HidePopup()
    {
      // Each call closes one layer. Example: with both popups open, the first call disposes the
      // secondary one and the second call disposes the primary one. With neither open, the primary
      // branch runs harmlessly, because Dispose is null-conditional.
      if (this.SecondaryPopupViewModel != null)
      {
        this.SecondaryPopupViewModel.Dispose();
        this.SecondaryPopupViewModel = null;
        this.NotifyOfPropertyChange(() => this.SecondaryPopupView);
      }
      else
      {
        this.PopupViewModel?.Dispose();
        this.PopupViewModel = null;
        this.NotifyOfPropertyChange(() => this.PopupView);
      }
    }

    /// <summary>
    /// The toggle is dispatched at Input priority, so ToggleLock and the popup it opens run on the
    /// UI thread.
    /// </summary>
    public void LockUnlock() => Threading.Invoke(new Action(this.ToggleLock), DispatcherPriority.Input);

    /// <summary>
    /// Locking takes no PIN. Unlocking asks for the global LockPin, and with none set an empty
    /// entry unlocks. The system menus are rebuilt for the new state.
    /// </summary>
    private void ToggleLock()
    {
      if (!Root.StateManager.IsBigBoxLocked)
      {
        Root.StateManager.IsBigBoxLocked = true;
        this.navigationManager.UpdateLockState();
        return;
      }
      // A null LockPin becomes an empty string, so with no PIN stored an empty entry matches.
      string pin = Root.DataManager.GetGlobalBigBoxSettings().LockPin ?? string.Empty;
      this.ShowPopup(new PinPopupViewModel(Strings.LabelUnlock, entered =>
      {
        // On a mismatch the callback returns and the lock state stays set.
        if (entered != pin)
          return;
        Root.StateManager.IsBigBoxLocked = false;
        this.navigationManager.UpdateLockState();
      }));
    }

    public void Confirm(
      string message,
      string title,
      Action yesAction,
      bool hidePopupOnYes = true,
      Action noAction = null)
    {
      // Confirm popups are larger (0.75 by 0.45) than the 0.5 by 0.34 default that ShowMessage
      // uses.
      this.ShowPopup(new ConfirmPopupViewModel(title, message, yesAction, hidePopupOnYes, noAction, percentageWidth: 0.75, percentageHeight: 0.45));
    }

    /// <summary>
    /// The details text opens in the secondary slot, so it stacks over whatever primary popup is
    /// showing.
    /// </summary>
    private void ShowDetailsPopup(string text) => Threading.Invoke(() => App.MainViewModel.ShowSecondaryPopup(new CoverFlowGameDetailsPopupViewModel(text)), DispatcherPriority.Input);

    public void SetPin() => Threading.Invoke(new Action(this.ShowSetPinPopup), DispatcherPriority.Input);

    public void ClearPin() => Threading.Invoke(new Action(this.ClearLockPin), DispatcherPriority.Input);

    /// <summary>
    /// Both are reached from the options screen, which saves the settings when it closes. The PIN
    /// popup opens over the options screen.
    /// </summary>
    private void ShowSetPinPopup() => this.ShowSecondaryPopup(new PinPopupViewModel(Strings.LabelSetPin, pin => Root.DataManager.GetGlobalBigBoxSettings().LockPin = pin));

    /// <summary>
    /// After this, ToggleLock compares entries against an empty string.
    /// </summary>
    private void ClearLockPin() => Root.DataManager.GetGlobalBigBoxSettings().LockPin = null;

    private void ShowThemeSettingsForm(string theme) => Threading.Invoke(() =>
    {
      // ShowDialog is modal, so this dispatcher call does not return until the settings form is
      // closed.
      new EditSettingsForm(theme).ShowDialog((System.Windows.Forms.IWin32Window) null);
    }, DispatcherPriority.Input);

    private void ShowThemeSettingsFormWithDefaultTheme(string theme) => Threading.Invoke(() =>
    {
      // SetDefaultTheme runs before the form is built, so the global theme is already "Default"
      // when its name is passed to EditSettingsForm.
      new EditSettingsForm(theme, this.SetDefaultTheme()).ShowDialog((System.Windows.Forms.IWin32Window) null);
    }, DispatcherPriority.Input);

    /// <summary>
    /// Makes Default the global theme again and returns its name.
    /// </summary>
    private string SetDefaultTheme() => Root.DataManager.GetGlobalBigBoxSettings().Theme = "Default";

    /// <summary>
    /// Setting ActiveViewModel directly skips ShowViewModel and its title.
    /// </summary>
    public void ShowWeb(string url, ChildViewModelBase fromViewModel) => this.ActiveViewModel = new WebViewModel((string) null, url, fromViewModel);

    public void ShowImages(Game game, ChildViewModelBase fromViewModel)
    {
      // The images view is made active first and filled by queued Init, so the screen switches
      // before the images load.
      ImagesViewModel imagesViewModel = new ImagesViewModel(this);
      this.ActiveViewModel = imagesViewModel;
      Threading.Queue(() => imagesViewModel.Init(game, fromViewModel));
    }

    public void ShowFlowModelFullscreen(Game game) => this.ActiveViewModel = new ModelPreviewViewModel(game);

    public void ShowPlatforms()
    {
      // When the advanced LedBlinky setting is off, null is sent in place of a list name.
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Platforms" : null);
      FiltersViewModelBase platformsView = this.GetPlatformsView();
      // The view is shown through ShowViewModel first and only then told it is active.
      this.ShowViewModel(platformsView, true, "Platforms");
      platformsView.OnActivated();
    }

    public void ShowPlatforms(bool swap)
    {
      // This is the same as ShowPlatforms() except for the swap choice. OnActivated runs on either
      // path.
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Platforms" : null);
      FiltersViewModelBase platformsView = this.GetPlatformsView();
      // A swap replaces the current view through SwapViewModel, while the other path adds it
      // through ShowViewModel with false.
      if (swap)
        this.SwapViewModel(platformsView, "Platforms");
      else
        this.ShowViewModel(platformsView, false, "Platforms");
      platformsView.OnActivated();
    }

    public void ShowPlaylists()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Playlists" : null);
      // Playlists reuse the theme-driven view from GetPlaylistsView, then follow the same
      // show-and-activate order as platforms.
      FiltersViewModelBase playlistsView = this.GetPlaylistsView();
      this.ShowViewModel(playlistsView, true, "Playlists");
      playlistsView.OnActivated();
    }

    public void ShowPlaylists(bool swap)
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Playlists" : null);
      // The swap variant mirrors ShowPlatforms(bool) with the "Playlists" list and title.
      FiltersViewModelBase playlistsView = this.GetPlaylistsView();
      if (swap)
        this.SwapViewModel(playlistsView, "Playlists");
      else
        this.ShowViewModel(playlistsView, false, "Playlists");
      playlistsView.OnActivated();
    }

    public void ShowPlatformCategories()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "PlatformCategories" : null);
      // Categories come from GetPlatformCategoriesView. The title "Platform Categories" differs
      // from the LedBlinky name "PlatformCategories".
      FiltersViewModelBase categoriesView = this.GetPlatformCategoriesView();
      this.ShowViewModel(categoriesView, true, "Platform Categories");
      categoriesView.OnActivated();
    }

    public void ShowPlatformCategories(bool swap)
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "PlatformCategories" : null);
      FiltersViewModelBase categoriesView = this.GetPlatformCategoriesView();
      if (swap)
        this.SwapViewModel(categoriesView, "Platform Categories");
      else
        this.ShowViewModel(categoriesView, false, "Platform Categories");
      categoriesView.OnActivated();
    }

    public void ShowGenres()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Genres" : null);
      // Genres always use the text filter list, whatever the theme. It is populated before it is
      // shown and activated after.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Genre);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Genres");
      filtersViewModel.OnActivated();
    }

    public void ShowDevelopers()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Developers" : null);
      // Developers follow the same populate, show and activate order as genres.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Developer);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Developers");
      filtersViewModel.OnActivated();
    }

    public void ShowPublishers()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Publishers" : null);
      // Publishers follow the same populate, show and activate order.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Publisher);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Publishers");
      filtersViewModel.OnActivated();
    }

    public void ShowRatings()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Ratings" : null);
      // Ratings follow the same populate, show and activate order.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Rating);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Ratings");
      filtersViewModel.OnActivated();
    }

    public void ShowPlayModes()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "PlayModes" : null);
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.PlayMode);
      filtersViewModel.Populate(true);
      // The screen title "Play Modes" differs from the LedBlinky name "PlayModes".
      this.ShowViewModel(filtersViewModel, true, "Play Modes");
      filtersViewModel.OnActivated();
    }

    public void ShowRegions()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Regions" : null);
      // Regions use the text filter list like the other categories.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Region);
      filtersViewModel.Populate(true);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Regions");
      filtersViewModel.OnActivated();
    }

    public void ShowSeries()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Series" : null);
      // Series follow the same populate, show and activate order.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Series);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Series");
      filtersViewModel.OnActivated();
    }

    public void ShowStatuses()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Statuses" : null);
      // Statuses follow the same populate, show and activate order.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Status);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Statuses");
      filtersViewModel.OnActivated();
    }

    public void ShowSources()
    {
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Sources" : null);
      // Sources follow the same populate, show and activate order.
      TextFiltersViewModel filtersViewModel = new TextFiltersViewModel(FilterType.Source);
      filtersViewModel.Populate(true);
      this.ShowViewModel(filtersViewModel, true, "Sources");
      filtersViewModel.OnActivated();
    }

    public void ShowManageThemes(
      bool showInstalled,
      bool showAvailable,
      bool showInstalledWithUpdates,
      bool showAvailablePopular,
      bool showAvailableNewUpdated,
      bool showPleaseWait,
      string themeNameToSelect)
    {
      // The please-wait message cannot be closed by the user. It stays in the primary slot until
      // ShowPopup below replaces it.
      if (showPleaseWait)
        App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, allowClose: false);
      // Queueing and then invoking back at Input priority lets this call return before the filter
      // popup is built on the UI thread.
      Threading.Queue(() => Threading.Invoke(() =>
      {
        string currentTheme = Root.CurrentBigBoxTheme;
        // With no theme name given, the current theme is preselected.
        FilterItem filterItem = new FilterItem(new ManageThemesFilter(showInstalled, showAvailable, showInstalledWithUpdates, showAvailablePopular, showAvailableNewUpdated)
        {
          SelectedFilterValue = string.IsNullOrEmpty(themeNameToSelect) ? currentTheme : themeNameToSelect
        });
        // Only when a specific theme was requested is the item executed in the background straight
        // away.
        if (!string.IsNullOrEmpty(themeNameToSelect))
          filterItem.ExecuteInBackground();
        this.ShowPopup(new SelectFilterItemPopupViewModel(Strings.LabelManageThemes, filterItem));
      }, DispatcherPriority.Input));
    }

    public void ShowManageStartupThemes(
      bool showInstalled,
      bool showAvailable,
      bool showInstalledWithUpdates,
      bool showAvailablePopular,
      bool showAvailableNewUpdated,
      bool showPleaseWait,
      string themeNameToSelect)
    {
      if (showPleaseWait)
        App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, allowClose: false);
      Threading.Queue(() => Threading.Invoke(() =>
      {
        // This is the startup-theme variant: it preselects StartupTheme and marks the filter with
        // Startup = true, and is otherwise the same as ShowManageThemes.
        string startupTheme = Root.DataManager.GetGlobalBigBoxSettings().StartupTheme;
        FilterItem filterItem = new FilterItem(new ManageThemesFilter(showInstalled, showAvailable, showInstalledWithUpdates, showAvailablePopular, showAvailableNewUpdated)
        {
          SelectedFilterValue = string.IsNullOrEmpty(themeNameToSelect) ? startupTheme : themeNameToSelect,
          Startup = true
        });
        if (!string.IsNullOrEmpty(themeNameToSelect))
          filterItem.ExecuteInBackground();
        this.ShowPopup(new SelectFilterItemPopupViewModel(Strings.LabelManageStartupThemes, filterItem));
      }, DispatcherPriority.Input));
    }

    public void ShowManagePauseThemes(
      bool showInstalled,
      bool showAvailable,
      bool showInstalledWithUpdates,
      bool showAvailablePopular,
      bool showAvailableNewUpdated,
      bool showPleaseWait,
      string themeNameToSelect)
    {
      if (showPleaseWait)
        App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, allowClose: false);
      Threading.Queue(() => Threading.Invoke(() =>
      {
        // This is the pause-theme variant: it preselects PauseTheme and marks the filter with
        // Pause = true.
        string pauseTheme = Root.DataManager.GetGlobalBigBoxSettings().PauseTheme;
        FilterItem filterItem = new FilterItem(new ManageThemesFilter(showInstalled, showAvailable, showInstalledWithUpdates, showAvailablePopular, showAvailableNewUpdated)
        {
          SelectedFilterValue = string.IsNullOrEmpty(themeNameToSelect) ? pauseTheme : themeNameToSelect,
          Pause = true
        });
        if (!string.IsNullOrEmpty(themeNameToSelect))
          filterItem.ExecuteInBackground();
        this.ShowPopup(new SelectFilterItemPopupViewModel(Strings.LabelManagePauseThemes, filterItem));
      }, DispatcherPriority.Input));
    }

    public void ShowThemeSpecificOptions()
    {
      string currentBigBoxTheme = Root.CurrentBigBoxTheme;
      // If the screen under any popup is a platform games list whose platform has its own theme,
      // that theme is preselected instead of the current one.
      if (App.MainViewModel.NonPopupActiveViewModel is GamesViewModelBase nonPopupActiveViewModel)
      {
        Platform platform = nonPopupActiveViewModel.Platform;
        if (nonPopupActiveViewModel.FilterType == FilterType.Platform && platform != null && !string.IsNullOrEmpty(platform.BigBoxTheme))
          currentBigBoxTheme = platform.BigBoxTheme;
      }
      // The choices are the keys of Data.OptionsPages.Themes. Picking one calls
      // ShowThemeSpecificOptionsForTheme with that key.
      this.ShowPopup(new SelectOptionPopupViewModel<string>(Strings.LabelChangeOptionsForWhichTheme, new Action<string>(this.ShowThemeSpecificOptionsForTheme), (IEnumerable<string>) Data.OptionsPages.Themes.Keys, currentBigBoxTheme));
    }

    public void ShowThemeSpecificOptionsForTheme(string theme)
    {
      App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, allowClose: false);
      Threading.Queue(() =>
      {
        // The settings file is written, and the variable watcher updated, before the options view
        // model is built and reloaded.
        App.MainViewModel.GenerateThemeSpecificSettingsFileIfNotExists(theme);
        Root.TempVariableWatcher.Update(true);
        OptionsViewModel optionsViewModel = new OptionsViewModel(this, theme);
        optionsViewModel.Reload();
        // The theme options open at the second menu entry (index 1), not the first.
        optionsViewModel.SelectedMenuItem = optionsViewModel.MenuItems[1];
        // Options is a navigated screen (its items open popups over it), shown in place of the message.
        Threading.Invoke(() => { this.HidePopup(); this.ShowViewModel(optionsViewModel, false); });
      });
    }

    public void ShowOptions()
    {
      App.MainViewModel.ShowMessage(Strings.MessagePleaseWait, allowClose: false);
      // LoadOptions runs as queued work, so the please-wait message is already up while the
      // options load.
      Threading.Queue(new Action(this.LoadOptions));
    }

    /// <summary>
    /// Builds the global options screen and shows it in place of the please-wait message.
    /// </summary>
    private void LoadOptions()
    {
      OptionsViewModel optionsViewModel = new OptionsViewModel(this);
      optionsViewModel.Reload();
      // HidePopup removes the please-wait message before the options screen is shown. It runs on
      // the UI thread because of Invoke.
      Threading.Invoke(() => { this.HidePopup(); this.ShowViewModel(optionsViewModel, false); });
    }

    /// <summary>
    /// Saving the theme's settings writes its settings file, so the file exists afterwards.
    /// </summary>
    private void GenerateThemeSpecificSettingsFileIfNotExists(string theme) => Root.DataManager.SaveThemeSpecificBigBoxSettings(theme, Root.DataManager.GetThemeSpecificBigBoxSettings(theme));

    public void ShowSystem(bool rebuild = false)
    {
      // Passing null resets the interface sounds to those used with no platform.
      this.Sound?.InitializeSounds(null);
      this.ShowViewModel(new SystemViewModel(this), rebuild);
      // When advanced LedBlinky is off, no list change is sent here at all, unlike most other
      // screens, which send null.
      if (!Root.DataManager.Settings.LedBlinkyUseAdvanced)
        return;
      LedBlinky.ListChange("Main Menu");
    }

    /// <summary>
    /// Like ShowImages, the video view becomes active first and its Init is queued.
    /// </summary>
    public void ShowVideo(Game game)
    {
      VideoViewModel videoViewModel = new VideoViewModel(this);
      this.ActiveViewModel = videoViewModel;
      Threading.Queue(() => videoViewModel.Init(game));
    }

    public void ShowGames()
    {
      // The LedBlinky name is read after BackToGames, so it reflects the screen reached. It is
      // null when that screen is not a games view.
      this.navigationManager.BackToGames();
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? (this.ActiveViewModel as GamesViewModelBase)?.FilterTitle : null);
    }

    public void Back()
    {
      // Change notifications are raised only when the navigation manager actually went back.
      if (!this.navigationManager.Back())
        return;
      // These notifications tell bindings that the active screen, its view, the non-popup screen
      // and the previous title have all changed.
      this.NotifyOfPropertyChange(() => this.ActiveViewModel);
      this.NotifyOfPropertyChange(() => this.ActiveView);
      this.NotifyOfPropertyChange(() => this.NonPopupActiveViewModel);
      this.NotifyOfPropertyChange(() => this.PreviousViewModelTitle);
      if (!Root.DataManager.Settings.LedBlinkyUseAdvanced)
      {
        LedBlinky.ListChange(null);
      }
      else
      {
        // Priority order: an explicit LedBlinkyListName, then the kind of filters view, then
        // Options, System, and otherwise null. Example: a categories view with an empty list name
        // and UsePlatformCategories set gets "PlatformCategories".
        FiltersViewModelBase activeViewModel1 = this.ActiveViewModel as FiltersViewModelBase;
        if (activeViewModel1 != null && !string.IsNullOrWhiteSpace(activeViewModel1.LedBlinkyListName))
        {
          LedBlinky.ListChange(activeViewModel1.LedBlinkyListName);
          return;
        }
        FiltersViewModelBase activeViewModel2 = this.ActiveViewModel as FiltersViewModelBase;
        if (activeViewModel2 != null)
        {
          if (activeViewModel2.PlaylistsOnly)
            LedBlinky.ListChange("Playlists");
          else if (!activeViewModel2.UsePlatformCategories)
            LedBlinky.ListChange("Platforms");
          else
            LedBlinky.ListChange("PlatformCategories");
        }
        else if (this.ActiveViewModel is OptionsViewModel)
          LedBlinky.ListChange("Options");
        else if (!(this.ActiveViewModel is SystemViewModel))
          LedBlinky.ListChange(null);
        else
          LedBlinky.ListChange("Main Menu");
      }
    }

    public void ShowDiscoverPage()
    {
      // Unlike the swap overload, this one leaves ActivePlaylist and the filters video alone and
      // can send "Discovery".
      LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? "Discovery" : null);
      DiscoveryPageViewModel detailsPageViewModel = new DiscoveryPageViewModel();
      this.ShowViewModel(detailsPageViewModel, true, null);
      detailsPageViewModel.OnActivated();
    }

    public void ShowDiscoverPage(bool swap)
    {
      // The active playlist is cleared and the filters video paused before switching, and
      // LedBlinky always gets null here.
      this.ActivePlaylist = null;
      this.PauseFiltersVideo();
      LedBlinky.ListChange(null);
      DiscoveryPageViewModel detailsPageViewModel = new DiscoveryPageViewModel();
      if (swap)
        this.SwapViewModel(detailsPageViewModel, null);
      else
        this.ShowViewModel(detailsPageViewModel, false, null);
      detailsPageViewModel.OnActivated();
    }

    public void ShowAllGames()
    {
      this.ActivePlaylist = null;
      this.PauseFiltersVideo();
      // The Games filter with a null platform resolves to the override theme or the global theme.
      GamesViewModelBase activeViewModel = this.GetGamesView(FilterType.Games, null);
      // All games is shown by setting ActiveViewModel directly rather than through ShowViewModel. Its
      // filters are applied afterwards on queued work.
      this.ActiveViewModel = activeViewModel;
      string str;
      if (Root.DataManager.Settings.LedBlinkyUseAdvanced)
      {
        GamesViewModelBase games = activeViewModel;
        if (games == null)
        {
          str = null;
        }
        else
        {
          str = games.PlatformTitle;
        }
      }
      else
        str = null;
      LedBlinky.ListChange(str);
      Threading.Queue(() =>
      {
        // LoadDetails is called only when the view is the text layout.
        activeViewModel.Init(FilterType.Games, string.Empty, (string) null, (Playlist) null);
        (activeViewModel as TextGamesViewModel)?.LoadDetails();
      });
    }

    public void ShowGames(FilterType filterType, string filterValue) => this.ShowGames(filterType, filterValue, (string) null, (Playlist) null);

    public void ShowGames(
      FilterType filterType,
      string name,
      string query,
      Playlist filters,
      bool swap = false)
    {
      this.ActivePlaylist = null;
      this.PauseFiltersVideo();
      // For a platform filter, LedBlinky receives the name whether or not the advanced setting is
      // on.
      LedBlinky.ListChange(filterType == FilterType.Platform ? name : null);
      GamesViewModelBase gamesViewModelBase;
      if (filterType == FilterType.Platform)
      {
        Unbroken.ValtaLor.Data.PlatformBase platform;
        // The name is looked up among platforms first. If it is not found there, playlists are
        // searched by Name, and the matching playlist stands in as the platform for both the view
        // and the sounds.
        if (!Root.DataManager.Platforms.TryGetValue(name, out platform))
        {
          if (Enumerable.Any<Playlist>(Root.DataManager.Playlists.Values, pl => pl.Name == name))
          {
            Playlist playlist = Enumerable.FirstOrDefault<Playlist>(Root.DataManager.Playlists.Values, pl => pl.Name == name);
            gamesViewModelBase = this.GetGamesView(filterType, playlist);
            this.Sound?.InitializeSounds(playlist);
          }
          else
          {
            // With no platform or playlist matching the name, the view and sounds fall back to the
            // no-platform case.
            gamesViewModelBase = this.GetGamesView(filterType, null);
            this.Sound?.InitializeSounds(null);
          }
        }
        else
        {
          gamesViewModelBase = this.GetGamesView(filterType, (Platform) platform);
          this.Sound?.InitializeSounds(platform);
        }
      }
      else
      {
        gamesViewModelBase = this.GetGamesView(filterType, null);
        this.Sound?.InitializeSounds(null);
      }
      // The title is the filter type's enum name and the value. Example: Genre with "Action" gives
      // "Genre - Action".
      if (swap)
        this.SwapViewModel(gamesViewModelBase, string.Format("{0} - {1}", filterType, name));
      else
        this.ShowViewModel(gamesViewModelBase, false, string.Format("{0} - {1}", filterType, name));
      // The games are loaded after the switch, on queued work, so the new view is already on
      // screen.
      Threading.Queue(() =>
      {
        gamesViewModelBase.Init(filterType, name, query, filters);
        // LoadDetails runs only for the text layout, and only when the view has no platform after
        // Init.
        if (gamesViewModelBase.Platform == null)
          (gamesViewModelBase as TextGamesViewModel)?.LoadDetails();
      });
    }
  }
}
