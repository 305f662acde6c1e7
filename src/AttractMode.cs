/*
 * Runs an idle-time demo that scrolls the game and filter lists by itself. It uses one
 * System.Timers.Timer that fires once per start, and each tick goes through TimerElapsed into one
 * Step. Initialize arms the timer with the attract delay. The first tick turns attract mode on,
 * and every later tick picks one action in Step: continue a spin, start a wheel spin, switch view,
 * or start a normal spin. A spin is a run of moves whose interval shrinks while accelerating,
 * holds steady, then grows while decelerating; the phase flags, _interval and Spinning carry it
 * across ticks. A tick that does not restart the timer leaves the demo idle until Initialize
 * enables it again.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox
{
    public class AttractMode
    {
        #region Public properties

        /// <summary>
        /// Set it to false to keep TrySwitchView from ever switching views; the constructor starts
        /// it as true.
        /// </summary>
        public bool AllowSwitchViews { private get; set; }
        /// <summary>
        /// Read only in the steady phase of a wheel spin: while it is true the spin keeps going,
        /// and once it is false the spin starts to slow down.
        /// </summary>
        public bool WheelSpinPressed { private get; set; }
        /// <summary>
        /// While true, Step starts a wheel spin instead of trying a view switch, and Stop does
        /// nothing; the spin ends by clearing this flag itself and then calling Stop.
        /// </summary>
        public bool WheelSpinEnabled { private get; set; }
        /// <summary>
        /// True from the start of a spin until the decelerating phase reaches
        /// AttractModeMinimumSpeed; while it is true, every Step goes to ContinueSpin.
        /// </summary>
        public bool Spinning { get; private set; }

        #endregion

        #region Fields

        private readonly Timer _timer;
        /// <summary>
        /// Spins started since the last view switch: StartSpin raises it, TrySwitchView and
        /// Initialize set it back to 0, and TrySwitchView compares it with the list's Count.
        /// </summary>
        private int _moveCount;
        /// <summary>
        /// Milliseconds between moves within a spin; it starts at AttractModeMinimumSpeed and is
        /// copied into the timer before each restart.
        /// </summary>
        private int _interval;
        /// <summary>
        /// When true, moves go through OnMovePrevious instead of OnMoveNext; each spin draws it
        /// anew with a 1 in 20 chance.
        /// </summary>
        private bool _reverse;
        /// <summary>
        /// Spin phases run accelerating, then neither flag set (steady), then decelerating.
        /// </summary>
        private bool _accelerating;
        private bool _decelerating;

        #endregion

        #region Constructor

        public AttractMode()
        {
            AllowSwitchViews = true;

            // With AutoReset off, Elapsed fires once per start, so each step must restart the
            // timer itself to get another tick.
            _timer = new Timer {AutoReset = false};
            _timer.Elapsed += TimerElapsed;

            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns to the idle state: it clears the spin flags and the move count, leaves attract
        /// mode, and rearms the timer with the attract delay.
        /// </summary>
        public void Initialize()
        {
            _decelerating = false;
            _accelerating = false;
            _reverse = false;
            Spinning = false;
            _interval = 0;
            _moveCount = 0;

            var settings = Root.DataManager.GetGlobalBigBoxSettings();

            // AttractModeDelay is in seconds and Timer.Interval is in milliseconds, so a delay of
            // 60 becomes 60000.
            _timer.Interval = settings.AttractModeDelay * 1000;
            ((StateManager) PluginHelper.StateManager).IsBigBoxInAttractMode = false;
            // Setting Enabled to true starts the timer; when attract mode is off in settings, the
            // timer stays stopped.
            _timer.Enabled = settings.EnableAttractMode;
        }

        public void Stop()
        {
            // Input must not cancel a wheel spin; the spin calls Stop itself only after it has
            // cleared WheelSpinEnabled.
            if (WheelSpinEnabled)
            {
                return;
            }

            Root.Logging?.PublishInfo("Attract Mode stopped");

            Initialize();
            LedBlinky.ScreensaverStop();
        }

        /// <summary>
        /// Elapsed of System.Timers.Timer runs on a thread-pool thread. Each early return below
        /// leaves the timer stopped, because nothing restarts it.
        /// </summary>
        public void TimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Without a WPF application object there is no UI to drive, so the tick does nothing.
            if (global::System.Windows.Application.Current == null)
            {
                return;
            }

            // When the main window is not active, attract mode ends and Initialize starts the
            // delay over.
            if (!State.MainWindowActive)
            {
                Initialize();
                LedBlinky.ScreensaverStop();
                return;
            }

            // Only games and filters views take part; in any other view the timer stays stopped
            // until Initialize runs again.
            if (!(App.MainViewModel.ActiveViewModel is GamesViewModelBase) &&
                !(App.MainViewModel.ActiveViewModel is FiltersViewModelBase))
            {
                return;
            }

            if (App.MainViewModel.ActiveViewModel is TextGamesViewModel textGamesViewModel && 
                textGamesViewModel.IsInGameDetails)
            {
                //Ignore attract mode when in game details text screen.
                return;
            }

            // The first tick after the delay turns attract mode on and sets the timer to
            // AttractModeTimePerMovement seconds before stepping; later ticks only step.
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                Root.Logging?.PublishInfo("Attract mode started");

                LedBlinky.ScreensaverStart();

                ((StateManager) PluginHelper.StateManager).IsBigBoxInAttractMode = true;
                _timer.Interval = Root.DataManager.GetGlobalBigBoxSettings().AttractModeTimePerMovement * 1000;

                Step();
            }
            else
            {
                Step();
            }
        }

        /// <summary>
        /// Handles one tick of a running spin by phase. While accelerating, each tick cuts
        /// _interval by 30/AttractModeMinimumSpeed of itself (at least 1 ms) down to
        /// AttractModeMaximumSpeed: with a minimum of 300 and a maximum of 50, that gives 300 → 270
        /// → 243 and so on. In the steady phase the move rate holds until a stop is drawn. While
        /// decelerating, the interval grows by 20/minimum of itself, for example 50 → 53, until it
        /// reaches the minimum and the spin ends.
        /// </summary>
        private void ContinueSpin()
        {
            var settings = Root.DataManager.GetGlobalBigBoxSettings();
            int num;

            if (_accelerating)
            {
                var num1 = _interval -
                           Math.Max((int) (30.0 * _interval / settings.AttractModeMinimumSpeed), 1);
                // The test uses the interval from before this tick's cut, so reaching the maximum
                // clears the flag only on the next tick, and this tick still moves.
                if (_interval <= settings.AttractModeMaximumSpeed)
                {
                    _accelerating = false;
                }
                else if (num1 > settings.AttractModeMaximumSpeed)
                {
                    _interval = num1;
                }
                else
                {
                    _interval = settings.AttractModeMaximumSpeed;
                }

                if (!_reverse)
                {
                    App.MainViewModel.OnMoveNext();
                }
                else
                {
                    App.MainViewModel.OnMovePrevious();
                }

                _timer.Interval = _interval;
                _timer.Start();
            }
            else if (!_decelerating)
            {
                // && binds tighter than ||. A wheel spin starts slowing once the button is
                // released; a normal spin slows when two draws from 0..59 match, about a 1 in 60
                // chance per move.
                if (WheelSpinEnabled && !WheelSpinPressed ||
                    !WheelSpinEnabled && RandomNumberGenerator.GetInt32(0, 60) == RandomNumberGenerator.GetInt32(0, 60))
                {
                    _decelerating = true;
                }

                if (!_reverse)
                {
                    App.MainViewModel.OnMoveNext();
                }
                else
                {
                    App.MainViewModel.OnMovePrevious();
                }

                _timer.Interval = _interval;
                _timer.Start();
            }
            else
            {
                num = _interval +
                      Math.Max((int) (20.0 * _interval / settings.AttractModeMinimumSpeed), 1);
                // The spin is over and no move is made. A normal spin waits
                // AttractModeTimePerMovement seconds for the next Step; a wheel spin clears
                // WheelSpinEnabled first, so that Stop is not ignored and resets everything.
                if (_interval >= settings.AttractModeMinimumSpeed)
                {
                    Spinning = false;
                    if (!WheelSpinEnabled)
                    {
                        _timer.Interval = settings.AttractModeTimePerMovement * 1000;
                        _timer.Start();
                    }
                    else
                    {
                        WheelSpinEnabled = false;
                        Stop();
                    }
                }
                else if (num >= settings.AttractModeMinimumSpeed)
                {
                    // The next growth step would pass the minimum, so the interval lands on it
                    // exactly, and the following tick ends the spin.
                    _interval = settings.AttractModeMinimumSpeed;
                    if (_reverse)
                    {
                        App.MainViewModel.OnMovePrevious();
                    }
                    else
                    {
                        App.MainViewModel.OnMoveNext();
                    }

                    _timer.Interval = _interval;
                    _timer.Start();
                }
                else
                {
                    _interval += Math.Max((int) (20.0 * _interval / settings.AttractModeMinimumSpeed),
                        1);
                    if (_reverse)
                    {
                        App.MainViewModel.OnMovePrevious();
                    }
                    else
                    {
                        App.MainViewModel.OnMoveNext();
                    }

                    _timer.Interval = _interval;
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Decides whether this tick leaves the current list instead of spinning. It returns true
        /// after posting Enter or Escape and setting up an accelerating spin, and false so that
        /// Step starts a normal spin.
        /// </summary>
        private bool TrySwitchView()
        {
            if (!AllowSwitchViews)
            {
                return false;
            }

            var filtersViewModel = App.MainViewModel.ActiveViewModel as FiltersViewModelBase;
            // A filters view switches on a 1 in 2 draw, or whenever the spins since the last
            // switch reach its Count.
            var switchFromFilters = filtersViewModel != null &&
                                    (RandomNumberGenerator.GetInt32(0, 2) == RandomNumberGenerator.GetInt32(0, 2) ||
                                     !(_moveCount < filtersViewModel.Count));
            var globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
            // Either view may also switch on a 1 in 8 draw after more than 2 spins, but only when
            // filter switching is on and the view is not a search results list.
            var switchRandomly = RandomNumberGenerator.GetInt32(0, 8) == RandomNumberGenerator.GetInt32(0, 8) &&
                                 _moveCount > 2 && globalBigBoxSettings.AttractModeSwitchFilters &&
                                 (!(App.MainViewModel.ActiveViewModel is GamesViewModelBase currentGames) ||
                                  currentGames.FilterType != FilterType.SearchResults);
            var gamesViewModel = App.MainViewModel.ActiveViewModel as GamesViewModelBase;
            // A games view switches after more than 12 spins, or once the spins reach Count minus
            // 1 (a 5-game list switches at 4); here too, filter switching must be on and the list
            // must not be search results.
            var switchFromGames = gamesViewModel != null &&
                                  (_moveCount > 12 || _moveCount >= gamesViewModel.Count - 1) &&
                                  globalBigBoxSettings.AttractModeSwitchFilters &&
                                  gamesViewModel.FilterType != FilterType.SearchResults;
            if (!switchFromFilters && !switchRandomly && !switchFromGames)
            {
                return false;
            }

            _moveCount = 0;
            if (filtersViewModel != null)
            {
                filtersViewModel.DeselectTopAndBottomBoxes();
                // A filters view that is not a platform filters view, or that has no selected
                // parent, always goes in with Enter. With a parent, it backs out with a 1 in 3
                // chance and otherwise enters.
                if ((App.MainViewModel.ActiveViewModel as PlatformFiltersViewModelBase)?.SelectedParent == null)
                {
                    Threading.Invoke(App.MainViewModel.OnEnter, DispatcherPriority.Input);
                }
                else if (RandomNumberGenerator.GetInt32(0, 3) ==
                         RandomNumberGenerator.GetInt32(0, 3))
                {
                    Threading.Invoke(App.MainViewModel.OnEscape, DispatcherPriority.Input);
                }
                else
                {
                    Threading.Invoke(App.MainViewModel.OnEnter, DispatcherPriority.Input);
                }
            }
            else
            {
                // Only games and filters views reach this point, so here a games view backs out
                // with Escape.
                Threading.Invoke(App.MainViewModel.OnEscape, DispatcherPriority.Input);
            }

            _reverse = RandomNumberGenerator.GetInt32(0, 20) == RandomNumberGenerator.GetInt32(0, 20);
            Spinning = true;
            _accelerating = true;
            _decelerating = false;
            _interval = globalBigBoxSettings.AttractModeMinimumSpeed;
            // No move is made here; the first move of the new spin comes 1000 ms later through
            // ContinueSpin, after the posted Enter or Escape.
            _timer.Interval = 1000.0;
            _timer.Start();
            return true;
        }

        /// <summary>
        /// Unlike StartSpin, it makes no move now and adds nothing to _moveCount; the first move
        /// comes on the next tick, through the accelerating branch of ContinueSpin.
        /// </summary>
        private void StartWheelSpin()
        {
            _reverse = RandomNumberGenerator.GetInt32(0, 20) == RandomNumberGenerator.GetInt32(0, 20);
            Spinning = true;
            _accelerating = true;
            _decelerating = false;
            _interval = Root.DataManager.GetGlobalBigBoxSettings().AttractModeMinimumSpeed;
            _timer.Interval = _interval;
            _timer.Start();
        }

        /// <summary>
        /// Starts a normal spin: it counts the spin for TrySwitchView, makes the first move at
        /// once, and schedules the next one after AttractModeMinimumSpeed milliseconds.
        /// </summary>
        private void StartSpin()
        {
            _moveCount++;
            _reverse = RandomNumberGenerator.GetInt32(0, 20) == RandomNumberGenerator.GetInt32(0, 20);
            Spinning = true;
            _accelerating = true;
            _decelerating = false;
            _interval = Root.DataManager.GetGlobalBigBoxSettings().AttractModeMinimumSpeed;
            if (!_reverse)
            {
                App.MainViewModel.OnMoveNext();
            }
            else
            {
                App.MainViewModel.OnMovePrevious();
            }

            _timer.Interval = _interval;
            _timer.Start();
        }

        /// <summary>
        /// Picks the action for one tick: an unfinished spin continues, a wheel spin request starts
        /// a wheel spin, and otherwise a view switch is tried before a normal spin.
        /// </summary>
        private void Step()
        {
            try
            {
                if (Spinning)
                {
                    ContinueSpin();
                }
                else if (WheelSpinEnabled)
                {
                    StartWheelSpin();
                }
                else if (!TrySwitchView())
                {
                    StartSpin();
                }
            }
            catch (ObjectDisposedException ex)
            {
                // An ObjectDisposedException from any step is logged and not rethrown, and this
                // tick then makes no further timer restart.
                Root.Logging.PublishIgnoredException(ex);
                Root.Logging.PublishInfo("Exception target was " + ex.ObjectName);
            }
        }

        #endregion
    }
}
