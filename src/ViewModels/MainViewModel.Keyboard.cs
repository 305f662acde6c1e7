/*
 * Turns keyboard and mouse input on the main view model into navigation, popups, music, attract
 * mode and theme actions, picked by the runtime type of ActiveViewModel. HandleKeyDown reads the
 * global settings on every press and uses IsBoundKey to match the key against four binding slots
 * per action. It walks one else-if chain, so the first matching action wins. HandleKeyDown and
 * HandleKeyUp share the four direction held flags, the wheel spin pressed flag and the back-key
 * hold timer: they are set on press and cleared on release. Every press first runs
 * StopAttractModeAndDemo, which ends a theme demo from StartThemeDemo once it is over three
 * seconds old.
 */
using Caliburn.Micro;
using System;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.ViewModels;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor;
using System.Threading;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
    {
        public void OnShowGameDetailsScreen()
        {
            // The three type checks are separate ifs, not else-ifs. The select sound plays only
            // when that view model's ShowGameDetails returns true. With any other active view
            // model this method does nothing.
            GamesViewModelBase gamesViewModel = ActiveViewModel as GamesViewModelBase;
            if (gamesViewModel != null && gamesViewModel.ShowGameDetails())
            {
                Sound?.PlaySelect();
            }
            FiltersViewModelBase filtersViewModel = ActiveViewModel as FiltersViewModelBase;
            if (filtersViewModel != null && filtersViewModel.ShowGameDetails())
            {
                Sound?.PlaySelect();
            }
            DiscoveryPageViewModel discoveryViewModel = ActiveViewModel as DiscoveryPageViewModel;
            if (discoveryViewModel != null && discoveryViewModel.ShowGameDetails())
            {
                Sound?.PlaySelect();
            }
        }

        public void OnSwitchImageType()
        {
            // In locked mode the image type may change only when the global
            // AllowChangeImageTypeWhileLocked setting allows it; otherwise no view model is told.
            if (Root.StateManager.IsBigBoxLocked && !Root.DataManager.GetGlobalBigBoxSettings().AllowChangeImageTypeWhileLocked)
            {
                return;
            }
            (ActiveViewModel as GamesViewModelBase)?.OnSwitchImageType();
            FiltersViewModelBase filtersViewModel = ActiveViewModel as FiltersViewModelBase;
            if (filtersViewModel != null)
            {
                filtersViewModel.OnSwitchImageType();
            }
        }

        public void OnSwitchTheme(string theme)
        {
            // Pending video, image and thumbnail loads are dropped and any popup is hidden before
            // the theme is passed on. This happens even when the active view model matches none of
            // the three types below.
            FlowVideo.ClearLoadingQueue();
            FlowImageManager.EmptyWorkerQueues();
            ThumbnailManager.EmptyWorkerQueues();
            HidePopup();
            // The nested negative checks amount to: a games view goes to OnSwitchGamesTheme, a
            // filters view to OnSwitchFiltersTheme, a discovery page to OnSwitchDiscoverTheme, and
            // anything else returns without switching.
            if (!(ActiveViewModel is GamesViewModelBase))
            {
                if (!(ActiveViewModel is FiltersViewModelBase))
                {
                    if (ActiveViewModel is DiscoveryPageViewModel)
                    {
                        OnSwitchDiscoverTheme(theme);
                    }
                    return;
                }
                OnSwitchFiltersTheme(theme);
                return;
            }
            OnSwitchGamesTheme(theme);
        }

        public void OnSwitchView()
        {
            // The lock check comes before the queue clearing, so a refused view switch in locked
            // mode leaves pending loads untouched.
            if (Root.StateManager.IsBigBoxLocked && !Root.DataManager.GetGlobalBigBoxSettings().AllowChangeViewWhileLocked)
            {
                return;
            }
            // Queues are cleared on every permitted call, including for a filters view whose
            // FilterType is not Platform, which then returns without switching.
            FlowVideo.ClearLoadingQueue();
            FlowImageManager.EmptyWorkerQueues();
            ThumbnailManager.EmptyWorkerQueues();
            if (ActiveViewModel is GamesViewModelBase)
            {
                OnSwitchGamesView();
                return;
            }
            FiltersViewModelBase filtersViewModel = ActiveViewModel as FiltersViewModelBase;
            if (filtersViewModel != null)
            {
                // Among filter views only the platform list switches views; any other FilterType
                // value ignores the request.
                if (filtersViewModel.FilterType != FilterType.Platform)
                {
                    return;
                }
                OnSwitchPlatformsView();
            }
        }

        public void HandleMouseMove(MouseEventArgs e)
        {
            // MouseMove can be raised without the pointer moving. Only a real position change
            // shows the arrow cursor and, when the theme hides the cursor, restarts hideCursorTimer
            // by stopping and starting it.
            if (!(m_LastMousePosition == e.GetPosition(App.MainView)))
            {
                m_LastMousePosition = e.GetPosition(App.MainView);
                // Mouse.OverrideCursor replaces the cursor over the whole application until it is
                // set again, so any earlier override gives way to the arrow as soon as the mouse
                // really moves.
                Mouse.OverrideCursor = Cursors.Arrow;
                if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().HideMouseCursor)
                {
                    hideCursorTimer.Stop();
                    hideCursorTimer.Start();
                }
            }
        }

        /// <summary>
        /// Clears the held state that HandleKeyDown sets for wheel spin and the four directions, so
        /// the perpendicular-key checks there see only keys still down. It always reports the key
        /// as handled.
        /// </summary>
        public bool HandleKeyUp(KeyEventArgs e)
        {
            // WPF reports keys pressed with Alt, and F10, as Key.System and puts the real key in
            // SystemKey. Unwrapping it lets Alt-combined keys match the same bindings as the plain
            // key.
            Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
            BigBoxSettings settings = Root.DataManager.GetGlobalBigBoxSettings();
            if (IsBoundKey((int)key, settings.KeyboardWheelSpin, settings.KeyboardWheelSpin2, settings.KeyboardWheelSpin3, settings.KeyboardWheelSpin4))
            {
                // Releasing a wheel spin key lowers the WheelSpinPressed flag that the key-down
                // branch raised before starting attract mode.
                App.AttractMode.WheelSpinPressed = false;
            }
            else if (IsBoundKey((int)key, settings.KeyboardLeft, settings.KeyboardLeft2, settings.KeyboardLeft3, settings.KeyboardLeft4))
            {
                // Clearing this flag restores the true argument to OnUp and OnDown. For example,
                // once Left is released, a later Up press calls OnUp(true) again.
                leftKeyHeld = false;
            }
            else if (IsBoundKey((int)key, settings.KeyboardRight, settings.KeyboardRight2, settings.KeyboardRight3, settings.KeyboardRight4))
            {
                rightKeyHeld = false;
            }
            else if (IsBoundKey((int)key, settings.KeyboardUp, settings.KeyboardUp2, settings.KeyboardUp3, settings.KeyboardUp4))
            {
                // The vertical held flags play the same role for the argument passed to OnLeft and
                // OnRight.
                _UpKeyHeld = false;
            }
            else if (IsBoundKey((int)key, settings.KeyboardDown, settings.KeyboardDown2, settings.KeyboardDown3, settings.KeyboardDown4))
            {
                _DownKeyHeld = false;
            }
            else if (key == Key.PrintScreen && !e.IsRepeat)
            {
                SaveScreenshot();
            }
            return true;
        }

        /// <summary>
        /// Each action has four binding slots compared by integer key code, and the key matches if
        /// any slot holds the same code. Example: with Left in slot 1 and A in slot 3, both Left
        /// and A fire the action.
        /// </summary>
        private static bool IsBoundKey(int key, int binding1, int binding2, int binding3, int binding4)
        {
            return (key == binding1) || (key == binding2) || (key == binding3) || (key == binding4);
        }

        public bool HandleKeyDown(KeyEventArgs e)
        {
            // Attract mode is stopped before any other check. So every key press interrupts it and
            // may end a theme demo, even one consumed by typing or by HandleKeyDownOverride.
            StopAttractModeAndDemo();
            Key pressedKey = (e.Key == Key.System) ? e.SystemKey : e.Key;
            int keyCode = (int)pressedKey;
            BigBoxSettings settings = Root.DataManager.GetGlobalBigBoxSettings();
            // Back-key hold timing starts at the first auto-repeat event, not at the first press,
            // and keeps that value across later repeats. Example: press at 0 s and a first repeat
            // at 0.5 s set the start to 0.5 s; the hold fires on the first repeat at or after 3.5
            // s.
            if (e.IsRepeat && IsBoundKey(keyCode, settings.KeyboardBack, settings.KeyboardBack2, settings.KeyboardBack3, settings.KeyboardBack4))
            {
                m_BackKeyHoldStart ??= DateTime.Now;
            }
            else
            {
                // Any other key event, including the first non-repeat Back press, resets the timer
                // and re-arms the one-shot hold action.
                m_BackKeyHoldStart = null;
                backKeyHoldHandled = false;
            }
            // With typing enabled, every key except select, back and the four directions returns
            // false, so the caller sees it as unhandled. Those six navigation actions still work
            // while typing.
            if (TypingEnabled && !IsBoundKey(keyCode, settings.KeyboardSelect, settings.KeyboardSelect2, settings.KeyboardSelect3, settings.KeyboardSelect4) && !IsBoundKey(keyCode, settings.KeyboardBack, settings.KeyboardBack2, settings.KeyboardBack3, settings.KeyboardBack4) && !IsBoundKey(keyCode, settings.KeyboardUp, settings.KeyboardUp2, settings.KeyboardUp3, settings.KeyboardUp4) && !IsBoundKey(keyCode, settings.KeyboardDown, settings.KeyboardDown2, settings.KeyboardDown3, settings.KeyboardDown4) && !IsBoundKey(keyCode, settings.KeyboardLeft, settings.KeyboardLeft2, settings.KeyboardLeft3, settings.KeyboardLeft4) && !IsBoundKey(keyCode, settings.KeyboardRight, settings.KeyboardRight2, settings.KeyboardRight3, settings.KeyboardRight4))
            {
                return false;
            }
            // When an override handler is installed, it gets every key that passed the typing
            // check instead of the bindings below, and the method still returns true.
            if (App.HandleKeyDownOverride == null)
            {
                // Select, back and exit are tested before the model preview check, so they work in
                // every view, model preview included.
                if (IsBoundKey(keyCode, settings.KeyboardSelect, settings.KeyboardSelect2, settings.KeyboardSelect3, settings.KeyboardSelect4) && !e.IsRepeat)
                {
                    OnEnter();
                }
                else if (IsBoundKey(keyCode, settings.KeyboardBack, settings.KeyboardBack2, settings.KeyboardBack3, settings.KeyboardBack4) && !e.IsRepeat)
                {
                    OnEscape();
                }
                else if (IsBoundKey(keyCode, settings.KeyboardBack, settings.KeyboardBack2, settings.KeyboardBack3, settings.KeyboardBack4) && m_BackKeyHoldStart.HasValue && (DateTime.Now - m_BackKeyHoldStart.Value).TotalSeconds >= 3.0)
                {
                    if (backKeyHoldHandled)
                    {
                        return true;
                    }
                    backKeyHoldHandled = true;
                    OnEscape(true);
                }
                else if (IsBoundKey(keyCode, settings.KeyboardExit, settings.KeyboardExit2, settings.KeyboardExit3, settings.KeyboardExit4) && !e.IsRepeat)
                {
                    OnExit();
                }
                else
                {
                    // While a model preview is active, the keys below give way to model
                    // translation, rotation and zoom handled by the preview.
                    ModelPreviewViewModel modelPreviewViewModel = ActiveViewModel as ModelPreviewViewModel;
                    if (modelPreviewViewModel == null)
                    {
                        // Branches with no IsRepeat test also act on auto-repeat: page up and
                        // down, volume, the four directions, index, system menu and the final
                        // model rotation. A repeat of any other key falls through to later
                        // branches.
                        if (IsBoundKey(keyCode, settings.KeyboardFlipBox, settings.KeyboardFlipBox2, settings.KeyboardFlipBox3, settings.KeyboardFlipBox4) && !e.IsRepeat)
                        {
                            OnFlipBox();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPageDown, settings.KeyboardPageDown2, settings.KeyboardPageDown3, settings.KeyboardPageDown4))
                        {
                            OnPageDown();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPageUp, settings.KeyboardPageUp2, settings.KeyboardPageUp3, settings.KeyboardPageUp4))
                        {
                            OnPageUp();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPlay, settings.KeyboardPlay2, settings.KeyboardPlay3, settings.KeyboardPlay4) && !e.IsRepeat)
                        {
                            OnPlay();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPlayMusic, settings.KeyboardPlayMusic2, settings.KeyboardPlayMusic3, settings.KeyboardPlayMusic4) && !e.IsRepeat)
                        {
                            OnPlayMusic();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardViewImages, settings.KeyboardViewImages2, settings.KeyboardViewImages3, settings.KeyboardViewImages4) && !e.IsRepeat)
                        {
                            OnViewImages();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardViewModel, settings.KeyboardViewModel2, settings.KeyboardViewModel3, settings.KeyboardViewModel4) && !e.IsRepeat)
                        {
                            OnViewModel();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardVolumeDown, settings.KeyboardVolumeDown2, settings.KeyboardVolumeDown3, settings.KeyboardVolumeDown4))
                        {
                            OnVolumeDown();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardVolumeUp, settings.KeyboardVolumeUp2, settings.KeyboardVolumeUp3, settings.KeyboardVolumeUp4))
                        {
                            OnVolumeUp();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardUp, settings.KeyboardUp2, settings.KeyboardUp3, settings.KeyboardUp4))
                        {
                            // The held flag is set before acting. The argument is true only when
                            // neither Left nor Right is held: pressing Left, then Up, gives
                            // OnUp(false). Repeats call the Held variant.
                            _UpKeyHeld = true;
                            if (e.IsRepeat)
                            {
                                OnUpHeld(!leftKeyHeld && !rightKeyHeld);
                            }
                            else
                            {
                                OnUp(!leftKeyHeld && !rightKeyHeld);
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardDown, settings.KeyboardDown2, settings.KeyboardDown3, settings.KeyboardDown4))
                        {
                            // Same as Up with the test inverted: the first press calls OnDown and
                            // repeats call OnDownHeld.
                            _DownKeyHeld = true;
                            if (!e.IsRepeat)
                            {
                                OnDown(!leftKeyHeld && !rightKeyHeld);
                            }
                            else
                            {
                                OnDownHeld(!leftKeyHeld && !rightKeyHeld);
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardLeft, settings.KeyboardLeft2, settings.KeyboardLeft3, settings.KeyboardLeft4))
                        {
                            // Mirror of the vertical case: the argument is true only when neither
                            // Up nor Down is held.
                            leftKeyHeld = true;
                            if (e.IsRepeat)
                            {
                                OnLeftHeld(!_UpKeyHeld && !_DownKeyHeld);
                            }
                            else
                            {
                                OnLeft(!_UpKeyHeld && !_DownKeyHeld);
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardRight, settings.KeyboardRight2, settings.KeyboardRight3, settings.KeyboardRight4))
                        {
                            rightKeyHeld = true;
                            if (e.IsRepeat)
                            {
                                OnRightHeld(!_UpKeyHeld && !_DownKeyHeld);
                            }
                            else
                            {
                                OnRight(!_UpKeyHeld && !_DownKeyHeld);
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardOpenIndex1, settings.KeyboardOpenIndex2, settings.KeyboardOpenIndex3, settings.KeyboardOpenIndex4))
                        {
                            // Order matters. The filters view is tested first, then four specific
                            // game view types, and GamesViewModelBase last as a fallback. Only
                            // that fallback is refused while in game details.
                            if (ActiveViewModel is FiltersViewModelBase filtersViewModel)
                            {
                                filtersViewModel.IndexActive = true;
                            }
                            else if (ActiveViewModel is CoverFlowGamesViewModel coverFlowViewModel)
                            {
                                coverFlowViewModel.IndexActive = true;
                            }
                            else if (ActiveViewModel is CoverFlowWithDetailsGamesViewModel coverFlowWithDetailsViewModel)
                            {
                                coverFlowWithDetailsViewModel.IndexActive = true;
                            }
                            else if (ActiveViewModel is WheelGamesViewModel wheelViewModel)
                            {
                                wheelViewModel.IndexActive = true;
                            }
                            else if (ActiveViewModel is WallGamesViewModel wallViewModel)
                            {
                                wallViewModel.IndexActive = true;
                            }
                            else if (ActiveViewModel is GamesViewModelBase gamesListViewModel && !gamesListViewModel.IsInGameDetails)
                            {
                                gamesListViewModel.IndexActive = true;
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardViewSystemMenu1, settings.KeyboardViewSystemMenu2, settings.KeyboardViewSystemMenu3, settings.KeyboardViewSystemMenu4))
                        {
                            // The system menu is not reopened over itself or over the options
                            // view.
                            if (!(ActiveViewModel is SystemViewModel) && !(ActiveViewModel is OptionsViewModel))
                            {
                                Sound?.PlaySelect();
                                ShowSystem(false);
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardSwitchView, settings.KeyboardSwitchView2, settings.KeyboardSwitchView3, settings.KeyboardSwitchView4) && !e.IsRepeat)
                        {
                            OnSwitchView();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardSwitchImageType, settings.KeyboardSwitchImageType2, settings.KeyboardSwitchImageType3, settings.KeyboardSwitchImageType4) && !e.IsRepeat)
                        {
                            OnSwitchImageType();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowGameDetailsScreen, settings.KeyboardShowGameDetailsScreen2, settings.KeyboardShowGameDetailsScreen3, settings.KeyboardShowGameDetailsScreen4) && !e.IsRepeat)
                        {
                            OnShowGameDetailsScreen();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardSearch, settings.KeyboardSearch2, settings.KeyboardSearch3, settings.KeyboardSearch4) && !e.IsRepeat)
                        {
                            ShowSearchPopup();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardFilter, settings.KeyboardFilter2, settings.KeyboardFilter3, settings.KeyboardFilter4) && !e.IsRepeat)
                        {
                            GamesViewModelBase gamesViewModel = ActiveViewModel as GamesViewModelBase;
                            // A filter popup opened from a view that is not a games view receives
                            // null instead of the filters.
                            ShowFilterPopup(gamesViewModel?.Filters);
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardNextMusicTrack, settings.KeyboardNextMusicTrack2, settings.KeyboardNextMusicTrack3, settings.KeyboardNextMusicTrack4) && !e.IsRepeat)
                        {
                            // The volume is the music volume when music was started manually,
                            // otherwise the background music volume. It is scaled by the master
                            // factor and truncated to int; for example, 80 and 0.5 give 40.
                            Music.NextTrack((int)((Music.IsManuallyPlaying ? settings.VolumeMusic : settings.VolumeBackgroundMusic) * settings.GetMasterVolume(false)));
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPreviousMusicTrack, settings.KeyboardPreviousMusicTrack2, settings.KeyboardPreviousMusicTrack3, settings.KeyboardPreviousMusicTrack4) && !e.IsRepeat)
                        {
                            // Same volume rule as the next-track branch, with the condition
                            // written the other way round.
                            Music.PreviousTrack((int)((!Music.IsManuallyPlaying ? settings.VolumeBackgroundMusic : settings.VolumeMusic) * settings.GetMasterVolume(false)));
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowDiscoveryCenter, settings.KeyboardShowDiscoveryCenter2, settings.KeyboardShowDiscoveryCenter3, settings.KeyboardShowDiscoveryCenter4) && !e.IsRepeat)
                        {
                            ShowDiscoverPage();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowPlatforms, settings.KeyboardShowPlatforms2, settings.KeyboardShowPlatforms3, settings.KeyboardShowPlatforms4) && !e.IsRepeat)
                        {
                            ShowPlatforms();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowPlatformCategories, settings.KeyboardShowPlatformCategories2, settings.KeyboardShowPlatformCategories3, settings.KeyboardShowPlatformCategories4) && !e.IsRepeat)
                        {
                            ShowPlatformCategories();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowPlaylists, settings.KeyboardShowPlaylists2, settings.KeyboardShowPlaylists3, settings.KeyboardShowPlaylists4) && !e.IsRepeat)
                        {
                            ShowPlaylists();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowAllGames, settings.KeyboardShowAllGames2, settings.KeyboardShowAllGames3, settings.KeyboardShowAllGames4) && !e.IsRepeat)
                        {
                            ShowAllGames();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowGenres, settings.KeyboardShowGenres2, settings.KeyboardShowGenres3, settings.KeyboardShowGenres4) && !e.IsRepeat)
                        {
                            ShowGenres();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowDevelopers, settings.KeyboardShowDevelopers2, settings.KeyboardShowDevelopers3, settings.KeyboardShowDevelopers4) && !e.IsRepeat)
                        {
                            ShowDevelopers();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowPublishers, settings.KeyboardShowPublishers2, settings.KeyboardShowPublishers3, settings.KeyboardShowPublishers4) && !e.IsRepeat)
                        {
                            ShowPublishers();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowRatings, settings.KeyboardShowRatings2, settings.KeyboardShowRatings3, settings.KeyboardShowRatings4) && !e.IsRepeat)
                        {
                            ShowRatings();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowPlayModes, settings.KeyboardShowPlayModes2, settings.KeyboardShowPlayModes3, settings.KeyboardShowPlayModes4) && !e.IsRepeat)
                        {
                            ShowPlayModes();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowRegions, settings.KeyboardShowRegions2, settings.KeyboardShowRegions3, settings.KeyboardShowRegions4) && !e.IsRepeat)
                        {
                            ShowRegions();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowSeries, settings.KeyboardShowSeries2, settings.KeyboardShowSeries3, settings.KeyboardShowSeries4) && !e.IsRepeat)
                        {
                            ShowSeries();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowStatuses, settings.KeyboardShowStatuses2, settings.KeyboardShowStatuses3, settings.KeyboardShowStatuses4) && !e.IsRepeat)
                        {
                            ShowStatuses();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowSources, settings.KeyboardShowSources2, settings.KeyboardShowSources3, settings.KeyboardShowSources4) && !e.IsRepeat)
                        {
                            ShowSources();
                        }
                        else if (!(ActiveViewModel is DiscoveryPageViewModel) && IsBoundKey(keyCode, settings.KeyboardStartAttractMode, settings.KeyboardStartAttractMode2, settings.KeyboardStartAttractMode3, settings.KeyboardStartAttractMode4) && !e.IsRepeat)
                        {
                            App.AttractMode.Initialize();
                            App.AttractMode.TimerElapsed(this, null);
                        }
                        else if (!(ActiveViewModel is DiscoveryPageViewModel) && IsBoundKey(keyCode, settings.KeyboardWheelSpin, settings.KeyboardWheelSpin2, settings.KeyboardWheelSpin3, settings.KeyboardWheelSpin4) && !e.IsRepeat)
                        {
                            // Both wheel spin flags are raised before attract mode runs;
                            // HandleKeyUp lowers WheelSpinPressed again when the key is released.
                            App.AttractMode.WheelSpinEnabled = true;
                            App.AttractMode.WheelSpinPressed = true;
                            App.AttractMode.Initialize();
                            App.AttractMode.TimerElapsed(this, null);
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardSwitchTheme, settings.KeyboardSwitchTheme2, settings.KeyboardSwitchTheme3, settings.KeyboardSwitchTheme4) && !e.IsRepeat && !Root.StateManager.IsBigBoxLocked)
                        {
                            ShowSwitchThemePopup();
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowAchievements, settings.KeyboardShowAchievements2, settings.KeyboardShowAchievements3, settings.KeyboardShowAchievements4) && !e.IsRepeat)
                        {
                            GamesViewModelBase gamesViewModel = ActiveViewModel as GamesViewModelBase;
                            // Achievements open only when a games view has a selected game.
                            if (gamesViewModel != null && gamesViewModel.SelectedGame != null)
                            {
                                ShowAchievementsPopup(gamesViewModel.SelectedGame);
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowAchievementProfile, settings.KeyboardShowAchievementProfile2, settings.KeyboardShowAchievementProfile3, settings.KeyboardShowAchievementProfile4) && !e.IsRepeat)
                        {
                            // The achievement profile opens only when no popup is showing.
                            // StopAttractModeAndDemo is called again just before it opens.
                            if (App.MainViewModel.PopupViewModel == null)
                            {
                                StopAttractModeAndDemo();
                                OpenAchievementProfileMenuAction.Go();
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardShowHighScores, settings.KeyboardShowHighScores2, settings.KeyboardShowHighScores3, settings.KeyboardShowHighScores4) && !e.IsRepeat)
                        {
                            // High scores do nothing while another popup is open. Otherwise
                            // ShowSelectedGameHighScores is dispatched at Send, the highest dispatcher priority.
                            if (App.MainViewModel.PopupViewModel != null)
                            {
                                return true;
                            }
                            StopAttractModeAndDemo();
                            Threading.Invoke(DispatcherPriority.Send, ShowSelectedGameHighScores);
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardSetStarRating, settings.KeyboardSetStarRating2, settings.KeyboardSetStarRating3, settings.KeyboardSetStarRating4) && !e.IsRepeat)
                        {
                            GamesViewModelBase user = ActiveViewModel as GamesViewModelBase;
                            if (user != null && user.SelectedGame != null)
                            {
                                // The callback stores the chosen rating on the view model's
                                // SelectedGame at the time it runs. It then clears
                                // StarRatingDisplayOverride by assigning an empty float?.
                                ShowStarRatingPopup(user.SelectedGame, (value) =>
                                {
                                    user.SelectedGame.StarRating = value;
                                    user.SelectedGame.StarRatingDisplayOverride = new float?();
                                });
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPdfReaderZoomIn, settings.KeyboardPdfReaderZoomIn2, settings.KeyboardPdfReaderZoomIn3, settings.KeyboardPdfReaderZoomIn4) && !e.IsRepeat)
                        {
                            // Zoom keys go to a web view first, then to an achievements popup;
                            // other view models ignore them.
                            WebViewModel webViewModel = ActiveViewModel as WebViewModel;
                            if (webViewModel == null)
                            {
                                AchievementsPopupViewModel achievementsViewModel = ActiveViewModel as AchievementsPopupViewModel;
                                achievementsViewModel?.ZoomIn();
                            }
                            else
                            {
                                webViewModel.ZoomIn();
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardPdfReaderZoomOut, settings.KeyboardPdfReaderZoomOut2, settings.KeyboardPdfReaderZoomOut3, settings.KeyboardPdfReaderZoomOut4) && !e.IsRepeat)
                        {
                            // Zoom out follows the same order as zoom in.
                            WebViewModel webViewModel = ActiveViewModel as WebViewModel;
                            if (webViewModel == null)
                            {
                                AchievementsPopupViewModel achievementsViewModel = ActiveViewModel as AchievementsPopupViewModel;
                                achievementsViewModel?.ZoomOut();
                            }
                            else
                            {
                                webViewModel.ZoomOut();
                            }
                        }
                        else if (IsBoundKey(keyCode, settings.KeyboardLockUnlock, settings.KeyboardLockUnlock2, settings.KeyboardLockUnlock3, settings.KeyboardLockUnlock4) && !e.IsRepeat)
                        {
                            // The select sound plays before the lock state is toggled.
                            Sound?.PlaySelect();
                            LockUnlock();
                        }
                        else
                        {
                            // Keys that matched no earlier branch end here, including auto-repeats
                            // of branches that ignore repeats. RotateModels gets one flag per
                            // rotate direction, so a key bound to none passes four false values.
                            FlowModel.RotateModels(IsBoundKey(keyCode, settings.KeyboardRotateModelLeft1, settings.KeyboardRotateModelLeft2, settings.KeyboardRotateModelLeft3, settings.KeyboardRotateModelLeft4), IsBoundKey(keyCode, settings.KeyboardRotateModelRight1, settings.KeyboardRotateModelRight2, settings.KeyboardRotateModelRight3, settings.KeyboardRotateModelRight4), IsBoundKey(keyCode, settings.KeyboardRotateModelUp1, settings.KeyboardRotateModelUp2, settings.KeyboardRotateModelUp3, settings.KeyboardRotateModelUp4), IsBoundKey(keyCode, settings.KeyboardRotateModelDown1, settings.KeyboardRotateModelDown2, settings.KeyboardRotateModelDown3, settings.KeyboardRotateModelDown4));
                        }
                    }
                    else
                    {
                        // In model preview the four direction keys translate the model instead of
                        // navigating. No repeat test applies, so each auto-repeat calls
                        // TranslateModel again.
                        if (IsBoundKey(keyCode, settings.KeyboardLeft, settings.KeyboardLeft2, settings.KeyboardLeft3, settings.KeyboardLeft4) || IsBoundKey(keyCode, settings.KeyboardRight, settings.KeyboardRight2, settings.KeyboardRight3, settings.KeyboardRight4) || IsBoundKey(keyCode, settings.KeyboardUp, settings.KeyboardUp2, settings.KeyboardUp3, settings.KeyboardUp4) || IsBoundKey(keyCode, settings.KeyboardDown, settings.KeyboardDown2, settings.KeyboardDown3, settings.KeyboardDown4))
                        {
                            modelPreviewViewModel.TranslateModel(IsBoundKey(keyCode, settings.KeyboardLeft, settings.KeyboardLeft2, settings.KeyboardLeft3, settings.KeyboardLeft4), IsBoundKey(keyCode, settings.KeyboardRight, settings.KeyboardRight2, settings.KeyboardRight3, settings.KeyboardRight4), IsBoundKey(keyCode, settings.KeyboardUp, settings.KeyboardUp2, settings.KeyboardUp3, settings.KeyboardUp4), IsBoundKey(keyCode, settings.KeyboardDown, settings.KeyboardDown2, settings.KeyboardDown3, settings.KeyboardDown4));
                        }
                        // RotateModel is called for every key that reaches this branch, with all
                        // flags false when no rotate binding matches. The zoom checks below are
                        // separate ifs, so a key bound to several of these actions triggers each
                        // one.
                        modelPreviewViewModel.RotateModel(IsBoundKey(keyCode, settings.KeyboardRotateModelLeft1, settings.KeyboardRotateModelLeft2, settings.KeyboardRotateModelLeft3, settings.KeyboardRotateModelLeft4), IsBoundKey(keyCode, settings.KeyboardRotateModelRight1, settings.KeyboardRotateModelRight2, settings.KeyboardRotateModelRight3, settings.KeyboardRotateModelRight4), IsBoundKey(keyCode, settings.KeyboardRotateModelUp1, settings.KeyboardRotateModelUp2, settings.KeyboardRotateModelUp3, settings.KeyboardRotateModelUp4), IsBoundKey(keyCode, settings.KeyboardRotateModelDown1, settings.KeyboardRotateModelDown2, settings.KeyboardRotateModelDown3, settings.KeyboardRotateModelDown4));
                        if (IsBoundKey(keyCode, settings.KeyboardPdfReaderZoomIn, settings.KeyboardPdfReaderZoomIn2, settings.KeyboardPdfReaderZoomIn3, settings.KeyboardPdfReaderZoomIn4))
                        {
                            modelPreviewViewModel.ZoomIn();
                        }
                        if (IsBoundKey(keyCode, settings.KeyboardPdfReaderZoomOut, settings.KeyboardPdfReaderZoomOut2, settings.KeyboardPdfReaderZoomOut3, settings.KeyboardPdfReaderZoomOut4))
                        {
                            modelPreviewViewModel.ZoomOut();
                        }
                    }
                }
                return true;
            }
            App.HandleKeyDownOverride.Invoke(pressedKey);
            return true;
        }

        /// <summary>
        /// A running theme demo ends only once it is more than three seconds old, so a key in its
        /// first three seconds only stops attract mode. Example: a demo started 2 s ago gets just
        /// Stop; one started 4 s ago gets the full teardown.
        /// </summary>
        private void StopAttractModeAndDemo()
        {
            if (_ThemeDemoId != Guid.Empty)
            {
                if (DateTime.Now.Subtract(_ThemeDemoStartTime).TotalSeconds > 3.0)
                {
                    // The demo id is cleared first, so later calls take the plain path. Then the
                    // notification is removed, attract mode stopped, popups hidden, the theme and
                    // list-view overrides dropped, and attract mode allowed to switch views again.
                    _ThemeDemoId = Guid.Empty;
                    ThemeDemoNotificationViewModel = null;
                    App.AttractMode.Stop();
                    HidePopup();
                    Root.BigBoxThemeOverride = null;
                    ThemeSettings.PlatformsListViewOverride = null;
                    ThemeSettings.GamesListViewOverride = null;
                    App.AttractMode.AllowSwitchViews = true;
                    return;
                }
            }
            // With no active demo, or within its first three seconds, only attract mode is
            // stopped.
            App.AttractMode.Stop();
        }

        public void StartThemeDemo(Guid instance)
        {
            // The id and start time are set before the thread starts, so StopAttractModeAndDemo sees the demo
            // as active from its first key. ThemeDemo makes its thread a background thread, so it
            // does not keep the process alive.
            _ThemeDemoId = instance;
            _ThemeDemoStartTime = DateTime.Now;
            // The lambda captures the instance parameter, not the field, so a later StartThemeDemo
            // call does not change which demo this thread runs.
            new Thread(() => ThemeDemo(instance)).Start();
        }

        public void ShowStarRatingPopup(Game game, Action<float> updateAction)
        {
            // In locked mode without AllowSettingStarRatingsWhileLocked, an error message is shown
            // instead of the popup. updateAction is handed only to the popup, so it is never
            // called when the rating is refused.
            if (Root.StateManager.IsBigBoxLocked && !Root.DataManager.GetGlobalBigBoxSettings().AllowSettingStarRatingsWhileLocked)
            {
                ShowMessage(Strings.ErrorStarRatingCannotBeSet, null, true, 0.5f, .34f, null, null);
            }
            else
            {
                ShowPopup(new StarRatingPopupViewModel(game, updateAction));
            }
        }

        public void ShowMameHighScoresPopup(IGame game)
        {
            // The popup closes through HidePopup and opens details through ShowDetailsPopup, both
            // passed in as callbacks.
            ShowPopup(new MameGameLeaderboardsPopupViewModel(game, new Action(HidePopup), ShowDetailsPopup, 0));
        }

        /// <summary>
        /// The high scores open for the selected game of a games view; anywhere else nothing opens.
        /// </summary>
        private void ShowSelectedGameHighScores()
        {
            GamesViewModelBase gamesViewModel = ActiveViewModel as GamesViewModelBase;
            if (gamesViewModel != null && gamesViewModel.SelectedGame != null)
            {
                ShowMameHighScoresPopup(gamesViewModel.SelectedGame);
            }
        }

        public void ShowAchievementsPopup(IGame game)
        {
            ShowPopup(new AchievementsPopupViewModel(game));
        }

        public void ShowRelatedGamesPopup(IGame game)
        {
            // Only games deriving from GameBase get a popup; any other IGame is ignored and
            // nothing is shown.
            if (game is GameBase g)
            {
                ShowPopup(new RelatedGamesPopupViewModel(g));
            }
        }
    }
}
