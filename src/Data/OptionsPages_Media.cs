/*
 * Builds the Sound, Transitions, Images and Videos pages of the options menu. Each page is an
 * OptionsPage whose list and check-box items are added in display order. Each builder takes the
 * global settings and an optional more specific settings object, and the handler edits the
 * specific one when it is given and the global one otherwise. One handler object per page holds
 * both settings objects, and every save, load and global-value delegate on that page closes over
 * that same handler. List items also get a delegate that returns the key-to-text choices, and some
 * items are added only when no specific settings are passed.
 */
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
        /// When specific is null, settings and global are the same object, so the handler's edit
        /// target and its global source are identical and the global getters return the values
        /// being edited.
        /// </summary>
        public static OptionsPage GetSoundPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            // The flag is raised for the whole time the items are constructed and lowered just
            // before the page is returned, so any code that reads it during construction sees
            // true.
            IsBuildingSoundPage = true;

            var page = new OptionsPage(Strings.LabelSoundMenu);
            var settings = specific ?? global;
            // This handler type names its fields _Settings and global, while the other pages'
            // handlers use settings/_Global and m_Settings/global, so an initializer copied
            // between builders must be renamed to match.
            var h = new SoundOptionHandlers { _Settings = settings, global = global };

            // The choices come from SoundEffectsManager.GetThemes() with each name as both key and
            // text, so duplicate theme names would make ToDictionary throw ArgumentException when
            // the delegate runs.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelSoundPack,
                o => h.SaveSoundPack(o),
                o => h.LoadSoundPack(o),
                () => SoundEffectsManager.GetThemes().ToDictionary(s => s, s => s),
                () => h.GetGlobalSoundPack(),
                false));

            // The check-box items take a label, then save, load and global-value delegates, and an
            // optional trailing flag. The first four sound check boxes pass false for that flag,
            // like the sound pack and most volume lists.
            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayStartupSounds,
                o => h.SavePlayStartupSound(o),
                o => h.LoadPlayStartupSound(o),
                () => h.GetGlobalPlayStartupSound(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlaySelectSounds,
                o => h.SavePlaySelectSound(o),
                o => h.LoadPlaySelectSound(o),
                () => h.GetGlobalPlaySelectSound(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayBackSounds,
                o => h.SavePlayBackSound(o),
                o => h.LoadPlayBackSound(o),
                () => h.GetGlobalPlayBackSound(),
                false));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayNavigationSounds,
                o => h.SavePlayNavigationSound(o),
                o => h.LoadPlayNavigationSound(o),
                () => h.GetGlobalPlayNavigationSound(),
                false));

            // From this item to the music on-screen display item, the trailing false is left out,
            // so these items use whatever the shorter constructor form supplies.
            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPlayMoveWhileHoldingNavigation,
                o => h.SavePlayMoveWhileInputHeld(o),
                o => h.LoadPlayMoveWhileInputHeld(o),
                () => h.GetGlobalPlayMoveWhileInputHeld()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelRepeatGameMusic,
                o => h.SaveRepeatGameMusic(o),
                o => h.LoadRepeatGameMusic(o),
                () => h.GetGlobalRepeatGameMusic()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelAutoPlayMusicInGamesList,
                o => h.SaveAutoPlayMusicGamesList(o),
                o => h.LoadAutoPlayMusicGamesList(o),
                () => h.GetGlobalAutoPlayMusicGamesList()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelAutoPlayMusicInGameDetails,
                o => h.SaveAutoPlayMusicGameDetails(o),
                o => h.LoadAutoPlayMusicGameDetails(o),
                () => h.GetGlobalAutoPlayMusicGameDetails()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelAutoPlayMusicForRecentAndFavoriteGames,
                o => h.SaveAutoPlayMusicRecentFavorites(o),
                o => h.LoadAutoPlayMusicRecentFavorites(o),
                () => h.GetGlobalAutoPlayMusicRecentFavorites()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelEnableBackgroundMusic,
                o => h.SaveEnableBackgroundMusic(o),
                o => h.LoadEnableBackgroundMusic(o),
                () => h.GetGlobalEnableBackgroundMusic()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShuffleBackgroundMusic,
                o => h.SaveShuffleBackgroundMusic(o),
                o => h.LoadShuffleBackgroundMusic(o),
                () => h.GetGlobalShuffleBackgroundMusic()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformPlaylistCategorySpecificBackgroundMusic,
                o => h.SaveUsePlatformPlaylistCategorySpecificBackgroundMusic(o),
                o => h.LoadUsePlatformPlaylistCategorySpecificBackgroundMusic(o),
                () => h.GetGlobalUsePlatformPlaylistCategorySpecificBackgroundMusic()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShuffleSoundtrackMusic,
                o => h.SaveShuffleSoundtrackMusic(o),
                o => h.LoadShuffleSoundtrackMusic(o),
                () => h.GetGlobalShuffleSoundtrackMusic()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPrioritizeMusic,
                o => h.SavePrioritizeMusicOverVideoAudio(o),
                o => h.LoadPrioritizeMusicOverVideoAudio(o),
                () => h.GetGlobalPrioritizeMusicOverVideoAudio()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelEnableMusicOnScreenDisplay,
                o => h.SaveEnableMusicOnScreenDisplay(o),
                o => h.LoadEnableMusicOnScreenDisplay(o),
                () => h.GetGlobalEnableMusicOnScreenDisplay()));

            // Every volume list gets the same 21 choices from GetVolumes, keyed by the bare number
            // and shown with a percent sign. For example, 35 becomes key "35" and text "35%". The
            // choices are built only when the item invokes the delegate.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelMasterVolume,
                o => h.SaveVolumeMaster(o),
                o => h.LoadVolumeMaster(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeMaster(),
                false));

            // Video and music volume leave out the trailing false that master volume passes,
            // unlike the startup, navigation, select, back and attract-mode volume lists that
            // follow.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelVideoVolume,
                o => h.SaveVolumeVideo(o),
                o => h.LoadVolumeVideo(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeVideo()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelMusicVolume,
                o => h.SaveVolumeMusic(o),
                o => h.LoadVolumeMusic(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeMusic()));

            // Each volume list rebuilds its own dictionary from GetVolumes, so changing the step
            // or range there changes every volume list on this page at once.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelStartupSoundVolume,
                o => h.SaveVolumeStartupSound(o),
                o => h.LoadVolumeStartupSound(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeStartupSound(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelNavigationSoundVolume,
                o => h.SaveVolumeNavigationSound(o),
                o => h.LoadVolumeNavigationSound(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeNavigationSound(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelSelectSoundVolume,
                o => h.SaveVolumeSelectSound(o),
                o => h.LoadVolumeSelectSound(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeSelectSound(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelBackSoundVolume,
                o => h.SaveVolumeBackSound(o),
                o => h.LoadVolumeBackSound(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeBackSound(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelAttractModeMasterVolume,
                o => h.SaveVolumeAttractModeMaster(o),
                o => h.LoadVolumeAttractModeMaster(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeAttractModeMaster(),
                false));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelAttractModeNavigationSoundVolume,
                o => h.SaveVolumeAttractModeNavigationSound(o),
                o => h.LoadVolumeAttractModeNavigationSound(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeAttractModeNavigationSound(),
                false));

            // Background music volume is the last item and, like video and music volume, leaves
            // out the trailing flag.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelBackgroundMusicVolume,
                o => h.SaveVolumeBackgroundMusic(o),
                o => h.LoadVolumeBackgroundMusic(o),
                () => GetVolumes().ToDictionary(v => v.ToString(), v => v.ToString() + '%'),
                () => h.GetGlobalVolumeBackgroundMusic()));

            // Lowered only after every item has been added, right before the finished page is
            // handed back.
            IsBuildingSoundPage = false;

            return page;
        }

        /// <summary>
        /// Builds the transitions page in the same way: one handler over the chosen and global
        /// settings, and one list item per transition setting.
        /// </summary>
        public static OptionsPage GetTransitionsPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            var page = new OptionsPage(Strings.LabelTransitions);
            var settings = specific ?? global;
            // Here the edit target goes into the field named settings and the global object into
            // _Global.
            var h = new TransitionOptionHandlers { settings = settings, _Global = global };

            // All thirteen transition lists share the same choices from
            // TransitionType.GetDictionary(), fetched again each time an item invokes its
            // delegate, so adding a transition type there offers it in every list.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelScreenTransition,
                o => h.SaveScreenTransition(o),
                o => h.LoadScreenTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalScreenTransition()));

            // The label says background transition but the handler methods are the Filters ones,
            // so the label and the stored setting follow different names.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelBackgroundTransition,
                o => h.SaveFiltersBackgroundTransition(o),
                o => h.LoadFiltersBackgroundTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalFiltersBackgroundTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameBackgroundTransition,
                o => h.SaveGameBackgroundTransition(o),
                o => h.LoadGameBackgroundTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalGameBackgroundTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameMainImageTransition,
                o => h.SaveGameMainImageTransition(o),
                o => h.LoadGameMainImageTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalGameMainImageTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameImageVideoTransition,
                o => h.SaveGameImageVideoTransition(o),
                o => h.LoadGameImageVideoTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalGameImageVideoTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGamesListTransition,
                o => h.SaveGamesListTransition(o),
                o => h.LoadGamesListTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalGamesListTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameDetailsTransition,
                o => h.SaveGameDetailsTransition(o),
                o => h.LoadGameDetailsTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalGameDetailsTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelGameCoverFlowDetailsTransition,
                o => h.SaveGameCoverFlowDetailsTransition(o),
                o => h.LoadGameCoverFlowDetailsTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalGameCoverFlowDetailsTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelFiltersMainImageTransition,
                o => h.SaveFiltersImageTransition(o),
                o => h.LoadFiltersImageTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalFiltersImageTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelFiltersGameBoxesTransition,
                o => h.SaveFiltersBoxesTransition(o),
                o => h.LoadFiltersBoxesTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalFiltersBoxesTransition()));

            // The label is the platforms video transition, while the handler calls are the
            // FiltersPlatformVideo methods.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelPlatformsVideoTransition,
                o => h.SaveFiltersPlatformVideoTransition(o),
                o => h.LoadFiltersPlatformVideoTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalFiltersPlatformVideoTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelPlatformDetailsTransition,
                o => h.SavePlatformDetailsTransition(o),
                o => h.LoadPlatformDetailsTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalPlatformDetailsTransition()));

            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelPlatformsListTransition,
                o => h.SavePlatformsListTransition(o),
                o => h.LoadPlatformsListTransition(o),
                () => TransitionType.GetDictionary(),
                () => h.GetGlobalPlatformsListTransition()));

            return page;
        }

        /// <summary>
        /// Builds the images page, which holds image-type, clear-logo, background and cover-flow
        /// settings.
        /// </summary>
        public static OptionsPage GetImagesPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            var page = new OptionsPage(Strings.LabelImages);
            var settings = specific ?? global;
            // This handler stores the edit target in m_Settings and the global object in global.
            var h = new ImageOptionHandlers { m_Settings = settings, global = global };

            // The game image type is offered only on the global page, because this branch runs
            // only when no specific settings object was passed.
            if (specific == null)
            {
                // The choices are the Type of each entry in PlatformFolder.ImageTypes, used as
                // both key and text, and ToDictionary throws if two entries share a Type. The last
                // argument is null, so this item has no global-value delegate, which fits because
                // it exists only on the global page.
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelGameImageType,
                    o => h.SaveGameImageType(o),
                    o => h.LoadGameImageType(o),
                    () => PlatformFolder.ImageTypes.ConvertAll(t => t.Type).ToDictionary(s => s, s => s),
                    null));
            }

            // The clear-logo, banner and background check boxes that follow all use the
            // four-argument form with a global getter from the same handler.
            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShowClearLogoInGameDetails,
                o => h.SaveGameDetailsClearLogos(o),
                o => h.LoadGameDetailsClearLogos(o),
                () => h.GetGlobalGameDetailsClearLogos()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShowPlatformClearLogoInGamesList,
                o => h.SaveGamesListPlatformClearLogos(o),
                o => h.LoadGamesListPlatformClearLogos(o),
                () => h.GetGlobalGamesListPlatformClearLogos()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelShowBannerImages,
                o => h.SaveShowPlatformBannerImages(o),
                o => h.LoadShowPlatformBannerImages(o),
                () => h.GetGlobalShowPlatformBannerImages()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformFanartBackgrounds,
                o => h.SaveFiltersPlatformFanartBackgrounds(o),
                o => h.LoadFiltersPlatformFanartBackgrounds(o),
                () => h.GetGlobalFiltersPlatformFanartBackgrounds()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformDeviceImageBackgrounds,
                o => h.SaveFiltersPlatformDeviceImageBackgrounds(o),
                o => h.LoadFiltersPlatformDeviceImageBackgrounds(o),
                () => h.GetGlobalFiltersPlatformDeviceImageBackgrounds()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformClearLogoBackgrounds,
                o => h.SaveFiltersPlatformClearLogoBackgrounds(o),
                o => h.LoadFiltersPlatformClearLogoBackgrounds(o),
                () => h.GetGlobalFiltersPlatformClearLogoBackgrounds()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUseRandomGameImageBackgroundsForFilters,
                o => h.SaveFiltersRandomGameImageBackgrounds(o),
                o => h.LoadFiltersRandomGameImageBackgrounds(o),
                () => h.GetGlobalFiltersRandomGameImageBackgrounds()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelPreferClearLogoForMainPlatformImage,
                o => h.SaveFiltersPreferPlatformClearLogo(o),
                o => h.LoadFiltersPreferPlatformClearLogo(o),
                () => h.GetGlobalFiltersPreferPlatformClearLogo()));

            // Each quality option is keyed by its Quality value converted with
            // ToStandardPascalCaseString and shown with its own Text, so two options with the same
            // converted Quality would make ToDictionary throw.
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelCoverFlowImageQuality,
                o => h.SaveCoverFlowImageQuality(o),
                o => h.LoadCoverFlowImageQuality(o),
                () => CoverFlowItemsControl.QualityOptions.ToDictionary(i => i.Quality.ToStandardPascalCaseString(), i => i.Text),
                () => h.GetGlobalCoverFlowImageQuality()));

            // Each reflection option's Visibility is used as the key, and its text is that value
            // as a share of 255, rounded to a whole percent. For example, 128 gives 128 / 255.0 *
            // 100.0 = 50.196..., formatted with "0" as "50%". 255 gives "100%" and 0 gives "0%".
            page.MenuItems.Add(new OptionsListItem(
                Strings.LabelCoverFlowReflectionOpacity,
                o => h.SaveCoverFlowReflectionOpacity(o),
                o => h.LoadCoverFlowReflectionOpacity(o),
                () => CoverFlowItemsControl.ReflectionOpacityOptions.ConvertAll(i => i.Visibility).ToDictionary(i => i.ToString(), i => (i / 255.0 * 100.0).ToString("0") + "%"),
                () => h.GetGlobalCoverFlowReflectionOpacity()));

            // The page holds eleven items when built for the global settings and ten when a
            // specific object is given.
            return page;
        }

        /// <summary>
        /// Builds the videos page: the playback engine choice plus the game and platform
        /// background-video check boxes.
        /// </summary>
        public static OptionsPage GetVideosPage(BigBoxSettings global, BigBoxSettings specific = null)
        {
            var page = new OptionsPage(Strings.LabelVideos);
            var settings = specific ?? global;
            // As on the transitions page, the handler's fields are settings for the edit target
            // and _Global for the global object.
            var h = new VideoOptionHandlers { settings = settings, _Global = global };

            // The playback engine item is added only on the global page. GetVideoPlaybackEngines
            // is passed as a method group to supply the choices, and null is passed for the
            // global-value delegate.
            if (specific == null)
            {
                // The stored key is the player name ("VLC", ...) and the shown text its label.
                page.MenuItems.Add(new OptionsListItem(
                    Strings.LabelVideoPlaybackEngine,
                    o => h.SaveVideoPlaybackEngine(o),
                    o => h.LoadVideoPlaybackEngine(o),
                    GetVideoPlaybackEngines,
                    null));
            }

            // The three check boxes below appear on both the global and the specific page, and
            // each reads its global value from the handler's _Global object.
            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUseGameBackgroundVideos,
                o => h.SaveGamesUseBackgroundVideos(o),
                o => h.LoadGamesUseBackgroundVideos(o),
                () => h.GetGlobalGamesUseBackgroundVideos()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUsePlatformBackgroundVideos,
                o => h.SavePlatformsUseBackgroundVideos(o),
                o => h.LoadPlatformsUseBackgroundVideos(o),
                () => h.GetGlobalPlatformsUseBackgroundVideos()));

            page.MenuItems.Add(new OptionsCheckBoxItem(
                Strings.LabelUseRandomGameVideosForPlatformVideos,
                o => h.SavePlatformsUseRandomGameVideos(o),
                o => h.LoadPlatformsUseRandomGameVideos(o),
                () => h.GetGlobalPlatformsUseRandomGameVideos()));

            // The page holds four items for the global settings and three when a specific settings
            // object is passed.
            return page;
        }

        // The volume choices of the sound page: 0 to 100 percent in steps of 5.
        private static System.Collections.Generic.IEnumerable<int> GetVolumes() => Enumerable.Range(0, 21).Select(v => v * 5);
    }
}
