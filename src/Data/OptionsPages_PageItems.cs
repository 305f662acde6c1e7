/*
 * Builds the item lists for BigBox's options pages: keyboard mappings, gamepad, mouse, start and
 * shutdown, pause screen, marquee screen, metadata cache and image cache clearing, attract mode
 * and keyboard automation. Each Get...Page method returns a new ObservableCollection whose first
 * entry is a header. Most other entries bind to one setting through delegates: Value fields or an
 * ItemInitalizer copy the current setting into the item, an ItemWatcher writes the item's value
 * back, and some items also carry a reset delegate. Most pages read and write the single
 * BigBoxSettings.Instance, so every page built shares that state. The static ImageCache, loaded
 * once when the class is first used, is what the image cache page's task processes.
 */
#nullable enable
using Unbroken.ValtaLor.Windows.BigBox.Events;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.Windows;
using Unbroken.ValtaLor.Plugins.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Unbroken.ValtaLor.Windows.Utils;
using System.Windows.Threading;
using System.Windows;
using static Unbroken.ValtaLor.Windows.BigBox.KeyboardActions;
using System.Diagnostics;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Runs once, before the first use of any static member of OptionsPages. If
        /// LoadFromDatabase throws here, C# rethrows it as a TypeInitializationException on that
        /// use and on every later use of the class in the same process, including pages that never
        /// touch the image cache.
        /// </summary>
        static OptionsPages()
        {
            // ImageCache is a getter-only auto-property, so this constructor is the only place it
            // is assigned. The trailing ! only quiets the nullable-reference warning. It does not
            // check or change the value LoadFromDatabase returns.
            ImageCache = ImageCachePreloader.ImageCachePreloader.LoadFromDatabase()!;
        }
        
        /// <summary>
        /// Public static flag. In this file the image cache page's refresh button only ever sets it
        /// to true, and nothing here sets it back to false. Whatever reads it must do the
        /// resetting.
        /// </summary>
        public static bool RefreshImages;

        /// <summary>
        /// One instance shared by every image cache page built. The cleaning task on that page
        /// calls Process on it, so all runs work against the same object loaded in the static
        /// constructor.
        /// </summary>
        public static ImageCachePreloader.ImageCachePreloader? ImageCache { get; }

        /// <summary>
        /// Created empty when the class is initialized and exposed through a getter only. Callers
        /// can still add, replace or remove entries, because only the property is read-only, not
        /// the dictionary. Keys are strings and values may be null.
        /// </summary>
        public static Dictionary<string, object?> KeyboardActionsMapping { get; } = new();

        /// <summary>
        /// Each OptionsKeyboardMappingItem holds up to four key slots, Value1 to Value4, for one
        /// action. The slots are filled from the matching settings properties when the page is
        /// built. The ItemWatcher copies every slot back, and the ResetItemHandler pushes the
        /// settings values into the item again through SetAllValues. The page ends with the four
        /// model-rotation actions.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetKeyboardPage()
        {
            // settings is the shared BigBoxSettings instance, not a copy. Every ItemWatcher below
            // assigns into it directly, and every ResetItemHandler reads back from it. A reset
            // therefore restores whatever the instance holds at that moment, not factory defaults.
            var settings = BigBoxSettings.Instance;

            
            // A new collection and new item objects are made on every call. Two pages built from
            // separate calls share no item state, only the settings object their delegates
            // capture.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // ResourceHelper.Get turns the key into display text when the page is built,
                    // not when it is shown. Text on a page built earlier keeps the value it was
                    // given then.
                    Text = ResourceHelper.Get("OptionsHeaderKeyboard")
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingStartAttractMode"),
                    ItemWatcher = item =>
                    {
                        // The watcher writes all four slots, not just the one that changed, so
                        // settings always mirror the item as a whole. For example, if only Value2
                        // is edited, KeyboardStartAttractMode2 takes the new value and the other
                        // three are written back unchanged.
                        settings.KeyboardStartAttractMode = item.Value1;
                        settings.KeyboardStartAttractMode2 = item.Value2;
                        settings.KeyboardStartAttractMode3 = item.Value3;
                        settings.KeyboardStartAttractMode4 = item.Value4;
                    },
                    Value1 = settings.KeyboardStartAttractMode,
                    Value2 = settings.KeyboardStartAttractMode2,
                    Value3 = settings.KeyboardStartAttractMode3,
                    Value4 = settings.KeyboardStartAttractMode4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardStartAttractMode, settings.KeyboardStartAttractMode2, settings.KeyboardStartAttractMode3, settings.KeyboardStartAttractMode4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingWheelSpin"),
                    ItemWatcher = item =>
                    {
                        // Same four-slot write-back as the item above. The property names follow
                        // Name, Name2, Name3, Name4, so slot 1 maps to the property with no
                        // suffix. Copying a neighbouring item means renaming all four assignments,
                        // all four Value initializers and all four SetAllValues arguments
                        // together.
                        settings.KeyboardWheelSpin = item.Value1;
                        settings.KeyboardWheelSpin2 = item.Value2;
                        settings.KeyboardWheelSpin3 = item.Value3;
                        settings.KeyboardWheelSpin4 = item.Value4;
                    },
                    Value1 = settings.KeyboardWheelSpin,
                    Value2 = settings.KeyboardWheelSpin2,
                    Value3 = settings.KeyboardWheelSpin3,
                    Value4 = settings.KeyboardWheelSpin4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardWheelSpin, settings.KeyboardWheelSpin2, settings.KeyboardWheelSpin3, settings.KeyboardWheelSpin4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowDiscoveryCenter"),
                    ItemWatcher = item =>
                    {
                        // The four assignments are independent and their order does not matter.
                        // Each one is a plain property set on the shared settings instance.
                        settings.KeyboardShowDiscoveryCenter = item.Value1;
                        settings.KeyboardShowDiscoveryCenter2 = item.Value2;
                        settings.KeyboardShowDiscoveryCenter3 = item.Value3;
                        settings.KeyboardShowDiscoveryCenter4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowDiscoveryCenter,
                    Value2 = settings.KeyboardShowDiscoveryCenter2,
                    Value3 = settings.KeyboardShowDiscoveryCenter3,
                    Value4 = settings.KeyboardShowDiscoveryCenter4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowDiscoveryCenter, settings.KeyboardShowDiscoveryCenter2, settings.KeyboardShowDiscoveryCenter3, settings.KeyboardShowDiscoveryCenter4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowAllGames"),
                    ItemWatcher = item =>
                    {
                        // Slot n of the item always maps to the property with suffix n (slot 1 to
                        // the unsuffixed one). Swapping two of these lines would silently store
                        // keys under the wrong slot.
                        settings.KeyboardShowAllGames = item.Value1;
                        settings.KeyboardShowAllGames2 = item.Value2;
                        settings.KeyboardShowAllGames3 = item.Value3;
                        settings.KeyboardShowAllGames4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowAllGames,
                    Value2 = settings.KeyboardShowAllGames2,
                    Value3 = settings.KeyboardShowAllGames3,
                    Value4 = settings.KeyboardShowAllGames4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowAllGames, settings.KeyboardShowAllGames2, settings.KeyboardShowAllGames3, settings.KeyboardShowAllGames4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlatforms"),
                    ItemWatcher = item =>
                    {
                        // Write-back for the platforms action. It has the same shape as the filter
                        // actions around it.
                        settings.KeyboardShowPlatforms = item.Value1;
                        settings.KeyboardShowPlatforms2 = item.Value2;
                        settings.KeyboardShowPlatforms3 = item.Value3;
                        settings.KeyboardShowPlatforms4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowPlatforms,
                    Value2 = settings.KeyboardShowPlatforms2,
                    Value3 = settings.KeyboardShowPlatforms3,
                    Value4 = settings.KeyboardShowPlatforms4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowPlatforms, settings.KeyboardShowPlatforms2, settings.KeyboardShowPlatforms3, settings.KeyboardShowPlatforms4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlatformCategories"),
                    ItemWatcher = item =>
                    {
                        // The category item's four values go only to the
                        // KeyboardShowPlatformCategories properties. They are separate from the
                        // plain platforms item above, even though the labels are close.
                        settings.KeyboardShowPlatformCategories = item.Value1;
                        settings.KeyboardShowPlatformCategories2 = item.Value2;
                        settings.KeyboardShowPlatformCategories3 = item.Value3;
                        settings.KeyboardShowPlatformCategories4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowPlatformCategories,
                    Value2 = settings.KeyboardShowPlatformCategories2,
                    Value3 = settings.KeyboardShowPlatformCategories3,
                    Value4 = settings.KeyboardShowPlatformCategories4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowPlatformCategories, settings.KeyboardShowPlatformCategories2, settings.KeyboardShowPlatformCategories3, settings.KeyboardShowPlatformCategories4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlaylists"),
                    ItemWatcher = item =>
                    {
                        // Same pattern for playlists. Both the reset handler and the initial Value
                        // fields read the same four properties that this watcher writes.
                        settings.KeyboardShowPlaylists = item.Value1;
                        settings.KeyboardShowPlaylists2 = item.Value2;
                        settings.KeyboardShowPlaylists3 = item.Value3;
                        settings.KeyboardShowPlaylists4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowPlaylists,
                    Value2 = settings.KeyboardShowPlaylists2,
                    Value3 = settings.KeyboardShowPlaylists3,
                    Value4 = settings.KeyboardShowPlaylists4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowPlaylists, settings.KeyboardShowPlaylists2, settings.KeyboardShowPlaylists3, settings.KeyboardShowPlaylists4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowGenres"),
                    ItemWatcher = item =>
                    {
                        // Genre mapping write-back, one property per slot.
                        settings.KeyboardShowGenres = item.Value1;
                        settings.KeyboardShowGenres2 = item.Value2;
                        settings.KeyboardShowGenres3 = item.Value3;
                        settings.KeyboardShowGenres4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowGenres,
                    Value2 = settings.KeyboardShowGenres2,
                    Value3 = settings.KeyboardShowGenres3,
                    Value4 = settings.KeyboardShowGenres4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowGenres, settings.KeyboardShowGenres2, settings.KeyboardShowGenres3, settings.KeyboardShowGenres4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowDevelopers"),
                    ItemWatcher = item =>
                    {
                        // Developer mapping write-back, one property per slot.
                        settings.KeyboardShowDevelopers = item.Value1;
                        settings.KeyboardShowDevelopers2 = item.Value2;
                        settings.KeyboardShowDevelopers3 = item.Value3;
                        settings.KeyboardShowDevelopers4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowDevelopers,
                    Value2 = settings.KeyboardShowDevelopers2,
                    Value3 = settings.KeyboardShowDevelopers3,
                    Value4 = settings.KeyboardShowDevelopers4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowDevelopers, settings.KeyboardShowDevelopers2, settings.KeyboardShowDevelopers3, settings.KeyboardShowDevelopers4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPublishers"),
                    ItemWatcher = item =>
                    {
                        // Publisher mapping write-back. It has the same shape as the developer and
                        // genre items.
                        settings.KeyboardShowPublishers = item.Value1;
                        settings.KeyboardShowPublishers2 = item.Value2;
                        settings.KeyboardShowPublishers3 = item.Value3;
                        settings.KeyboardShowPublishers4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowPublishers,
                    Value2 = settings.KeyboardShowPublishers2,
                    Value3 = settings.KeyboardShowPublishers3,
                    Value4 = settings.KeyboardShowPublishers4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowPublishers, settings.KeyboardShowPublishers2, settings.KeyboardShowPublishers3, settings.KeyboardShowPublishers4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowRatings"),
                    ItemWatcher = item =>
                    {
                        // Ratings mapping write-back, one property per slot.
                        settings.KeyboardShowRatings = item.Value1;
                        settings.KeyboardShowRatings2 = item.Value2;
                        settings.KeyboardShowRatings3 = item.Value3;
                        settings.KeyboardShowRatings4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowRatings,
                    Value2 = settings.KeyboardShowRatings2,
                    Value3 = settings.KeyboardShowRatings3,
                    Value4 = settings.KeyboardShowRatings4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowRatings, settings.KeyboardShowRatings2, settings.KeyboardShowRatings3, settings.KeyboardShowRatings4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlayModes"),
                    ItemWatcher = item =>
                    {
                        // Play-mode mapping write-back, one property per slot.
                        settings.KeyboardShowPlayModes = item.Value1;
                        settings.KeyboardShowPlayModes2 = item.Value2;
                        settings.KeyboardShowPlayModes3 = item.Value3;
                        settings.KeyboardShowPlayModes4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowPlayModes,
                    Value2 = settings.KeyboardShowPlayModes2,
                    Value3 = settings.KeyboardShowPlayModes3,
                    Value4 = settings.KeyboardShowPlayModes4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowPlayModes, settings.KeyboardShowPlayModes2, settings.KeyboardShowPlayModes3, settings.KeyboardShowPlayModes4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowRegions"),
                    ItemWatcher = item =>
                    {
                        // Region mapping write-back, one property per slot.
                        settings.KeyboardShowRegions = item.Value1;
                        settings.KeyboardShowRegions2 = item.Value2;
                        settings.KeyboardShowRegions3 = item.Value3;
                        settings.KeyboardShowRegions4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowRegions,
                    Value2 = settings.KeyboardShowRegions2,
                    Value3 = settings.KeyboardShowRegions3,
                    Value4 = settings.KeyboardShowRegions4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowRegions, settings.KeyboardShowRegions2, settings.KeyboardShowRegions3, settings.KeyboardShowRegions4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowSeries"),
                    ItemWatcher = item =>
                    {
                        // Series mapping write-back, one property per slot.
                        settings.KeyboardShowSeries = item.Value1;
                        settings.KeyboardShowSeries2 = item.Value2;
                        settings.KeyboardShowSeries3 = item.Value3;
                        settings.KeyboardShowSeries4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowSeries,
                    Value2 = settings.KeyboardShowSeries2,
                    Value3 = settings.KeyboardShowSeries3,
                    Value4 = settings.KeyboardShowSeries4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowSeries, settings.KeyboardShowSeries2, settings.KeyboardShowSeries3, settings.KeyboardShowSeries4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowStatuses"),
                    ItemWatcher = item =>
                    {
                        // Status mapping write-back, one property per slot.
                        settings.KeyboardShowStatuses = item.Value1;
                        settings.KeyboardShowStatuses2 = item.Value2;
                        settings.KeyboardShowStatuses3 = item.Value3;
                        settings.KeyboardShowStatuses4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowStatuses,
                    Value2 = settings.KeyboardShowStatuses2,
                    Value3 = settings.KeyboardShowStatuses3,
                    Value4 = settings.KeyboardShowStatuses4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowStatuses, settings.KeyboardShowStatuses2, settings.KeyboardShowStatuses3, settings.KeyboardShowStatuses4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowSources"),
                    ItemWatcher = item =>
                    {
                        // Source mapping write-back. It is the last of the show-filter actions
                        // before the PDF reader keys.
                        settings.KeyboardShowSources = item.Value1;
                        settings.KeyboardShowSources2 = item.Value2;
                        settings.KeyboardShowSources3 = item.Value3;
                        settings.KeyboardShowSources4 = item.Value4;
                    },
                    Value1 = settings.KeyboardShowSources,
                    Value2 = settings.KeyboardShowSources2,
                    Value3 = settings.KeyboardShowSources3,
                    Value4 = settings.KeyboardShowSources4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardShowSources, settings.KeyboardShowSources2, settings.KeyboardShowSources3, settings.KeyboardShowSources4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingPdfReaderZoomIn"),
                    ItemWatcher = item =>
                    {
                        // The PDF reader zoom keys use the same four-slot layout as the navigation
                        // actions. The zoom-out item after this one mirrors it exactly.
                        settings.KeyboardPdfReaderZoomIn = item.Value1;
                        settings.KeyboardPdfReaderZoomIn2 = item.Value2;
                        settings.KeyboardPdfReaderZoomIn3 = item.Value3;
                        settings.KeyboardPdfReaderZoomIn4 = item.Value4;
                    },
                    Value1 = settings.KeyboardPdfReaderZoomIn,
                    Value2 = settings.KeyboardPdfReaderZoomIn2,
                    Value3 = settings.KeyboardPdfReaderZoomIn3,
                    Value4 = settings.KeyboardPdfReaderZoomIn4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardPdfReaderZoomIn, settings.KeyboardPdfReaderZoomIn2, settings.KeyboardPdfReaderZoomIn3, settings.KeyboardPdfReaderZoomIn4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingPdfReaderZoomOut"),
                    ItemWatcher = item =>
                    {
                        // Zoom-out write-back, one property per slot.
                        settings.KeyboardPdfReaderZoomOut = item.Value1;
                        settings.KeyboardPdfReaderZoomOut2 = item.Value2;
                        settings.KeyboardPdfReaderZoomOut3 = item.Value3;
                        settings.KeyboardPdfReaderZoomOut4 = item.Value4;
                    },
                    Value1 = settings.KeyboardPdfReaderZoomOut,
                    Value2 = settings.KeyboardPdfReaderZoomOut2,
                    Value3 = settings.KeyboardPdfReaderZoomOut3,
                    Value4 = settings.KeyboardPdfReaderZoomOut4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardPdfReaderZoomOut, settings.KeyboardPdfReaderZoomOut2, settings.KeyboardPdfReaderZoomOut3, settings.KeyboardPdfReaderZoomOut4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingLockUnlock"),
                    ItemWatcher = item =>
                    {
                        // Lock/unlock write-back. The item that follows, game pause, binds only
                        // Value1, so its watcher writes one property, and its reset passes a
                        // single value to SetAllValues.
                        settings.KeyboardLockUnlock = item.Value1;
                        settings.KeyboardLockUnlock2 = item.Value2;
                        settings.KeyboardLockUnlock3 = item.Value3;
                        settings.KeyboardLockUnlock4 = item.Value4;
                    },
                    Value1 = settings.KeyboardLockUnlock,
                    Value2 = settings.KeyboardLockUnlock2,
                    Value3 = settings.KeyboardLockUnlock3,
                    Value4 = settings.KeyboardLockUnlock4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardLockUnlock, settings.KeyboardLockUnlock2, settings.KeyboardLockUnlock3, settings.KeyboardLockUnlock4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingGamePause"),
                    ItemWatcher = item => settings.KeyboardGamePause = item.Value1,
                    Value1 = settings.KeyboardGamePause,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardGamePause)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingViewSystemMenu"),
                    ItemWatcher = item =>
                    {
                        // From here the settings use an explicit 1 suffix for the first slot
                        // (KeyboardViewSystemMenu1) instead of the unsuffixed name used by the
                        // earlier actions. Slot n still maps to suffix n.
                        settings.KeyboardViewSystemMenu1 = item.Value1;
                        settings.KeyboardViewSystemMenu2 = item.Value2;
                        settings.KeyboardViewSystemMenu3 = item.Value3;
                        settings.KeyboardViewSystemMenu4 = item.Value4;
                    },
                    Value1 = settings.KeyboardViewSystemMenu1,
                    Value2 = settings.KeyboardViewSystemMenu2,
                    Value3 = settings.KeyboardViewSystemMenu3,
                    Value4 = settings.KeyboardViewSystemMenu4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardViewSystemMenu1, settings.KeyboardViewSystemMenu2, settings.KeyboardViewSystemMenu3, settings.KeyboardViewSystemMenu4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingOpenIndex"),
                    ItemWatcher = item =>
                    {
                        // Index-opening write-back, with explicit 1 to 4 suffixes.
                        settings.KeyboardOpenIndex1 = item.Value1;
                        settings.KeyboardOpenIndex2 = item.Value2;
                        settings.KeyboardOpenIndex3 = item.Value3;
                        settings.KeyboardOpenIndex4 = item.Value4;
                    },
                    Value1 = settings.KeyboardOpenIndex1,
                    Value2 = settings.KeyboardOpenIndex2,
                    Value3 = settings.KeyboardOpenIndex3,
                    Value4 = settings.KeyboardOpenIndex4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardOpenIndex1, settings.KeyboardOpenIndex2, settings.KeyboardOpenIndex3, settings.KeyboardOpenIndex4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelUp"),
                    ItemWatcher = item =>
                    {
                        // The four rotate-model items each map their slots to properties suffixed
                        // 1 to 4, in the order up, down, left, right.
                        settings.KeyboardRotateModelUp1 = item.Value1;
                        settings.KeyboardRotateModelUp2 = item.Value2;
                        settings.KeyboardRotateModelUp3 = item.Value3;
                        settings.KeyboardRotateModelUp4 = item.Value4;
                    },
                    Value1 = settings.KeyboardRotateModelUp1,
                    Value2 = settings.KeyboardRotateModelUp2,
                    Value3 = settings.KeyboardRotateModelUp3,
                    Value4 = settings.KeyboardRotateModelUp4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardRotateModelUp1, settings.KeyboardRotateModelUp2, settings.KeyboardRotateModelUp3, settings.KeyboardRotateModelUp4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelDown"),
                    ItemWatcher = item =>
                    {
                        // Rotate-down write-back, one property per slot.
                        settings.KeyboardRotateModelDown1 = item.Value1;
                        settings.KeyboardRotateModelDown2 = item.Value2;
                        settings.KeyboardRotateModelDown3 = item.Value3;
                        settings.KeyboardRotateModelDown4 = item.Value4;
                    },
                    Value1 = settings.KeyboardRotateModelDown1,
                    Value2 = settings.KeyboardRotateModelDown2,
                    Value3 = settings.KeyboardRotateModelDown3,
                    Value4 = settings.KeyboardRotateModelDown4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardRotateModelDown1, settings.KeyboardRotateModelDown2, settings.KeyboardRotateModelDown3, settings.KeyboardRotateModelDown4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelLeft"),
                    ItemWatcher = item =>
                    {
                        // Rotate-left write-back, one property per slot.
                        settings.KeyboardRotateModelLeft1 = item.Value1;
                        settings.KeyboardRotateModelLeft2 = item.Value2;
                        settings.KeyboardRotateModelLeft3 = item.Value3;
                        settings.KeyboardRotateModelLeft4 = item.Value4;
                    },
                    Value1 = settings.KeyboardRotateModelLeft1,
                    Value2 = settings.KeyboardRotateModelLeft2,
                    Value3 = settings.KeyboardRotateModelLeft3,
                    Value4 = settings.KeyboardRotateModelLeft4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardRotateModelLeft1, settings.KeyboardRotateModelLeft2, settings.KeyboardRotateModelLeft3, settings.KeyboardRotateModelLeft4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelRight"),
                    ItemWatcher = item =>
                    {
                        // Rotate-right write-back. It is the last item, so no comma follows its
                        // initializer in the collection.
                        settings.KeyboardRotateModelRight1 = item.Value1;
                        settings.KeyboardRotateModelRight2 = item.Value2;
                        settings.KeyboardRotateModelRight3 = item.Value3;
                        settings.KeyboardRotateModelRight4 = item.Value4;
                    },
                    Value1 = settings.KeyboardRotateModelRight1,
                    Value2 = settings.KeyboardRotateModelRight2,
                    Value3 = settings.KeyboardRotateModelRight3,
                    Value4 = settings.KeyboardRotateModelRight4,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardRotateModelRight1, settings.KeyboardRotateModelRight2, settings.KeyboardRotateModelRight3, settings.KeyboardRotateModelRight4)
                }
            };
        }

        /// <summary>
        /// Gamepad page. Every item except the header rebuilds the controller after writing its
        /// setting, so a change takes effect right away instead of waiting for the next controller
        /// setup.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetGamepadPage()
        {
            // Like the keyboard page, this captures the shared instance. The ItemInitalizer
            // delegates read it whenever they are invoked, not only when the page is built.
            var settings = BigBoxSettings.Instance;
            // None of these items sets ItemResetInitalizer, unlike the start and pause pages.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the gamepad section.
                    Text = ResourceHelper.Get("OptionsHeaderGamepad")
                },
                new OptionsCheckBoxItem
                {
                    
                    Text = ResourceHelper.Get("OptionsEnableGamepad"),
                    ItemWatcher = item =>
                    {
                        // The setting is assigned before InitializeController is called, so the
                        // new value is already stored when the controller is set up again.
                        settings.EnableGamepad = item.Value;

                        // When App.MainViewModel is null, only the setting changes and no
                        // controller is rebuilt. The same guard appears in each gamepad watcher
                        // below.
                        if (App.MainViewModel != null)
                            App.MainViewModel.InitializeController();
                    },
                    ItemInitalizer = item => item.Value = settings.EnableGamepad
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsChooseGamepad"),
                    AdditionalInformation = ResourceHelper.Get("OptionsNameOfGamepad"),
                    SetItemsFunction = () =>
                    {
                        // The list is built anew on each call to SetItemsFunction, so device
                        // states reflect the moment of the call.
                        List<SetItem>? ret = new();
                        // Probes user indexes 0 through 21. The loop ends when i reaches 22, so
                        // the list always has 22 entries, connected or not.
                        for (int i = 0; i != 22; i++)
                        {
                            // Each integer is cast to SharpDX.XInput.UserIndex before the
                            // capabilities lookup, so the index is passed as that enum type.
                            var capability = SharpDX.XInput.Controller.GetDeviceCapabilities((SharpDX.XInput.UserIndex)i);
                           

                            // A null result gives the localized not-connected text in parentheses.
                            // Otherwise the text is the capability Type, then its SubType in
                            // parentheses.
                            var text = capability == null ? "(" + ResourceHelper.Get("OptionsNotConnected") + ")" : capability.Type + " (" + capability.SubType + ")";

                            // Value never depends on the device, only on the index. For i = 3 the
                            // entry's Value is "XInput ID 3" whether or not anything answered at
                            // that index.
                            ret.Add(new SetItem()
                            {
                                TitleText = text,
                                Value = "XInput ID " + i.ToString()
                            });
                        }
                        // Returns the 22 entries in index order, 0 first.
                        return ret;
                    }
                   ,
                    ItemWatcher = item =>
                    {
                        // Stores the chosen entry's Value, such as "XInput ID 3", as the id that
                        // is saved.
                        settings.GamepadId = item.Value;
                        // Stores item.Text alongside the id. Both are written before the
                        // controller is rebuilt.
                        settings.GamepadName = item.Text;

                        // Same guard as the enable checkbox: without a main view model only the
                        // two settings change.
                        if (App.MainViewModel != null)
                            App.MainViewModel.InitializeController();
                    },
                    ItemInitalizer = item => item.Value = settings.GamepadId
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsUseFirstConnectedGamepad"),
                    ItemWatcher = item =>
                    {
                        // Writes the flag, then rebuilds the controller when a main view model
                        // exists.
                        settings.UseAllControllers = item.Value;

                        // Guarded rebuild, as in the watchers above.
                        if (App.MainViewModel != null)
                            App.MainViewModel.InitializeController();
                    },
                    ItemInitalizer = item => item.Value = settings.UseAllControllers
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsGamepadCompatibility"),
                    AdditionalInformation = ResourceHelper.Get("OptionsExplainGamepadCompatibility"),
                    ItemWatcher = item =>
                    {
                        // The compatibility flag follows the same order: store the value first,
                        // then rebuild the controller when possible.
                        settings.ProblematicControllerCompatibility = item.Value;

                        // Guarded rebuild, as in the watchers above.
                        if (App.MainViewModel != null)
                            App.MainViewModel.InitializeController();
                    },
                    ItemInitalizer = item => item.Value = settings.ProblematicControllerCompatibility
                }

            };
        }

        /// <summary>
        /// Mouse page. Its three checkboxes write straight to settings, with no controller rebuild
        /// and no reset delegate.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetMousePage()
        {
            // Shared settings instance captured by all three watchers.
            var settings = BigBoxSettings.Instance;
            // The collection holds the header and three checkboxes, in the order shown.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the mouse section.
                    Text = ResourceHelper.Get("OptionsHeaderMouse")
                },
                new OptionsCheckBoxItem
                {
                    
                    Text = ResourceHelper.Get("OptionsEnableMouse"),
                    ItemWatcher = item => settings.EnableMouse = item.Value,
                    ItemInitalizer = item => item.Value = settings.EnableMouse
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("HideMouseCursor"),
                    ItemWatcher = item => settings.HideMouseCursor = item.Value,
                    ItemInitalizer = item => item.Value = settings.HideMouseCursor
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("DisableSystemMouseCursor"),
                    ItemWatcher = item => settings.DisableSystemMouseCursor = item.Value,
                    ItemInitalizer = item => item.Value = settings.DisableSystemMouseCursor
                }
            };
        }

        /// <summary>
        /// Unlike the keyboard page, resets here come from a fresh default object, so they restore
        /// constructor defaults rather than current values.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetStartAndShutdownPage()
        {
            // Live settings that the watchers and initializers read and write.
            var settings = BigBoxSettings.Instance;
            // A separate instance built with the parameterless constructor. Its values feed only
            // the ItemResetInitalizer delegates and are never written. Each call to this method
            // makes a new one.
            var defaults = new BigBoxSettings();
            // The two numeric list items keep settings as ints and items as strings. ToString
            // turns 15 into "15" for the item, and int.Parse turns a chosen "15" back into 15 in
            // the watcher.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the start and shutdown section.
                    Text = ResourceHelper.Get("OptionsHeaderStartAndShutdown")
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsShowLoadingGameMessage"),
                    ItemWatcher = item => settings.ShowLoadingGameMessage = item.Value,
                    ItemInitalizer = item => item.Value = settings.ShowLoadingGameMessage,
                    ItemResetInitalizer = () => defaults.ShowLoadingGameMessage
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsUseStartupScreen"),
                    ItemWatcher = item => settings.UseStartupScreen = item.Value,
                    ItemInitalizer = item => item.Value = settings.UseStartupScreen,
                    ItemResetInitalizer = () => defaults.UseStartupScreen
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsUseStartupTheme"),
                    SetItemsFunction = () => GetThemes(ThemeType.StartupScreen),
                    ItemWatcher = item => settings.StartupTheme = item.Value,
                    ItemInitalizer = item => item.Value = settings.StartupTheme,
                    ItemResetInitalizer = () => defaults.StartupTheme
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsMinimumStartupScreenDisplayTime"),
                    SetItemsFunction = () => GetSeconds(1, 60),
                    ItemWatcher = item => settings.MinimumStartupScreenDisplayTime = int.Parse(item.Value),
                    ItemInitalizer = item => item.Value = settings.MinimumStartupScreenDisplayTime.ToString(),
                    ItemResetInitalizer = () => defaults.MinimumStartupScreenDisplayTime.ToString()
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsMinimumShutdownScreenDisplaytime"),
                    SetItemsFunction = () => GetSeconds(1, 60),
                    ItemWatcher = item => settings.MinimumShutdownScreenDisplayTime = int.Parse(item.Value),
                    ItemInitalizer = item => item.Value = settings.MinimumShutdownScreenDisplayTime.ToString(),
                    ItemResetInitalizer = () => defaults.MinimumShutdownScreenDisplayTime.ToString()
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsHideMouseCursorOnStartupScreens"),
                    ItemWatcher = item => settings.HideMouseCursorOnStartupScreens = item.Value,
                    ItemInitalizer = item => item.Value = settings.HideMouseCursorOnStartupScreens,
                    ItemResetInitalizer = () => defaults.HideMouseCursorOnStartupScreens
                }
            };
        }

        /// <summary>
        /// Pause page. It resets from a default-constructed instance, as the start and shutdown
        /// page does.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetPauseScreenPage()
        {
            // Live settings, written by each watcher.
            var settings = BigBoxSettings.Instance;
            // Source for reset values only. Changes on the page never touch it.
            var defaults = new BigBoxSettings();

            // Four items follow the header. Each has a watcher, an initializer and a reset
            // delegate.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the pause screen section.
                    Text = ResourceHelper.Get("OptionsHeaderPauseScreen")
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsUsePauseScreen"),
                    ItemWatcher = item => settings.UsePauseScreen = item.Value,
                    ItemInitalizer = item => item.Value = settings.UsePauseScreen,
                    ItemResetInitalizer = () => defaults.UsePauseScreen
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsPauseTheme"),
                    SetItemsFunction = () => GetThemes(ThemeType.PauseScreen),
                    ItemWatcher = item => settings.PauseTheme = item.Value,
                    ItemInitalizer = item => item.Value = settings.PauseTheme,
                    ItemResetInitalizer = () => defaults.PauseTheme
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsPauseScreenFading"),
                    ItemWatcher = item => settings.PauseScreenFading = item.Value,
                    ItemInitalizer = item => item.Value = settings.PauseScreenFading,
                    ItemResetInitalizer = () => defaults.PauseScreenFading
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsPauseScreenMuting"),
                    ItemWatcher = item => settings.PauseScreenMuting = item.Value,
                    ItemInitalizer = item => item.Value = settings.PauseScreenMuting,
                    ItemResetInitalizer = () => defaults.PauseScreenMuting
                }
            };
        }

        /// <summary>
        /// Marquee page. Two checkboxes and one enum list, none with a reset delegate.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetMarqueeScreenPage()
        {
            // Shared settings instance.
            var settings = BigBoxSettings.Instance;
            // The mode list carries enum names as strings. The initializer writes the enum's
            // ToString, and the watcher parses the string back.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the marquee screen section.
                    Text = ResourceHelper.Get("OptionsHeaderMarqueeScreen")
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsMarqueeIgnoreThemeViews"),
                    AdditionalInformation = ResourceHelper.Get("OptionsMarqueeIgnoreThemeViewsExplain"),
                    ItemWatcher = item => settings.MarqueeIgnoreThemeViews = item.Value,
                    ItemInitalizer = item => item.Value = settings.MarqueeIgnoreThemeViews
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsMarqueeStretchImages"),
                    AdditionalInformation = ResourceHelper.Get("OptionsMarqueeStretchImagesExplain"),
                    ItemWatcher = item => settings.MarqueeStretchImages = item.Value,
                    ItemInitalizer = item => item.Value = settings.MarqueeStretchImages
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsMarqueeScreenMode"),
                    AdditionalInformation = ResourceHelper.Get("OptionsMarqueeScreenModeExplain"),
                    SetItemsFunction = () => GetItems<MarqueeScreenCompatibilityMode>(),
                    ItemWatcher = item =>
                    {
                        // If the string is not a name or value of MarqueeScreenCompatibilityMode,
                        // TryParse returns false and the setting keeps its previous mode, so an
                        // unrecognised value changes nothing.
                        if (Enum.TryParse<MarqueeScreenCompatibilityMode>(item.Value!, out var screenMode))
                            settings.MarqueeScreenCompatibilityMode = screenMode;
                    },
                    ItemInitalizer = item => item.Value = settings.MarqueeScreenCompatibilityMode.ToString()
                }
            };
        }

        /// <summary>
        /// Metadata cache page. It uses no settings instance: the checkbox writes to the static
        /// MetadataCacheSettings.InstallOnly, and the task runs ClearCache.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetClearMetadataCachePage()
        {
            // The note item sits between the header and the checkbox, so it is the second entry.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the metadata cache section.
                    Text = ResourceHelper.Get("OptionsHeaderClearMedatdataCache")
                },
                new OptionsNoteItem(),
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsAlsoDeleteMedatdataInCache"),
                    AdditionalInformation = ResourceHelper.Get("OptionsMedatdataCacheExplain"),
                    ItemWatcher = item => MetadataCacheSettings.InstallOnly = item.Value,
                    ItemInitalizer = item => item.Value = MetadataCacheSettings.InstallOnly
                },
                new OptionsTaskItem()
                {
                    Text = ResourceHelper.Get("OptionsBeginCacheCleaning"),
                    DoTask = ClearCache
                }
            };
        }

        /// <summary>
        /// Image cache page. The checkbox and the task share the local clearAllImages through their
        /// closures, so the option lives only as long as this page's items and starts as false on
        /// every new page.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetClearImageCachePage()
        {
            // Captured by reference, not copied. A change made through the checkbox watcher is
            // seen by the task delegate below.
            var clearAllImages = false;

            // Order on screen: header, note, checkbox, cleaning task, refresh action.
            return new ObservableCollection<OptionsPageItem>
            {

                new OptionsHeaderItem
                {
                    // Header for the image cache section.
                    Text = ResourceHelper.Get("OptionsHeaderClearImageCache")
                },
                new OptionsNoteItem(),
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsClearAllCachedImages"),
                    AdditionalInformation = ResourceHelper.Get("OptionsClearAllCachedImagesExplain"),
                    ItemWatcher = item => clearAllImages = item.Value,
                    ItemInitalizer = item => item.Value = clearAllImages
                },
                new OptionsTaskItem()
                {
                    Text = ResourceHelper.Get("OptionsBeginCleaningImageCache"),
                    DoTask = (updateProgress, getShouldCancel) =>
                    {
                        // DoTask returns as soon as the work is queued. The progress and cancel
                        // delegates it was given are used later, from inside the queued delegate.
                        Threading.Queue(delegate
                        {
                            // clearAllImages is read when the queued delegate runs, not when the
                            // task button is pressed, so it uses whatever value the checkbox last
                            // wrote.
                            ImageCache.Process(clearAllImages, delegate(int position, int total, string _)
                            {
                                // Forwards only position and total. The third callback argument, a
                                // string, is dropped.
                                updateProgress.Invoke(position, total);
                            }, getShouldCancel);
                            // Runs after Process returns, because it follows the call in the same
                            // delegate. It is dispatched with DispatcherPriority.Input, so
                            // CountConfiguration runs through the dispatcher queue at that
                            // priority.
                            Threading.Invoke(MenuViewModel.CountConfiguration, DispatcherPriority.Input);
                        });
                    }
                },
                new OptionsActionItem()
                {
                    Text = ResourceHelper.Get("OptionsRefreshImages"),
                    AdditionalInformation = ResourceHelper.Get("OptionsRefreshImagesExplain"),
                    ActionButton1Text = ResourceHelper.Get("OptionsRefreshImages"),
                    Action1 = () => RefreshImages = true
                }
            };
        }

        /// <summary>
        /// Attract mode page. Four list items pick whole seconds from GetSeconds ranges, and their
        /// watchers parse the chosen string back to an int.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetAttractModePage()
        {
            // Shared settings instance. No defaults object is made here, so these items have no
            // reset delegates.
            var settings = BigBoxSettings.Instance;
            
            // The four list items ask GetSeconds for 60–3600 (delay), 10–600 (time per movement),
            // 1–10 (maximum speed) and 5–30 (minimum speed). For example, choosing "120" for the
            // delay stores AttractModeDelay as 120.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the attract mode section.
                    Text = ResourceHelper.Get("OptionsHeaderAttractMode")
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsEnableAttractMode"),
                    AdditionalInformation = ResourceHelper.Get("OptionsEnableAttractModeExplain"),
                    ItemWatcher = item => settings.EnableAttractMode = item.Value,
                    ItemInitalizer = item => item.Value = settings.EnableAttractMode
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsAttractModeSwitchFilters"),
                    ItemWatcher = item => settings.AttractModeSwitchFilters = item.Value,
                    ItemInitalizer = item => item.Value = settings.AttractModeSwitchFilters
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsAttractModeDelay"),
                    AdditionalInformation = ResourceHelper.Get("OptionsAttractModeDelayExplain"),
                    SetItemsFunction = () => GetSeconds(60, 3600),
                    ItemWatcher = item => settings.AttractModeDelay = int.Parse(item.Value!),
                    ItemInitalizer = item => item.Value = settings.AttractModeDelay.ToString()
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsAttractModeTimePerMovement"),
                    AdditionalInformation = ResourceHelper.Get("OptionsAttractModeTimePerMovementExplain"),
                    SetItemsFunction = () => GetSeconds(10, 600),
                    ItemWatcher = item => settings.AttractModeTimePerMovement = int.Parse(item.Value!),
                    ItemInitalizer = item => item.Value = settings.AttractModeTimePerMovement.ToString()
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsAttractModeMaximumSpeed"),
                    AdditionalInformation = ResourceHelper.Get("OptionsAttractModeMaximumSpeedExplain"),
                    SetItemsFunction = () => GetSeconds(1, 10),
                    ItemWatcher = item => settings.AttractModeMaximumSpeed = int.Parse(item.Value!),
                    ItemInitalizer = item => item.Value = settings.AttractModeMaximumSpeed.ToString()
                },
                new OptionsListItem
                {
                    Text = ResourceHelper.Get("OptionsAttractModeMinimumSpeed"),
                    AdditionalInformation = ResourceHelper.Get("OptionsAttractModeMinimumSpeedExplain"),
                    SetItemsFunction = () => GetSeconds(5, 30),
                    ItemWatcher = item => settings.AttractModeMinimumSpeed = int.Parse(item.Value!),
                    ItemInitalizer = item => item.Value = settings.AttractModeMinimumSpeed.ToString()
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsPlayMoveInAttractMode"),
                    ItemWatcher = item => settings.PlayMoveInAttractMode = item.Value,
                    ItemInitalizer = item => item.Value = settings.PlayMoveInAttractMode
                }
            };
        }
        
        /// <summary>
        /// Keyboard automation page. Each key item binds only Value1: the watcher writes that one
        /// slot, and the reset hands the current setting to SetAllValues as a single argument.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetKeyboardAutomationPage()
        {
            // Shared settings instance, also read by each reset handler when it runs.
            var settings = BigBoxSettings.Instance;
            // One checkbox and seven single-slot key items follow the header.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptionsHeaderItem
                {
                    // Header for the keyboard automation section.
                    Text = ResourceHelper.Get("OptionsHeaderKeyboardAutomation")
                },
                new OptionsCheckBoxItem
                {
                    Text = ResourceHelper.Get("OptionsEnableKeyboardAutomation"),
                    ItemWatcher = item => settings.EnableKeyboardAutomation = item.Value,
                    ItemInitalizer = item => item.Value = settings.EnableKeyboardAutomation
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationHoldKey"),
                    ItemWatcher = item => settings.KeyboardAutomationHoldKey = item.Value1,
                    Value1 = settings.KeyboardAutomationHoldKey,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationHoldKey)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationCloseKey"),
                    ItemWatcher = item => settings.KeyboardAutomationCloseKey = item.Value1,
                    Value1 = settings.KeyboardAutomationCloseKey,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationCloseKey)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationStartKey"),
                    ItemWatcher = item => settings.KeyboardAutomationStartKey = item.Value1,
                    Value1 = settings.KeyboardAutomationStartKey,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationStartKey)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationVolumeUpKey"),
                    ItemWatcher = item => settings.KeyboardAutomationVolumeUpKey = item.Value1,
                    Value1 = settings.KeyboardAutomationVolumeUpKey,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationVolumeUpKey)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationVolumeDownKey"),
                    ItemWatcher = item => settings.KeyboardAutomationVolumeDownKey = item.Value1,
                    Value1 = settings.KeyboardAutomationVolumeDownKey,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationVolumeDownKey)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationGamePauseKey"),
                    ItemWatcher = item => settings.KeyboardAutomationGamePauseKey = item.Value1,
                    Value1 = settings.KeyboardAutomationGamePauseKey,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationGamePauseKey)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardAutomationScreenshot"),
                    ItemWatcher = item => settings.KeyboardAutomationScreenshot = item.Value1,
                    Value1 = settings.KeyboardAutomationScreenshot,
                    ResetItemHandler = item => item.SetAllValues(settings.KeyboardAutomationScreenshot)
                }
            };
        }
    }
}
