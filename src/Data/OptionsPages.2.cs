using System.Linq;

using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Utility;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Builds the sound page: the sound pack, which sounds play, music behaviour, and one
        /// volume list for each sound channel. When specific is null the page edits the global
        /// settings.
        /// </summary>
        public static OptionsPage GetSoundPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            // The flag is raised before any sound item is built and lowered just before the
            // return, so it is true only while this page's items are being constructed. Items
            // added after the reset below fall outside that window.
            _ConnectionParams = true;

            var page = new OptionsPage(Strings.LabelSoundMenu);
            // View-specific settings take precedence. Without them the page works on the global
            // settings.
            var settings = specific ?? global;

            // Theme names serve as both the stored key and the shown label. Two themes with the
            // same name would make ToDictionary throw.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelSoundPack,
                o => RestartAttr(),
                o => SetupAttr(),
                () => SoundEffectsManager.GetThemes().ToDictionary(s => s, s => s),
                () => DisableAttr(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayStartupSounds,
                o => ExcludeAttr(),
                o => QueryAttr(),
                () => ListAttr(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlaySelectSounds,
                o => AddAttr(),
                o => CancelAttr(),
                () => ConnectAttr(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayBackSounds,
                o => RegisterAttr(),
                o => IncludeAttr(),
                () => VerifyAttr(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayNavigationSounds,
                o => NewAttr(),
                o => LogoutAttr(),
                () => GetAttr(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayMoveWhileHoldingNavigation,
                o => SetAttr(),
                o => RevertAttr(),
                () => CheckModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelRepeatGameMusic,
                o => CollectModel(),
                o => FindModel(),
                () => EnableModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelAutoPlayMusicInGamesList,
                o => WriteModel(),
                o => PatchModel(),
                () => InterruptModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelAutoPlayMusicInGameDetails,
                o => TestModel(),
                o => DefineModel(),
                () => PostModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelAutoPlayMusicForRecentAndFavoriteGames,
                o => CustomizeModel(),
                o => ForgotModel(),
                () => CreateModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelEnableBackgroundMusic,
                o => OrderModel(),
                o => StartModel(),
                () => FlushModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShuffleBackgroundMusic,
                o => ValidateModel(),
                o => PublishModel(),
                () => ReflectModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformPlaylistCategorySpecificBackgroundMusic,
                o => ReadModel(),
                o => CallModel(),
                () => UpdateModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShuffleSoundtrackMusic,
                o => PushModel(),
                o => InstantiateModel(),
                () => ChangeModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPrioritizeMusic,
                o => InsertModel(),
                o => PopModel(),
                () => MapModel()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelEnableMusicOnScreenDisplay,
                o => CountModel(),
                o => InitModel(),
                () => DestroyModel()));

            // Each volume becomes a key holding the plain number and a label with a percent sign,
            // so 75 gives "75" and "75%". The same shape is repeated for every volume item below.
            // ToDictionary throws if GetVolumes yields the same value twice.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelMasterVolume,
                o => PrepareModel(),
                o => CompareModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => AwakeModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelVideoVolume,
                o => RateModel(),
                o => ResetModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => PrintModel()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelMusicVolume,
                o => ConcatModel(),
                o => InvokeModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => AssetModel()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelStartupSoundVolume,
                o => FillModel(),
                o => CloneModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => ComputeModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelNavigationSoundVolume,
                o => ManageModel(),
                o => VisitModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => DeleteModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelSelectSoundVolume,
                o => StopModel(),
                o => ResolveModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => CalcModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelBackSoundVolume,
                o => SearchModel(),
                o => MoveModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => CalculateModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelAttractModeMasterVolume,
                o => LoginModel(),
                o => SortModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => RemoveModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelAttractModeNavigationSoundVolume,
                o => SelectModel(),
                o => RunModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => RestartModel(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelBackgroundMusicVolume,
                o => SetupModel(),
                o => DisableModel(),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => ExcludeModel()));

            // Lowered here, after the last sound item, to close the window opened at the top of
            // the method.
            _ConnectionParams = false;

            return page;
        }

        /// <summary>
        /// Builds the transitions page. Every item offers the same choice list from TransitionType,
        /// so adding a transition style changes all of them at once.
        /// </summary>
        public static OptionsPage GetTransitionsPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            var page = new OptionsPage(Strings.LabelTransitions);
            // View-specific settings take precedence. Without them the page works on the global
            // settings.
            var settings = specific ?? global;

            // The choices are passed as a delegate, so the dictionary is produced by the item and
            // not here.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelScreenTransition,
                o => QueryModel(),
                o => ListModel(),
                () => TransitionType.GetDictionary(),
                () => AddModel()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelBackgroundTransition,
                o => CancelModel(),
                o => ConnectModel(),
                () => TransitionType.GetDictionary(),
                () => RegisterModel()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameBackgroundTransition,
                o => IncludeModel(),
                o => VerifyModel(),
                () => TransitionType.GetDictionary(),
                () => NewModel()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameMainImageTransition,
                o => LogoutModel(),
                o => GetModel(),
                () => TransitionType.GetDictionary(),
                () => SetModel()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameImageVideoTransition,
                o => RevertModel(),
                o => CheckValue(),
                () => TransitionType.GetDictionary(),
                () => CollectValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGamesListTransition,
                o => FindValue(),
                o => EnableValue(),
                () => TransitionType.GetDictionary(),
                () => WriteValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameDetailsTransition,
                o => PatchValue(),
                o => InterruptValue(),
                () => TransitionType.GetDictionary(),
                () => TestValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameCoverFlowDetailsTransition,
                o => DefineValue(),
                o => PostValue(),
                () => TransitionType.GetDictionary(),
                () => CustomizeValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelFiltersMainImageTransition,
                o => ForgotValue(),
                o => CreateValue(),
                () => TransitionType.GetDictionary(),
                () => OrderValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelFiltersGameBoxesTransition,
                o => StartValue(),
                o => FlushValue(),
                () => TransitionType.GetDictionary(),
                () => ValidateValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelPlatformsVideoTransition,
                o => PublishValue(),
                o => ReflectValue(),
                () => TransitionType.GetDictionary(),
                () => ReadValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelPlatformDetailsTransition,
                o => CallValue(),
                o => UpdateValue(),
                () => TransitionType.GetDictionary(),
                () => PushValue()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelPlatformsListTransition,
                o => InstantiateValue(),
                o => ChangeValue(),
                () => TransitionType.GetDictionary(),
                () => InsertValue()));

            return page;
        }

        /// <summary>
        /// Builds the images page: logo, banner and background image switches, plus cover-flow
        /// quality and reflection options. The game image type appears only on the global page.
        /// </summary>
        public static OptionsPage GetImagesPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            var page = new OptionsPage(Strings.LabelImages);
            // View-specific settings take precedence. Without them the page works on the global
            // settings.
            var settings = specific ?? global;

            // The game image type is offered only on the global page. When view-specific settings
            // are passed, this item is left out entirely.
            if (specific == null)
            {
                // The image type name is both key and label, so two image types with the same Type
                // would make ToDictionary throw.
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelGameImageType,
                    o => PopValue(),
                    o => MapValue(),
                    () => PlatformFolder.ImageTypes.ConvertAll(t => t.Type).ToDictionary(s => s, s => s),
                    null));
            }

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShowClearLogoInGameDetails,
                o => CountValue(),
                o => InitValue(),
                () => DestroyValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShowPlatformClearLogoInGamesList,
                o => PrepareValue(),
                o => CompareValue(),
                () => AwakeValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShowBannerImages,
                o => RateValue(),
                o => ResetValue(),
                () => PrintValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformFanartBackgrounds,
                o => ConcatValue(),
                o => InvokeValue(),
                () => AssetValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformDeviceImageBackgrounds,
                o => FillValue(),
                o => CloneValue(),
                () => ComputeValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformClearLogoBackgrounds,
                o => ManageValue(),
                o => VisitValue(),
                () => DeleteValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUseRandomGameImageBackgroundsForFilters,
                o => StopValue(),
                o => ResolveValue(),
                () => CalcValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPreferClearLogoForMainPlatformImage,
                o => SearchValue(),
                o => MoveValue(),
                () => CalculateValue()));

            // The key is the quality value in PascalCase string form and the label is its display
            // text. The stored setting therefore matches the key, not the text.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelCoverFlowImageQuality,
                o => LoginValue(),
                o => SortValue(),
                () => CoverFlowItemsControl.QualityOptions.ToDictionary(i => i.Quality.ToStandardPascalCaseString(), i => i.Text),
                () => RemoveValue()));

            // Reflection opacity values are 0–255 alpha levels. The key is the raw value and the
            // label is that value as a whole-number percentage. For example, 128 gives the key
            // "128" and the label "50%" (128 / 255 × 100 ≈ 50.2, rounded by the "0" format), and
            // 255 gives "100%".
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelCoverFlowReflectionOpacity,
                o => ViewValue(),
                o => SelectValue(),
                () => CoverFlowItemsControl.ReflectionOpacityOptions.ConvertAll(i => i.Visibility).ToDictionary(i => i.ToString(), i => (i / 255.0 * 100.0).ToString("0") + "%"),
                () => RunValue()));

            return page;
        }

        /// <summary>
        /// Builds the videos page: the playback engine, which is global only, and the
        /// background-video switches.
        /// </summary>
        public static OptionsPage GetVideosPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            var page = new OptionsPage(Strings.LabelVideos);
            // View-specific settings take precedence. Without them the page works on the global
            // settings.
            var settings = specific ?? global;

            // The playback engine is offered only on the global page. View-specific pages start
            // directly with the background-video switches.
            if (specific == null)
            {
                // The stored key is the engine code and the shown text is the engine name. Two
                // engines sharing a code would make ToDictionary throw.
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelVideoPlaybackEngine,
                    o => RestartValue(),
                    o => SetupValue(),
                    () => VideoPlaybackEngine.Engines.ToDictionary(s => s.EngineCode, s => s.Name),
                    null));
            }

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUseGameBackgroundVideos,
                o => DisableValue(),
                o => ExcludeValue(),
                () => QueryValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformBackgroundVideos,
                o => ListValue(),
                o => AddValue(),
                () => CancelValue()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUseRandomGameVideosForPlatformVideos,
                o => ConnectValue(),
                o => RegisterValue(),
                () => IncludeValue()));

            return page;
        }
    }
}
