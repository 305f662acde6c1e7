/*
 * Connects the options pages' check boxes and keyboard-mapping rows to BigBoxSettings properties,
 * with one small method per option. In the three check-box classes, a Save method copies an item's
 * value into the writable settings field. A Load method copies the same property back into the
 * item, and a GetGlobal method returns that property from a second field, global. The keyboard
 * class copies four slot values per action into four numbered properties and reads them back
 * through one SetAllValues call. Every method dereferences a public settings field that nothing in
 * these classes assigns, and no method validates, copies or caches a value.
 */
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Converters;
using Unbroken.ValtaLor.Windows.Data;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        private sealed partial class GameDetailsMenuOptionHandlers
        {
            /// <summary>
            /// Every Save member of this class writes here and every Load member reads here. If it
            /// is null, each of those members throws NullReferenceException at its property access.
            /// </summary>
            public BigBoxSettings m_Settings;
            /// <summary>
            /// Only the GetGlobal members read this field, and no member of the class writes
            /// through it. It may be the same object as m_Settings or a different one, and the bool
            /// members' results depend on which.
            /// </summary>
            public BigBoxSettings global;

            /// <summary>
            /// Each check-box option here is handled by three members, in this order. The first
            /// copies the item into m_Settings, the second copies m_Settings back into the
            /// item, and the bool one reads the same property from global. The first two
            /// must name the same property; otherwise a toggle is stored in one place and
            /// redisplayed from another.
            /// </summary>
            internal void SaveShowGameMenuViewVideoFullscreen(OptionsCheckBoxItem item)
            {
                // The property takes item.Value at once and no earlier value is kept here. Undoing
                // a toggle therefore relies on the caller holding its own copy of the previous
                // value.
                m_Settings.ShowGameMenuViewVideoFullscreen = item.Value;
            }

            /// <summary>
            /// Must read the property SaveShowGameMenuViewVideoFullscreen writes, so that a reload of the page shows
            /// the value just chosen.
            /// </summary>
            internal void LoadShowGameMenuViewVideoFullscreen(OptionsCheckBoxItem item)
            {
                // Any value the item held before is replaced. Running the matching Save and then
                // this on the same item leaves the item as it was, because both use
                // ShowGameMenuViewVideoFullscreen.
                item.Value = m_Settings.ShowGameMenuViewVideoFullscreen;
            }

            /// <summary>
            /// Reads global, not m_Settings. A value written by SaveShowGameMenuViewVideoFullscreen shows
            /// here only when both fields refer to the same settings object.
            /// </summary>
            internal bool GetGlobalShowGameMenuViewVideoFullscreen()
            {
                // Example: global and m_Settings are two different objects and global holds false.
                // Toggling the item to true and calling SaveShowGameMenuViewVideoFullscreen sets
                // m_Settings to true, while this member still returns false.
                return global.ShowGameMenuViewVideoFullscreen;
            }

            /// <summary>
            /// This is the model counterpart of the video option above. It writes
            /// ShowGameMenuViewModelFullscreen on m_Settings, which is the property its Load reads.
            /// </summary>
            internal void SaveShowGameMenuViewModelFullscreen(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuViewModelFullscreen = item.Value;
            }

            /// <summary>
            /// Reads m_Settings, so it shows the last Save even when global is a separate object.
            /// </summary>
            internal void LoadShowGameMenuViewModelFullscreen(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuViewModelFullscreen;
            }

            /// <summary>
            /// Reads global, like every bool member of this class. The value toggled
            /// through SaveShowGameMenuViewModelFullscreen is not seen here unless both fields refer to the same settings.
            /// </summary>
            internal bool GetGlobalShowGameMenuViewModelFullscreen()
            {
                return global.ShowGameMenuViewModelFullscreen;
            }

            /// <summary>
            /// FlipBox option. Save, Load and GetGlobal below all use ShowGameMenuFlipBox, so
            /// renaming the property means changing all three.
            /// </summary>
            internal void SaveShowGameMenuFlipBox(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuFlipBox = item.Value;
            }

            /// <summary>
            /// Refreshes the check box from m_Settings. A null item or a null m_Settings makes this
            /// throw NullReferenceException.
            /// </summary>
            internal void LoadShowGameMenuFlipBox(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuFlipBox;
            }

            /// <summary>
            /// Returns the global value, not what the check box shows. The two differ whenever
            /// m_Settings is a separate object that has been changed.
            /// </summary>
            internal bool GetGlobalShowGameMenuFlipBox()
            {
                return global.ShowGameMenuFlipBox;
            }

            /// <summary>
            /// Favorite option. The value goes only to m_Settings, so global keeps its own value
            /// unless it is the same object.
            /// </summary>
            internal void SaveShowGameMenuFavorite(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuFavorite = item.Value;
            }

            /// <summary>
            /// Pairs with SaveShowGameMenuFavorite through the single property
            /// ShowGameMenuFavorite.
            /// </summary>
            internal void LoadShowGameMenuFavorite(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuFavorite;
            }

            internal bool GetGlobalShowGameMenuFavorite()
            {
                return global.ShowGameMenuFavorite;
            }

            /// <summary>
            /// Hidden option. Like every Save in this class, it writes to m_Settings.
            /// </summary>
            internal void SaveShowGameMenuHidden(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuHidden = item.Value;
            }

            /// <summary>
            /// Shows the value SaveShowGameMenuHidden last wrote, because both use
            /// m_Settings.ShowGameMenuHidden.
            /// </summary>
            internal void LoadShowGameMenuHidden(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuHidden;
            }

            /// <summary>
            /// Same split as the other bool members: the write goes to m_Settings, while this
            /// reads global.
            /// </summary>
            internal bool GetGlobalShowGameMenuHidden()
            {
                return global.ShowGameMenuHidden;
            }

            /// <summary>
            /// Broken option. item.Value goes into ShowGameMenuBroken on m_Settings with nothing
            /// checked first.
            /// </summary>
            internal void SaveShowGameMenuBroken(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuBroken = item.Value;
            }

            /// <summary>
            /// Reads back the Broken property from m_Settings, so a reload matches the last save.
            /// </summary>
            internal void LoadShowGameMenuBroken(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuBroken;
            }

            /// <summary>
            /// Reads global.ShowGameMenuBroken and ignores the item entirely.
            /// </summary>
            internal bool GetGlobalShowGameMenuBroken()
            {
                return global.ShowGameMenuBroken;
            }

            /// <summary>
            /// Completed option. Each of the three members below names ShowGameMenuCompleted, which
            /// keeps save, reload and global read on one property.
            /// </summary>
            internal void SaveShowGameMenuCompleted(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuCompleted = item.Value;
            }

            /// <summary>
            /// Overwrites the item with the stored Completed value.
            /// </summary>
            internal void LoadShowGameMenuCompleted(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuCompleted;
            }

            internal bool GetGlobalShowGameMenuCompleted()
            {
                return global.ShowGameMenuCompleted;
            }

            /// <summary>
            /// Lock/unlock option. Unlike the properties around it, this one has no Menu in its
            /// name; all three members use ShowGameLockUnlock.
            /// </summary>
            internal void SaveShowGameLockUnlock(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameLockUnlock = item.Value;
            }

            /// <summary>
            /// Reads ShowGameLockUnlock, the same property its Save writes, so both names must
            /// change together if either does.
            /// </summary>
            internal void LoadShowGameLockUnlock(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameLockUnlock;
            }

            /// <summary>
            /// Reads global; see GetGlobalShowGameMenuViewVideoFullscreen for when this matches what the check box last
            /// wrote.
            /// </summary>
            internal bool GetGlobalShowGameLockUnlock()
            {
                return global.ShowGameLockUnlock;
            }

            /// <summary>
            /// Last game-menu option in this class. Its read-back is LoadShowGameMenuViewRelatedGames and its bool member
            /// is GetGlobalShowGameMenuViewRelatedGames.
            /// </summary>
            internal void SaveShowGameMenuViewRelatedGames(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuViewRelatedGames = item.Value;
            }

            /// <summary>
            /// Read-back for the related-games option, taken from m_Settings.
            /// </summary>
            internal void LoadShowGameMenuViewRelatedGames(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuViewRelatedGames;
            }

            internal bool GetGlobalShowGameMenuViewRelatedGames()
            {
                // This is the last bool member of the class. As with the others, it reflects the
                // toggle only when global and m_Settings are one object.
                return global.ShowGameMenuViewRelatedGames;
            }
        }

        /// <summary>
        /// Filter detail options, with the same three-member layout as GameDetailsMenuOptionHandlers. m_Settings both
        /// receives and supplies the check-box value, while global is only read by the bool
        /// members. Both fields are public and are assigned from outside this class before any
        /// member runs.
        /// </summary>
        private sealed class FiltersDetailsOptionHandlers
        {
            /// <summary>
            /// Each Save writes to this field and each Load reads from it. If it is null, those
            /// members throw NullReferenceException.
            /// </summary>
            public BigBoxSettings m_Settings;
            /// <summary>
            /// Only the GetGlobal members touch this field, and nothing in the class writes to it.
            /// </summary>
            public BigBoxSettings global;

            /// <summary>
            /// Writes straight into m_Settings with no copy or validation, so the setting
            /// changes as soon as this runs.
            /// </summary>
            internal void SaveScrollFilterDetails(OptionsCheckBoxItem item)
            {
                m_Settings.ScrollFilterDetails = item.Value;
            }

            /// <summary>
            /// Must name the same property as SaveScrollFilterDetails, or the scroll option would redisplay a
            /// value other than the one saved.
            /// </summary>
            internal void LoadScrollFilterDetails(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ScrollFilterDetails;
            }

            /// <summary>
            /// Reads global, so it reflects what SaveScrollFilterDetails wrote only if global and
            /// m_Settings refer to the same settings.
            /// </summary>
            internal bool GetGlobalScrollFilterDetails()
            {
                return global.ScrollFilterDetails;
            }

            /// <summary>
            /// Title option. It writes ShowFiltersTitle on m_Settings, which is the property
            /// LoadShowFiltersTitle reads back.
            /// </summary>
            internal void SaveShowFiltersTitle(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersTitle = item.Value;
            }

            /// <summary>
            /// Any earlier item.Value is overwritten with the stored title setting.
            /// </summary>
            internal void LoadShowFiltersTitle(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersTitle;
            }

            /// <summary>
            /// Like GetGlobalScrollFilterDetails, this reads global rather than m_Settings.
            /// </summary>
            internal bool GetGlobalShowFiltersTitle()
            {
                return global.ShowFiltersTitle;
            }

            /// <summary>
            /// Total-games option. All three members below name ShowFiltersTotalGames.
            /// </summary>
            internal void SaveShowFiltersTotalGames(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersTotalGames = item.Value;
            }

            /// <summary>
            /// Copies m_Settings.ShowFiltersTotalGames into the item, so the check box shows the
            /// saved value.
            /// </summary>
            internal void LoadShowFiltersTotalGames(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersTotalGames;
            }

            /// <summary>
            /// Example: m_Settings holds true and global holds false for ShowFiltersTotalGames, on
            /// different objects. After Load the check box shows true, while this member returns
            /// false.
            /// </summary>
            internal bool GetGlobalShowFiltersTotalGames()
            {
                return global.ShowFiltersTotalGames;
            }

            /// <summary>
            /// Games-completed option, stored on m_Settings like every Save in this class.
            /// </summary>
            internal void SaveShowFiltersGamesCompleted(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersGamesCompleted = item.Value;
            }

            /// <summary>
            /// Reads ShowFiltersGamesCompleted, the property its Save writes.
            /// </summary>
            internal void LoadShowFiltersGamesCompleted(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersGamesCompleted;
            }

            internal bool GetGlobalShowFiltersGamesCompleted()
            {
                return global.ShowFiltersGamesCompleted;
            }

            /// <summary>
            /// LastPlayed option. It is separate from the LastPlayedGame option that follows, and
            /// each trio must stay on its own property.
            /// </summary>
            internal void SaveShowFiltersLastPlayed(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersLastPlayed = item.Value;
            }

            /// <summary>
            /// Reads ShowFiltersLastPlayed to match SaveShowFiltersLastPlayed, not the
            /// LastPlayedGame property.
            /// </summary>
            internal void LoadShowFiltersLastPlayed(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersLastPlayed;
            }

            internal bool GetGlobalShowFiltersLastPlayed()
            {
                // Reads global.ShowFiltersLastPlayed. Changing the LastPlayedGame check box does
                // not affect this result.
                return global.ShowFiltersLastPlayed;
            }

            /// <summary>
            /// Sets LastPlayedGame, not LastPlayed. LoadShowFiltersLastPlayedGame and GetGlobalShowFiltersLastPlayedGame below belong to
            /// it.
            /// </summary>
            internal void SaveShowFiltersLastPlayedGame(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersLastPlayedGame = item.Value;
            }

            internal void LoadShowFiltersLastPlayedGame(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersLastPlayedGame;
            }

            internal bool GetGlobalShowFiltersLastPlayedGame()
            {
                // Global read for LastPlayedGame. It is independent of
                // GetGlobalShowFiltersLastPlayed.
                return global.ShowFiltersLastPlayedGame;
            }

            /// <summary>
            /// Play-count option. item.Value is stored on m_Settings.ShowFiltersPlayCount without
            /// checks.
            /// </summary>
            internal void SaveShowFiltersPlayCount(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersPlayCount = item.Value;
            }

            /// <summary>
            /// Reload for play count, from the same property the Save above writes.
            /// </summary>
            internal void LoadShowFiltersPlayCount(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersPlayCount;
            }

            internal bool GetGlobalShowFiltersPlayCount()
            {
                return global.ShowFiltersPlayCount;
            }

            /// <summary>
            /// Most-played option. Save and Load both use ShowFiltersMostPlayed on m_Settings, so a
            /// reload shows the saved value.
            /// </summary>
            internal void SaveShowFiltersMostPlayed(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersMostPlayed = item.Value;
            }

            internal void LoadShowFiltersMostPlayed(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersMostPlayed;
            }

            /// <summary>
            /// Reads global, like every bool member of this class.
            /// </summary>
            internal bool GetGlobalShowFiltersMostPlayed()
            {
                return global.ShowFiltersMostPlayed;
            }
        }

        /// <summary>
        /// Platform detail options. _Settings is the settings written by and read back into the
        /// check boxes; global is only read by the bool members.
        /// </summary>
        private sealed class PlatformDetailsOptionHandlers
        {
            /// <summary>
            /// Every Save in this class writes to this field and every Load reads from it. Its name
            /// differs from the m_Settings fields in the other two classes, but it is used the same
            /// way. A null value makes those members throw NullReferenceException.
            /// </summary>
            public BigBoxSettings _Settings;
            /// <summary>
            /// Only the GetGlobal members read this field, and nothing here assigns it.
            /// </summary>
            public BigBoxSettings global;

            /// <summary>
            /// Its read-back is LoadScrollPlatformDetails and its bool member is GetGlobalScrollPlatformDetails.
            /// </summary>
            internal void SaveScrollPlatformDetails(OptionsCheckBoxItem item)
            {
                // Writes item.Value straight into _Settings. Anything holding the same object sees
                // the change as soon as this returns.
                _Settings.ScrollPlatformDetails = item.Value;
            }

            internal void LoadScrollPlatformDetails(OptionsCheckBoxItem item)
            {
                // Reads the property SaveScrollPlatformDetails writes, so a reload shows the saved
                // scroll choice.
                item.Value = _Settings.ScrollPlatformDetails;
            }

            /// <summary>
            /// Reads global, not _Settings. It matches what SaveScrollPlatformDetails wrote only when both
            /// fields refer to the same settings.
            /// </summary>
            internal bool GetGlobalScrollPlatformDetails()
            {
                return global.ScrollPlatformDetails;
            }

            /// <summary>
            /// Title option. Save, Load and GetGlobal below all use ShowPlatformTitle.
            /// </summary>
            internal void SaveShowPlatformTitle(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformTitle = item.Value;
            }

            /// <summary>
            /// Replaces the item's value with _Settings.ShowPlatformTitle.
            /// </summary>
            internal void LoadShowPlatformTitle(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformTitle;
            }

            internal bool GetGlobalShowPlatformTitle()
            {
                return global.ShowPlatformTitle;
            }

            /// <summary>
            /// Default-emulator option, stored on _Settings.
            /// </summary>
            internal void SaveShowPlatformDefaultEmulator(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformDefaultEmulator = item.Value;
            }

            internal void LoadShowPlatformDefaultEmulator(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformDefaultEmulator;
            }

            /// <summary>
            /// Example: with separate objects, saving true to _Settings.ShowPlatformDefaultEmulator
            /// leaves this member returning whatever global holds, such as false.
            /// </summary>
            internal bool GetGlobalShowPlatformDefaultEmulator()
            {
                return global.ShowPlatformDefaultEmulator;
            }

            /// <summary>
            /// Total-games option for platforms. It uses ShowPlatformTotalGames, a different
            /// property from ShowFiltersTotalGames in the filters class.
            /// </summary>
            internal void SaveShowPlatformTotalGames(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformTotalGames = item.Value;
            }

            internal void LoadShowPlatformTotalGames(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformTotalGames;
            }

            /// <summary>
            /// Like every bool member in this class, this reads global.
            /// </summary>
            internal bool GetGlobalShowPlatformTotalGames()
            {
                return global.ShowPlatformTotalGames;
            }

            /// <summary>
            /// Games-completed option on _Settings. The Load below reads the same property.
            /// </summary>
            internal void SaveShowPlatformGamesCompleted(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformGamesCompleted = item.Value;
            }

            internal void LoadShowPlatformGamesCompleted(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformGamesCompleted;
            }

            internal bool GetGlobalShowPlatformGamesCompleted()
            {
                return global.ShowPlatformGamesCompleted;
            }

            /// <summary>
            /// LastPlayed option for platforms. Only ShowPlatformLastPlayed is involved, in all
            /// three members.
            /// </summary>
            internal void SaveShowPlatformLastPlayed(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformLastPlayed = item.Value;
            }

            internal void LoadShowPlatformLastPlayed(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformLastPlayed;
            }

            internal bool GetGlobalShowPlatformLastPlayed()
            {
                return global.ShowPlatformLastPlayed;
            }

            /// <summary>
            /// Play-count option. The value goes to _Settings.ShowPlatformPlayCount.
            /// </summary>
            internal void SaveShowPlatformPlayCount(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformPlayCount = item.Value;
            }

            internal void LoadShowPlatformPlayCount(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformPlayCount;
            }

            internal bool GetGlobalShowPlatformPlayCount()
            {
                return global.ShowPlatformPlayCount;
            }

            /// <summary>
            /// Most-played option. Save and Load both use ShowPlatformMostPlayed, so toggling and
            /// reloading agree.
            /// </summary>
            internal void SaveShowPlatformMostPlayed(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformMostPlayed = item.Value;
            }

            internal void LoadShowPlatformMostPlayed(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformMostPlayed;
            }

            internal bool GetGlobalShowPlatformMostPlayed()
            {
                return global.ShowPlatformMostPlayed;
            }

            /// <summary>
            /// ReleaseDate, Developer and Manufacturer follow the same three-member pattern.
            /// </summary>
            internal void SaveShowPlatformReleaseDate(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformReleaseDate = item.Value;
            }

            /// <summary>
            /// Reads _Settings.ShowPlatformReleaseDate, which is the property the Save above
            /// writes.
            /// </summary>
            internal void LoadShowPlatformReleaseDate(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformReleaseDate;
            }

            internal bool GetGlobalShowPlatformReleaseDate()
            {
                return global.ShowPlatformReleaseDate;
            }

            /// <summary>
            /// Developer option. All three members below use ShowPlatformDeveloper.
            /// </summary>
            internal void SaveShowPlatformDeveloper(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformDeveloper = item.Value;
            }

            internal void LoadShowPlatformDeveloper(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformDeveloper;
            }

            internal bool GetGlobalShowPlatformDeveloper()
            {
                return global.ShowPlatformDeveloper;
            }

            /// <summary>
            /// Manufacturer option, stored on _Settings like the rest.
            /// </summary>
            internal void SaveShowPlatformManufacturer(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformManufacturer = item.Value;
            }

            internal void LoadShowPlatformManufacturer(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformManufacturer;
            }

            internal bool GetGlobalShowPlatformManufacturer()
            {
                return global.ShowPlatformManufacturer;
            }

            /// <summary>
            /// The options from Cpu through MaxControllers share this layout, and each trio is tied
            /// to one ShowPlatform property.
            /// </summary>
            internal void SaveShowPlatformCpu(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformCpu = item.Value;
            }

            /// <summary>
            /// Reloads the Cpu check box from _Settings, not from global.
            /// </summary>
            internal void LoadShowPlatformCpu(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformCpu;
            }

            internal bool GetGlobalShowPlatformCpu()
            {
                return global.ShowPlatformCpu;
            }

            /// <summary>
            /// Memory option. The Load below must read ShowPlatformMemory for a reload to show this
            /// value.
            /// </summary>
            internal void SaveShowPlatformMemory(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformMemory = item.Value;
            }

            internal void LoadShowPlatformMemory(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformMemory;
            }

            internal bool GetGlobalShowPlatformMemory()
            {
                return global.ShowPlatformMemory;
            }

            /// <summary>
            /// Graphics option. item.Value is copied into _Settings.ShowPlatformGraphics unchanged.
            /// </summary>
            internal void SaveShowPlatformGraphics(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformGraphics = item.Value;
            }

            internal void LoadShowPlatformGraphics(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformGraphics;
            }

            /// <summary>
            /// Reads global.ShowPlatformGraphics. It can differ from the check box when global and
            /// _Settings are separate objects.
            /// </summary>
            internal bool GetGlobalShowPlatformGraphics()
            {
                return global.ShowPlatformGraphics;
            }

            /// <summary>
            /// Sound option. It writes ShowPlatformSound, the property its Load and GetGlobal also
            /// use.
            /// </summary>
            internal void SaveShowPlatformSound(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformSound = item.Value;
            }

            internal void LoadShowPlatformSound(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformSound;
            }

            internal bool GetGlobalShowPlatformSound()
            {
                return global.ShowPlatformSound;
            }

            /// <summary>
            /// Display option, stored directly on _Settings.
            /// </summary>
            internal void SaveShowPlatformDisplay(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformDisplay = item.Value;
            }

            internal void LoadShowPlatformDisplay(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformDisplay;
            }

            internal bool GetGlobalShowPlatformDisplay()
            {
                return global.ShowPlatformDisplay;
            }

            /// <summary>
            /// Media option. The Load below reads the same ShowPlatformMedia property back into the
            /// item.
            /// </summary>
            internal void SaveShowPlatformMedia(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformMedia = item.Value;
            }

            internal void LoadShowPlatformMedia(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformMedia;
            }

            internal bool GetGlobalShowPlatformMedia()
            {
                return global.ShowPlatformMedia;
            }

            /// <summary>
            /// MaxControllers option. The check box still holds only the true or false value of
            /// ShowPlatformMaxControllers.
            /// </summary>
            internal void SaveShowPlatformMaxControllers(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformMaxControllers = item.Value;
            }

            /// <summary>
            /// Reload for MaxControllers from _Settings.
            /// </summary>
            internal void LoadShowPlatformMaxControllers(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformMaxControllers;
            }

            internal bool GetGlobalShowPlatformMaxControllers()
            {
                return global.ShowPlatformMaxControllers;
            }

            /// <summary>
            /// Notes option, the last one in this class. Save and Load pair on ShowPlatformNotes.
            /// </summary>
            internal void SaveShowPlatformNotes(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformNotes = item.Value;
            }

            internal void LoadShowPlatformNotes(OptionsCheckBoxItem item)
            {
                // Overwrites the item with the stored notes flag from _Settings.
                item.Value = _Settings.ShowPlatformNotes;
            }

            /// <summary>
            /// Reads global; see GetGlobalScrollPlatformDetails for when this matches the stored check-box value.
            /// </summary>
            internal bool GetGlobalShowPlatformNotes()
            {
                return global.ShowPlatformNotes;
            }
        }

        private sealed partial class KeyboardMappingOptionHandlers
        {
            /// <summary>
            /// Keyboard bindings. Each action has four slots: Value1 maps to the unsuffixed
            /// property, and Value2 to Value4 map to the properties ending in 2 to 4. For example,
            /// KeyboardUp, KeyboardUp2, KeyboardUp3 and KeyboardUp4 hold Value1 through Value4.
            /// This class has one settings field and no bool readers, so writes and read-backs
            /// always go through settings.
            /// </summary>
            public BigBoxSettings settings;

            /// <summary>
            /// Copies each slot into its own property: Value1 goes to KeyboardUp, Value2 to
            /// KeyboardUp2, and so on. If settings is null, this throws at the first assignment,
            /// before any slot is stored.
            /// </summary>
            internal void SaveKeyboardUp(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardUp = item.Value1;
                settings.KeyboardUp2 = item.Value2;
                settings.KeyboardUp3 = item.Value3;
                settings.KeyboardUp4 = item.Value4;
            }

            /// <summary>
            /// Passes the four stored properties to SetAllValues in slot order in a single call.
            /// Swapping two arguments here would show bindings in the wrong slots after a reload.
            /// </summary>
            internal void LoadKeyboardUp(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardUp, settings.KeyboardUp2, settings.KeyboardUp3, settings.KeyboardUp4);
            }

            /// <summary>
            /// Down action, with the same slot-to-property order as SaveKeyboardUp.
            /// </summary>
            internal void SaveKeyboardDown(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardDown = item.Value1;
                settings.KeyboardDown2 = item.Value2;
                settings.KeyboardDown3 = item.Value3;
                settings.KeyboardDown4 = item.Value4;
            }

            /// <summary>
            /// Reads the four Down properties that SaveKeyboardDown writes.
            /// </summary>
            internal void LoadKeyboardDown(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardDown, settings.KeyboardDown2, settings.KeyboardDown3, settings.KeyboardDown4);
            }

            /// <summary>
            /// Left action. Value1 to Value4 go to KeyboardLeft through KeyboardLeft4.
            /// </summary>
            internal void SaveKeyboardLeft(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardLeft = item.Value1;
                settings.KeyboardLeft2 = item.Value2;
                settings.KeyboardLeft3 = item.Value3;
                settings.KeyboardLeft4 = item.Value4;
            }

            internal void LoadKeyboardLeft(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardLeft, settings.KeyboardLeft2, settings.KeyboardLeft3, settings.KeyboardLeft4);
            }

            /// <summary>
            /// Right action, stored slot by slot in settings.
            /// </summary>
            internal void SaveKeyboardRight(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardRight = item.Value1;
                settings.KeyboardRight2 = item.Value2;
                settings.KeyboardRight3 = item.Value3;
                settings.KeyboardRight4 = item.Value4;
            }

            /// <summary>
            /// Reads the Right properties back in the order Value1 to Value4 were saved.
            /// </summary>
            internal void LoadKeyboardRight(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardRight, settings.KeyboardRight2, settings.KeyboardRight3, settings.KeyboardRight4);
            }

            /// <summary>
            /// Select action. Nothing here checks whether one key is bound to two actions or two
            /// slots, and each property receives its slot value as it is.
            /// </summary>
            internal void SaveKeyboardSelect(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardSelect = item.Value1;
                settings.KeyboardSelect2 = item.Value2;
                settings.KeyboardSelect3 = item.Value3;
                settings.KeyboardSelect4 = item.Value4;
            }

            internal void LoadKeyboardSelect(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardSelect, settings.KeyboardSelect2, settings.KeyboardSelect3, settings.KeyboardSelect4);
            }

            /// <summary>
            /// Back action. Each of the four slots overwrites its property whether or not the value
            /// changed.
            /// </summary>
            internal void SaveKeyboardBack(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardBack = item.Value1;
                settings.KeyboardBack2 = item.Value2;
                settings.KeyboardBack3 = item.Value3;
                settings.KeyboardBack4 = item.Value4;
            }

            internal void LoadKeyboardBack(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardBack, settings.KeyboardBack2, settings.KeyboardBack3, settings.KeyboardBack4);
            }

            /// <summary>
            /// Example: a row with keys in Value1 and Value3 only stores them in KeyboardPlay and
            /// KeyboardPlay3. Value2 and Value4 are copied into KeyboardPlay2 and KeyboardPlay4 as
            /// they stand.
            /// </summary>
            internal void SaveKeyboardPlay(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardPlay = item.Value1;
                settings.KeyboardPlay2 = item.Value2;
                settings.KeyboardPlay3 = item.Value3;
                settings.KeyboardPlay4 = item.Value4;
            }

            /// <summary>
            /// Reloads the Play row from the four KeyboardPlay properties.
            /// </summary>
            internal void LoadKeyboardPlay(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardPlay, settings.KeyboardPlay2, settings.KeyboardPlay3, settings.KeyboardPlay4);
            }

            /// <summary>
            /// PageUp action. The four slots map to KeyboardPageUp through KeyboardPageUp4.
            /// </summary>
            internal void SaveKeyboardPageUp(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardPageUp = item.Value1;
                settings.KeyboardPageUp2 = item.Value2;
                settings.KeyboardPageUp3 = item.Value3;
                settings.KeyboardPageUp4 = item.Value4;
            }

            internal void LoadKeyboardPageUp(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardPageUp, settings.KeyboardPageUp2, settings.KeyboardPageUp3, settings.KeyboardPageUp4);
            }

            /// <summary>
            /// PageDown action, stored in the same slot order as PageUp.
            /// </summary>
            internal void SaveKeyboardPageDown(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardPageDown = item.Value1;
                settings.KeyboardPageDown2 = item.Value2;
                settings.KeyboardPageDown3 = item.Value3;
                settings.KeyboardPageDown4 = item.Value4;
            }

            internal void LoadKeyboardPageDown(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardPageDown, settings.KeyboardPageDown2, settings.KeyboardPageDown3, settings.KeyboardPageDown4);
            }

            /// <summary>
            /// Its read-back is LoadKeyboardFlipBox. Pair them by the FlipBox properties.
            /// </summary>
            internal void SaveKeyboardFlipBox(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardFlipBox = item.Value1;
                settings.KeyboardFlipBox2 = item.Value2;
                settings.KeyboardFlipBox3 = item.Value3;
                settings.KeyboardFlipBox4 = item.Value4;
            }

            /// <summary>
            /// Order matches SaveKeyboardFlipBox: unsuffixed, then 2, 3, 4.
            /// </summary>
            internal void LoadKeyboardFlipBox(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardFlipBox, settings.KeyboardFlipBox2, settings.KeyboardFlipBox3, settings.KeyboardFlipBox4);
            }

            /// <summary>
            /// PlayMusic action. It is separate from the Next and Previous track actions further
            /// down, each of which has its own four properties.
            /// </summary>
            internal void SaveKeyboardPlayMusic(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardPlayMusic = item.Value1;
                settings.KeyboardPlayMusic2 = item.Value2;
                settings.KeyboardPlayMusic3 = item.Value3;
                settings.KeyboardPlayMusic4 = item.Value4;
            }

            internal void LoadKeyboardPlayMusic(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardPlayMusic, settings.KeyboardPlayMusic2, settings.KeyboardPlayMusic3, settings.KeyboardPlayMusic4);
            }

            /// <summary>
            /// ViewImages action. Its four slots are written to settings in order.
            /// </summary>
            internal void SaveKeyboardViewImages(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardViewImages = item.Value1;
                settings.KeyboardViewImages2 = item.Value2;
                settings.KeyboardViewImages3 = item.Value3;
                settings.KeyboardViewImages4 = item.Value4;
            }

            internal void LoadKeyboardViewImages(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardViewImages, settings.KeyboardViewImages2, settings.KeyboardViewImages3, settings.KeyboardViewImages4);
            }

            /// <summary>
            /// ViewModel action. Slot values go into KeyboardViewModel through KeyboardViewModel4.
            /// </summary>
            internal void SaveKeyboardViewModel(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardViewModel = item.Value1;
                settings.KeyboardViewModel2 = item.Value2;
                settings.KeyboardViewModel3 = item.Value3;
                settings.KeyboardViewModel4 = item.Value4;
            }

            internal void LoadKeyboardViewModel(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardViewModel, settings.KeyboardViewModel2, settings.KeyboardViewModel3, settings.KeyboardViewModel4);
            }

            /// <summary>
            /// ShowAchievements action. Its properties are separate from the ShowAchievementProfile
            /// set that follows.
            /// </summary>
            internal void SaveKeyboardShowAchievements(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardShowAchievements = item.Value1;
                settings.KeyboardShowAchievements2 = item.Value2;
                settings.KeyboardShowAchievements3 = item.Value3;
                settings.KeyboardShowAchievements4 = item.Value4;
            }

            internal void LoadKeyboardShowAchievements(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardShowAchievements, settings.KeyboardShowAchievements2, settings.KeyboardShowAchievements3, settings.KeyboardShowAchievements4);
            }

            /// <summary>
            /// ShowAchievementProfile action, written to its own four properties in slot order.
            /// </summary>
            internal void SaveKeyboardShowAchievementProfile(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardShowAchievementProfile = item.Value1;
                settings.KeyboardShowAchievementProfile2 = item.Value2;
                settings.KeyboardShowAchievementProfile3 = item.Value3;
                settings.KeyboardShowAchievementProfile4 = item.Value4;
            }

            /// <summary>
            /// Reads back the profile bindings, not the ShowAchievements ones.
            /// </summary>
            internal void LoadKeyboardShowAchievementProfile(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardShowAchievementProfile, settings.KeyboardShowAchievementProfile2, settings.KeyboardShowAchievementProfile3, settings.KeyboardShowAchievementProfile4);
            }

            /// <summary>
            /// ShowHighScores action. Its four slots go to the KeyboardShowHighScores properties.
            /// </summary>
            internal void SaveKeyboardShowHighScores(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardShowHighScores = item.Value1;
                settings.KeyboardShowHighScores2 = item.Value2;
                settings.KeyboardShowHighScores3 = item.Value3;
                settings.KeyboardShowHighScores4 = item.Value4;
            }

            internal void LoadKeyboardShowHighScores(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardShowHighScores, settings.KeyboardShowHighScores2, settings.KeyboardShowHighScores3, settings.KeyboardShowHighScores4);
            }

            /// <summary>
            /// SetStarRating action, stored in the same unsuffixed-then-2-to-4 order.
            /// </summary>
            internal void SaveKeyboardSetStarRating(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardSetStarRating = item.Value1;
                settings.KeyboardSetStarRating2 = item.Value2;
                settings.KeyboardSetStarRating3 = item.Value3;
                settings.KeyboardSetStarRating4 = item.Value4;
            }

            internal void LoadKeyboardSetStarRating(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardSetStarRating, settings.KeyboardSetStarRating2, settings.KeyboardSetStarRating3, settings.KeyboardSetStarRating4);
            }

            /// <summary>
            /// Exit action. Every slot is stored, including ones the row left unchanged.
            /// </summary>
            internal void SaveKeyboardExit(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardExit = item.Value1;
                settings.KeyboardExit2 = item.Value2;
                settings.KeyboardExit3 = item.Value3;
                settings.KeyboardExit4 = item.Value4;
            }

            internal void LoadKeyboardExit(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardExit, settings.KeyboardExit2, settings.KeyboardExit3, settings.KeyboardExit4);
            }

            /// <summary>
            /// VolumeUp action. Its slots are separate from the VolumeDown properties below.
            /// </summary>
            internal void SaveKeyboardVolumeUp(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardVolumeUp = item.Value1;
                settings.KeyboardVolumeUp2 = item.Value2;
                settings.KeyboardVolumeUp3 = item.Value3;
                settings.KeyboardVolumeUp4 = item.Value4;
            }

            internal void LoadKeyboardVolumeUp(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardVolumeUp, settings.KeyboardVolumeUp2, settings.KeyboardVolumeUp3, settings.KeyboardVolumeUp4);
            }

            /// <summary>
            /// VolumeDown action, written to settings in slot order.
            /// </summary>
            internal void SaveKeyboardVolumeDown(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardVolumeDown = item.Value1;
                settings.KeyboardVolumeDown2 = item.Value2;
                settings.KeyboardVolumeDown3 = item.Value3;
                settings.KeyboardVolumeDown4 = item.Value4;
            }

            internal void LoadKeyboardVolumeDown(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardVolumeDown, settings.KeyboardVolumeDown2, settings.KeyboardVolumeDown3, settings.KeyboardVolumeDown4);
            }

            /// <summary>
            /// SwitchView, SwitchTheme and SwitchImageType are distinct actions, each written and
            /// read through settings in slot order.
            /// </summary>
            internal void SaveKeyboardSwitchView(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardSwitchView = item.Value1;
                settings.KeyboardSwitchView2 = item.Value2;
                settings.KeyboardSwitchView3 = item.Value3;
                settings.KeyboardSwitchView4 = item.Value4;
            }

            internal void LoadKeyboardSwitchView(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardSwitchView, settings.KeyboardSwitchView2, settings.KeyboardSwitchView3, settings.KeyboardSwitchView4);
            }

            /// <summary>
            /// SwitchTheme action. It writes KeyboardSwitchTheme through KeyboardSwitchTheme4.
            /// </summary>
            internal void SaveKeyboardSwitchTheme(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardSwitchTheme = item.Value1;
                settings.KeyboardSwitchTheme2 = item.Value2;
                settings.KeyboardSwitchTheme3 = item.Value3;
                settings.KeyboardSwitchTheme4 = item.Value4;
            }

            internal void LoadKeyboardSwitchTheme(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardSwitchTheme, settings.KeyboardSwitchTheme2, settings.KeyboardSwitchTheme3, settings.KeyboardSwitchTheme4);
            }

            /// <summary>
            /// SwitchImageType action, stored slot by slot.
            /// </summary>
            internal void SaveKeyboardSwitchImageType(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardSwitchImageType = item.Value1;
                settings.KeyboardSwitchImageType2 = item.Value2;
                settings.KeyboardSwitchImageType3 = item.Value3;
                settings.KeyboardSwitchImageType4 = item.Value4;
            }

            internal void LoadKeyboardSwitchImageType(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardSwitchImageType, settings.KeyboardSwitchImageType2, settings.KeyboardSwitchImageType3, settings.KeyboardSwitchImageType4);
            }

            /// <summary>
            /// Writes the bindings for the game details screen; LoadKeyboardShowGameDetailsScreen reads the same four
            /// properties back.
            /// </summary>
            internal void SaveKeyboardShowGameDetailsScreen(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardShowGameDetailsScreen = item.Value1;
                settings.KeyboardShowGameDetailsScreen2 = item.Value2;
                settings.KeyboardShowGameDetailsScreen3 = item.Value3;
                settings.KeyboardShowGameDetailsScreen4 = item.Value4;
            }

            internal void LoadKeyboardShowGameDetailsScreen(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardShowGameDetailsScreen, settings.KeyboardShowGameDetailsScreen2, settings.KeyboardShowGameDetailsScreen3, settings.KeyboardShowGameDetailsScreen4);
            }

            /// <summary>
            /// Search action. Value1 to Value4 go to KeyboardSearch through KeyboardSearch4.
            /// </summary>
            internal void SaveKeyboardSearch(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardSearch = item.Value1;
                settings.KeyboardSearch2 = item.Value2;
                settings.KeyboardSearch3 = item.Value3;
                settings.KeyboardSearch4 = item.Value4;
            }

            internal void LoadKeyboardSearch(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardSearch, settings.KeyboardSearch2, settings.KeyboardSearch3, settings.KeyboardSearch4);
            }

            /// <summary>
            /// Filter action. Its four properties are separate from the Search ones above.
            /// </summary>
            internal void SaveKeyboardFilter(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardFilter = item.Value1;
                settings.KeyboardFilter2 = item.Value2;
                settings.KeyboardFilter3 = item.Value3;
                settings.KeyboardFilter4 = item.Value4;
            }

            internal void LoadKeyboardFilter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardFilter, settings.KeyboardFilter2, settings.KeyboardFilter3, settings.KeyboardFilter4);
            }

            /// <summary>
            /// NextMusicTrack action, stored in slot order.
            /// </summary>
            internal void SaveKeyboardNextMusicTrack(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardNextMusicTrack = item.Value1;
                settings.KeyboardNextMusicTrack2 = item.Value2;
                settings.KeyboardNextMusicTrack3 = item.Value3;
                settings.KeyboardNextMusicTrack4 = item.Value4;
            }

            internal void LoadKeyboardNextMusicTrack(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardNextMusicTrack, settings.KeyboardNextMusicTrack2, settings.KeyboardNextMusicTrack3, settings.KeyboardNextMusicTrack4);
            }

            /// <summary>
            /// PreviousMusicTrack action. It uses its own four properties, so binding it leaves the
            /// next-track keys untouched.
            /// </summary>
            internal void SaveKeyboardPreviousMusicTrack(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardPreviousMusicTrack = item.Value1;
                settings.KeyboardPreviousMusicTrack2 = item.Value2;
                settings.KeyboardPreviousMusicTrack3 = item.Value3;
                settings.KeyboardPreviousMusicTrack4 = item.Value4;
            }

            internal void LoadKeyboardPreviousMusicTrack(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(settings.KeyboardPreviousMusicTrack, settings.KeyboardPreviousMusicTrack2, settings.KeyboardPreviousMusicTrack3, settings.KeyboardPreviousMusicTrack4);
            }

            /// <summary>
            /// Writes the four attract-mode slots into settings in the same order as the other
            /// actions.
            /// </summary>
            internal void SaveKeyboardStartAttractMode(OptionsKeyboardMappingItem item)
            {
                settings.KeyboardStartAttractMode = item.Value1;
                settings.KeyboardStartAttractMode2 = item.Value2;
                settings.KeyboardStartAttractMode3 = item.Value3;
                settings.KeyboardStartAttractMode4 = item.Value4;
            }
        }
    }
}
