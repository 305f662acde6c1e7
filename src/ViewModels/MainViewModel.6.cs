#nullable enable
using Caliburn.Micro;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.GameControllers;
using Unbroken.ValtaLor.Windows.Native;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
    {
        /// <summary>
        /// Controller poll loop; it blocks with Thread.Sleep, so it has to run on its own thread.
        /// It keeps running only while m_RoleSchema still equals the Guid it was started with, so
        /// assigning a new Guid ends this loop at its next pass, and a loop started with that new
        /// Guid takes over.
        /// </summary>
        private void StopSchema(Guid param)
        {
            DateTime walkerSchema = DateTime.Now;
            while (!App.Exiting)
            {
                if (m_RoleSchema != param)
                    return;
                DateTime adapterImpl = DateTime.Now;
                TimeSpan timeSpan = adapterImpl.Subtract(walkerSchema);
                // walkerSchema is reset after every pass, so this measures only the gap since the
                // previous pass ended. The sleep pads that gap out to 25 ms, about 40 passes a
                // second when passes are quick. The cast truncates: 10.7 ms elapsed gives
                // Thread.Sleep(15), and 24.9 ms gives Thread.Sleep(1).
                if (timeSpan.TotalMilliseconds < 25.0)
                    Thread.Sleep(25 - (int)timeSpan.TotalMilliseconds);
                if (Application.Current != null)
                {
                    BigBoxSettings? bigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
                    if (bigBoxSettings == null)
                    {
                        walkerSchema = DateTime.Now;
                        continue;
                    }
                    GameControllerStatus gameControllerStatus = GameControllerHandler.GetStatus(bigBoxSettings.GamepadId, bigBoxSettings.GamepadName, bigBoxSettings.UseAllControllers, bigBoxSettings.ProblematicControllerCompatibility);
                    if (gameControllerStatus == null)
                    {
                        walkerSchema = DateTime.Now;
                        continue;
                    }
                    // A false result means normal handling goes ahead below. A true result sends
                    // the pass to the final else, which only calls AssetSchema, so no other
                    // binding is acted on in that pass.
                    if (!GameControllerHandler.ProcessControllerAutomation(gameControllerStatus, InputAction.TouchControllerUp, InputAction.TouchControllerDown, InputAction.TouchControllerRight, InputAction.TouchControllerLeft, InputAction.Back, new Action(GamePause), InputAction.GamePause))
                    {
                        // While the pause view exists, every binding goes to DeleteSchema and none
                        // of the main-screen handling below runs.
                        MainPauseView instance1 = MainPauseView.Instance;
                        if (instance1 != null)
                        {
                            DeleteSchema(instance1, gameControllerStatus);
                            walkerSchema = DateTime.Now;
                            continue;
                        }
                        // When the main window is not active, the only thing checked is MoveOut,
                        // which aborts the startup view. It is ignored once FocusGameStarted is
                        // set.
                        if (!State.MainWindowActive)
                        {
                            MainStartupView instance2 = MainStartupView.Instance;
                            if (instance2 != null && !instance2.FocusGameStarted && gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveOut))
                                instance2.IsAborted = true;
                            walkerSchema = DateTime.Now;
                            continue;
                        }
                        // A registered override gets the raw status and replaces all of the
                        // built-in handling below for as long as it is set.
                        if (App.ProcessGameControllersOverride == null)
                        {
                            // Each action is handed to Threading.Invoke at
                            // DispatcherPriority.Send, the highest dispatcher priority, so it
                            // reaches the UI thread from this loop. AssetSchema is always called
                            // before the dispatch.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveIn))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnEnter()));
                            }
                            // MoveOut works as a short press or a long hold. watcherSchema stores
                            // when the hold began and m_InterpreterSchema makes the long-hold
                            // action fire once per hold. Releasing the binding clears both.
                            // OnEscape is only checked in a pass where the binding is not reported
                            // as held.
                            if (!gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveOut))
                            {
                                watcherSchema = new DateTime?();
                                m_InterpreterSchema = false;
                                if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveOut))
                                {
                                    AssetSchema();
                                    Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnEscape()));
                                }
                            }
                            else
                            {
                                // On the first held pass there is no start time yet, so the
                                // current time is stored. dateTime1 exists only to seed that
                                // value.
                                DateTime? nullable1 = watcherSchema;
                                DateTime dateTime1 = nullable1.GetValueOrDefault();
                                if (!nullable1.HasValue)
                                {
                                    dateTime1 = DateTime.Now;
                                    watcherSchema = new DateTime?(dateTime1);
                                }
                                if (!m_InterpreterSchema)
                                {
                                    TimeSpan timeSpan1 = DateTime.Now.Subtract(watcherSchema.Value);
                                    // Holding for 3 seconds, about 120 passes at 25 ms, fires
                                    // OnEscape(true) once. It does not fire again until MoveOut has
                                    // been released and held again.
                                    if (timeSpan1.TotalSeconds >= 3.0)
                                    {
                                        m_InterpreterSchema = true;
                                        AssetSchema();
                                        Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnEscape(true)));
                                    }
                                }
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ExitValtaLor))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnExit()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.FlipBox))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnFlipBox()));
                            }
                            // Paging fires on the press and again on every pass while held, so a
                            // held binding repeats at the poll rate, at most about 40 pages a
                            // second.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.PageDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.PageDown))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnPageDown()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.PageUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.PageUp))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnPageUp()));
                            }
                            // Play is skipped when MoveIn was also just pressed in the same pass,
                            // so a shared or simultaneous press runs only OnEnter.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Play) && !gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveIn))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnPlay()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.PlayRandom))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnPlayMusic()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ViewGameImages))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnViewImages()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.SwitchModelView))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnViewModel()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.SwitchViews))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnSwitchView()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.SwitchImageTypes))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnSwitchImageType()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.GameDetails))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => OnShowGameDetailsScreen()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowSearchScreen))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowSearchPopup()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.AchievementProfile))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowFilterPopup((ActiveViewModel as GamesViewModelBase)?.Filters)));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.OrderByView))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => NextMusicTrack(bigBoxSettings)));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.OrderBySelect))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => PreviousMusicTrack(bigBoxSettings)));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.TouchControllerLeft))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => NativeMethods.VolumeUp()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.JoystickVolumeDown))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => NativeMethods.VolumeDown()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowDiscoverPage))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowDiscoverPage()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowPlatforms))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowPlatforms()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowPlatformCategories))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowPlatformCategories()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowPlaylists))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowPlaylists()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowAllGames))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowAllGames()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowGenres))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowGenres()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowDevelopers))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowDevelopers()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowPublishers))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowPublishers()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowRatings))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowRatings()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowPlayModes))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowPlayModes()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowRegions))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowRegions()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowSeries))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowSeries()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowStatuses))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowStatuses()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowSources))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => ShowSources()));
                            }
                            // TranslateOn and RunChatroomEngine presses are ignored while the
                            // discovery page is active.
                            if (!(ActiveViewModel is DiscoveryPageViewModel) && gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.TranslateOn))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => WriteVisitor()));
                            }
                            if (!(ActiveViewModel is DiscoveryPageViewModel) && gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RunChatroomEngine))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => PatchVisitor()));
                            }
                            // RomDeletion is ignored while Big Box is locked.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RomDeletion) && !Root.StateManager.IsBigBoxLocked)
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => FillSchema()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.OpenKodi))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => InterruptVisitor()));
                            }
                            // These two only run when no popup is open.
                            // OpenAchievementProfileMenuAction.Go is called directly on this
                            // thread, without Threading.Invoke.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.OpenAchievementProfileMenu) && App.MainViewModel.PopupViewModel == null)
                            {
                                AssetSchema();
                                OpenAchievementProfileMenuAction.Go();
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.TestMobileVideo) && App.MainViewModel.PopupViewModel == null)
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => VerifySchema()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DefineVoiceProfile))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => DefineVisitor()));
                            }
                            // ZoomIn and ZoomOut dispatch these on the press in every view. In a
                            // model preview the same bindings also drive
                            // previewViewModel.ZoomIn/ZoomOut below, so both happen there.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomIn))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => PostVisitor()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomOut))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => CustomizeVisitor()));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.TogglePicture))
                            {
                                AssetSchema();
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => { Sound?.PlaySelect(); LockUnlock(); }));
                            }
                            // This runs on release in every view, including the discovery page
                            // where the press above is ignored.
                            if (gameControllerStatus.GetWasBindingJustReleasedForAction(InputAction.RunChatroomEngine))
                                Threading.Invoke(DispatcherPriority.Send, (Action)(() => RevertAuthentication()));
                            // From here on, calls are made directly on this polling thread, not
                            // through Threading.Invoke. While a model preview is active, its
                            // translate, rotate and zoom replace the whole navigation chain below.
                            // That also skips the GamePause capture, CoverFlowVisitTwitch,
                            // CoverFlowVisitYouTube and FlowModel rotation.
                            ModelPreviewViewModel previewViewModel = ActiveViewModel as ModelPreviewViewModel;
                            if (previewViewModel != null)
                            {
                                // The digital path is used when any of the four bindings is a
                                // button, or when all four axis values are exactly 0.0. A centred
                                // stick therefore sends four false flags, not four zeros. Any
                                // non-zero axis value on all-axis bindings takes the analog path.
                                if (gameControllerStatus.GetIsBindingSet(InputAction.MoveLeft) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MoveLeft) || gameControllerStatus.GetIsBindingSet(InputAction.MoveRight) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MoveRight) || gameControllerStatus.GetIsBindingSet(InputAction.MoveUp) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MoveUp) || gameControllerStatus.GetIsBindingSet(InputAction.MoveDown) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MoveDown) || (gameControllerStatus.GetAxisValueForAction(InputAction.MoveLeft) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.MoveRight) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.MoveUp) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.MoveDown) == 0.0))
                                {
                                    // Each flag is true on the press pass and on every pass while
                                    // held, so movement continues for as long as the binding is
                                    // held.
                                    previewViewModel.TranslateModel(gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveLeft) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveLeft), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveRight) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveRight), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveUp), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveDown));
                                }
                                else
                                {
                                    double axisValueForAction1 = gameControllerStatus.GetAxisValueForAction(InputAction.MoveLeft);
                                    double axisValueForAction2 = gameControllerStatus.GetAxisValueForAction(InputAction.MoveRight);
                                    double axisValueForAction3 = gameControllerStatus.GetAxisValueForAction(InputAction.MoveUp);
                                    double axisValueForAction4 = gameControllerStatus.GetAxisValueForAction(InputAction.MoveDown);
                                    previewViewModel.TranslateModel(axisValueForAction1, axisValueForAction2, axisValueForAction3, axisValueForAction4);
                                }
                                // This is the same digital-or-analog choice as for movement,
                                // applied to the rotate bindings.
                                if (gameControllerStatus.GetIsBindingSet(InputAction.RotateLeft) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateLeft) || gameControllerStatus.GetIsBindingSet(InputAction.RotateRight) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateRight) || gameControllerStatus.GetIsBindingSet(InputAction.RotateUp) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateUp) || gameControllerStatus.GetIsBindingSet(InputAction.RotateDown) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateDown) || (gameControllerStatus.GetAxisValueForAction(InputAction.RotateLeft) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.RotateRight) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.RotateUp) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.RotateDown) == 0.0))
                                {
                                    previewViewModel.RotateModel(gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateLeft) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateLeft), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateRight) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateRight), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateUp), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateDown));
                                }
                                else
                                {
                                    double axisValueForAction1 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateLeft);
                                    double axisValueForAction2 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateRight);
                                    double axisValueForAction3 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateUp);
                                    double axisValueForAction4 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateDown);
                                    previewViewModel.RotateModel(axisValueForAction1, axisValueForAction2, axisValueForAction3, axisValueForAction4);
                                }
                                // Zoom steps once per pass while held, so its speed follows the
                                // poll rate.
                                if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomIn) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.ZoomIn))
                                    previewViewModel.ZoomIn();
                                if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomOut) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.ZoomOut))
                                    previewViewModel.ZoomOut();
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveUp))
                            {
                                AssetSchema();
                                OnUpHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveLeft, InputAction.MoveRight));
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveDown))
                            {
                                AssetSchema();
                                OnDownHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveLeft, InputAction.MoveRight));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveUp))
                            {
                                AssetSchema();
                                OnUp(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveLeft, InputAction.MoveRight));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveDown))
                            {
                                AssetSchema();
                                OnDown(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveLeft, InputAction.MoveRight));
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveLeft))
                            {
                                AssetSchema();
                                OnLeftHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveUp, InputAction.MoveDown));
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MoveRight))
                            {
                                AssetSchema();
                                OnRightHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveUp, InputAction.MoveDown));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveLeft))
                            {
                                AssetSchema();
                                OnLeft(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveUp, InputAction.MoveDown));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MoveRight))
                            {
                                AssetSchema();
                                OnRight(gameControllerStatus.GetAreBindingsInactive(InputAction.MoveUp, InputAction.MoveDown));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.GamePause) && ScreenCapture.CanCapture)
                            {
                                ScreenCapture.CaptureActiveWindow();
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.CoverFlowVisitTwitch))
                            {
                                ShowSystem(false);
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.CoverFlowVisitYouTube))
                            {
                                // The first type that matches wins, so the order of these checks
                                // decides which branch sets IndexActive when a view model matches
                                // more than one type. A view model matching none of them is left
                                // unchanged.
                                if (ActiveViewModel is FiltersViewModelBase viewModelBase)
                                    viewModelBase.IndexActive = true;
                                else if (ActiveViewModel is CoverFlowGamesViewModel coverFlowGamesViewModel)
                                    coverFlowGamesViewModel.IndexActive = true;
                                else if (ActiveViewModel is CoverFlowWithDetailsGamesViewModel coverFlowGameDetailsViewModel)
                                    coverFlowGameDetailsViewModel.IndexActive = true;
                                else if (ActiveViewModel is WheelGamesViewModel wheelGamesViewModel)
                                    wheelGamesViewModel.IndexActive = true;
                                else if (ActiveViewModel is GamesViewModelBase gamesViewModelBase)
                                    gamesViewModelBase.IndexActive = true;
                            }
                            else if (gameControllerStatus.GetIsBindingSet(InputAction.RotateLeft) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateLeft) || gameControllerStatus.GetIsBindingSet(InputAction.RotateRight) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateRight) || gameControllerStatus.GetIsBindingSet(InputAction.RotateUp) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateUp) || gameControllerStatus.GetIsBindingSet(InputAction.RotateDown) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateDown))
                            {
                                FlowModel.RotateModels(gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateLeft) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateLeft), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateRight) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateRight), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateUp), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateDown));
                            }
                            else
                            {
                                double axisValueForAction1 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateLeft);
                                double axisValueForAction2 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateRight);
                                double axisValueForAction3 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateUp);
                                double axisValueForAction4 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateDown);
                                FlowModel.RotateModels(axisValueForAction1, axisValueForAction2, axisValueForAction3, axisValueForAction4);
                            }
                            // Every path resets the timestamp after its work, so a slow pass never
                            // shortens the next sleep.
                            walkerSchema = DateTime.Now;
                        }
                        else
                        {
                            App.ProcessGameControllersOverride(gameControllerStatus);
                            walkerSchema = DateTime.Now;
                        }
                    }
                    else
                    {
                        // Automation handled this pass, so only AssetSchema runs here.
                        AssetSchema();
                        walkerSchema = DateTime.Now;
                    }
                }
                else
                    walkerSchema = DateTime.Now;
            }
        }

        /// <summary>
        /// (Re)starts controller polling. The new id ends the running loop at its next pass, and
        /// the new thread waits for that loop to end before it polls; with the gamepad disabled
        /// no new loop starts.
        /// </summary>
        private void LogoutSchema()
        {
            Guid id = m_RoleSchema = Guid.NewGuid();
            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            if (!settings.EnableGamepad)
                return;
            GameControllerHandler.Initialize(true, settings.UseAllControllers, settings.GamepadId, settings.GamepadName);
            Thread? previous = m_ProducerSchema;
            m_ProducerSchema = new Thread(() => WaitForThreadAndStop(ref previous, id)) { IsBackground = true };
            m_ProducerSchema.Start();
        }

        // Controller bindings whose keyboard counterparts HandleKeyDown handles inline.

        /// <summary>
        /// Start attract mode at once (the keyboard's Start Attract Mode).
        /// </summary>
        private void WriteVisitor()
        {
            App.AttractMode.Initialize();
            App.AttractMode.TimerElapsed(this, null);
        }

        /// <summary>
        /// Wheel spin: starts on the press and stops with the release (RevertAuthentication).
        /// </summary>
        private void PatchVisitor()
        {
            App.AttractMode.WheelSpinEnabled = true;
            App.AttractMode.WheelSpinPressed = true;
            App.AttractMode.Initialize();
            App.AttractMode.TimerElapsed(this, null);
        }

        private void RevertAuthentication() => App.AttractMode.WheelSpinPressed = false;

        /// <summary>
        /// Achievements and star rating act on the selected game of a games view.
        /// </summary>
        private void InterruptVisitor()
        {
            Game? game = (ActiveViewModel as GamesViewModelBase)?.SelectedGame;
            if (game != null)
                ShowAchievementsPopup(game);
        }

        private void DefineVisitor()
        {
            GamesViewModelBase? gamesViewModel = ActiveViewModel as GamesViewModelBase;
            if (gamesViewModel?.SelectedGame != null)
                ShowStarRatingPopup(gamesViewModel.SelectedGame, value => RefreshGameOnValueChanged(gamesViewModel, value));
        }

        /// <summary>
        /// Zoom goes to a web view or an achievements popup.
        /// </summary>
        private void PostVisitor()
        {
            (ActiveViewModel as WebViewModel)?.ZoomIn();
            (ActiveViewModel as AchievementsPopupViewModel)?.ZoomIn();
        }

        private void CustomizeVisitor()
        {
            (ActiveViewModel as WebViewModel)?.ZoomOut();
            (ActiveViewModel as AchievementsPopupViewModel)?.ZoomOut();
        }

        /// <summary>
        /// The updater checks for a newer release and calls back, on the UI thread, the popup that
        /// fits it.
        /// </summary>
        private void CreateVisitor()
        {
            BackgroundUpdater.CheckForUpdates(ShowOfficialUpdatePopup, ShowBetaUpdatePopup, ShowOfficialUpdateExpiredPopup, ShowBetaUpdateExpiredPopup, ShowOfficialUpdateDownloadedPopup, ShowBetaUpdateDownloadedPopup);
        }

        /// <summary>
        /// Update checking is on unless the setting is explicitly false; an unset value counts as
        /// enabled. CreateVisitor is queued, so this method returns without waiting for it.
        /// </summary>
        private void ResolveSchema()
        {
            if (!Root.DataManager.Settings.CheckForUpdates.HasValue || Root.DataManager.Settings.CheckForUpdates.Value)
            {
                Threading.Queue(new Action(CreateVisitor));
            }
        }

        /// <summary>
        /// Only filter views have a video to pause, so every other active view is left unchanged.
        /// </summary>
        private void CalcSchema()
        {
            FiltersViewModelBase viewModelBase = ActiveViewModel as FiltersViewModelBase;
            if (viewModelBase == null)
                return;
            viewModelBase.PauseVideo();
        }

        /// <summary>
        /// Decides whether the pause screen applies to the game now running.
        /// </summary>
        public bool GamePauseValid()
        {
            // The theme-wide switch is checked first. When it is off the result is false, whatever
            // the game or emulator settings say.
            if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().UsePauseScreen)
                return false;
            bool prompt = true;
            // A game that overrides the defaults decides on its own, even against the emulator
            // setting. Without an override, the emulator can only turn the pause screen off, never
            // on. For example, theme on, no game override and emulator off gives false, while
            // theme on with a game override on gives true.
            if (GameBeingPlayed != null && GameBeingPlayed.OverrideDefaultPauseScreenSettings)
                prompt = GameBeingPlayed.UsePauseScreen;
            else if (EmulatorBeingRun != null && !EmulatorBeingRun.UsePauseScreen)
                prompt = false;
            if (prompt)
            {
                Process launchingProcess = Unbroken.ValtaLor.Data.GameBase.LaunchingProcess;
                // Even when allowed, the result is true only if a game is set and its launching
                // process has not closed.
                if (GameBeingPlayed != null && launchingProcess != null && !launchingProcess.HasClosed())
                    return true;
            }
            return false;
        }
    }
}
