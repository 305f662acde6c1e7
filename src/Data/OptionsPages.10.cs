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
        static OptionsPages()
        {
            // Runs once, before the first use of any OptionsPages member, so the image cache is
            // loaded from the database even when only a keyboard or mouse page is built. The
            // null-forgiving operator only silences the compiler; the property itself stays typed
            // as nullable.
            ImageCache = ImageCachePreloader.ImageCachePreloader.LoadFromDatabase()!;
        }
        
        /// <summary>
        /// Set to true by the Refresh Images action on the image-cache page. Nothing in this file
        /// sets it back to false.
        /// </summary>
        public static bool RefreshImages;

        /// <summary>
        /// Get-only and assigned once in the static constructor. Every image-cache task, on any
        /// page built afterwards, works on this one instance.
        /// </summary>
        public static ImageCachePreloader.ImageCachePreloader? ImageCache { get; }

        public static Dictionary<string, object?> KeyboardActionsMapping { get; } = new();

        /// <summary>
        /// Builds the keyboard mapping page: a header, then one row per action. Most rows carry
        /// four bindings, Value1 to Value4. Each ItemWatcher copies the row's values into the
        /// matching settings, and each ResetItemHandler pushes the settings back through
        /// SetAllValues in the same slot order. A new row needs all three parts kept in step, with
        /// the same property in the same slot.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetKeyboardPage()
        {
            // itemOrder is the shared BigBoxSettings instance, not a copy. Every ItemWatcher below
            // assigns into it directly, and every ResetItemHandler reads back from it. A reset
            // therefore restores whatever the instance holds at that moment, not factory defaults.
            var itemOrder = BigBoxSettings.Instance;

            
            // A new collection with new items is made on every call, so state held by one page's
            // items is never shared with the items from another call.
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
                    Text = ResourceHelper.Get("OptionsHeaderKeyboard")
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingStartAttractMode"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardStartAttractMode = item.Value1;
                        itemOrder.KeyboardStartAttractMode2 = item.Value2;
                        itemOrder.KeyboardStartAttractMode3 = item.Value3;
                        itemOrder.KeyboardStartAttractMode4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardStartAttractMode,
                    Value2 = itemOrder.KeyboardStartAttractMode2,
                    Value3 = itemOrder.KeyboardStartAttractMode3,
                    Value4 = itemOrder.KeyboardStartAttractMode4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardStartAttractMode, itemOrder.KeyboardStartAttractMode2, itemOrder.KeyboardStartAttractMode3, itemOrder.KeyboardStartAttractMode4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingWheelSpin"),
                    ItemWatcher = item =>
                    {
                        // All four slots are written on every change, so clearing a slot in the
                        // editor also clears the stored binding for that slot. The slot order here
                        // must match the order used for loading and reset.
                        itemOrder.KeyboardWheelSpin = item.Value1;
                        itemOrder.KeyboardWheelSpin2 = item.Value2;
                        itemOrder.KeyboardWheelSpin3 = item.Value3;
                        itemOrder.KeyboardWheelSpin4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardWheelSpin,
                    Value2 = itemOrder.KeyboardWheelSpin2,
                    Value3 = itemOrder.KeyboardWheelSpin3,
                    Value4 = itemOrder.KeyboardWheelSpin4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardWheelSpin, itemOrder.KeyboardWheelSpin2, itemOrder.KeyboardWheelSpin3, itemOrder.KeyboardWheelSpin4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowDiscoveryCenter"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowDiscoveryCenter = item.Value1;
                        itemOrder.KeyboardShowDiscoveryCenter2 = item.Value2;
                        itemOrder.KeyboardShowDiscoveryCenter3 = item.Value3;
                        itemOrder.KeyboardShowDiscoveryCenter4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowDiscoveryCenter,
                    Value2 = itemOrder.KeyboardShowDiscoveryCenter2,
                    Value3 = itemOrder.KeyboardShowDiscoveryCenter3,
                    Value4 = itemOrder.KeyboardShowDiscoveryCenter4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowDiscoveryCenter, itemOrder.KeyboardShowDiscoveryCenter2, itemOrder.KeyboardShowDiscoveryCenter3, itemOrder.KeyboardShowDiscoveryCenter4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowAllGames"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowAllGames = item.Value1;
                        itemOrder.KeyboardShowAllGames2 = item.Value2;
                        itemOrder.KeyboardShowAllGames3 = item.Value3;
                        itemOrder.KeyboardShowAllGames4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowAllGames,
                    Value2 = itemOrder.KeyboardShowAllGames2,
                    Value3 = itemOrder.KeyboardShowAllGames3,
                    Value4 = itemOrder.KeyboardShowAllGames4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowAllGames, itemOrder.KeyboardShowAllGames2, itemOrder.KeyboardShowAllGames3, itemOrder.KeyboardShowAllGames4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlatforms"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowPlatforms = item.Value1;
                        itemOrder.KeyboardShowPlatforms2 = item.Value2;
                        itemOrder.KeyboardShowPlatforms3 = item.Value3;
                        itemOrder.KeyboardShowPlatforms4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowPlatforms,
                    Value2 = itemOrder.KeyboardShowPlatforms2,
                    Value3 = itemOrder.KeyboardShowPlatforms3,
                    Value4 = itemOrder.KeyboardShowPlatforms4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowPlatforms, itemOrder.KeyboardShowPlatforms2, itemOrder.KeyboardShowPlatforms3, itemOrder.KeyboardShowPlatforms4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlatformCategories"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowPlatformCategories = item.Value1;
                        itemOrder.KeyboardShowPlatformCategories2 = item.Value2;
                        itemOrder.KeyboardShowPlatformCategories3 = item.Value3;
                        itemOrder.KeyboardShowPlatformCategories4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowPlatformCategories,
                    Value2 = itemOrder.KeyboardShowPlatformCategories2,
                    Value3 = itemOrder.KeyboardShowPlatformCategories3,
                    Value4 = itemOrder.KeyboardShowPlatformCategories4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowPlatformCategories, itemOrder.KeyboardShowPlatformCategories2, itemOrder.KeyboardShowPlatformCategories3, itemOrder.KeyboardShowPlatformCategories4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlaylists"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowPlaylists = item.Value1;
                        itemOrder.KeyboardShowPlaylists2 = item.Value2;
                        itemOrder.KeyboardShowPlaylists3 = item.Value3;
                        itemOrder.KeyboardShowPlaylists4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowPlaylists,
                    Value2 = itemOrder.KeyboardShowPlaylists2,
                    Value3 = itemOrder.KeyboardShowPlaylists3,
                    Value4 = itemOrder.KeyboardShowPlaylists4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowPlaylists, itemOrder.KeyboardShowPlaylists2, itemOrder.KeyboardShowPlaylists3, itemOrder.KeyboardShowPlaylists4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowGenres"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowGenres = item.Value1;
                        itemOrder.KeyboardShowGenres2 = item.Value2;
                        itemOrder.KeyboardShowGenres3 = item.Value3;
                        itemOrder.KeyboardShowGenres4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowGenres,
                    Value2 = itemOrder.KeyboardShowGenres2,
                    Value3 = itemOrder.KeyboardShowGenres3,
                    Value4 = itemOrder.KeyboardShowGenres4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowGenres, itemOrder.KeyboardShowGenres2, itemOrder.KeyboardShowGenres3, itemOrder.KeyboardShowGenres4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowDevelopers"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowDevelopers = item.Value1;
                        itemOrder.KeyboardShowDevelopers2 = item.Value2;
                        itemOrder.KeyboardShowDevelopers3 = item.Value3;
                        itemOrder.KeyboardShowDevelopers4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowDevelopers,
                    Value2 = itemOrder.KeyboardShowDevelopers2,
                    Value3 = itemOrder.KeyboardShowDevelopers3,
                    Value4 = itemOrder.KeyboardShowDevelopers4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowDevelopers, itemOrder.KeyboardShowDevelopers2, itemOrder.KeyboardShowDevelopers3, itemOrder.KeyboardShowDevelopers4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPublishers"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowPublishers = item.Value1;
                        itemOrder.KeyboardShowPublishers2 = item.Value2;
                        itemOrder.KeyboardShowPublishers3 = item.Value3;
                        itemOrder.KeyboardShowPublishers4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowPublishers,
                    Value2 = itemOrder.KeyboardShowPublishers2,
                    Value3 = itemOrder.KeyboardShowPublishers3,
                    Value4 = itemOrder.KeyboardShowPublishers4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowPublishers, itemOrder.KeyboardShowPublishers2, itemOrder.KeyboardShowPublishers3, itemOrder.KeyboardShowPublishers4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowRatings"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowRatings = item.Value1;
                        itemOrder.KeyboardShowRatings2 = item.Value2;
                        itemOrder.KeyboardShowRatings3 = item.Value3;
                        itemOrder.KeyboardShowRatings4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowRatings,
                    Value2 = itemOrder.KeyboardShowRatings2,
                    Value3 = itemOrder.KeyboardShowRatings3,
                    Value4 = itemOrder.KeyboardShowRatings4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowRatings, itemOrder.KeyboardShowRatings2, itemOrder.KeyboardShowRatings3, itemOrder.KeyboardShowRatings4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowPlayModes"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowPlayModes = item.Value1;
                        itemOrder.KeyboardShowPlayModes2 = item.Value2;
                        itemOrder.KeyboardShowPlayModes3 = item.Value3;
                        itemOrder.KeyboardShowPlayModes4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowPlayModes,
                    Value2 = itemOrder.KeyboardShowPlayModes2,
                    Value3 = itemOrder.KeyboardShowPlayModes3,
                    Value4 = itemOrder.KeyboardShowPlayModes4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowPlayModes, itemOrder.KeyboardShowPlayModes2, itemOrder.KeyboardShowPlayModes3, itemOrder.KeyboardShowPlayModes4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowRegions"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowRegions = item.Value1;
                        itemOrder.KeyboardShowRegions2 = item.Value2;
                        itemOrder.KeyboardShowRegions3 = item.Value3;
                        itemOrder.KeyboardShowRegions4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowRegions,
                    Value2 = itemOrder.KeyboardShowRegions2,
                    Value3 = itemOrder.KeyboardShowRegions3,
                    Value4 = itemOrder.KeyboardShowRegions4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowRegions, itemOrder.KeyboardShowRegions2, itemOrder.KeyboardShowRegions3, itemOrder.KeyboardShowRegions4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowSeries"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowSeries = item.Value1;
                        itemOrder.KeyboardShowSeries2 = item.Value2;
                        itemOrder.KeyboardShowSeries3 = item.Value3;
                        itemOrder.KeyboardShowSeries4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowSeries,
                    Value2 = itemOrder.KeyboardShowSeries2,
                    Value3 = itemOrder.KeyboardShowSeries3,
                    Value4 = itemOrder.KeyboardShowSeries4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowSeries, itemOrder.KeyboardShowSeries2, itemOrder.KeyboardShowSeries3, itemOrder.KeyboardShowSeries4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowStatuses"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowStatuses = item.Value1;
                        itemOrder.KeyboardShowStatuses2 = item.Value2;
                        itemOrder.KeyboardShowStatuses3 = item.Value3;
                        itemOrder.KeyboardShowStatuses4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowStatuses,
                    Value2 = itemOrder.KeyboardShowStatuses2,
                    Value3 = itemOrder.KeyboardShowStatuses3,
                    Value4 = itemOrder.KeyboardShowStatuses4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowStatuses, itemOrder.KeyboardShowStatuses2, itemOrder.KeyboardShowStatuses3, itemOrder.KeyboardShowStatuses4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingShowSources"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardShowSources = item.Value1;
                        itemOrder.KeyboardShowSources2 = item.Value2;
                        itemOrder.KeyboardShowSources3 = item.Value3;
                        itemOrder.KeyboardShowSources4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardShowSources,
                    Value2 = itemOrder.KeyboardShowSources2,
                    Value3 = itemOrder.KeyboardShowSources3,
                    Value4 = itemOrder.KeyboardShowSources4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardShowSources, itemOrder.KeyboardShowSources2, itemOrder.KeyboardShowSources3, itemOrder.KeyboardShowSources4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingPdfReaderZoomIn"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardPdfReaderZoomIn = item.Value1;
                        itemOrder.KeyboardPdfReaderZoomIn2 = item.Value2;
                        itemOrder.KeyboardPdfReaderZoomIn3 = item.Value3;
                        itemOrder.KeyboardPdfReaderZoomIn4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardPdfReaderZoomIn,
                    Value2 = itemOrder.KeyboardPdfReaderZoomIn2,
                    Value3 = itemOrder.KeyboardPdfReaderZoomIn3,
                    Value4 = itemOrder.KeyboardPdfReaderZoomIn4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardPdfReaderZoomIn, itemOrder.KeyboardPdfReaderZoomIn2, itemOrder.KeyboardPdfReaderZoomIn3, itemOrder.KeyboardPdfReaderZoomIn4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingPdfReaderZoomOut"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardPdfReaderZoomOut = item.Value1;
                        itemOrder.KeyboardPdfReaderZoomOut2 = item.Value2;
                        itemOrder.KeyboardPdfReaderZoomOut3 = item.Value3;
                        itemOrder.KeyboardPdfReaderZoomOut4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardPdfReaderZoomOut,
                    Value2 = itemOrder.KeyboardPdfReaderZoomOut2,
                    Value3 = itemOrder.KeyboardPdfReaderZoomOut3,
                    Value4 = itemOrder.KeyboardPdfReaderZoomOut4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardPdfReaderZoomOut, itemOrder.KeyboardPdfReaderZoomOut2, itemOrder.KeyboardPdfReaderZoomOut3, itemOrder.KeyboardPdfReaderZoomOut4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingLockUnlock"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardLockUnlock = item.Value1;
                        itemOrder.KeyboardLockUnlock2 = item.Value2;
                        itemOrder.KeyboardLockUnlock3 = item.Value3;
                        itemOrder.KeyboardLockUnlock4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardLockUnlock,
                    Value2 = itemOrder.KeyboardLockUnlock2,
                    Value3 = itemOrder.KeyboardLockUnlock3,
                    Value4 = itemOrder.KeyboardLockUnlock4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardLockUnlock, itemOrder.KeyboardLockUnlock2, itemOrder.KeyboardLockUnlock3, itemOrder.KeyboardLockUnlock4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingGamePause"),
                    ItemWatcher = item => itemOrder.KeyboardGamePause = item.Value1,
                    Value1 = itemOrder.KeyboardGamePause,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardGamePause)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingViewSystemMenu"),
                    ItemWatcher = item =>
                    {
                        // From here on the settings names carry an explicit 1 for the first slot,
                        // e.g. KeyboardViewSystemMenu1. The earlier rows have no suffix on their
                        // first slot, so copy names exactly when adding rows.
                        itemOrder.KeyboardViewSystemMenu1 = item.Value1;
                        itemOrder.KeyboardViewSystemMenu2 = item.Value2;
                        itemOrder.KeyboardViewSystemMenu3 = item.Value3;
                        itemOrder.KeyboardViewSystemMenu4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardViewSystemMenu1,
                    Value2 = itemOrder.KeyboardViewSystemMenu2,
                    Value3 = itemOrder.KeyboardViewSystemMenu3,
                    Value4 = itemOrder.KeyboardViewSystemMenu4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardViewSystemMenu1, itemOrder.KeyboardViewSystemMenu2, itemOrder.KeyboardViewSystemMenu3, itemOrder.KeyboardViewSystemMenu4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingOpenIndex"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardOpenIndex1 = item.Value1;
                        itemOrder.KeyboardOpenIndex2 = item.Value2;
                        itemOrder.KeyboardOpenIndex3 = item.Value3;
                        itemOrder.KeyboardOpenIndex4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardOpenIndex1,
                    Value2 = itemOrder.KeyboardOpenIndex2,
                    Value3 = itemOrder.KeyboardOpenIndex3,
                    Value4 = itemOrder.KeyboardOpenIndex4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardOpenIndex1, itemOrder.KeyboardOpenIndex2, itemOrder.KeyboardOpenIndex3, itemOrder.KeyboardOpenIndex4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelUp"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardRotateModelUp1 = item.Value1;
                        itemOrder.KeyboardRotateModelUp2 = item.Value2;
                        itemOrder.KeyboardRotateModelUp3 = item.Value3;
                        itemOrder.KeyboardRotateModelUp4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardRotateModelUp1,
                    Value2 = itemOrder.KeyboardRotateModelUp2,
                    Value3 = itemOrder.KeyboardRotateModelUp3,
                    Value4 = itemOrder.KeyboardRotateModelUp4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardRotateModelUp1, itemOrder.KeyboardRotateModelUp2, itemOrder.KeyboardRotateModelUp3, itemOrder.KeyboardRotateModelUp4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelDown"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardRotateModelDown1 = item.Value1;
                        itemOrder.KeyboardRotateModelDown2 = item.Value2;
                        itemOrder.KeyboardRotateModelDown3 = item.Value3;
                        itemOrder.KeyboardRotateModelDown4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardRotateModelDown1,
                    Value2 = itemOrder.KeyboardRotateModelDown2,
                    Value3 = itemOrder.KeyboardRotateModelDown3,
                    Value4 = itemOrder.KeyboardRotateModelDown4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardRotateModelDown1, itemOrder.KeyboardRotateModelDown2, itemOrder.KeyboardRotateModelDown3, itemOrder.KeyboardRotateModelDown4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelLeft"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardRotateModelLeft1 = item.Value1;
                        itemOrder.KeyboardRotateModelLeft2 = item.Value2;
                        itemOrder.KeyboardRotateModelLeft3 = item.Value3;
                        itemOrder.KeyboardRotateModelLeft4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardRotateModelLeft1,
                    Value2 = itemOrder.KeyboardRotateModelLeft2,
                    Value3 = itemOrder.KeyboardRotateModelLeft3,
                    Value4 = itemOrder.KeyboardRotateModelLeft4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardRotateModelLeft1, itemOrder.KeyboardRotateModelLeft2, itemOrder.KeyboardRotateModelLeft3, itemOrder.KeyboardRotateModelLeft4)
                },
                new OptionsKeyboardMappingItem
                {
                    Text = ResourceHelper.Get("OptionsKeyboardMappingRotateModelRight"),
                    ItemWatcher = item =>
                    {
                        itemOrder.KeyboardRotateModelRight1 = item.Value1;
                        itemOrder.KeyboardRotateModelRight2 = item.Value2;
                        itemOrder.KeyboardRotateModelRight3 = item.Value3;
                        itemOrder.KeyboardRotateModelRight4 = item.Value4;
                    },
                    Value1 = itemOrder.KeyboardRotateModelRight1,
                    Value2 = itemOrder.KeyboardRotateModelRight2,
                    Value3 = itemOrder.KeyboardRotateModelRight3,
                    Value4 = itemOrder.KeyboardRotateModelRight4,
                    ResetItemHandler = item => item.SetAllValues(itemOrder.KeyboardRotateModelRight1, itemOrder.KeyboardRotateModelRight2, itemOrder.KeyboardRotateModelRight3, itemOrder.KeyboardRotateModelRight4)
                }
            };
        }

        /// <summary>
        /// Builds the gamepad page. Every item that changes controller settings calls
        /// InitializeController straight after storing the value, so the change applies without a
        /// restart.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetGamepadPage()
        {
            var settings = BigBoxSettings.Instance;
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
                    Text = ResourceHelper.Get("OptionsHeaderGamepad")
                },
                new OptionsCheckBoxItem
                {
                    
                    Text = ResourceHelper.Get("OptionsEnableGamepad"),
                    ItemWatcher = item =>
                    {
                        // Order matters: the new value is already in the settings when the
                        // controller is reinitialised.
                        settings.EnableGamepad = item.Value;

                        // App.MainViewModel can be null. In that case the value is only stored and
                        // no controller is reinitialised.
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
                        // A new list is built on every call, so the connection state shown is the
                        // one at the time of that call.
                        List<SetItem>? ret = new();
                        // An entry is added for every index whether or not a device answers, so
                        // entry i always stands for user index i.
                        for (int i = 0; i != 22; i++)
                        {
                            // The loop counter is cast straight to SharpDX.XInput.UserIndex, and
                            // that index is queried.
                            var capability = SharpDX.XInput.Controller.GetDeviceCapabilities((SharpDX.XInput.UserIndex)i);
                           

                            // A missing capability shows the localised not-connected text in
                            // brackets. Otherwise the label is the device type followed by its
                            // subtype in brackets, e.g. Gamepad (Gamepad).
                            var text = capability == null ? "(" + ResourceHelper.Get("OptionsNotConnected") + ")" : capability.Type + " (" + capability.SubType + ")";

                            // The stored value is "XInput ID " followed by the index, e.g. "XInput
                            // ID 2". It does not depend on what is connected, so a saved GamepadId
                            // keeps its meaning when devices change.
                            ret.Add(new SetItem()
                            {
                                TitleText = text,
                                Value = "XInput ID " + i.ToString()
                            });
                        }
                        return ret;
                    }
                   ,
                    ItemWatcher = item =>
                    {
                        // GamepadId keeps the "XInput ID n" value, while GamepadName takes the
                        // item's Text.
                        settings.GamepadId = item.Value;
                        settings.GamepadName = item.Text;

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
                        // This checkbox is stored in UseAllControllers.
                        settings.UseAllControllers = item.Value;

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
                        settings.ProblematicControllerCompatibility = item.Value;

                        if (App.MainViewModel != null)
                            App.MainViewModel.InitializeController();
                    },
                    ItemInitalizer = item => item.Value = settings.ProblematicControllerCompatibility
                }

            };
        }

        /// <summary>
        /// Builds the mouse page. Its checkboxes set no ItemResetInitalizer, unlike the start-up
        /// and pause pages.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetMousePage()
        {
            var settings = BigBoxSettings.Instance;
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
        /// Builds the start-up and shutdown page. The two display-time lists come from
        /// GetSeconds(1, 60) and are read back with int.Parse, so every list value must be a plain
        /// integer string. A null or non-numeric value throws instead of being ignored. Stored
        /// times are written out with ToString() so the initial selection matches a list entry,
        /// e.g. 5 seconds becomes "5".
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetStartAndShutdownPage()
        {
            var settings = BigBoxSettings.Instance;
            // This fresh instance only supplies the values for ItemResetInitalizer. It is never
            // assigned to or saved, so a reset returns the values a new BigBoxSettings starts
            // with, not the last saved ones.
            var defaults = new BigBoxSettings();
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
        /// Builds the pause-screen page. Each item pairs the live setting with the value a new
        /// BigBoxSettings starts with, for reset.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetPauseScreenPage()
        {
            var settings = BigBoxSettings.Instance;
            // Kept apart from the live settings, so reading a default never changes the current
            // configuration.
            var defaults = new BigBoxSettings();

            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
        /// Builds the marquee page. Unlike the number lists elsewhere, the mode list is stored as
        /// an enum and matched by member name.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetMarqueeScreenPage()
        {
            var settings = BigBoxSettings.Instance;
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
                        // An unparsable value leaves the stored mode unchanged instead of
                        // throwing. Enum.TryParse in this form is case-sensitive, and it also
                        // accepts a numeric string, even one that names no member. The initializer
                        // writes the member name with ToString(), which this parse accepts back.
                        if (Enum.TryParse<MarqueeScreenCompatibilityMode>(item.Value!, out var screenMode))
                            settings.MarqueeScreenCompatibilityMode = screenMode;
                    },
                    ItemInitalizer = item => item.Value = settings.MarqueeScreenCompatibilityMode.ToString()
                }
            };
        }

        /// <summary>
        /// Builds the metadata-cache page. The checkbox writes the static
        /// MetadataCacheSettings.InstallOnly directly rather than BigBoxSettings, and the cleaning
        /// itself is handed to ClearCache.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetClearMetadataCachePage()
        {
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
        /// Builds the image-cache page: a choice whether to clear all cached images, a task that
        /// processes the cache, and an action that only raises the RefreshImages flag.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetClearImageCachePage()
        {
            // The choice lives only in this local, which both the checkbox and the task capture.
            // It starts false every time the page is built and is never written to settings, so it
            // does not survive leaving the page.
            var clearAllImages = false;

            return new ObservableCollection<OptionsPageItem>
            {

                new OptioinsHeaderItem
                {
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
                        // The work is queued instead of run inside DoTask. Progress and
                        // cancellation reach the caller only through updateProgress and
                        // getShouldCancel.
                        Threading.Queue(delegate
                        {
                            // getShouldCancel is handed straight to Process, so cancelling depends
                            // on Process polling it. The string passed to the progress callback is
                            // dropped; only position and total go on, e.g. 40 of 200 images.
                            ImageCache.Process(clearAllImages, delegate(int position, int total, string _)
                            {
                                updateProgress.Invoke(position, total);
                            }, getShouldCancel);
                            // The recount runs only after Process has returned, so it sees the
                            // cache after cleaning. It goes through Threading.Invoke at
                            // DispatcherPriority.Input rather than being called directly from the
                            // queued work.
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
        /// Builds the attract-mode page. Each number list comes from GetSeconds with its own
        /// bounds: delay 60 to 3600, time per movement 10 to 600, maximum speed 1 to 10, minimum
        /// speed 5 to 30. The chosen value is parsed with int.Parse behind the null-forgiving
        /// operator, so a null value throws ArgumentNullException and a non-numeric one throws
        /// FormatException.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetAttractModePage()
        {
            var settings = BigBoxSettings.Instance;
            
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
        /// Builds the keyboard automation page. Unlike most rows on the keyboard page, each key
        /// here has a single slot: only Value1 is loaded and saved, and reset calls SetAllValues
        /// with one value.
        /// </summary>
        public static ObservableCollection<OptionsPageItem> GetKeyboardAutomationPage()
        {
            var settings = BigBoxSettings.Instance;
            return new ObservableCollection<OptionsPageItem>
            {
                new OptioinsHeaderItem
                {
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
