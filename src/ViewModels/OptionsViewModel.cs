/*
 * Runs a two-level options menu: a list of settings pages headed by a Back entry, and the option
 * items of whichever page is shown. One constructor builds pages bound to one theme's settings
 * together with the global settings; the other builds global-only pages, including the input and
 * security pages. IsOptionsPageActive picks the level: while the shown page has a selected option,
 * Enter, Escape and the arrow keys act on that page; otherwise they move through the page list.
 * Escape at the page-list level queues SaveAndClose, which waits briefly and then runs
 * ApplySettings on the dispatcher to save, re-initialise input, plugins, attract mode and keyboard
 * automation, and clear cached images. Reload records the current theme in originalTheme, which
 * ApplySettings compares against to decide whether to raise the theme-changed event.
 */
using Caliburn.Micro;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class OptionsViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Set only by the theme constructor and null in the global one; ApplySettings saves it
        /// only when themeName is also set.
        /// </summary>
        private readonly BigBoxSettings themeSpecificSettings;
        private readonly MainViewModel mainModel;
        /// <summary>
        /// Null in the global constructor, which is how ApplySettings tells the two menu kinds
        /// apart.
        /// </summary>
        private readonly string themeName;
        /// <summary>
        /// Written by SetNavigationDirection and read by the reset thread, which keeps waiting
        /// until 500 ms have passed since this time.
        /// </summary>
        private DateTime lastNavigationTime;
        private MenuItemViewModel selectedMenuItem;
        private OptionsPageViewModel currentOptionsPage;
        /// <summary>
        /// Zero until the SelectedMenuItem setter has measured the "MenuItems" ListBox; the page-up
        /// and page-down jumps are this many rows.
        /// </summary>
        private int visibleItemCount;
        /// <summary>
        /// Theme name captured by Reload; ApplySettings raises "BigBoxThemeChanged" only when the
        /// saved theme differs from it.
        /// </summary>
        private string originalTheme;
        /// <summary>
        /// Non-null while a reset thread is running, so SetNavigationDirection starts at most one
        /// at a time.
        /// </summary>
        private Thread navigationResetThread;
        private Point navigationDirection;
        private readonly BindableCollection<MenuItemViewModel> menuItems;

        /// <summary>
        /// The setter raises no change notification; the code that assigns it calls
        /// NotifyOfPropertyChange itself.
        /// </summary>
        public Point NavigationDirection
        {
            get { return navigationDirection; }
            set { navigationDirection = value; }
        }

        public string OptionsLabel
        {
            get { return Strings.LabelOptions; }
        }

        public OptionsViewModel(MainViewModel mainViewModel, string specificTheme)
        {
            // The theme settings are fetched once here, and the same instance is passed to every
            // page builder below and later saved by ApplySettings.
            themeName = specificTheme;
            mainModel = mainViewModel;
            var themeSpecificBigBoxSettings = Root.DataManager.GetThemeSpecificBigBoxSettings(specificTheme);
            var globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
            themeSpecificSettings = themeSpecificBigBoxSettings;
            OptionsPage themeSpecificPage = OptionsPages.GetThemeSpecificPage(specificTheme);
            OptionsPage generalPage = OptionsPages.GetGeneralPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage viewsPage = OptionsPages.GetViewsPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage imagesPage = OptionsPages.GetImagesPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage videosPage = OptionsPages.GetVideosPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage soundPage = OptionsPages.GetSoundPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage transitionsPage = OptionsPages.GetTransitionsPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage gameDetailsPage = OptionsPages.GetGameDetailsPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage gameDetailsMenuPage = OptionsPages.GetGameDetailsMenuPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage gameStartupPage = OptionsPages.GetGameStartupPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage gamePausePage = OptionsPages.GetGamePausePage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage filtersDetailsPage = OptionsPages.GetFiltersDetailsPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            OptionsPage platformDetailsPage = OptionsPages.GetPlatformDetailsPage(globalBigBoxSettings, themeSpecificBigBoxSettings);
            // Back sits at index 0 with no page, so selecting it clears OptionsPageViewModel to
            // null. Every other entry pairs one page with SelectFirstOptionIfNone, so Enter on an
            // entry moves focus into that page's options.
            this.menuItems = new BindableCollection<MenuItemViewModel>
            {
                new MenuItemViewModel(Strings.LabelBack, null, new MethodMenuAction(FireEscape)),
                new MenuItemViewModel(themeSpecificPage.Name, new OptionsPageViewModel(themeSpecificPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(generalPage.Name, new OptionsPageViewModel(generalPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(viewsPage.Name, new OptionsPageViewModel(viewsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(imagesPage.Name, new OptionsPageViewModel(imagesPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(videosPage.Name, new OptionsPageViewModel(videosPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(soundPage.Name, new OptionsPageViewModel(soundPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(transitionsPage.Name, new OptionsPageViewModel(transitionsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameDetailsPage.Name, new OptionsPageViewModel(gameDetailsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameDetailsMenuPage.Name, new OptionsPageViewModel(gameDetailsMenuPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameStartupPage.Name, new OptionsPageViewModel(gameStartupPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gamePausePage.Name, new OptionsPageViewModel(gamePausePage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(filtersDetailsPage.Name, new OptionsPageViewModel(filtersDetailsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(platformDetailsPage.Name, new OptionsPageViewModel(platformDetailsPage), new MethodMenuAction(SelectFirstOptionIfNone))
            };
        }

        public OptionsViewModel(MainViewModel mainViewModel)
        {
            // themeName and themeSpecificSettings keep their null values here, so each shared page
            // builder gets null for theme settings and ApplySettings skips the theme save.
            mainModel = mainViewModel;
            var globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
            OptionsPage generalPage = OptionsPages.GetGeneralPage(globalBigBoxSettings, null);
            OptionsPage viewsPage = OptionsPages.GetViewsPage(globalBigBoxSettings, null);
            OptionsPage imagesPage = OptionsPages.GetImagesPage(globalBigBoxSettings, null);
            OptionsPage imageCachePage = OptionsPages.GetImageCachePage();
            OptionsPage videosPage = OptionsPages.GetVideosPage(globalBigBoxSettings, null);
            OptionsPage soundPage = OptionsPages.GetSoundPage(globalBigBoxSettings, null);
            OptionsPage transitionsPage = OptionsPages.GetTransitionsPage(globalBigBoxSettings, null);
            OptionsPage attractModePage = OptionsPages.GetAttractModePage(globalBigBoxSettings);
            OptionsPage themesDemoPage = OptionsPages.GetThemesDemoPage(globalBigBoxSettings);
            OptionsPage marqueeScreenOptionsPage = OptionsPages.GetMarqueeScreenOptionsPage(globalBigBoxSettings);
            OptionsPage securityPage = OptionsPages.GetSecurityPage(globalBigBoxSettings);
            OptionsPage gameDetailsPage = OptionsPages.GetGameDetailsPage(globalBigBoxSettings, null);
            OptionsPage gameDetailsMenuPage = OptionsPages.GetGameDetailsMenuPage(globalBigBoxSettings, null);
            OptionsPage gameStartupPage = OptionsPages.GetGameStartupPage(globalBigBoxSettings, null);
            OptionsPage gamePausePage = OptionsPages.GetGamePausePage(globalBigBoxSettings, null);
            OptionsPage filtersDetailsPage = OptionsPages.GetFiltersDetailsPage(globalBigBoxSettings, null);
            OptionsPage platformDetailsPage = OptionsPages.GetPlatformDetailsPage(globalBigBoxSettings, null);
            OptionsPage keyboardMappingsPage = OptionsPages.GetKeyboardMappingsPage(globalBigBoxSettings);
            OptionsPage keyboardAutomationPage = OptionsPages.GetKeyboardAutomationPage(globalBigBoxSettings);
            OptionsPage gameControllersPage = OptionsPages.GetGameControllersPage(globalBigBoxSettings);
            OptionsPage gameControllerMappingsPage = OptionsPages.GetGameControllerMappingsPage();
            OptionsPage mousePage = OptionsPages.GetMousePage(globalBigBoxSettings);
            this.menuItems = new BindableCollection<MenuItemViewModel>
            {
                new MenuItemViewModel(Strings.LabelBack, null, new MethodMenuAction(FireEscape)),
                new MenuItemViewModel(generalPage.Name, new OptionsPageViewModel(generalPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(viewsPage.Name, new OptionsPageViewModel(viewsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(imagesPage.Name, new OptionsPageViewModel(imagesPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(imageCachePage.Name, new OptionsPageViewModel(imageCachePage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(videosPage.Name, new OptionsPageViewModel(videosPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(soundPage.Name, new OptionsPageViewModel(soundPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(transitionsPage.Name, new OptionsPageViewModel(transitionsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(attractModePage.Name, new OptionsPageViewModel(attractModePage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(themesDemoPage.Name, new OptionsPageViewModel(themesDemoPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(marqueeScreenOptionsPage.Name, new OptionsPageViewModel(marqueeScreenOptionsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(securityPage.Name, new OptionsPageViewModel(securityPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameDetailsPage.Name, new OptionsPageViewModel(gameDetailsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameDetailsMenuPage.Name, new OptionsPageViewModel(gameDetailsMenuPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameStartupPage.Name, new OptionsPageViewModel(gameStartupPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gamePausePage.Name, new OptionsPageViewModel(gamePausePage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(filtersDetailsPage.Name, new OptionsPageViewModel(filtersDetailsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(platformDetailsPage.Name, new OptionsPageViewModel(platformDetailsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(keyboardMappingsPage.Name, new OptionsPageViewModel(keyboardMappingsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(keyboardAutomationPage.Name, new OptionsPageViewModel(keyboardAutomationPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameControllersPage.Name, new OptionsPageViewModel(gameControllersPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(gameControllerMappingsPage.Name, new OptionsPageViewModel(gameControllerMappingsPage), new MethodMenuAction(SelectFirstOptionIfNone)),
                new MenuItemViewModel(mousePage.Name, new OptionsPageViewModel(mousePage), new MethodMenuAction(SelectFirstOptionIfNone))
            };
        }

        /// <summary>
        /// Captures the theme before any edits, then re-reads every page's values at Background
        /// dispatcher priority.
        /// </summary>
        public void Reload()
        {
            originalTheme = Root.DataManager.GetGlobalBigBoxSettings().Theme;
            Threading.Invoke(ReloadPages, DispatcherPriority.Background);
        }

        public BindableCollection<MenuItemViewModel> MenuItems
        {
            get { return menuItems; }
        }

        public OptionsPageViewModel OptionsPageViewModel
        {
            get { return currentOptionsPage; }
            // The outgoing page has its taking-input state cleared before the swap, so leaving a
            // page does not leave one of its items still taking input.
            set
            {
                OptionsPageViewModel optionsPageViewModel = currentOptionsPage;
                if (optionsPageViewModel != null)
                {
                    optionsPageViewModel.ClearTakingInput();
                }
                currentOptionsPage = value;
                base.NotifyOfPropertyChange<OptionsPageViewModel>(() => OptionsPageViewModel);
            }
        }

        public MenuItemViewModel SelectedMenuItem
        {
            // Falls back to the first item, the Back entry, when nothing has been chosen yet, so
            // the navigation methods always have an index to start from.
            get
            {
                if (selectedMenuItem == null && MenuItems.Count > 0)
                {
                    selectedMenuItem = MenuItems[0];
                    return selectedMenuItem;
                }
                return selectedMenuItem;
            }
            set
            {
                // The value is copied into a local because the work is deferred to the dispatcher
                // at Background priority, so reads made straight after the assignment can still
                // return the old item.
                var newItem = value;
                Threading.Invoke(delegate ()
                {
                    if (selectedMenuItem != newItem)
                    {
                        // The shown page changes only when the item really changes; choosing Back
                        // sets the page to null.
                        selectedMenuItem = newItem;
                        NotifyOfPropertyChange<MenuItemViewModel>(() => SelectedMenuItem);
                        OptionsPageViewModel = selectedMenuItem.OptionsPageViewModel;
                    }
                    // The visible-row count is measured once, the first time the view has a
                    // "MenuItems" ListBox. If the view is not attached yet, the count stays 0 and
                    // measuring is tried again on the next assignment.
                    if (visibleItemCount == 0)
                    {
                        FrameworkElement frameworkElement = ((UserControl)View)?.Content as FrameworkElement;
                        if (frameworkElement != null)
                        {
                            ListBox listBox = frameworkElement.FindName("MenuItems") as ListBox;
                            visibleItemCount = ListBoxHelper.GetNumberOfVerticalVisibleItems(listBox);
                        }
                    }
                }, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// True only when a page is shown, has at least one option and one of them is selected.
        /// This is the switch between page-list and option-level handling in every input method.
        /// </summary>
        private bool IsOptionsPageActive()
        {
            return (currentOptionsPage != null && currentOptionsPage.MenuItems.Count > 0) && currentOptionsPage.SelectedMenuItem != null;
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // Copied again in AttachView so the title is present whichever of the two runs first.
            base.PreviousPage = App.MainViewModel.PreviousViewModelTitle;
        }

        public override bool OnEnter()
        {
            // At the page-list level, Enter runs the selected entry's action: FireEscape for Back,
            // or SelectFirstOptionIfNone for a page. It is reported as handled either way.
            if (!IsOptionsPageActive())
            {
                SelectedMenuItem.Action.OnEnter();
                return true;
            }
            // At the option level, the result comes from the selected option itself.
            return currentOptionsPage.SelectedMenuItem.OnEnter();
        }

        public void FireEscape()
        {
            // Routes the Back entry through the same path as a non-held Escape press.
            OnEscape(false);
        }

        public override bool OnEscape(bool held)
        {
            // Three cases. At the page-list level the menu saves and closes and returns false. An
            // option that is taking input gets the Escape itself. Any other selected option is
            // deselected, which returns focus to the page list. The held flag is not consulted.
            if (!IsOptionsPageActive())
            {
                mainModel.Sound.PlayBack();
                // The wait message stays up until HidePopup at the end of ApplySettings.
                mainModel.ShowMessage(Strings.MessagePleaseWait, null, false, 0.5f, 0.34f, null, null);
                // Queued rather than run inline, so this handler returns before the save work
                // begins.
                Threading.Queue(SaveAndClose);
                return false;
            }
            OptionsControllerButtonMenuItemViewModel optionsControllerButtonMenuItemViewModel = currentOptionsPage.SelectedMenuItem as OptionsControllerButtonMenuItemViewModel;
            if (optionsControllerButtonMenuItemViewModel != null && optionsControllerButtonMenuItemViewModel.TakingInput)
            {
                optionsControllerButtonMenuItemViewModel.OnEscape();
                return true;
            }
            currentOptionsPage.SelectedMenuItem = null;
            return true;
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            int num;
            if (IsOptionsPageActive())
            {
                // Moves up one row while not on the first row; on the first row, a fresh press
                // wraps to the last row. For example, with 23 entries at index 0, a fresh Up
                // selects index 22, but a held Up returns false and stays put, so holding the key
                // does not keep cycling.
                if ((num = currentOptionsPage.MenuItems.IndexOf(currentOptionsPage.SelectedMenuItem)) > 0)
                {
                    currentOptionsPage.SelectedMenuItem = currentOptionsPage.MenuItems[num - 1];
                    return true;
                }
                if (!held)
                {
                    var menu = currentOptionsPage.MenuItems;
                    currentOptionsPage.SelectedMenuItem = menu[menu.Count - 1];
                    return true;
                }
                return false;
            }
            // The same rule applies to the page list, including the Back entry at index 0.
            if ((num = MenuItems.IndexOf(SelectedMenuItem)) > 0)
            {
                SelectedMenuItem = MenuItems[num - 1];
                return true;
            }
            if (!held)
            {
                var menu = MenuItems;
                SelectedMenuItem = menu[menu.Count - 1];
                return true;
            }
            return false;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            int num;
            // Mirror of OnUp: moves down one row, wraps to the first row on a fresh press at the
            // end, and returns false when held at the end. If the item is not in the list, IndexOf
            // gives -1, so the next row is index 0.
            if (!IsOptionsPageActive())
            {
                if ((num = MenuItems.IndexOf(SelectedMenuItem)) < MenuItems.Count - 1)
                {
                    SelectedMenuItem = MenuItems[num + 1];
                    return true;
                }
                if (!held)
                {
                    SelectedMenuItem = MenuItems[0];
                    return true;
                }
                return false;
            }
            // Any option page reaching here has a selected item, because IsOptionsPageActive
            // checked it.
            if ((num = currentOptionsPage.MenuItems.IndexOf(currentOptionsPage.SelectedMenuItem)) < currentOptionsPage.MenuItems.Count - 1)
            {
                currentOptionsPage.SelectedMenuItem = currentOptionsPage.MenuItems[num + 1];
                return true;
            }
            if (!held)
            {
                currentOptionsPage.SelectedMenuItem = currentOptionsPage.MenuItems[0];
                return true;
            }
            return false;
        }

        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            // Only list-type options respond to Left and Right. Other options, and the page list,
            // return false so the caller can treat the press as unhandled.
            if (IsOptionsPageActive())
            {
                OptionsListMenuItemViewModel listItem = currentOptionsPage.SelectedMenuItem as OptionsListMenuItemViewModel;
                if (listItem != null)
                {
                    return listItem.OnLeft();
                }
            }
            return false;
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (IsOptionsPageActive())
            {
                OptionsListMenuItemViewModel listItem = currentOptionsPage.SelectedMenuItem as OptionsListMenuItemViewModel;
                if (listItem != null)
                {
                    return listItem.OnRight();
                }
            }
            return false;
        }

        public override bool OnPageDown()
        {
            // Always moves through the page list, even while an option page is active. It jumps
            // visibleItemCount rows, clamped to the last entry. For example, with 8 visible rows
            // and 23 entries, index 10 goes to 18, and index 18 goes to 22 because 26 is past the
            // end. A count of 0 targets the current item and returns false.
            int index = MenuItems.IndexOf(SelectedMenuItem);
            MenuItemViewModel destinationModule = visibleItemCount + index >= MenuItems.Count ? MenuItems[MenuItems.Count - 1] : MenuItems[visibleItemCount + index];
            if (SelectedMenuItem == destinationModule)
            {
                return false;
            }
            SelectedMenuItem = destinationModule;
            return true;
        }

        public override bool OnPageUp()
        {
            // Jumps back visibleItemCount rows while the index is greater than that count,
            // otherwise goes to the first entry. With 8 visible rows, index 10 goes to 2 and index
            // 8 goes to 0. Returns false when already at the target.
            int index = MenuItems.IndexOf(SelectedMenuItem);
            MenuItemViewModel destinationModule = index > visibleItemCount ? MenuItems[index - visibleItemCount] : MenuItems[0];
            if (SelectedMenuItem == destinationModule)
            {
                return false;
            }
            SelectedMenuItem = destinationModule;
            return true;
        }

        public void OnPageUpDownMenuItemSelect(int index)
        {
            // The index must lie within MenuItems; it is not range-checked here.
            SelectedMenuItem = MenuItems[index];
        }

        /// <summary>
        /// Action behind every page entry. It gives focus to the page by selecting its first
        /// option, and does nothing when an option is already selected, when no page is shown
        /// (Back), or when the page has no options.
        /// </summary>
        private void SelectFirstOptionIfNone()
        {
            if (IsOptionsPageActive())
            {
                return;
            }
            if (currentOptionsPage != null && currentOptionsPage.MenuItems.Count > 0)
            {
                if (currentOptionsPage.SelectedMenuItem == null)
                {
                    currentOptionsPage.SelectedMenuItem = currentOptionsPage.MenuItems[0];
                }
            }
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            base.PreviousPage = App.MainViewModel.PreviousViewModelTitle;
            FrameworkElement frameworkElement = ((UserControl)View)?.Content as FrameworkElement;
            if (frameworkElement != null)
            {
                var listBox = frameworkElement.FindName("MenuItems") as ListBox;
                if (listBox != null)
                {
                    // Hooked so that selection changes made by controller input scroll the list
                    // until the selected row is visible.
                    listBox.SelectionChanged += MenuItems_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Static handler that uses the sender as the ListBox; a sender of any other type is
        /// ignored.
        /// </summary>
        private static void MenuItems_SelectionChanged(object v, object selection)
        {
            ListBox listBox = v as ListBox;
            listBox?.ScrollIntoView(listBox.SelectedItem);
        }

        private void SetNavigationDirection(Point direction)
        {
            // The time is updated on every call, so repeated navigation pushes back the moment the
            // running reset thread clears the direction.
            lastNavigationTime = DateTime.Now;
            NavigationDirection = direction;
            base.NotifyOfPropertyChange<Point>(() => NavigationDirection);
            if (navigationResetThread != null)
            {
                return;
            }
            // The thread clears the field itself when it finishes, after which a later call can
            // start a new one.
            navigationResetThread = new Thread(ResetNavigationDirection);
            navigationResetThread.Start();
        }

        private void ReloadPages()
        {
            // The Back entry has no page and is skipped, along with any null entries or pages
            // without a Page object.
            foreach (MenuItemViewModel menuItemViewModel in MenuItems)
            {
                if (menuItemViewModel == null)
                {
                    continue;
                }
                OptionsPageViewModel optionsPageViewModel = menuItemViewModel.OptionsPageViewModel;
                if (optionsPageViewModel != null)
                {
                    optionsPageViewModel.Page?.Reload();
                }
            }
        }

        /// <summary>
        /// Runs off the dispatcher through Threading.Queue, waits 100 ms, then passes ApplySettings
        /// back to the dispatcher at Background priority, since that work touches view models and
        /// views.
        /// </summary>
        private void SaveAndClose()
        {
            Thread.Sleep(100);
            Threading.Invoke(ApplySettings, DispatcherPriority.Background);
        }

        private void ApplySettings()
        {
            // In the theme menu, the edited theme settings are handed to DataManager before the
            // general Save and before the theme-specific cache is emptied.
            if (themeName != null)
            {
                Root.DataManager.SaveThemeSpecificBigBoxSettings(themeName, themeSpecificSettings);
            }
            Root.DataManager.Save(false);
            Root.DataManager.EmptyBigBoxThemeSpecificSettingsCache();
            mainModel.InitializeController();
            mainModel.InitializeMouse();
            // Raises a change notification for TransitionSelector so its bindings re-read it after
            // the settings change.
            mainModel.NotifyOfPropertyChange<Unbroken.ValtaLor.Windows.Transitions.TransitionSelector>(() => mainModel.TransitionSelector);
            // Plugins are loaded for the theme read after the save, that is, the theme just
            // chosen.
            Threading.Invoke(() => App.LoadThemePlugins(Root.DataManager.GetGlobalBigBoxSettings().Theme), DispatcherPriority.Background);
            mainModel.ShowSystem(true);
            App.AttractMode.Initialize();
            // The settings are read once here and captured by the deferred call below, which
            // re-initialises keyboard automation with the saved keys and game-pause handlers.
            var globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
            Threading.Invoke(() => KeyboardAutomation.Initialize(globalBigBoxSettings.EnableKeyboardAutomation, globalBigBoxSettings.KeyboardAutomationHoldKey, globalBigBoxSettings.KeyboardAutomationCloseKey, globalBigBoxSettings.KeyboardAutomationStartKey, globalBigBoxSettings.KeyboardAutomationVolumeUpKey, globalBigBoxSettings.KeyboardAutomationVolumeDownKey, globalBigBoxSettings.KeyboardGamePause, globalBigBoxSettings.KeyboardAutomationGamePauseKey, App.MainViewModel.GamePause, App.MainViewModel.GamePauseValid, 0, globalBigBoxSettings.KeyboardAutomationScreenshot), DispatcherPriority.Background);
            // Compared with the theme captured by Reload. Each plugin is called inside its own try
            // block, so one failing plugin is logged and the remaining plugins are still notified.
            if (originalTheme != Root.DataManager.GetGlobalBigBoxSettings().Theme)
            {
                foreach (ISystemEventsPlugin systemEventsPlugin in Root.SystemEventsPlugins.Values)
                {
                    try
                    {
                        systemEventsPlugin.OnEventRaised("BigBoxThemeChanged");
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex, null);
                    }
                }
            }
            // Deletes the top-level files in the images cache folder that match the
            // ".bbflow-Platform-*" pattern. Each deletion failure is logged and the loop moves on
            // to the next file.
            string[] folderFiles = Paths.GetFolderFiles(Paths.GetBigBoxImagesCacheFolderPath(), ".bbflow-Platform-*", SearchOption.TopDirectoryOnly);
            for (int index = 0; index < folderFiles.Length; ++index)
            {
                string str = folderFiles[index];
                try
                {
                    File.Delete(str);
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex, null);
                }
            }
            // Closes the wait message that OnEscape showed.
            mainModel.HidePopup();
        }

        /// <summary>
        /// Runs on its own thread. It sleeps 500 ms, then keeps sleeping until 500 ms after the
        /// latest navigation time. For example, if navigation happens at 300 ms, the first wake at
        /// 500 ms finds a deadline of 800 ms and sleeps about 300 ms more. Math.Max keeps each
        /// sleep at least 1 ms.
        /// </summary>
        private void ResetNavigationDirection()
        {
            Thread.Sleep(500);
            while (DateTime.Now < lastNavigationTime.AddMilliseconds(500.0))
            {
                Thread.Sleep(Math.Max(1, (int)(lastNavigationTime.AddMilliseconds(500.0) - DateTime.Now).TotalMilliseconds));
            }
            // The field is cleared before the direction is reset, so a call arriving now starts a
            // new thread instead of relying on this one.
            navigationResetThread = null;
            NavigationDirection = new Point(0.0, 0.0);
            base.NotifyOfPropertyChange<Point>(() => NavigationDirection);
        }
    }
}
