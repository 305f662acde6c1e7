/*
 * Builds the option-menu pages from BigBoxSettings objects. Each factory returns an OptionsPage
 * whose items pair a label with two delegates: one writes the item's current value into a settings
 * property, the other copies that property back into the item. List items also take a method that
 * supplies their choices, and several general-page items take one more delegate that calls into a
 * handler holding the global settings. The general page is built either for the global settings or
 * for one theme's own settings, and a theme page's reset button overwrites that theme's settings
 * with the global ones by reflection, then reloads the open options view. Four private sound
 * helpers share the static IsBuildingSoundPage flag, which mutes them while it is set.
 */
using System.Windows;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        private static readonly MissingMediaProcessor MediaProcessor;
        private static bool m_BuildingViewsPage;
        /// <summary>
        /// While true, PlaySelectSound, PlayStartupSound, PlayBackSound and PlayMoveSound all
        /// return without playing anything. It is static, so it applies to every caller at once.
        /// </summary>
        private static bool IsBuildingSoundPage;

        /// <summary>
        /// Static, so one value is shared by all callers of this class rather than held per page or
        /// per settings object.
        /// </summary>
        public static bool CoverFlowImageQualityChanged { get; set; }


        /// <summary>
        /// The compatibility-mode item round-trips through enum names: the load delegate writes the
        /// enum's ToString text into the item, and the save delegate parses that text back with
        /// Enum.Parse. If the setting is some member X, loading writes "X" and saving parses "X"
        /// back to X. A value that names no member makes Enum.Parse throw, so the choices from
        /// GetMarqueeScreenCompatibilityModes must be member names.
        /// </summary>
        public static OptionsPage GetMarqueeScreenOptionsPage(BigBoxSettings s) =>
            new(Strings.LabelMarqueeScreen)
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem (Strings.LabelIgnoreThemeMarqueeViews, i => s.MarqueeIgnoreThemeViews = i.Value, i => i.Value = s.MarqueeIgnoreThemeViews),
                    new OptionsCheckBoxItem (Strings.LabelStretchMarqueeImages, i => s.MarqueeStretchImages = i.Value, i => i.Value = s.MarqueeStretchImages),
                    new OptionsListItem (Strings.LabelWonkyMarqueeScreenHardwareCompatibilityMode, i => s.MarqueeScreenCompatibilityMode = System.Enum.Parse<MarqueeScreenCompatibilityMode>(i.Value), i => i.Value = s.MarqueeScreenCompatibilityMode.ToString(), GetMarqueeScreenCompatibilityModes)
                }
            };

        /// <summary>
        /// Each keyboard item maps one action to one key. Loading calls SetAllValues with the
        /// stored key as the first value and zero for the other three, and saving keeps only
        /// Value1. Any second, third or fourth value the user enters on one of these items is
        /// therefore dropped when it is saved.
        /// </summary>
        public static OptionsPage GetKeyboardAutomationPage(BigBoxSettings s) =>
            new(Strings.LabelKeyboardAutomation)
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem(Strings.LabelUseKeyboardAutomation, i => s.EnableKeyboardAutomation = i.Value, i => i.Value = s.EnableKeyboardAutomation),
                    new OptionsKeyboardMappingItem (Strings.LabelHoldKey, i => s.KeyboardAutomationHoldKey = i.Value1, i => i.SetAllValues(s.KeyboardAutomationHoldKey, 0, 0, 0)),
                    new OptionsKeyboardMappingItem (Strings.LabelCloseTheActiveWindow, i => s.KeyboardAutomationCloseKey = i.Value1, i => i.SetAllValues(s.KeyboardAutomationCloseKey, 0, 0, 0)),
                    new OptionsKeyboardMappingItem (Strings.LabelShowValtaLor, i => s.KeyboardAutomationStartKey = i.Value1, i => i.SetAllValues(s.KeyboardAutomationStartKey, 0, 0, 0)),
                    new OptionsKeyboardMappingItem (Strings.LabelIncreaseVolume, i => s.KeyboardAutomationVolumeUpKey = i.Value1, i => i.SetAllValues(s.KeyboardAutomationVolumeUpKey, 0, 0, 0)),
                    new OptionsKeyboardMappingItem (Strings.LabelDecreaseVolume, i => s.KeyboardAutomationVolumeDownKey = i.Value1, i => i.SetAllValues(s.KeyboardAutomationVolumeDownKey, 0, 0, 0)),
                    new OptionsKeyboardMappingItem (Strings.LabelShowPauseScreen, i => s.KeyboardAutomationGamePauseKey = i.Value1, i => i.SetAllValues(s.KeyboardAutomationGamePauseKey, 0, 0, 0)),
                    new OptionsKeyboardMappingItem (Strings.LabelScreenCapture, i => s.KeyboardAutomationScreenshot = i.Value1, i => i.SetAllValues(s.KeyboardAutomationScreenshot, 0, 0, 0))
                }
            };

        /// <summary>
        /// The numeric list items store integers as text. Loading writes ToString of the setting,
        /// and saving uses int.Parse, so a delay of 30 loads as "30" and saves back as 30. Text
        /// that is not a whole number makes int.Parse throw, so the values from the Get... choice
        /// methods must parse as integers under the current culture.
        /// </summary>
        public static OptionsPage GetAttractModePage(BigBoxSettings s) =>
            new(Strings.LabelAttractMode)
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem (Strings.LabelEnableAttractMode, i => s.EnableAttractMode = i.Value, i => i.Value = s.EnableAttractMode),
                    new OptionsCheckBoxItem (Strings.LabelSwitchBetweenPlatformsFilters, i => s.AttractModeSwitchFilters = i.Value, i => i.Value = s.AttractModeSwitchFilters),
                    new OptionsListItem (Strings.LabelWaitTime, i => s.AttractModeDelay = int.Parse(i.Value), i => i.Value = s.AttractModeDelay.ToString(), GetAttractModeDelays),
                    new OptionsListItem (Strings.LabelTimePerMovement, i => s.AttractModeTimePerMovement = int.Parse(i.Value), i => i.Value = s.AttractModeTimePerMovement.ToString(), GetAttractModeTimesPerMovement),
                    new OptionsListItem (Strings.LabelMaximumSpeed, i => s.AttractModeMaximumSpeed = int.Parse(i.Value), i => i.Value = s.AttractModeMaximumSpeed.ToString(), GetAttractModeMaximumSpeeds),
                    new OptionsListItem (Strings.LabelMinimumSpeed, i => s.AttractModeMinimumSpeed = int.Parse(i.Value), i => i.Value = s.AttractModeMinimumSpeed.ToString(), GetAttractModeMinimumSpeeds),
                    new OptionsCheckBoxItem (Strings.LabelPlayMoveWhileInAttractMode, i => s.PlayMoveInAttractMode = i.Value, i => i.Value = s.PlayMoveInAttractMode)
                }
            };

        /// <summary>
        /// Every item on this page passes requiresPremium: true. The first item is a numeric list
        /// parsed with int.Parse, like those on the attract-mode page, and the rest are check boxes
        /// that each map straight to one ThemesDemo setting.
        /// </summary>
        public static OptionsPage GetThemesDemoPage(BigBoxSettings s) =>
            new(Strings.LabelThemesDemo)
            {
                MenuItems =
                {
                    new OptionsListItem (Strings.LabelTimeBetweenThemeViewSwitching, i => s.ThemesDemoSecondsBetweenThemeViewSwitching = int.Parse(i.Value), i => i.Value = s.ThemesDemoSecondsBetweenThemeViewSwitching.ToString(), GetThemeViewSwitchingTimes, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelShowDetailsNotification, i => s.ThemesDemoShowDetailsNotification = i.Value, i => i.Value = s.ThemesDemoShowDetailsNotification, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelFadeDetailsNotification, i => s.ThemesDemoFadeDetailsNotification = i.Value, i => i.Value = s.ThemesDemoFadeDetailsNotification, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeDefaultTheme, i => s.ThemesDemoExcludeDefaultTheme = i.Value, i => i.Value = s.ThemesDemoExcludeDefaultTheme, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeCriticalZoneTheme, i => s.ThemesDemoExcludeCriticalZoneTheme = i.Value, i => i.Value = s.ThemesDemoExcludeCriticalZoneTheme, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeTextListWithDetailsGamesView, i => s.ThemesDemoExcludeTextListWithDetailsGamesView = i.Value, i => i.Value = s.ThemesDemoExcludeTextListWithDetailsGamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeFullscreenCoverflowGamesView, i => s.ThemesDemoExcludeFullscreenCoverflowGamesView = i.Value, i => i.Value = s.ThemesDemoExcludeFullscreenCoverflowGamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeCoverflowWithDetailsGamesView, i => s.ThemesDemoExcludeCoverflowWithDetailsGamesView = i.Value, i => i.Value = s.ThemesDemoExcludeCoverflowWithDetailsGamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel1GamesView, i => s.ThemesDemoExcludeVerticalWheel1GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeVerticalWheel1GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel2GamesView, i => s.ThemesDemoExcludeVerticalWheel2GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeVerticalWheel2GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel3GamesView, i => s.ThemesDemoExcludeVerticalWheel3GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeVerticalWheel3GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel4GamesView, i => s.ThemesDemoExcludeVerticalWheel4GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeVerticalWheel4GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalWheel1GamesView, i => s.ThemesDemoExcludeHorizontalWheel1GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeHorizontalWheel1GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalWheel2GamesView, i => s.ThemesDemoExcludeHorizontalWheel2GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeHorizontalWheel2GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalWheel3GamesView, i => s.ThemesDemoExcludeHorizontalWheel3GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeHorizontalWheel3GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalBoxesWithDetailsGamesView, i => s.ThemesDemoExcludeHorizontalBoxesWithDetailsGamesView = i.Value, i => i.Value = s.ThemesDemoExcludeHorizontalBoxesWithDetailsGamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall1GamesView, i => s.ThemesDemoExcludeWallGamesView = i.Value, i => i.Value = s.ThemesDemoExcludeWallGamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall2GamesView, i => s.ThemesDemoExcludeWall2GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeWall2GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall3GamesView, i => s.ThemesDemoExcludeWall3GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeWall3GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall4GamesView, i => s.ThemesDemoExcludeWall4GamesView = i.Value, i => i.Value = s.ThemesDemoExcludeWall4GamesView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeTextListWithDetailsPlatformsView, i => s.ThemesDemoExcludeTextListWithDetailsPlatformsView = i.Value, i => i.Value = s.ThemesDemoExcludeTextListWithDetailsPlatformsView, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel1, i => s.ThemesDemoExcludePlatformWheel1 = i.Value, i => i.Value = s.ThemesDemoExcludePlatformWheel1, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel2, i => s.ThemesDemoExcludePlatformWheel2 = i.Value, i => i.Value = s.ThemesDemoExcludePlatformWheel2, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel3, i => s.ThemesDemoExcludePlatformWheel3 = i.Value, i => i.Value = s.ThemesDemoExcludePlatformWheel3, requiresPremium: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel4, i => s.ThemesDemoExcludePlatformWheel4 = i.Value, i => i.Value = s.ThemesDemoExcludePlatformWheel4, requiresPremium: true),
                }
            };

        /// <summary>
        /// The theme name is the page title and is also formatted into the button label with the
        /// current culture. The button delegate ignores both of its arguments and calls
        /// ResetThemeSpecificSettings with the captured theme name.
        /// </summary>
        public static OptionsPage GetThemeSpecificPage(string theme) =>
            new (theme)
            {
                MenuItems =
                {
                    new OptionsButtonItem(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LabelResetThemeSpecificSettings,
                            theme), (i, vm) => ResetThemeSpecificSettings(theme))
                }
            };

        /// <summary>
        /// Copies every global setting into the theme's own settings object (the one the open theme
        /// options screen edits and saves), then reloads that screen's pages.
        /// </summary>
        private static void ResetThemeSpecificSettings(string theme)
        {
            // Both objects are fetched fresh, so the copy below writes straight into the object
            // the data manager returns for this theme.
            BigBoxSettings global = Root.DataManager.GetGlobalBigBoxSettings();
            BigBoxSettings specific = Root.DataManager.GetThemeSpecificBigBoxSettings(theme);
            // Only public properties are visited, since GetProperties is called with no binding
            // flags. SetValue stores each value exactly as GetValue returns it, so a
            // reference-type property on the theme's object ends up pointing at the same instance
            // the global settings hold.
            foreach (System.Reflection.PropertyInfo property in typeof(BigBoxSettings).GetProperties())
            {
                // Properties without a getter or setter cannot be copied. An indexer has index
                // parameters, and GetValue called without index arguments would throw for it, so
                // indexers are skipped.
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    property.SetValue(specific, property.GetValue(global));
            }
            (App.MainViewModel.NonPopupActiveViewModel as OptionsViewModel)?.Reload();
        }

        /// <summary>
        /// With no specific settings the page edits the global settings and includes machine-wide
        /// items such as screens, shell, taskbar and sleep. With a theme's settings it holds only
        /// the game-filtering check boxes, which are the items given the extra delegate.
        /// </summary>
        public static OptionsPage GetGeneralPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            OptionsPage page = new OptionsPage(Strings.LabelGeneral);
            // All save and load delegates act on this object, so a theme page edits the theme's
            // settings and never writes to global.
            BigBoxSettings settings = specific ?? global;
            // The handler object receives both the edited settings and the global settings. This
            // lets the extra delegate passed to the shared items reach global values while their
            // save and load delegates work on the theme's copy.
            var h = new GeneralOptionHandlers { settings = settings, m_Global = global };
            // Screen selection, shell replacement, display mirroring, splash screen, taskbar and
            // remember-last items are added only to the global page.
            if (specific == null)
            {
                // This item gets a fifth delegate, GetGlobalPrimaryMonitorIndex, after the
                // GetScreens choice list, so the handler's global-value call is wired in here as
                // well.
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelPrimaryScreen,
                    i => h.SavePrimaryMonitorIndex(i),
                    i => h.LoadPrimaryMonitorIndex(i),
                    GetScreens,
                    () => h.GetGlobalPrimaryMonitorIndex()));
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelMarqueeScreen,
                    i => h.SaveMarqueeMonitorIndex(i),
                    i => h.LoadMarqueeMonitorIndex(i),
                    GetMarqueeScreens,
                    () => h.GetGlobalMarqueeMonitorIndex()));
                // The label is chosen once, when the page is built, from the current shell state.
                // The button receives a fixed string, so its text stays the same after
                // ToggleWindowsShell runs until the page is built again.
                page.MenuItems.Add(new OptionsButtonItem(Native.NativeMethods.ExplorerIsShell ? Strings.LabelEnableShell : Strings.LabelDisableShell, App.ToggleWindowsShell, requiresPremium: true));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelMirrorDisplays, i => h.SaveMirrorDisplays(i), i => h.LoadMirrorDisplays(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStartupSplashScreen, i => h.SaveShowStartupSplashScreen(i), i => h.LoadShowStartupSplashScreen(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideTaskbar, i => h.SaveHideTaskbar(i), i => h.LoadHideTaskbar(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelRememberLastGameForEachPlatform, i => h.SaveRememberLastGame(i), i => h.LoadRememberLastGame(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelRememberLastPlatform, i => h.SaveRememberLastPlatform(i), i => h.LoadRememberLastPlatform(i)));
            }
            // From here to the frame-rate block, every item is added to both the global page and a
            // theme page. Each carries a third delegate that calls the handler's matching
            // GetGlobal... method.
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelSkipGameDetailsScreen, i => h.SaveSkipGameDetailsScreen(i), i => h.LoadSkipGameDetailsScreen(i), () => h.GetGlobalSkipGameDetailsScreen()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowHiddenGames, i => h.SaveShowHiddenGames(i), i => h.LoadShowHiddenGames(i), () => h.GetGlobalShowHiddenGames()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowBrokenGames, i => h.SaveShowBrokenGames(i), i => h.LoadShowBrokenGames(i), () => h.GetGlobalShowBrokenGames()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingVideos, i => h.SaveHideGamesMissingVideos(i), i => h.LoadHideGamesMissingVideos(i), () => h.GetGlobalHideGamesMissingVideos()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingBoxFrontImage, i => h.SaveHideGamesMissingBoxFrontImage(i), i => h.LoadHideGamesMissingBoxFrontImage(i), () => h.GetGlobalHideGamesMissingBoxFrontImage()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingScreenshotImage, i => h.SaveHideGamesMissingScreenshotImage(i), i => h.LoadHideGamesMissingScreenshotImage(i), () => h.GetGlobalHideGamesMissingScreenshotImage()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingClearLogoImage, i => h.SaveHideGamesMissingClearLogoImage(i), i => h.LoadHideGamesMissingClearLogoImage(i), () => h.GetGlobalHideGamesMissingClearLogoImage()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingBackgroundImage, i => h.SaveHideGamesMissingBackgroundImage(i), i => h.LoadHideGamesMissingBackgroundImage(i), () => h.GetGlobalHideGamesMissingBackgroundImage()));
            // Frame rate, the built-in PDF reader options, sleep and hold-to-go-back are
            // global-only items again.
            if (specific == null)
            {
                // Like the screen items, frame rate is a list item with both a choice source
                // (GetFrameRates) and a global-value delegate.
                page.MenuItems.Add(new OptionsListItem(Strings.LabelFrameRate, i => h.SaveFrameRate(i), i => h.LoadFrameRate(i), GetFrameRates, () => h.GetGlobalFrameRate()));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelUseBuiltInPdfReaderForManuals, i => h.SaveUseBuiltInPdfReaderForManuals(i), i => h.LoadUseBuiltInPdfReaderForManuals(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelUseBuiltInPdfReaderForAdditionalAppPdfs, i => h.SaveUseBuiltInPdfReaderForAdditionalAppPdfs(i), i => h.LoadUseBuiltInPdfReaderForAdditionalAppPdfs(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelAllowSleep, i => h.SaveAllowSleep(i), i => h.LoadAllowSleep(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelRequireHoldBackToSystemMenu, i => h.SaveRequireHoldToBackToSystem(i), i => h.LoadRequireHoldToBackToSystem(i)));
                // Both return statements give back the same page, so the global page ends with
                // these five items and the theme page ends after the shared block.
                return page;
            }
            return page;
        }
        /// <summary>
        /// Plays the select sound unless IsBuildingSoundPage is set. The null-conditional calls make
        /// this a silent no-op when there is no main view model or sound object yet, rather than
        /// throwing.
        /// </summary>
        private static void PlaySelectSound()
        {
            if (!IsBuildingSoundPage)
                App.MainViewModel?.Sound?.PlaySelect();
        }

        /// <summary>
        /// Gated by IsBuildingSoundPage and guarded with null-conditional calls in the same way as
        /// PlaySelectSound, so it does nothing when no main view model or sound object exists.
        /// </summary>
        private static void PlayStartupSound()
        {
            if (!IsBuildingSoundPage)
                App.MainViewModel?.Sound?.PlayStartup();
        }

        /// <summary>
        /// Same pattern as the other helpers: muted while IsBuildingSoundPage is set, and a silent
        /// no-op when App.MainViewModel or its Sound is null.
        /// </summary>
        private static void PlayBackSound()
        {
            if (!IsBuildingSoundPage)
                App.MainViewModel?.Sound?.PlayBack();
        }

        /// <summary>
        /// isinit defaults to false and is passed straight to PlayMove. IsBuildingSoundPage suppresses
        /// this sound just as it does the other three.
        /// </summary>
        private static void PlayMoveSound(bool isinit = false)
        {
            if (!IsBuildingSoundPage)
                App.MainViewModel?.Sound?.PlayMove(isinit);
        }
    }
}
