using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Builds a new page on each call. Its rows read from and write to the given settings
        /// object. Each row gets a getter lambda that copies a BigBoxSettings key into item.Key and
        /// a setter lambda that copies item.Key back. The closures capture s, so edits land on that
        /// same instance. Both lambdas of a row must name the same property, or the value shown and
        /// the value saved drift apart. To add an action, add a Key property to BigBoxSettings and
        /// a row here. The action list differs from the controller bindings page, so a new action
        /// has to be added to each page separately. Only the pause-screen row passes a fourth
        /// argument, false. Every other row leaves it at the constructor default, and
        /// OptionsKeyboardMappingItem decides its effect, so keep it with that row when reordering.
        /// Nothing here checks s for null, and each lambda dereferences it when it runs.
        /// </summary>
        public static OptionsPage GetKeyboardMappingsPage( BigBoxSettings s )
        {
            // MenuItems = { ... } is a collection initializer. It calls Add on the collection
            // OptionsPage already holds instead of assigning a new one, so OptionsPage must have a
            // non-null MenuItems by this point. Rows are added in the order listed, so moving a
            // line moves its row.
            return new OptionsPage( Strings.LabelKeyboardMappings )
            {
                MenuItems =
                {
                    new OptionsKeyboardMappingItem( Strings.LabelUp, item => item.Key = s.KeyUp, item => s.KeyUp = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelDown, item => item.Key = s.KeyDown, item => s.KeyDown = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelLeft, item => item.Key = s.KeyLeft, item => s.KeyLeft = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelRight, item => item.Key = s.KeyRight, item => s.KeyRight = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSelect, item => item.Key = s.KeySelect, item => s.KeySelect = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelBack, item => item.Key = s.KeyBack, item => s.KeyBack = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelPlay, item => item.Key = s.KeyPlay, item => s.KeyPlay = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelPageUp, item => item.Key = s.KeyPageUp, item => s.KeyPageUp = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelPageDown, item => item.Key = s.KeyPageDown, item => s.KeyPageDown = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelFlipBox, item => item.Key = s.KeyFlipBox, item => s.KeyFlipBox = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelPlayMusic, item => item.Key = s.KeyPlayMusic, item => s.KeyPlayMusic = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewImages, item => item.Key = s.KeyViewImages, item => s.KeyViewImages = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelView3dModel, item => item.Key = s.KeyView3dModel, item => s.KeyView3dModel = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewGameAchievements, item => item.Key = s.KeyViewGameAchievements, item => s.KeyViewGameAchievements = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewAchievementsProfile, item => item.Key = s.KeyViewAchievementsProfile, item => s.KeyViewAchievementsProfile = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewCommunityHighScores, item => item.Key = s.KeyViewCommunityHighScores, item => s.KeyViewCommunityHighScores = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSetStarRating, item => item.Key = s.KeySetStarRating, item => s.KeySetStarRating = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelExit, item => item.Key = s.KeyExit, item => s.KeyExit = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelIncreaseVolume, item => item.Key = s.KeyIncreaseVolume, item => s.KeyIncreaseVolume = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelDecreaseVolume, item => item.Key = s.KeyDecreaseVolume, item => s.KeyDecreaseVolume = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSwitchView, item => item.Key = s.KeySwitchView, item => s.KeySwitchView = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSwitchTheme, item => item.Key = s.KeySwitchTheme, item => s.KeySwitchTheme = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSwitchImageType, item => item.Key = s.KeySwitchImageType, item => s.KeySwitchImageType = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowGameDetailsScreen, item => item.Key = s.KeyShowGameDetailsScreen, item => s.KeyShowGameDetailsScreen = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSearch, item => item.Key = s.KeySearch, item => s.KeySearch = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelFilter, item => item.Key = s.KeyFilter, item => s.KeyFilter = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelNextMusicTrack, item => item.Key = s.KeyNextMusicTrack, item => s.KeyNextMusicTrack = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelPreviousMusicTrack, item => item.Key = s.KeyPreviousMusicTrack, item => s.KeyPreviousMusicTrack = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelStartAttractMode, item => item.Key = s.KeyStartAttractMode, item => s.KeyStartAttractMode = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelSpinWheelWhilePressed, item => item.Key = s.KeySpinWheelWhilePressed, item => s.KeySpinWheelWhilePressed = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowDiscoveryCenter, item => item.Key = s.KeyShowDiscoveryCenter, item => s.KeyShowDiscoveryCenter = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowAllGames, item => item.Key = s.KeyShowAllGames, item => s.KeyShowAllGames = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlatforms, item => item.Key = s.KeyShowPlatforms, item => s.KeyShowPlatforms = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlatformCategories, item => item.Key = s.KeyShowPlatformCategories, item => s.KeyShowPlatformCategories = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlaylists, item => item.Key = s.KeyShowPlaylists, item => s.KeyShowPlaylists = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowGenres, item => item.Key = s.KeyShowGenres, item => s.KeyShowGenres = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowDevelopers, item => item.Key = s.KeyShowDevelopers, item => s.KeyShowDevelopers = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPublishers, item => item.Key = s.KeyShowPublishers, item => s.KeyShowPublishers = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowRatings, item => item.Key = s.KeyShowRatings, item => s.KeyShowRatings = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlayModes, item => item.Key = s.KeyShowPlayModes, item => s.KeyShowPlayModes = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowRegions, item => item.Key = s.KeyShowRegions, item => s.KeyShowRegions = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowSeries, item => item.Key = s.KeyShowSeries, item => s.KeyShowSeries = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowStatuses, item => item.Key = s.KeyShowStatuses, item => s.KeyShowStatuses = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowSources, item => item.Key = s.KeyShowSources, item => s.KeyShowSources = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelZoomIn, item => item.Key = s.KeyZoomIn, item => s.KeyZoomIn = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelZoomOut, item => item.Key = s.KeyZoomOut, item => s.KeyZoomOut = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelLockUnlock, item => item.Key = s.KeyLockUnlock, item => s.KeyLockUnlock = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPauseScreen, item => item.Key = s.KeyShowPauseScreen, item => s.KeyShowPauseScreen = item.Key, false ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewSystemMenu, item => item.Key = s.KeyViewSystemMenu, item => s.KeyViewSystemMenu = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelOpenIndex, item => item.Key = s.KeyOpenIndex, item => s.KeyOpenIndex = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelUp, item => item.Key = s.KeyRotateModelUp, item => s.KeyRotateModelUp = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelDown, item => item.Key = s.KeyRotateModelDown, item => s.KeyRotateModelDown = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelLeft, item => item.Key = s.KeyRotateModelLeft, item => s.KeyRotateModelLeft = item.Key ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelRight, item => item.Key = s.KeyRotateModelRight, item => s.KeyRotateModelRight = item.Key ),
                },
            };
        }
    }
}
