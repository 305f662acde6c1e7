/*
 * Builds and runs a system menu: a flat list of entries whose content depends on the lock state,
 * on allow-while-locked settings, on premium state and on system menu plugins. BuildMenu fills
 * MenuItems in the constructor and again whenever SetLockedState or SetUnlockedState is called,
 * and the view binds to MenuItems and SelectedMenuItem. Controller input arrives through the On*
 * overrides, which move SelectedMenuItem with wrap-around and paging or run the selected entry's
 * action. Up and down also publish NavigationDirection and start a background thread that clears
 * it half a second after the last press. The page size comes from measuring the view's ListBox.
 */
using Caliburn.Micro;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class SystemViewModel : ChildViewModelBase
    {
        private readonly MainViewModel _MainViewModel;
        /// <summary>
        /// Time of the latest up or down press; HorizontalUpDownXYWorker keeps NavigationDirection
        /// set until 500 ms after this value.
        /// </summary>
        private DateTime _HorizontalNavigationDirectionTime;
        private MenuItemViewModel _SelectedMenuItem;
        /// <summary>
        /// Kept so the lock toggle's label can be changed, although BuildMenu replaces it with a
        /// fresh item whose label follows the lock state.
        /// </summary>
        private MenuItemViewModel _LockMenuItem;
        /// <summary>
        /// Number of entries visible at once, used as the page size by OnPageUp and OnPageDown; it
        /// stays 0 until the view's ListBox has been measured.
        /// </summary>
        private int _ItemsPagingCount;
        /// <summary>
        /// Compared against the selection in OnEnter so the exit action runs from the queue; it
        /// stays null if exit was never offered.
        /// </summary>
        private MenuItemViewModel _ExitMenuItem;
        /// <summary>
        /// Non-null while the direction-reset worker runs, so SetNavigationState starts at most one
        /// worker while this field is set.
        /// </summary>
        private Thread _NavigationWorkerThread;
        /// <summary>
        /// Vertical direction of the last move: (0,1) for up, (0,-1) for down, and (0,0) once the
        /// worker clears it.
        /// </summary>
        private Point _NavigationDirection;
        private readonly BindableCollection<MenuItemViewModel> _MenuItems;

        public Point NavigationDirection
        {
            get { return _NavigationDirection; }
            set
            {
                _NavigationDirection = value;
            }
        }        
        
        public string SystemMenuLabel
        {
            get
            {
                return Properties.Strings.LabelSystemMenu;
            }
        }

        public SystemViewModel(MainViewModel mainViewModel)
        {
            _MainViewModel = mainViewModel;
            _MenuItems = new BindableCollection<MenuItemViewModel>();
            // Fills the menu before any view binds, so the selection getter finds items at once.
            BuildMenu();
        }

        /// <summary>
        /// Rebuilds the whole list from scratch. The back, about and lock entries are added in
        /// every case, so the list is never empty and the selection getter always has an item to
        /// fall back on. Every other entry is shown when unlocked, or when locked only if its own
        /// allow-while-locked setting is on.
        /// </summary>
        private void BuildMenu()
        {
            MenuItems.Clear();

            MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelBack, new BackMenuAction(null, OnEscapeMenuAction)));
            MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelAbout, new MethodMenuAction(OnAbout)));

            // The label names the action the toggle will perform: "Unlock" while locked, "Lock"
            // otherwise.
            _LockMenuItem = new MenuItemViewModel(Root.StateManager.IsBigBoxLocked ? Properties.Strings.LabelUnlock : Properties.Strings.LabelLock, new MethodMenuAction(() => App.MainViewModel.LockUnlock()));
            MenuItems.Add(_LockMenuItem);

            // Options and theme management are offered only while unlocked; the theme entries also
            // require premium through PremiumOnlyMethodMenuAction.
            if (!Root.StateManager.IsBigBoxLocked)
            {
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelOptions, new MethodMenuAction(_MainViewModel.ShowOptions)));
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelThemeSpecificOptions, new PremiumOnlyMethodMenuAction("System_ThemeSpecificOptions", _MainViewModel.ShowThemeSpecificOptions)));
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelManageThemes, new PremiumOnlyMethodMenuAction("System_ManageThemes", () => _MainViewModel.ShowManageThemes(false, false, false, false, false, true, null))));
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelManageStartupThemes, new PremiumOnlyMethodMenuAction("System_ManageStartupThemes", () => _MainViewModel.ShowManageStartupThemes(false, false, false, false, false, true, null))));
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelManagePauseThemes, new PremiumOnlyMethodMenuAction("System_ManagePauseThemes", () => _MainViewModel.ShowManagePauseThemes(false, false, false, false, false, true, null))));
            }

            BigBoxSettings bigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowSearchWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelSearch, new MethodMenuAction(_MainViewModel.ShowSearchPopup)));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowThemesDemoWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelStartThemesDemo, new PremiumOnlyMethodMenuAction("System_StartThemesDemo", () => _MainViewModel.StartThemeDemo(Guid.NewGuid()))));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowNavigateToGameDiscoveryCenterWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelGameDiscoveryCenter, new MethodMenuAction(_MainViewModel.ShowDiscoverPage)));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterAllGamesWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewAllGames, new MethodMenuAction(_MainViewModel.ShowAllGames)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterPlatformsWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewPlatforms, new MethodMenuAction(_MainViewModel.ShowPlatforms)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterPlatformCategoriesWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewPlatformCategories, new MethodMenuAction(_MainViewModel.ShowPlatformCategories)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterPlaylistsWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewPlaylists, new MethodMenuAction(_MainViewModel.ShowPlaylists)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterGenresWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewGenres, new MethodMenuAction(_MainViewModel.ShowGenres)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterDevelopersWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewDevelopers, new MethodMenuAction(_MainViewModel.ShowDevelopers)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterPublishersWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewPublishers, new MethodMenuAction(_MainViewModel.ShowPublishers)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterSeriesWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewSeries, new MethodMenuAction(_MainViewModel.ShowSeries)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterStatusesWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewStatuses, new MethodMenuAction(_MainViewModel.ShowStatuses)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterSourcesWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewSources, new MethodMenuAction(_MainViewModel.ShowSources)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterRatingsWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewRatings, new MethodMenuAction(_MainViewModel.ShowRatings)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterPlayModesWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewPlayModes, new MethodMenuAction(_MainViewModel.ShowPlayModes)));
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowChangeFilterRegionsWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewRegions, new MethodMenuAction(_MainViewModel.ShowRegions)));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowViewAchievementProfileWhileLocked)
            {
                // The profile entry needs both a username and an API key.
                if (!string.IsNullOrWhiteSpace(Root.DataManager.Settings.RetroAchievementsUsername) && !string.IsNullOrWhiteSpace(Root.DataManager.Settings.RetroAchievementsApiKey))
                    MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelViewAchievementsProfile, new MethodMenuAction(() => OpenAchievementProfileMenuAction.Go())));
            }

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowViewRetroArchNetplayBrowserWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelRetroArchNetplayBrowser, new MethodMenuAction(() => RetroArchNetplayMenuAction.OpenNetplayBrowser(null))));

            // Plugin entries are offered only in premium mode; within that, a plugin must ask to
            // be shown here, and when locked it must also allow use while locked.
            if (Root.StateManager.IsPremium)
            {
                foreach (Plugins.ISystemMenuItemPlugin plugin in Root.SystemMenuItemPlugins.Values)
                {
                    // A plugin that throws while being queried is logged and skipped, and the loop
                    // goes on with the remaining plugins.
                    try
                    {
                        if (plugin.ShowInBigBox)
                        {
                            if (Root.StateManager.IsBigBoxLocked && !plugin.AllowInBigBoxWhenLocked)
                                continue;

                            MenuItems.Add(new MenuItemViewModel(plugin.Caption, new MethodMenuAction(plugin.OnSelected)));
                        }
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                }
            }

            // Switching to desktop mode is offered only while unlocked, with no setting to allow
            // it while locked.
            if (!Root.StateManager.IsBigBoxLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelSwitchToDesktopMode, new DesktopModeMenuAction(null)));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowSleepWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelSleep, new MethodMenuAction(() =>
                {
                    // Sleep, reboot and shutdown share one sequence: show a please-wait popup,
                    // then on a background thread sync cloud data, poll every 500 ms until the
                    // saving thread has finished, and only then act on the UI thread at Input
                    // priority.
                    App.MainViewModel.ShowPopup(new ErrorPopupViewModel(null, Properties.Strings.MessagePleaseWait, false));

                    Threading.Queue(() =>
                    {
                        DataManager dataManager = Root.DataManager;
                        if (dataManager != null)
                        {
                            dataManager.SyncCloudData(false, true);
                        }

                        while (DataManager.SavingThreadStillAlive)
                            System.Threading.Thread.Sleep(500);

                        App.MainViewModel.HidePopup();

                        Threading.Invoke(() =>
                        {
                            // Force is true and wake events stay enabled, so the machine suspends
                            // without waiting on applications and can still be woken by wake
                            // events. Only sleep hides the popup first, since the program keeps
                            // running after resume.
                            System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, true, false);
                        }, DispatcherPriority.Input);
                    });
                })));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowRebootWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelReboot, new MethodMenuAction(() =>
                {
                    App.MainViewModel.ShowPopup(new ErrorPopupViewModel(null, Properties.Strings.MessagePleaseWait, false));

                    Threading.Queue(() =>
                    {
                        DataManager dataManager = Root.DataManager;
                        if (dataManager != null)
                        {
                            dataManager.SyncCloudData(false, true);
                        }

                        while (DataManager.SavingThreadStillAlive)
                            System.Threading.Thread.Sleep(500);

                        Threading.Invoke(() =>
                        {
                            // Runs the Windows shutdown command with "/r /t 0", restarting at once
                            // with no countdown, and with no console window.
                            ProcessStartInfo _ProcessInfo = new ProcessStartInfo("shutdown", "/r /t 0");
                            _ProcessInfo.CreateNoWindow = true;
                            _ProcessInfo.UseShellExecute = false;
                            System.Diagnostics.Process.Start(_ProcessInfo);
                        }, DispatcherPriority.Input);
                    });
                })));

            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowShutDownWhileLocked)
                MenuItems.Add(new MenuItemViewModel(Properties.Strings.LabelShutDown, new MethodMenuAction(() =>
                {
                    App.MainViewModel.ShowPopup(new ErrorPopupViewModel(null, Properties.Strings.MessagePleaseWait, false));

                    Threading.Queue(() =>
                    {
                        DataManager dataManager = Root.DataManager;
                        if (dataManager != null)
                        {
                            dataManager.SyncCloudData(false, true);
                        }

                        while (DataManager.SavingThreadStillAlive)
                            System.Threading.Thread.Sleep(500);

                        Threading.Invoke(() =>
                        {
                            // Same as reboot, but "/s /t 0" powers the machine off at once.
                            ProcessStartInfo _ProcessInfo = new ProcessStartInfo("shutdown", "/s /t 0");
                            _ProcessInfo.CreateNoWindow = true;
                            _ProcessInfo.UseShellExecute = false;
                            System.Diagnostics.Process.Start(_ProcessInfo);
                        }, DispatcherPriority.Input);
                    });
                })));

            // The exit item is kept in a field so OnEnter can tell when it is selected.
            if (!Root.StateManager.IsBigBoxLocked || bigBoxSettings.AllowExitWhileLocked)
            {
                _ExitMenuItem = new MenuItemViewModel(Properties.Strings.LabelExit, new ExitMenuAction(null));
                MenuItems.Add(_ExitMenuItem);
            }
        }

        /// <summary>
        /// Lets the back entry behave exactly like pressing escape; passing false marks it as not a
        /// held press.
        /// </summary>
        private void OnEscapeMenuAction()
        {
            OnEscape(false);
        }

        public BindableCollection<MenuItemViewModel> MenuItems
        {
            get { return _MenuItems; }
        }

        /// <summary>
        /// On first read the selection falls back to the first entry, which the setter then stores
        /// and announces. Every set also re-measures the visible item count while it is still 0, on
        /// the UI thread, so paging gets a real page size once the list has been laid out.
        /// </summary>
        public MenuItemViewModel SelectedMenuItem
        {
            get
            {
                if (_SelectedMenuItem == null && MenuItems.Count > 0)
                {
                    SelectedMenuItem = MenuItems[0];
                }

                return _SelectedMenuItem;
            }

            set
            {
                if (_SelectedMenuItem != value)
                {
                    _SelectedMenuItem = value;
                    NotifyOfPropertyChange(() => SelectedMenuItem);
                }

                if (_ItemsPagingCount == 0)
                    Threading.Invoke(UpdateNumberOfVisibleItems);
            }
        }

        /// <summary>
        /// Produces "licensed-to text | version text" in premium mode, and the evaluation label in
        /// place of the licensed-to text otherwise, each formatted with the current culture.
        /// </summary>
        public string Version
        {
            get
            {
                var versionText = new StringBuilder();

                if (Root.StateManager.IsPremium)
                    versionText.Append(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelLicensedTo, Root.Graphing.Description));
                else
                    versionText.Append(Properties.Strings.LabelEvaluationEditionAllCaps);

                versionText.Append(" | ");
                versionText.Append(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelVersion, Root.Version));

                return versionText.ToString();
            }
        }

        public override void OnActivated()
        {
            base.OnActivated();

            // Refreshes the back-navigation title each time the page becomes active, since the
            // previous page can change between visits.
            PreviousPage = App.MainViewModel.PreviousViewModelTitle;
        }

        public override bool OnEnter()
        {
            // Do this asynchronously since this method is being executed synchronously
            // and might be called by a hotkey and so if it didn't work then it
            // would be keeping ValtaLor from delegating to the other hotkeys
            // to process.
            if (SelectedMenuItem == _ExitMenuItem)
            {
                Threading.Queue(() => SelectedMenuItem.Action.OnEnter());
                return true;
            }

            // Every other entry runs synchronously; the method reports the press as handled either
            // way.
            SelectedMenuItem.Action.OnEnter();
            return true;
        }

        public override bool OnEscape(bool held)
        {
            // Gives audible and visual feedback at once, then waits 100 ms on a background thread
            // before going back and hiding the message on the UI thread. The method returns false
            // right away, before navigation happens.
            _MainViewModel.Sound.PlayBack();
            _MainViewModel.ShowMessage(Properties.Strings.MessagePleaseWait, null, false, 0.5f, 0.34f, null, null);
            Threading.Queue(() =>
            {
                System.Threading.Thread.Sleep(100);
                Threading.Invoke(() => {
                    _MainViewModel.Back();
                    _MainViewModel.HidePopup();
                }, DispatcherPriority.Input);
            });
            return false;
        }

        /// <summary>
        /// Moves the selection one entry up. From the first entry a fresh press wraps to the last
        /// entry, while a held press stops there and returns false, so holding the button does not
        /// cycle around the list.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            this.SetNavigationState(new Point(0, 1));

            int selectedIndex;
            if ((selectedIndex = MenuItems.IndexOf(SelectedMenuItem)) <= 0)
            {
                if (held)
                    return false;

                SelectedMenuItem = MenuItems[MenuItems.Count - 1];
                return true;
            }
            SelectedMenuItem = MenuItems[selectedIndex - 1];

            return true;
        }

        /// <summary>
        /// Mirror of OnUp: a fresh press on the last entry wraps to the first, a held press stops
        /// and returns false.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            this.SetNavigationState(new Point(0, -1));

            int selectedIndex;
            if ((selectedIndex = MenuItems.IndexOf(SelectedMenuItem)) >= (MenuItems.Count - 1))
            {
                if (!held)
                {
                    SelectedMenuItem = MenuItems[0];
                    return true;
                }

                return false;
            }
            SelectedMenuItem = MenuItems[selectedIndex + 1];

            return true;
        }

        /// <summary>
        /// Horizontal input is ignored, since the menu is a single column.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            return false;
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            return false;
        }

        /// <summary>
        /// Jumps forward by the visible item count, clamped to the last entry. Example: page size 5
        /// and 10 items, index 2 goes to 7, and index 7 goes to 9 because 12 is past the end.
        /// Returns false when the selection would not change, which is the case while already on
        /// the last entry.
        /// </summary>
        public override bool OnPageDown()
        {
            int selectedIndex = MenuItems.IndexOf(SelectedMenuItem);

            MenuItemViewModel result;    // Call IndexOf() once.
            result = _ItemsPagingCount + selectedIndex >= MenuItems.Count ? MenuItems[MenuItems.Count - 1] : MenuItems[_ItemsPagingCount + selectedIndex];

            if (SelectedMenuItem == result)
            {
                return false;
            }

            SelectedMenuItem = result;

            return true;
        }

        /// <summary>
        /// Jumps back by the visible item count, clamped to the first entry. Example: page size 5,
        /// index 7 goes to 2, and index 3 goes to 0. Returns false when already at the target, for
        /// instance on the first entry.
        /// </summary>
        public override bool OnPageUp()
        {
            int selectedIndex = MenuItems.IndexOf(SelectedMenuItem);
            int selectedIndexMemory = selectedIndex;


            MenuItemViewModel result; // Call IndexOf() once.
            result = selectedIndex > _ItemsPagingCount ? MenuItems[selectedIndexMemory - _ItemsPagingCount] : MenuItems[0];

            if (SelectedMenuItem == result)
            {
                return false;
            }

            SelectedMenuItem = result;
            return true;
        }

        

        /// <summary>
        /// Selects by position, so index must lie between 0 and MenuItems.Count - 1.
        /// </summary>
        public void OnPageUpDownMenuItemSelect(int index)
        {
            SelectedMenuItem = MenuItems[index];
        }

        private static void OnAbout()
        {
            // Shows the about text in a dismissable message sized to 80% of the screen in each
            // direction.
            App.MainViewModel.ShowMessage(Properties.Strings.MessageBigBoxAbout, null, true, 0.8f, 0.8f, null, null);
        }


        /// <summary>
        /// Called after a lock change; BuildMenu then drops or restores the entries that depend on
        /// the lock state and their settings.
        /// </summary>
        public void SetLockedState()
        {
            _LockMenuItem.Text = Properties.Strings.LabelUnlock;
            BuildMenu();
        }

        /// <summary>
        /// Each call restarts the 500 ms hold window by updating the timestamp; the worker thread
        /// is started only when none is running, so quick repeated presses extend the current
        /// window instead of starting new threads.
        /// </summary>
        private void SetNavigationState(Point direction)
        {
            _HorizontalNavigationDirectionTime = DateTime.Now;
            NavigationDirection = direction;
            NotifyOfPropertyChange(() => NavigationDirection);

            if (_NavigationWorkerThread != null)
                return;

            _NavigationWorkerThread = new Thread(new ThreadStart(this.HorizontalUpDownXYWorker));
            _NavigationWorkerThread.Start();
        }

        /// <summary>
        /// Counterpart of SetLockedState; the rebuild brings back all entries hidden while locked.
        /// </summary>
        public void SetUnlockedState()
        {
            _LockMenuItem.Text = Properties.Strings.LabelLock;
            BuildMenu();
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            PreviousPage = App.MainViewModel.PreviousViewModelTitle;

            // Setup runs only when the view is a UserControl whose content is a FrameworkElement;
            // other view types get no scrolling hook or version styling.
            if (View is UserControl uc && uc.Content is FrameworkElement element)
            {
                double screenSize = WpfTools.ScreenHeight;

                // Keeps the selected entry on screen when keyboard or controller moves push it
                // outside the visible area.
                if (element.FindName("MenuItems") is ListBox list)
                    list.SelectionChanged += OnListSelectionChanged;

                if (element.FindName("Version") is TextBlock _VersionText)
                {
                    // Sizes the version text from the screen height. Example: at 1080 pixels the
                    // font is about 33.2 and the right and bottom padding is 54.
                    _VersionText.FontSize = screenSize / 32.5;
                    _VersionText.Padding = new Thickness(0, 0, screenSize / 20, screenSize / 20);
                }

                return;
            }
        }

        private static void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox list)
                list.ScrollIntoView(list.SelectedItem);
        }

        /// <summary>
        /// Counts how many entries fit vertically in the ListBox named "MenuItems", leaving the
        /// page size unchanged if the view or list is not there yet.
        /// </summary>
        private void UpdateNumberOfVisibleItems()
        {
            if (!(View is UserControl uc && uc.Content is FrameworkElement element))
                return;

            if (element.FindName("MenuItems") is ListBox _MenuItemsList)
                _ItemsPagingCount = ListBoxHelper.GetNumberOfVerticalVisibleItems(_MenuItemsList);
        }

        /// <summary>
        /// Waits 500 ms, then keeps waiting until 500 ms have passed since the most recent press,
        /// which later presses can push further out. It then clears the thread field so the next
        /// press starts a new worker, and resets the direction to (0,0), notifying from this
        /// background thread.
        /// </summary>
        private void HorizontalUpDownXYWorker()
        {
            System.Threading.Thread.Sleep(500);
            while (DateTime.Now < _HorizontalNavigationDirectionTime.AddMilliseconds(500))
                System.Threading.Thread.Sleep(Math.Max(1, (int)(DateTime.Now - (_HorizontalNavigationDirectionTime.AddMilliseconds(500))).TotalMilliseconds));
            _NavigationWorkerThread = null;
            NavigationDirection = new Point(0, 0);
            NotifyOfPropertyChange(() => NavigationDirection);
        }
    }
}
