/*
 * Builds the keyboard mappings page, where each row holds up to four keys for one action, tied to
 * four numbered BigBoxSettings properties. A handler object bound to the settings supplies the
 * save and load delegates for the earlier rows. Later rows write the same copying inline, as
 * lambdas that capture the settings object directly. OptionsKeyboardMappingItem decides when each
 * delegate runs, so the save and load pair of a row is the only link between the keys shown and
 * the keys stored.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Builds a new page on each call. Its rows read from and write to the given settings
        /// object. Each row gets a save action that copies the item's four keys (Value1..Value4) into
        /// the four BigBoxSettings keys of its action and a load action that copies them back, from
        /// KeyboardMappingOptionHandlers where it has the pair, else inline. Both actions capture s, so edits land on that same
        /// instance. Both actions of a row must name the same properties, or the value shown and
        /// the value saved drift apart. To add an action, add its Keyboard* properties and a row. The action list differs from the controller bindings page, so a new action
        /// has to be added to each page separately. Only the pause-screen row passes a fourth
        /// argument, false. Every other row leaves it at the constructor default, and
        /// OptionsKeyboardMappingItem decides its effect, so keep it with that row when reordering.
        /// Nothing here checks s for null, and each lambda dereferences it when it runs.
        /// </summary>
        public static OptionsPage GetKeyboardMappingsPage( BigBoxSettings s )
        {
            // The object initializer sets settings before any delegate is taken from h, so every
            // h.Save and h.Load method group below is bound to this one instance, already pointing
            // at s, the same object the inline lambdas capture. A page built from another settings
            // object gets its own handler instance. The StartAttractMode row mixes the two styles:
            // it saves through h.SaveKeyboardStartAttractMode but loads inline. Any change to the
            // properties that row uses must be made in both places.
            var h = new KeyboardMappingOptionHandlers { settings = s };
            // Property names are not uniform. Most rows leave the first key unsuffixed and number
            // the rest 2 to 4, as KeyboardWheelSpin does, but ViewSystemMenu, OpenIndex and the
            // four RotateModel rows number the first key 1, so copy the exact names when adding a
            // row. The pause row keeps a single key: save writes only Value1 to KeyboardGamePause,
            // and load passes that key plus three zeros to SetAllValues. For example, with keys
            // set in slots 1 and 2, only the first is stored, and reloading fills slots 2 to 4
            // with 0.
            return new OptionsPage( Strings.LabelKeyboardMappings )
            {
                MenuItems =
                {
                    new OptionsKeyboardMappingItem( Strings.LabelUp, h.SaveKeyboardUp, h.LoadKeyboardUp ),
                    new OptionsKeyboardMappingItem( Strings.LabelDown, h.SaveKeyboardDown, h.LoadKeyboardDown ),
                    new OptionsKeyboardMappingItem( Strings.LabelLeft, h.SaveKeyboardLeft, h.LoadKeyboardLeft ),
                    new OptionsKeyboardMappingItem( Strings.LabelRight, h.SaveKeyboardRight, h.LoadKeyboardRight ),
                    new OptionsKeyboardMappingItem( Strings.LabelSelect, h.SaveKeyboardSelect, h.LoadKeyboardSelect ),
                    new OptionsKeyboardMappingItem( Strings.LabelBack, h.SaveKeyboardBack, h.LoadKeyboardBack ),
                    new OptionsKeyboardMappingItem( Strings.LabelPlay, h.SaveKeyboardPlay, h.LoadKeyboardPlay ),
                    new OptionsKeyboardMappingItem( Strings.LabelPageUp, h.SaveKeyboardPageUp, h.LoadKeyboardPageUp ),
                    new OptionsKeyboardMappingItem( Strings.LabelPageDown, h.SaveKeyboardPageDown, h.LoadKeyboardPageDown ),
                    new OptionsKeyboardMappingItem( Strings.LabelFlipBox, h.SaveKeyboardFlipBox, h.LoadKeyboardFlipBox ),
                    new OptionsKeyboardMappingItem( Strings.LabelPlayMusic, h.SaveKeyboardPlayMusic, h.LoadKeyboardPlayMusic ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewImages, h.SaveKeyboardViewImages, h.LoadKeyboardViewImages ),
                    new OptionsKeyboardMappingItem( Strings.LabelView3dModel, h.SaveKeyboardViewModel, h.LoadKeyboardViewModel ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewGameAchievements, h.SaveKeyboardShowAchievements, h.LoadKeyboardShowAchievements ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewAchievementsProfile, h.SaveKeyboardShowAchievementProfile, h.LoadKeyboardShowAchievementProfile ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewCommunityHighScores, h.SaveKeyboardShowHighScores, h.LoadKeyboardShowHighScores ),
                    new OptionsKeyboardMappingItem( Strings.LabelSetStarRating, h.SaveKeyboardSetStarRating, h.LoadKeyboardSetStarRating ),
                    new OptionsKeyboardMappingItem( Strings.LabelExit, h.SaveKeyboardExit, h.LoadKeyboardExit ),
                    new OptionsKeyboardMappingItem( Strings.LabelIncreaseVolume, h.SaveKeyboardVolumeUp, h.LoadKeyboardVolumeUp ),
                    new OptionsKeyboardMappingItem( Strings.LabelDecreaseVolume, h.SaveKeyboardVolumeDown, h.LoadKeyboardVolumeDown ),
                    new OptionsKeyboardMappingItem( Strings.LabelSwitchView, h.SaveKeyboardSwitchView, h.LoadKeyboardSwitchView ),
                    new OptionsKeyboardMappingItem( Strings.LabelSwitchTheme, h.SaveKeyboardSwitchTheme, h.LoadKeyboardSwitchTheme ),
                    new OptionsKeyboardMappingItem( Strings.LabelSwitchImageType, h.SaveKeyboardSwitchImageType, h.LoadKeyboardSwitchImageType ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowGameDetailsScreen, h.SaveKeyboardShowGameDetailsScreen, h.LoadKeyboardShowGameDetailsScreen ),
                    new OptionsKeyboardMappingItem( Strings.LabelSearch, h.SaveKeyboardSearch, h.LoadKeyboardSearch ),
                    new OptionsKeyboardMappingItem( Strings.LabelFilter, h.SaveKeyboardFilter, h.LoadKeyboardFilter ),
                    new OptionsKeyboardMappingItem( Strings.LabelNextMusicTrack, h.SaveKeyboardNextMusicTrack, h.LoadKeyboardNextMusicTrack ),
                    new OptionsKeyboardMappingItem( Strings.LabelPreviousMusicTrack, h.SaveKeyboardPreviousMusicTrack, h.LoadKeyboardPreviousMusicTrack ),
                    new OptionsKeyboardMappingItem( Strings.LabelStartAttractMode, h.SaveKeyboardStartAttractMode, item => item.SetAllValues( s.KeyboardStartAttractMode, s.KeyboardStartAttractMode2, s.KeyboardStartAttractMode3, s.KeyboardStartAttractMode4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelSpinWheelWhilePressed, item => { s.KeyboardWheelSpin = item.Value1; s.KeyboardWheelSpin2 = item.Value2; s.KeyboardWheelSpin3 = item.Value3; s.KeyboardWheelSpin4 = item.Value4; }, item => item.SetAllValues( s.KeyboardWheelSpin, s.KeyboardWheelSpin2, s.KeyboardWheelSpin3, s.KeyboardWheelSpin4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowDiscoveryCenter, item => { s.KeyboardShowDiscoveryCenter = item.Value1; s.KeyboardShowDiscoveryCenter2 = item.Value2; s.KeyboardShowDiscoveryCenter3 = item.Value3; s.KeyboardShowDiscoveryCenter4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowDiscoveryCenter, s.KeyboardShowDiscoveryCenter2, s.KeyboardShowDiscoveryCenter3, s.KeyboardShowDiscoveryCenter4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowAllGames, item => { s.KeyboardShowAllGames = item.Value1; s.KeyboardShowAllGames2 = item.Value2; s.KeyboardShowAllGames3 = item.Value3; s.KeyboardShowAllGames4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowAllGames, s.KeyboardShowAllGames2, s.KeyboardShowAllGames3, s.KeyboardShowAllGames4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlatforms, item => { s.KeyboardShowPlatforms = item.Value1; s.KeyboardShowPlatforms2 = item.Value2; s.KeyboardShowPlatforms3 = item.Value3; s.KeyboardShowPlatforms4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowPlatforms, s.KeyboardShowPlatforms2, s.KeyboardShowPlatforms3, s.KeyboardShowPlatforms4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlatformCategories, item => { s.KeyboardShowPlatformCategories = item.Value1; s.KeyboardShowPlatformCategories2 = item.Value2; s.KeyboardShowPlatformCategories3 = item.Value3; s.KeyboardShowPlatformCategories4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowPlatformCategories, s.KeyboardShowPlatformCategories2, s.KeyboardShowPlatformCategories3, s.KeyboardShowPlatformCategories4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlaylists, item => { s.KeyboardShowPlaylists = item.Value1; s.KeyboardShowPlaylists2 = item.Value2; s.KeyboardShowPlaylists3 = item.Value3; s.KeyboardShowPlaylists4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowPlaylists, s.KeyboardShowPlaylists2, s.KeyboardShowPlaylists3, s.KeyboardShowPlaylists4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowGenres, item => { s.KeyboardShowGenres = item.Value1; s.KeyboardShowGenres2 = item.Value2; s.KeyboardShowGenres3 = item.Value3; s.KeyboardShowGenres4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowGenres, s.KeyboardShowGenres2, s.KeyboardShowGenres3, s.KeyboardShowGenres4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowDevelopers, item => { s.KeyboardShowDevelopers = item.Value1; s.KeyboardShowDevelopers2 = item.Value2; s.KeyboardShowDevelopers3 = item.Value3; s.KeyboardShowDevelopers4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowDevelopers, s.KeyboardShowDevelopers2, s.KeyboardShowDevelopers3, s.KeyboardShowDevelopers4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPublishers, item => { s.KeyboardShowPublishers = item.Value1; s.KeyboardShowPublishers2 = item.Value2; s.KeyboardShowPublishers3 = item.Value3; s.KeyboardShowPublishers4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowPublishers, s.KeyboardShowPublishers2, s.KeyboardShowPublishers3, s.KeyboardShowPublishers4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowRatings, item => { s.KeyboardShowRatings = item.Value1; s.KeyboardShowRatings2 = item.Value2; s.KeyboardShowRatings3 = item.Value3; s.KeyboardShowRatings4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowRatings, s.KeyboardShowRatings2, s.KeyboardShowRatings3, s.KeyboardShowRatings4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPlayModes, item => { s.KeyboardShowPlayModes = item.Value1; s.KeyboardShowPlayModes2 = item.Value2; s.KeyboardShowPlayModes3 = item.Value3; s.KeyboardShowPlayModes4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowPlayModes, s.KeyboardShowPlayModes2, s.KeyboardShowPlayModes3, s.KeyboardShowPlayModes4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowRegions, item => { s.KeyboardShowRegions = item.Value1; s.KeyboardShowRegions2 = item.Value2; s.KeyboardShowRegions3 = item.Value3; s.KeyboardShowRegions4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowRegions, s.KeyboardShowRegions2, s.KeyboardShowRegions3, s.KeyboardShowRegions4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowSeries, item => { s.KeyboardShowSeries = item.Value1; s.KeyboardShowSeries2 = item.Value2; s.KeyboardShowSeries3 = item.Value3; s.KeyboardShowSeries4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowSeries, s.KeyboardShowSeries2, s.KeyboardShowSeries3, s.KeyboardShowSeries4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowStatuses, item => { s.KeyboardShowStatuses = item.Value1; s.KeyboardShowStatuses2 = item.Value2; s.KeyboardShowStatuses3 = item.Value3; s.KeyboardShowStatuses4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowStatuses, s.KeyboardShowStatuses2, s.KeyboardShowStatuses3, s.KeyboardShowStatuses4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowSources, item => { s.KeyboardShowSources = item.Value1; s.KeyboardShowSources2 = item.Value2; s.KeyboardShowSources3 = item.Value3; s.KeyboardShowSources4 = item.Value4; }, item => item.SetAllValues( s.KeyboardShowSources, s.KeyboardShowSources2, s.KeyboardShowSources3, s.KeyboardShowSources4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelZoomIn, item => { s.KeyboardPdfReaderZoomIn = item.Value1; s.KeyboardPdfReaderZoomIn2 = item.Value2; s.KeyboardPdfReaderZoomIn3 = item.Value3; s.KeyboardPdfReaderZoomIn4 = item.Value4; }, item => item.SetAllValues( s.KeyboardPdfReaderZoomIn, s.KeyboardPdfReaderZoomIn2, s.KeyboardPdfReaderZoomIn3, s.KeyboardPdfReaderZoomIn4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelZoomOut, item => { s.KeyboardPdfReaderZoomOut = item.Value1; s.KeyboardPdfReaderZoomOut2 = item.Value2; s.KeyboardPdfReaderZoomOut3 = item.Value3; s.KeyboardPdfReaderZoomOut4 = item.Value4; }, item => item.SetAllValues( s.KeyboardPdfReaderZoomOut, s.KeyboardPdfReaderZoomOut2, s.KeyboardPdfReaderZoomOut3, s.KeyboardPdfReaderZoomOut4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelLockUnlock, item => { s.KeyboardLockUnlock = item.Value1; s.KeyboardLockUnlock2 = item.Value2; s.KeyboardLockUnlock3 = item.Value3; s.KeyboardLockUnlock4 = item.Value4; }, item => item.SetAllValues( s.KeyboardLockUnlock, s.KeyboardLockUnlock2, s.KeyboardLockUnlock3, s.KeyboardLockUnlock4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelShowPauseScreen, item => s.KeyboardGamePause = item.Value1, item => item.SetAllValues( s.KeyboardGamePause, 0, 0, 0 ), false ),
                    new OptionsKeyboardMappingItem( Strings.LabelViewSystemMenu, item => { s.KeyboardViewSystemMenu1 = item.Value1; s.KeyboardViewSystemMenu2 = item.Value2; s.KeyboardViewSystemMenu3 = item.Value3; s.KeyboardViewSystemMenu4 = item.Value4; }, item => item.SetAllValues( s.KeyboardViewSystemMenu1, s.KeyboardViewSystemMenu2, s.KeyboardViewSystemMenu3, s.KeyboardViewSystemMenu4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelOpenIndex, item => { s.KeyboardOpenIndex1 = item.Value1; s.KeyboardOpenIndex2 = item.Value2; s.KeyboardOpenIndex3 = item.Value3; s.KeyboardOpenIndex4 = item.Value4; }, item => item.SetAllValues( s.KeyboardOpenIndex1, s.KeyboardOpenIndex2, s.KeyboardOpenIndex3, s.KeyboardOpenIndex4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelUp, item => { s.KeyboardRotateModelUp1 = item.Value1; s.KeyboardRotateModelUp2 = item.Value2; s.KeyboardRotateModelUp3 = item.Value3; s.KeyboardRotateModelUp4 = item.Value4; }, item => item.SetAllValues( s.KeyboardRotateModelUp1, s.KeyboardRotateModelUp2, s.KeyboardRotateModelUp3, s.KeyboardRotateModelUp4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelDown, item => { s.KeyboardRotateModelDown1 = item.Value1; s.KeyboardRotateModelDown2 = item.Value2; s.KeyboardRotateModelDown3 = item.Value3; s.KeyboardRotateModelDown4 = item.Value4; }, item => item.SetAllValues( s.KeyboardRotateModelDown1, s.KeyboardRotateModelDown2, s.KeyboardRotateModelDown3, s.KeyboardRotateModelDown4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelLeft, item => { s.KeyboardRotateModelLeft1 = item.Value1; s.KeyboardRotateModelLeft2 = item.Value2; s.KeyboardRotateModelLeft3 = item.Value3; s.KeyboardRotateModelLeft4 = item.Value4; }, item => item.SetAllValues( s.KeyboardRotateModelLeft1, s.KeyboardRotateModelLeft2, s.KeyboardRotateModelLeft3, s.KeyboardRotateModelLeft4 ) ),
                    new OptionsKeyboardMappingItem( Strings.LabelRotateModelRight, item => { s.KeyboardRotateModelRight1 = item.Value1; s.KeyboardRotateModelRight2 = item.Value2; s.KeyboardRotateModelRight3 = item.Value3; s.KeyboardRotateModelRight4 = item.Value4; }, item => item.SetAllValues( s.KeyboardRotateModelRight1, s.KeyboardRotateModelRight2, s.KeyboardRotateModelRight3, s.KeyboardRotateModelRight4 ) ),
                },
            };
        }
    }
}
