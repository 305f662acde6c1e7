/*
 * Builds two controller option pages. On the settings page, each row gets a save lambda first and
 * a load lambda second. The save lambda copies the item's value into one BigBoxSettings property,
 * and the load lambda copies that property back into the item. Both capture the settings object
 * passed in, so edits land on that instance whenever OptionsCheckBoxItem or OptionsListItem runs
 * them. The mappings page takes no settings object: each row only pairs a display label with an
 * InputAction, and OptionsControllerBindingItem decides where a binding is read or stored. Both
 * methods build a new page on every call.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.GameControllers;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Builds three checkboxes and a device list. Like the keyboard page, each row copies one
        /// BigBoxSettings value in and out through a getter and setter lambda. Nothing here ties
        /// UseAllControllers to the chosen device, so both are stored independently as the user
        /// sets them.
        /// </summary>
        public static OptionsPage GetGameControllersPage( BigBoxSettings s )
        {
            // GetCurrentDevices is handed to the list item without being called here, so the
            // device list is fetched whenever OptionsListItem invokes it, not once when the page
            // is built. The selected key is written back to GamepadId unchanged.
            return new OptionsPage( Strings.LabelController )
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem( Strings.LabelEnableGameControllers, item => s.EnableGameControllers = item.Value, item => item.Value = s.EnableGameControllers ),
                    new OptionsCheckBoxItem( Strings.LabelUseAllControllers, item => s.UseAllControllers = item.Value, item => item.Value = s.UseAllControllers ),
                    new OptionsListItem( Strings.LabelDevice, item => s.GamepadId = item.Value, item => item.Value = s.GamepadId, GameControllerHandler.GetCurrentDevices ),
                    new OptionsCheckBoxItem( Strings.LabelProblematicControllerCompatibility, item => s.ProblematicControllerCompatibility = item.Value, item => item.Value = s.ProblematicControllerCompatibility ),
                },
            };
        }

        /// <summary>
        /// Builds one row per InputAction, in the listed order. Several labels are worded
        /// differently from their action: LabelPlayMusic is paired with PlaySelectedGameVideo,
        /// LabelNextMusicTrack and LabelPreviousMusicTrack with NextVideo and PreviousVideo,
        /// LabelSpinWheelWhilePressed with RandomGame, LabelShowDiscoveryCenter with
        /// DisplayPlatformHome, LabelShowGameDetailsScreen with DisplayContextMenu and
        /// LabelCloseTheActiveWindow with DismissOverlay. Find a row by its action, not its label.
        /// Three rows here, CloseTheActiveWindow, ShowValtaLor and ScreenCapture, have no
        /// counterpart on the keyboard mappings page.
        /// </summary>
        public static OptionsPage GetGameControllerMappingsPage()
        {
            // Writing MenuItems = { ... } without new is a collection initializer. It calls Add on
            // whatever collection the property returns once the OptionsPage constructor has run,
            // rather than assigning a new one, so MenuItems must already be non-null or building
            // the page throws. The first four rows use the Navigate labels, while the keyboard
            // page labels its first four rows LabelUp through LabelRight, so searching one page's
            // labels will not find the other page's rows.
            return new OptionsPage( Strings.LabelControllerMappings )
            {
                MenuItems =
                {
                    new OptionsControllerBindingItem( Strings.LabelNavigateUp, InputAction.MenuUp ),
                    new OptionsControllerBindingItem( Strings.LabelNavigateDown, InputAction.MenuDown ),
                    new OptionsControllerBindingItem( Strings.LabelNavigateLeft, InputAction.MenuLeft ),
                    new OptionsControllerBindingItem( Strings.LabelNavigateRight, InputAction.MenuRight ),
                    new OptionsControllerBindingItem( Strings.LabelSelect, InputAction.Accept ),
                    new OptionsControllerBindingItem( Strings.LabelBack, InputAction.Return ),
                    new OptionsControllerBindingItem( Strings.LabelPlay, InputAction.PlaySelectedGame ),
                    new OptionsControllerBindingItem( Strings.LabelViewImages, InputAction.ShowImages ),
                    new OptionsControllerBindingItem( Strings.LabelView3dModel, InputAction.ViewModel ),
                    new OptionsControllerBindingItem( Strings.LabelSetStarRating, InputAction.SetStarRating ),
                    new OptionsControllerBindingItem( Strings.LabelViewGameAchievements, InputAction.ViewGameAchievements ),
                    new OptionsControllerBindingItem( Strings.LabelViewAchievementsProfile, InputAction.ViewAchievementsProfile ),
                    new OptionsControllerBindingItem( Strings.LabelViewCommunityHighScores, InputAction.ViewCommunityHighScores ),
                    new OptionsControllerBindingItem( Strings.LabelPageUp, InputAction.Previous ),
                    new OptionsControllerBindingItem( Strings.LabelPageDown, InputAction.Next ),
                    new OptionsControllerBindingItem( Strings.LabelFlipBox, InputAction.FlipBoxArt ),
                    new OptionsControllerBindingItem( Strings.LabelPlayMusic, InputAction.PlaySelectedGameVideo ),
                    new OptionsControllerBindingItem( Strings.LabelExit, InputAction.Exit ),
                    new OptionsControllerBindingItem( Strings.LabelIncreaseVolume, InputAction.IncreaseVolume ),
                    new OptionsControllerBindingItem( Strings.LabelDecreaseVolume, InputAction.DecreaseVolume ),
                    new OptionsControllerBindingItem( Strings.LabelSwitchView, InputAction.ChangeView ),
                    new OptionsControllerBindingItem( Strings.LabelSwitchTheme, InputAction.ChangeTheme ),
                    new OptionsControllerBindingItem( Strings.LabelSwitchImageType, InputAction.ChangeVideoImageMode ),
                    new OptionsControllerBindingItem( Strings.LabelShowGameDetailsScreen, InputAction.DisplayContextMenu ),
                    new OptionsControllerBindingItem( Strings.LabelSearch, InputAction.Search ),
                    new OptionsControllerBindingItem( Strings.LabelFilter, InputAction.Filter ),
                    new OptionsControllerBindingItem( Strings.LabelNextMusicTrack, InputAction.NextVideo ),
                    new OptionsControllerBindingItem( Strings.LabelPreviousMusicTrack, InputAction.PreviousVideo ),
                    new OptionsControllerBindingItem( Strings.LabelStartAttractMode, InputAction.StartAttractMode ),
                    new OptionsControllerBindingItem( Strings.LabelSpinWheelWhilePressed, InputAction.RandomGame ),
                    new OptionsControllerBindingItem( Strings.LabelShowDiscoveryCenter, InputAction.DisplayPlatformHome ),
                    new OptionsControllerBindingItem( Strings.LabelShowAllGames, InputAction.DisplayAllGames ),
                    new OptionsControllerBindingItem( Strings.LabelShowPlatforms, InputAction.DisplayPlatforms ),
                    new OptionsControllerBindingItem( Strings.LabelShowPlatformCategories, InputAction.DisplayPlatformCategories ),
                    new OptionsControllerBindingItem( Strings.LabelShowPlaylists, InputAction.DisplayPlaylists ),
                    new OptionsControllerBindingItem( Strings.LabelShowGenres, InputAction.DisplayGenres ),
                    new OptionsControllerBindingItem( Strings.LabelShowDevelopers, InputAction.DisplayDevelopers ),
                    new OptionsControllerBindingItem( Strings.LabelShowPublishers, InputAction.DisplayPublishers ),
                    new OptionsControllerBindingItem( Strings.LabelShowRatings, InputAction.DisplayRatings ),
                    new OptionsControllerBindingItem( Strings.LabelShowPlayModes, InputAction.DisplayPlayModes ),
                    new OptionsControllerBindingItem( Strings.LabelShowRegions, InputAction.DisplayRegions ),
                    new OptionsControllerBindingItem( Strings.LabelShowSeries, InputAction.DisplaySeries ),
                    new OptionsControllerBindingItem( Strings.LabelShowStatuses, InputAction.DisplayStatuses ),
                    new OptionsControllerBindingItem( Strings.LabelShowSources, InputAction.DisplaySources ),
                    new OptionsControllerBindingItem( Strings.LabelZoomIn, InputAction.ZoomIn ),
                    new OptionsControllerBindingItem( Strings.LabelZoomOut, InputAction.ZoomOut ),
                    new OptionsControllerBindingItem( Strings.LabelLockUnlock, InputAction.Lock ),
                    new OptionsControllerBindingItem( Strings.LabelCloseTheActiveWindow, InputAction.DismissOverlay ),
                    new OptionsControllerBindingItem( Strings.LabelShowValtaLor, InputAction.ShowValtaLor ),
                    new OptionsControllerBindingItem( Strings.LabelShowPauseScreen, InputAction.ShowSystemPauseScreen ),
                    new OptionsControllerBindingItem( Strings.LabelScreenCapture, InputAction.ScreenCapture ),
                    new OptionsControllerBindingItem( Strings.LabelViewSystemMenu, InputAction.ShowSystemMenu ),
                    new OptionsControllerBindingItem( Strings.LabelOpenIndex, InputAction.OpenIndex ),
                    new OptionsControllerBindingItem( Strings.LabelRotateModelUp, InputAction.RotateModelUp ),
                    new OptionsControllerBindingItem( Strings.LabelRotateModelDown, InputAction.RotateModelDown ),
                    new OptionsControllerBindingItem( Strings.LabelRotateModelLeft, InputAction.RotateModelLeft ),
                    new OptionsControllerBindingItem( Strings.LabelRotateModelRight, InputAction.RotateModelRight )
                },
            };

        }
    }
}
