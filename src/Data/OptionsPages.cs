using System.Windows;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        private static readonly MissingMediaProcessor FacadeParams;
        private static bool AccountParams;
        /// <summary>
        /// When true, the four sound helpers at the end of this class skip playback. It is the
        /// single switch that mutes menu sounds from these pages.
        /// </summary>
        private static bool ConnectionParams;

        public static bool CoverFlowImageQualityChanged { get; set; }


        /// <summary>
        /// Each entry gets two delegates that take the item, through which it reads and writes its
        /// setting. List entries also take a third argument naming a static member.
        /// </summary>
        public static OptionsPage GetMarqueeScreenOptionsPage(BigBoxSettings s) =>
            new(Strings.LabelMarqueeScreen)
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem (Strings.LabelIgnoreThemeMarqueeViews, i => RestartWatcher(i), i => SetupWatcher(i)),
                    new OptionsCheckBoxItem (Strings.LabelStretchMarqueeImages, i => DisableWatcher(i), i => ExcludeWatcher(i)),
                    new OptionsListItem (Strings.LabelWonkyMarqueeScreenHardwareCompatibilityMode, i => QueryWatcher(i), i => ListWatcher(i), StopImporter)
                }
            };

        public static OptionsPage GetKeyboardAutomationPage(BigBoxSettings s) =>
            new(Strings.LabelKeyboardAutomation)
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem(Strings.LabelUseKeyboardAutomation, i => RegisterWatcher(i), i => IncludeWatcher(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelHoldKey, i => VerifyWatcher(i), i => NewWatcher(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelCloseTheActiveWindow, i => LogoutWatcher(i), i => GetWatcher(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelShowValtaLor, i => SetWatcher(i), i => RevertWatcher(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelIncreaseVolume, i => CheckToken(i), i => CollectToken(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelDecreaseVolume, i => FindToken(i), i => EnableToken(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelShowPauseScreen, i => WriteToken(i), i => PatchToken(i)),
                    new OptionsKeyboardMappingItem (Strings.LabelScreenCapture, i => InterruptToken(i), i => TestToken(i))
                }
            };

        /// <summary>
        /// The four list entries on this page each pass a different static member as their third
        /// argument. Keep each one paired with its label when reordering.
        /// </summary>
        public static OptionsPage GetAttractModePage(BigBoxSettings s) =>
            new(Strings.LabelAttractMode)
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem (Strings.LabelEnableAttractMode, i => DefineToken(i), i => PostToken(i)),
                    new OptionsCheckBoxItem (Strings.LabelSwitchBetweenPlatformsFilters, i => CustomizeToken(i), i => ForgotToken(i)),
                    new OptionsListItem (Strings.LabelWaitTime, i => CreateToken(i), i => OrderToken(i), ResolveImporter),
                    new OptionsListItem (Strings.LabelTimePerMovement, i => StartToken(i), i => FlushToken(i), CalcImporter),
                    new OptionsListItem (Strings.LabelMaximumSpeed, i => ValidateToken(i), i => PublishToken(i), SearchImporter),
                    new OptionsListItem (Strings.LabelMinimumSpeed, i => ReflectToken(i), i => ReadToken(i), MoveImporter),
                    new OptionsCheckBoxItem (Strings.LabelPlayMoveWhileInAttractMode, i => CallToken(i), i => UpdateToken(i))
                }
            };

        public static OptionsPage GetThemesDemoPage(BigBoxSettings s) =>
            new(Strings.LabelThemesDemo)
            {
                MenuItems =
                {
                    new OptionsListItem (Strings.LabelTimeBetweenThemeViewSwitching, i => PrepareConfiguration(i), i => CompareConfiguration(i), CalculateImporter, valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelShowDetailsNotification, i => AwakeConfiguration(i), i => RateConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelFadeDetailsNotification, i => ResetConfiguration(i), i => PrintConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeDefaultTheme, i => ConcatConfiguration(i), i => InvokeConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeCriticalZoneTheme, i => AssetConfiguration(i), i => FillConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeTextListWithDetailsGamesView, i => CloneConfiguration(i), i => ComputeConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeFullscreenCoverflowGamesView, i => ManageConfiguration(i), i => VisitConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeCoverflowWithDetailsGamesView, i => DeleteConfiguration(i), i => StopConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel1GamesView, i => ResolveConfiguration(i), i => CalcConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel2GamesView, i => SearchConfiguration(i), i => MoveConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel3GamesView, i => CalculateConfiguration(i), i => LoginConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeVerticalWheel4GamesView, i => SortConfiguration(i), i => RemoveConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalWheel1GamesView, i => ViewConfiguration(i), i => SelectConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalWheel2GamesView, i => RunConfiguration(i), i => RestartConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalWheel3GamesView, i => SetupConfiguration(i), i => DisableConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeHorizontalBoxesWithDetailsGamesView, i => ExcludeConfiguration(i), i => QueryConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall1GamesView, i => ListConfiguration(i), i => AddConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall2GamesView, i => CancelConfiguration(i), i => ConnectConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall3GamesView, i => RegisterConfiguration(i), i => IncludeConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeWall4GamesView, i => VerifyConfiguration(i), i => NewConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludeTextListWithDetailsPlatformsView, i => LogoutConfiguration(i), i => GetConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel1, i => SetConfiguration(i), i => RevertConfiguration(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel2, i => CheckAttr(i), i => CollectAttr(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel3, i => FindAttr(i), i => EnableAttr(i), valueProperty: true),
                    new OptionsCheckBoxItem (Strings.LabelExcludePlatformWheel4, i => WriteAttr(i), i => PatchAttr(i), valueProperty: true),
                }
            };

        /// <summary>
        /// The page title is the raw theme name. The button label inserts that name into the
        /// localized format using the current UI culture. The button's action receives both the
        /// item and a view model.
        /// </summary>
        public static OptionsPage GetThemeSpecificPage(string theme) =>
            new (theme)
            {
                MenuItems =
                {
                    new OptionsButtonItem(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LabelResetThemeSpecificSettings,
                            theme), (i, vm) => InterruptAttr(i, vm))
                }
            };

        /// <summary>
        /// With no per-theme settings, this builds the full global page. When specific is given,
        /// only the entries shared by both cases are added.
        /// </summary>
        public static OptionsPage GetGeneralPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            OptionsPage page = new OptionsPage(Strings.LabelGeneral);
            BigBoxSettings settings = specific ?? global;
            // These entries exist only on the global page. A per-theme General page leaves them
            // out, so they can never be set per theme.
            if (specific == null)
            {
                // This list entry takes the item delegates, a named static member, and a
                // parameterless delegate, in that order.
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelPrimaryScreen,
                    i => TestAttr(i),
                    i => DefineAttr(i),
                    LoginImporter,
                    () => PostAttr()));
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelMarqueeScreen,
                    i => CustomizeAttr(i),
                    i => ForgotAttr(i),
                    SortImporter,
                    () => CreateAttr()));
                // The label is picked once, when the page is built, from whether Explorer is the
                // current shell. Toggling the shell does not relabel an open page; it changes only
                // when the page is rebuilt.
                page.MenuItems.Add(new OptionsButtonItem(Native.NativeMethods.ExplorerIsShell ? Strings.LabelEnableShell : Strings.LabelDisableShell, App.ToggleWindowsShell, enableCase: true));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelMirrorDisplays, i => OrderAttr(i), i => StartAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowStartupSplashScreen, i => FlushAttr(i), i => ValidateAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideTaskbar, i => PublishAttr(i), i => ReflectAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelRememberLastGameForEachPlatform, i => ReadAttr(i), i => CallAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelRememberLastPlatform, i => UpdateAttr(i), i => PushAttr(i)));
            }
            // These entries appear on both the global and the per-theme page. Each one also takes
            // a parameterless delegate, like the list entries above.
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelSkipGameDetailsScreen, i => InstantiateAttr(i), i => ChangeAttr(i), () => InsertAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowHiddenGames, i => PopAttr(i), i => MapAttr(i), () => CountAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelShowBrokenGames, i => InitAttr(i), i => DestroyAttr(i), () => PrepareAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingVideos, i => CompareAttr(i), i => AwakeAttr(i), () => RateAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingBoxFrontImage, i => ResetAttr(i), i => PrintAttr(i), () => ConcatAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingScreenshotImage, i => InvokeAttr(i), i => AssetAttr(i), () => FillAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingClearLogoImage, i => CloneAttr(i), i => ComputeAttr(i), () => ManageAttr()));
            page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelHideGamesMissingBackgroundImage, i => VisitAttr(i), i => DeleteAttr(i), () => StopAttr()));
            // This is the second global-only block. Entries are appended, so on the global page
            // these follow the shared entries; on a per-theme page the shared entries are the
            // whole list.
            if (specific == null)
            {
                page.MenuItems.Add(new OptionsListItem(Strings.LabelFrameRate, i => ResolveAttr(i), i => CalcAttr(i), RemoveImporter, () => SearchAttr()));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelUseBuiltInPdfReaderForManuals, i => MoveAttr(i), i => CalculateAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelUseBuiltInPdfReaderForAdditionalAppPdfs, i => LoginAttr(i), i => SortAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelAllowSleep, i => RemoveAttr(i), i => ViewAttr(i)));
                page.MenuItems.Add(new OptionsCheckBoxItem(Strings.LabelRequireHoldBackToSystemMenu, i => SelectAttr(i), i => RunAttr(i)));
                return page;
            }
            return page;
        }
        /// <summary>
        /// Plays the select sound unless ConnectionParams is set. The null-conditional calls make
        /// this a silent no-op when there is no main view model or sound object yet, rather than
        /// throwing.
        /// </summary>
        private static void VisitTemplate()
        {
            if (!ConnectionParams)
                App.MainViewModel?.Sound?.PlaySelect();
        }

        private static void DeleteTemplate()
        {
            if (!ConnectionParams)
                App.MainViewModel?.Sound?.PlayStartup();
        }

        private static void StopTemplate()
        {
            if (!ConnectionParams)
                App.MainViewModel?.Sound?.PlayBack();
        }

        /// <summary>
        /// isinit defaults to false and is passed straight to PlayMove. ConnectionParams suppresses
        /// this sound just as it does the other three.
        /// </summary>
        private static void ResolveTemplate(bool isinit = false)
        {
            if (!ConnectionParams)
                App.MainViewModel?.Sound?.PlayMove(isinit);
        }
    }
}
