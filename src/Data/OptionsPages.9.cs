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
            public BigBoxSettings m_Settings;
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
                m_Settings.ShowGameMenuViewVideoFullscreen = item.Value;
            }

            /// <summary>
            /// Must read the property SaveShowGameMenuViewVideoFullscreen writes, so that a reload of the page shows
            /// the value just chosen.
            /// </summary>
            internal void LoadShowGameMenuViewVideoFullscreen(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuViewVideoFullscreen;
            }

            /// <summary>
            /// Reads global, not m_Settings. A value written by SaveShowGameMenuViewVideoFullscreen shows
            /// here only when both fields refer to the same settings object.
            /// </summary>
            internal bool GetGlobalShowGameMenuViewVideoFullscreen()
            {
                return global.ShowGameMenuViewVideoFullscreen;
            }

            /// <summary>
            /// ViewModelFullscreen is a separate setting from ViewVideoFullscreen above. Swapping
            /// the property names between the two triples would cross-wire their check boxes.
            /// </summary>
            internal void SaveShowGameMenuViewModelFullscreen(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuViewModelFullscreen = item.Value;
            }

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
            /// Member names carry no meaning of their own here. Pair the members by the property
            /// they touch, not by name.
            /// </summary>
            internal void SaveShowGameMenuFlipBox(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuFlipBox = item.Value;
            }

            internal void LoadShowGameMenuFlipBox(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuFlipBox;
            }

            internal bool GetGlobalShowGameMenuFlipBox()
            {
                return global.ShowGameMenuFlipBox;
            }

            /// <summary>
            /// Favorite, Hidden, Broken and Completed each have their own triple. Adding a new flag
            /// needs all three members, or its check box either never saves or never refreshes.
            /// </summary>
            internal void SaveShowGameMenuFavorite(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuFavorite = item.Value;
            }

            internal void LoadShowGameMenuFavorite(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuFavorite;
            }

            internal bool GetGlobalShowGameMenuFavorite()
            {
                return global.ShowGameMenuFavorite;
            }

            internal void SaveShowGameMenuHidden(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuHidden = item.Value;
            }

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

            internal void SaveShowGameMenuBroken(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuBroken = item.Value;
            }

            internal void LoadShowGameMenuBroken(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuBroken;
            }

            internal bool GetGlobalShowGameMenuBroken()
            {
                return global.ShowGameMenuBroken;
            }

            internal void SaveShowGameMenuCompleted(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameMenuCompleted = item.Value;
            }

            internal void LoadShowGameMenuCompleted(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuCompleted;
            }

            internal bool GetGlobalShowGameMenuCompleted()
            {
                return global.ShowGameMenuCompleted;
            }

            /// <summary>
            /// Targets ShowGameLockUnlock, which lacks the ShowGameMenu prefix, but it still
            /// follows the same write, read-back and bool-read layout.
            /// </summary>
            internal void SaveShowGameLockUnlock(OptionsCheckBoxItem item)
            {
                m_Settings.ShowGameLockUnlock = item.Value;
            }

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

            internal void LoadShowGameMenuViewRelatedGames(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowGameMenuViewRelatedGames;
            }

            internal bool GetGlobalShowGameMenuViewRelatedGames()
            {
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
            public BigBoxSettings m_Settings;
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

            internal void SaveShowFiltersTitle(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersTitle = item.Value;
            }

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

            internal void SaveShowFiltersTotalGames(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersTotalGames = item.Value;
            }

            internal void LoadShowFiltersTotalGames(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersTotalGames;
            }

            internal bool GetGlobalShowFiltersTotalGames()
            {
                return global.ShowFiltersTotalGames;
            }

            internal void SaveShowFiltersGamesCompleted(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersGamesCompleted = item.Value;
            }

            internal void LoadShowFiltersGamesCompleted(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersGamesCompleted;
            }

            internal bool GetGlobalShowFiltersGamesCompleted()
            {
                return global.ShowFiltersGamesCompleted;
            }

            /// <summary>
            /// ShowFiltersLastPlayed and ShowFiltersLastPlayedGame are two distinct settings, each
            /// with its own triple. Keep the names exact when editing either.
            /// </summary>
            internal void SaveShowFiltersLastPlayed(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersLastPlayed = item.Value;
            }

            internal void LoadShowFiltersLastPlayed(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersLastPlayed;
            }

            internal bool GetGlobalShowFiltersLastPlayed()
            {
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
                return global.ShowFiltersLastPlayedGame;
            }

            /// <summary>
            /// PlayCount and MostPlayed below are independent flags; turning one off leaves the
            /// other as it was.
            /// </summary>
            internal void SaveShowFiltersPlayCount(OptionsCheckBoxItem item)
            {
                m_Settings.ShowFiltersPlayCount = item.Value;
            }

            internal void LoadShowFiltersPlayCount(OptionsCheckBoxItem item)
            {
                item.Value = m_Settings.ShowFiltersPlayCount;
            }

            internal bool GetGlobalShowFiltersPlayCount()
            {
                return global.ShowFiltersPlayCount;
            }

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
        /// check boxes; global is only read by the bool members. The suffix switches from
        /// Utils to Map after the first member, so a triple can mix suffixes. Match members by
        /// property and by their write, read-back, bool-read position.
        /// </summary>
        private sealed class PlatformDetailsOptionHandlers
        {
            public BigBoxSettings _Settings;
            public BigBoxSettings global;

            /// <summary>
            /// Its read-back is LoadScrollPlatformDetails and its bool member is GetGlobalScrollPlatformDetails, despite the different
            /// suffix.
            /// </summary>
            internal void SaveScrollPlatformDetails(OptionsCheckBoxItem item)
            {
                _Settings.ScrollPlatformDetails = item.Value;
            }

            internal void LoadScrollPlatformDetails(OptionsCheckBoxItem item)
            {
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

            internal void SaveShowPlatformTitle(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformTitle = item.Value;
            }

            internal void LoadShowPlatformTitle(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformTitle;
            }

            internal bool GetGlobalShowPlatformTitle()
            {
                return global.ShowPlatformTitle;
            }

            /// <summary>
            /// Each platform detail line has its own flag, so the number of triples tracks the
            /// number of lines offered on the page.
            /// </summary>
            internal void SaveShowPlatformDefaultEmulator(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformDefaultEmulator = item.Value;
            }

            internal void LoadShowPlatformDefaultEmulator(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformDefaultEmulator;
            }

            internal bool GetGlobalShowPlatformDefaultEmulator()
            {
                return global.ShowPlatformDefaultEmulator;
            }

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
            /// ReleaseDate, Developer and Manufacturer follow the same three-member pattern. Their
            /// names (SaveShowPlatformReleaseDate, LoadShowPlatformReleaseDate, GetGlobalShowPlatformReleaseDate and so on) repeat those in GameDetailsMenuOptionHandlers with a
            /// different suffix.
            /// </summary>
            internal void SaveShowPlatformReleaseDate(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformReleaseDate = item.Value;
            }

            internal void LoadShowPlatformReleaseDate(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformReleaseDate;
            }

            internal bool GetGlobalShowPlatformReleaseDate()
            {
                return global.ShowPlatformReleaseDate;
            }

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
            /// Cpu, Memory, Graphics, Sound and Display are separate flags. Each must have both the
            /// write and the read-back member to round-trip.
            /// </summary>
            internal void SaveShowPlatformCpu(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformCpu = item.Value;
            }

            internal void LoadShowPlatformCpu(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformCpu;
            }

            internal bool GetGlobalShowPlatformCpu()
            {
                return global.ShowPlatformCpu;
            }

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

            internal void SaveShowPlatformGraphics(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformGraphics = item.Value;
            }

            internal void LoadShowPlatformGraphics(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformGraphics;
            }

            internal bool GetGlobalShowPlatformGraphics()
            {
                return global.ShowPlatformGraphics;
            }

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
            /// ShowPlatformMaxControllers is a bool like the others here, set and read directly
            /// from the check box.
            /// </summary>
            internal void SaveShowPlatformMaxControllers(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformMaxControllers = item.Value;
            }

            internal void LoadShowPlatformMaxControllers(OptionsCheckBoxItem item)
            {
                item.Value = _Settings.ShowPlatformMaxControllers;
            }

            internal bool GetGlobalShowPlatformMaxControllers()
            {
                return global.ShowPlatformMaxControllers;
            }

            internal void SaveShowPlatformNotes(OptionsCheckBoxItem item)
            {
                _Settings.ShowPlatformNotes = item.Value;
            }

            internal void LoadShowPlatformNotes(OptionsCheckBoxItem item)
            {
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

        private sealed partial class lc
        {
            /// <summary>
            /// Keyboard bindings. Each action has four slots: Value1 maps to the unsuffixed
            /// property, and Value2 to Value4 map to the properties ending in 2 to 4. For example,
            /// KeyboardUp, KeyboardUp2, KeyboardUp3 and KeyboardUp4 hold Value1 through Value4.
            /// This class has one settings field and no bool readers, so writes and read-backs
            /// always go through itemOrder.
            /// </summary>
            public BigBoxSettings itemOrder;

            /// <summary>
            /// Copies all four slots unconditionally, so whatever the item holds for an unused slot
            /// is stored as is. Clearing a slot in the item clears it in the settings.
            /// </summary>
            internal void SelectMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardUp = item.Value1;
                itemOrder.KeyboardUp2 = item.Value2;
                itemOrder.KeyboardUp3 = item.Value3;
                itemOrder.KeyboardUp4 = item.Value4;
            }

            /// <summary>
            /// SetAllValues receives the slots in order 1 to 4. Passing them in a different order
            /// would shift a binding into another slot on every save and reload.
            /// </summary>
            internal void RunMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardUp, itemOrder.KeyboardUp2, itemOrder.KeyboardUp3, itemOrder.KeyboardUp4);
            }

            /// <summary>
            /// Each action has a write member followed by a read-back member; only the property
            /// name changes between actions.
            /// </summary>
            internal void RestartMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardDown = item.Value1;
                itemOrder.KeyboardDown2 = item.Value2;
                itemOrder.KeyboardDown3 = item.Value3;
                itemOrder.KeyboardDown4 = item.Value4;
            }

            internal void SetupMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardDown, itemOrder.KeyboardDown2, itemOrder.KeyboardDown3, itemOrder.KeyboardDown4);
            }

            internal void DisableMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardLeft = item.Value1;
                itemOrder.KeyboardLeft2 = item.Value2;
                itemOrder.KeyboardLeft3 = item.Value3;
                itemOrder.KeyboardLeft4 = item.Value4;
            }

            internal void ExcludeMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardLeft, itemOrder.KeyboardLeft2, itemOrder.KeyboardLeft3, itemOrder.KeyboardLeft4);
            }

            internal void QueryMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardRight = item.Value1;
                itemOrder.KeyboardRight2 = item.Value2;
                itemOrder.KeyboardRight3 = item.Value3;
                itemOrder.KeyboardRight4 = item.Value4;
            }

            internal void ListMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardRight, itemOrder.KeyboardRight2, itemOrder.KeyboardRight3, itemOrder.KeyboardRight4);
            }

            /// <summary>
            /// Select and Back are separate actions. A key bound to both is stored in both, because
            /// nothing here checks for duplicates across actions.
            /// </summary>
            internal void AddMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardSelect = item.Value1;
                itemOrder.KeyboardSelect2 = item.Value2;
                itemOrder.KeyboardSelect3 = item.Value3;
                itemOrder.KeyboardSelect4 = item.Value4;
            }

            internal void CancelMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardSelect, itemOrder.KeyboardSelect2, itemOrder.KeyboardSelect3, itemOrder.KeyboardSelect4);
            }

            internal void ConnectMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardBack = item.Value1;
                itemOrder.KeyboardBack2 = item.Value2;
                itemOrder.KeyboardBack3 = item.Value3;
                itemOrder.KeyboardBack4 = item.Value4;
            }

            internal void RegisterMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardBack, itemOrder.KeyboardBack2, itemOrder.KeyboardBack3, itemOrder.KeyboardBack4);
            }

            internal void IncludeMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardPlay = item.Value1;
                itemOrder.KeyboardPlay2 = item.Value2;
                itemOrder.KeyboardPlay3 = item.Value3;
                itemOrder.KeyboardPlay4 = item.Value4;
            }

            internal void VerifyMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardPlay, itemOrder.KeyboardPlay2, itemOrder.KeyboardPlay3, itemOrder.KeyboardPlay4);
            }

            /// <summary>
            /// PageUp and PageDown follow the same four-slot layout. The suffix numbers must line
            /// up with Value2 to Value4 exactly.
            /// </summary>
            internal void NewMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardPageUp = item.Value1;
                itemOrder.KeyboardPageUp2 = item.Value2;
                itemOrder.KeyboardPageUp3 = item.Value3;
                itemOrder.KeyboardPageUp4 = item.Value4;
            }

            internal void LogoutMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardPageUp, itemOrder.KeyboardPageUp2, itemOrder.KeyboardPageUp3, itemOrder.KeyboardPageUp4);
            }

            internal void GetMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardPageDown = item.Value1;
                itemOrder.KeyboardPageDown2 = item.Value2;
                itemOrder.KeyboardPageDown3 = item.Value3;
                itemOrder.KeyboardPageDown4 = item.Value4;
            }

            internal void SetMap(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardPageDown, itemOrder.KeyboardPageDown2, itemOrder.KeyboardPageDown3, itemOrder.KeyboardPageDown4);
            }

            /// <summary>
            /// The suffix changes from Map to Adapter between this writer and its read-back,
            /// CheckAdapter. Pair them by the FlipBox properties.
            /// </summary>
            internal void RevertMap(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardFlipBox = item.Value1;
                itemOrder.KeyboardFlipBox2 = item.Value2;
                itemOrder.KeyboardFlipBox3 = item.Value3;
                itemOrder.KeyboardFlipBox4 = item.Value4;
            }

            /// <summary>
            /// Order matches RevertMap: unsuffixed, then 2, 3, 4.
            /// </summary>
            internal void CheckAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardFlipBox, itemOrder.KeyboardFlipBox2, itemOrder.KeyboardFlipBox3, itemOrder.KeyboardFlipBox4);
            }

            /// <summary>
            /// PlayMusic, NextMusicTrack and PreviousMusicTrack are three independent actions, each
            /// with its own four slots.
            /// </summary>
            internal void CollectAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardPlayMusic = item.Value1;
                itemOrder.KeyboardPlayMusic2 = item.Value2;
                itemOrder.KeyboardPlayMusic3 = item.Value3;
                itemOrder.KeyboardPlayMusic4 = item.Value4;
            }

            internal void FindAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardPlayMusic, itemOrder.KeyboardPlayMusic2, itemOrder.KeyboardPlayMusic3, itemOrder.KeyboardPlayMusic4);
            }

            internal void EnableAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardViewImages = item.Value1;
                itemOrder.KeyboardViewImages2 = item.Value2;
                itemOrder.KeyboardViewImages3 = item.Value3;
                itemOrder.KeyboardViewImages4 = item.Value4;
            }

            internal void WriteAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardViewImages, itemOrder.KeyboardViewImages2, itemOrder.KeyboardViewImages3, itemOrder.KeyboardViewImages4);
            }

            internal void PatchAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardViewModel = item.Value1;
                itemOrder.KeyboardViewModel2 = item.Value2;
                itemOrder.KeyboardViewModel3 = item.Value3;
                itemOrder.KeyboardViewModel4 = item.Value4;
            }

            internal void InterruptAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardViewModel, itemOrder.KeyboardViewModel2, itemOrder.KeyboardViewModel3, itemOrder.KeyboardViewModel4);
            }

            /// <summary>
            /// ShowAchievements and ShowAchievementProfile are different actions. Mixing their
            /// property names would swap the bindings between them.
            /// </summary>
            internal void TestAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardShowAchievements = item.Value1;
                itemOrder.KeyboardShowAchievements2 = item.Value2;
                itemOrder.KeyboardShowAchievements3 = item.Value3;
                itemOrder.KeyboardShowAchievements4 = item.Value4;
            }

            internal void DefineAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardShowAchievements, itemOrder.KeyboardShowAchievements2, itemOrder.KeyboardShowAchievements3, itemOrder.KeyboardShowAchievements4);
            }

            internal void PostAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardShowAchievementProfile = item.Value1;
                itemOrder.KeyboardShowAchievementProfile2 = item.Value2;
                itemOrder.KeyboardShowAchievementProfile3 = item.Value3;
                itemOrder.KeyboardShowAchievementProfile4 = item.Value4;
            }

            internal void CustomizeAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardShowAchievementProfile, itemOrder.KeyboardShowAchievementProfile2, itemOrder.KeyboardShowAchievementProfile3, itemOrder.KeyboardShowAchievementProfile4);
            }

            internal void ForgotAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardShowHighScores = item.Value1;
                itemOrder.KeyboardShowHighScores2 = item.Value2;
                itemOrder.KeyboardShowHighScores3 = item.Value3;
                itemOrder.KeyboardShowHighScores4 = item.Value4;
            }

            internal void CreateAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardShowHighScores, itemOrder.KeyboardShowHighScores2, itemOrder.KeyboardShowHighScores3, itemOrder.KeyboardShowHighScores4);
            }

            /// <summary>
            /// Stores the keys for setting a star rating. The rating value itself is not touched
            /// here.
            /// </summary>
            internal void OrderAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardSetStarRating = item.Value1;
                itemOrder.KeyboardSetStarRating2 = item.Value2;
                itemOrder.KeyboardSetStarRating3 = item.Value3;
                itemOrder.KeyboardSetStarRating4 = item.Value4;
            }

            internal void StartAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardSetStarRating, itemOrder.KeyboardSetStarRating2, itemOrder.KeyboardSetStarRating3, itemOrder.KeyboardSetStarRating4);
            }

            /// <summary>
            /// Exit bindings are written like any other action. This code does not require at least
            /// one slot to be non-empty.
            /// </summary>
            internal void FlushAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardExit = item.Value1;
                itemOrder.KeyboardExit2 = item.Value2;
                itemOrder.KeyboardExit3 = item.Value3;
                itemOrder.KeyboardExit4 = item.Value4;
            }

            internal void ValidateAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardExit, itemOrder.KeyboardExit2, itemOrder.KeyboardExit3, itemOrder.KeyboardExit4);
            }

            /// <summary>
            /// VolumeUp and VolumeDown are separate four-slot sets. Copying one block to make the
            /// other requires renaming all four properties.
            /// </summary>
            internal void PublishAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardVolumeUp = item.Value1;
                itemOrder.KeyboardVolumeUp2 = item.Value2;
                itemOrder.KeyboardVolumeUp3 = item.Value3;
                itemOrder.KeyboardVolumeUp4 = item.Value4;
            }

            internal void ReflectAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardVolumeUp, itemOrder.KeyboardVolumeUp2, itemOrder.KeyboardVolumeUp3, itemOrder.KeyboardVolumeUp4);
            }

            internal void ReadAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardVolumeDown = item.Value1;
                itemOrder.KeyboardVolumeDown2 = item.Value2;
                itemOrder.KeyboardVolumeDown3 = item.Value3;
                itemOrder.KeyboardVolumeDown4 = item.Value4;
            }

            internal void CallAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardVolumeDown, itemOrder.KeyboardVolumeDown2, itemOrder.KeyboardVolumeDown3, itemOrder.KeyboardVolumeDown4);
            }

            /// <summary>
            /// SwitchView, SwitchTheme and SwitchImageType are distinct actions, each written and
            /// read through itemOrder in slot order.
            /// </summary>
            internal void UpdateAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardSwitchView = item.Value1;
                itemOrder.KeyboardSwitchView2 = item.Value2;
                itemOrder.KeyboardSwitchView3 = item.Value3;
                itemOrder.KeyboardSwitchView4 = item.Value4;
            }

            internal void PushAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardSwitchView, itemOrder.KeyboardSwitchView2, itemOrder.KeyboardSwitchView3, itemOrder.KeyboardSwitchView4);
            }

            internal void InstantiateAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardSwitchTheme = item.Value1;
                itemOrder.KeyboardSwitchTheme2 = item.Value2;
                itemOrder.KeyboardSwitchTheme3 = item.Value3;
                itemOrder.KeyboardSwitchTheme4 = item.Value4;
            }

            internal void ChangeAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardSwitchTheme, itemOrder.KeyboardSwitchTheme2, itemOrder.KeyboardSwitchTheme3, itemOrder.KeyboardSwitchTheme4);
            }

            internal void InsertAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardSwitchImageType = item.Value1;
                itemOrder.KeyboardSwitchImageType2 = item.Value2;
                itemOrder.KeyboardSwitchImageType3 = item.Value3;
                itemOrder.KeyboardSwitchImageType4 = item.Value4;
            }

            internal void PopAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardSwitchImageType, itemOrder.KeyboardSwitchImageType2, itemOrder.KeyboardSwitchImageType3, itemOrder.KeyboardSwitchImageType4);
            }

            /// <summary>
            /// Writes the bindings for the game details screen; CountAdapter reads the same four
            /// properties back.
            /// </summary>
            internal void MapAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardShowGameDetailsScreen = item.Value1;
                itemOrder.KeyboardShowGameDetailsScreen2 = item.Value2;
                itemOrder.KeyboardShowGameDetailsScreen3 = item.Value3;
                itemOrder.KeyboardShowGameDetailsScreen4 = item.Value4;
            }

            internal void CountAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardShowGameDetailsScreen, itemOrder.KeyboardShowGameDetailsScreen2, itemOrder.KeyboardShowGameDetailsScreen3, itemOrder.KeyboardShowGameDetailsScreen4);
            }

            /// <summary>
            /// Search and Filter below use separate properties, even though both open browsing
            /// tools.
            /// </summary>
            internal void InitAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardSearch = item.Value1;
                itemOrder.KeyboardSearch2 = item.Value2;
                itemOrder.KeyboardSearch3 = item.Value3;
                itemOrder.KeyboardSearch4 = item.Value4;
            }

            internal void DestroyAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardSearch, itemOrder.KeyboardSearch2, itemOrder.KeyboardSearch3, itemOrder.KeyboardSearch4);
            }

            internal void PrepareAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardFilter = item.Value1;
                itemOrder.KeyboardFilter2 = item.Value2;
                itemOrder.KeyboardFilter3 = item.Value3;
                itemOrder.KeyboardFilter4 = item.Value4;
            }

            internal void CompareAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardFilter, itemOrder.KeyboardFilter2, itemOrder.KeyboardFilter3, itemOrder.KeyboardFilter4);
            }

            internal void AwakeAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardNextMusicTrack = item.Value1;
                itemOrder.KeyboardNextMusicTrack2 = item.Value2;
                itemOrder.KeyboardNextMusicTrack3 = item.Value3;
                itemOrder.KeyboardNextMusicTrack4 = item.Value4;
            }

            internal void RateAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardNextMusicTrack, itemOrder.KeyboardNextMusicTrack2, itemOrder.KeyboardNextMusicTrack3, itemOrder.KeyboardNextMusicTrack4);
            }

            internal void ResetAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardPreviousMusicTrack = item.Value1;
                itemOrder.KeyboardPreviousMusicTrack2 = item.Value2;
                itemOrder.KeyboardPreviousMusicTrack3 = item.Value3;
                itemOrder.KeyboardPreviousMusicTrack4 = item.Value4;
            }

            internal void PrintAdapter(OptionsKeyboardMappingItem item)
            {
                item.SetAllValues(itemOrder.KeyboardPreviousMusicTrack, itemOrder.KeyboardPreviousMusicTrack2, itemOrder.KeyboardPreviousMusicTrack3, itemOrder.KeyboardPreviousMusicTrack4);
            }

            /// <summary>
            /// Writes the four attract-mode slots in the same order as the other actions:
            /// unsuffixed, then 2 to 4.
            /// </summary>
            internal void ConcatAdapter(OptionsKeyboardMappingItem item)
            {
                itemOrder.KeyboardStartAttractMode = item.Value1;
                itemOrder.KeyboardStartAttractMode2 = item.Value2;
                itemOrder.KeyboardStartAttractMode3 = item.Value3;
                itemOrder.KeyboardStartAttractMode4 = item.Value4;
            }
        }
    }
}
