/*
 * Main view model of the full-screen interface, made up of several partial class files. The
 * constructor applies the saved culture, creates the sounds, timers, attract mode and keyboard
 * automation, and registers the built-in and plugin game badges. OnLoaded then queues the first
 * view, starts filtering mouse input, drops the splash and tells the system-event plugins that
 * startup is done. The screen is drawn through view properties that locate and bind a fresh view
 * for each read. ActiveViewModel gives the secondary popup first, then the popup, then the
 * navigation stack's top. The two aspect flags that SetCurrentTheme stores are what ActiveView
 * uses to size the page.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Forms;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Windows.Views;
using Timer = System.Timers.Timer;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
	{
		/// <summary>
		/// One-shot 2-second timer, since AutoReset is false, so it fires once per Start.
		/// HideCursorTimer_Elapsed handles it.
		/// </summary>
		private readonly Timer hideCursorTimer;

		/// <summary>
		/// One-shot 4-second timer. When it elapses, HideMusicNotification runs, so a notification
		/// stays up for 4 seconds after the timer is started.
		/// </summary>
		private readonly Timer m_MusicNotificationTimer;

		/// <summary>
		/// Repeats every 30 minutes (30 × 1000 × 60 = 1,800,000 ms). It is only created when the
		/// state manager does not report premium, so with premium it stays null.
		/// </summary>
		private readonly Timer m_WorkerService;

		private Point m_LastMousePosition;

		private string lastStatus;

		private string currentTheme;

		/// <summary>
		/// Holds the last selector built by the TransitionSelector property.
		/// </summary>
		private TransitionSelector m_TransitionSelector;

		private bool isGameLaunching;

		private bool isExiting;

		private bool isPaused;

		private bool isMuted;

		private bool isRefreshing;

		private bool isNavigating;

		/// <summary>
		/// Set from the theme settings by SetCurrentTheme and read by ActiveView. The wide-screen
		/// flag is checked first there, so it wins when a theme sets both.
		/// </summary>
		private bool forceStandardAspectRatio;

		private bool forceWideScreenAspectRatio;

		private bool isMouseCaptured;

		private Thread m_ControllerThread;

		private DateTime lastInputTime;

		private Guid selectedGameId;

		/// <summary>
		/// Set once in the constructor, after the badges' setup dependencies and before the badges
		/// are added.
		/// </summary>
		private readonly DateTime startTime;

		private Guid lastGameId;

		private DateTime lastActivityTime;

		private ThemeDemoNotificationViewModel themeDemoNotificationViewModel;

		private long memoryUsed;

		private int nondisposedFiltersViewsCount;

		private int nondisposedGamesViewsCount;

		private int nondisposedChildViewsCount;

		private int nondisposedVideoViewsCount;

		private DateTime? gameStartTime;

		private DateTime? gameEndTime;

		private bool isStartupCompleted;

		private bool isMemoryTesting;

		private MusicNotificationViewModel musicNotificationViewModel;

		private ChildViewModelBase popupViewModel;

		private ChildViewModelBase secondaryPopupViewModel;

		private bool typingEnabled;

		// Theme demo: its id (Guid.Empty when none runs) and start time.
		private Guid _ThemeDemoId;

		private DateTime _ThemeDemoStartTime;

		// The controller poll loop runs while m_ControllerLoopId holds the id it was started with.
		private Guid m_ControllerLoopId;

		// When the last game pause was accepted.
		private DateTime _LastGamePauseTime;

		// Keyboard directions held down: up, down, left, right.
		private bool _UpKeyHeld;

		private bool _DownKeyHeld;

		private bool leftKeyHeld;

		private bool rightKeyHeld;

		// Back held down (keyboard, then controller): when the hold began and the once-per-hold latch.
		private DateTime? m_BackKeyHoldStart;

		private bool backKeyHoldHandled;

		private DateTime? returnHoldStart;

		private bool m_ReturnHoldHandled;

		// The game being played runs in DOSBox (usingDosBox) or ScummVM (_UsingScummVm).
		private bool usingDosBox;

		private bool _UsingScummVm;

		// Set once the first activation has queued the update check.
		private bool updateCheckQueued;

		/// <summary>
		/// Owns the stack of non-popup pages. NonPopupActiveViewModel, PreviousViewModelTitle and
		/// the fallback in ActiveViewModel all read from it.
		/// </summary>
		private readonly NavigationManager navigationManager = new NavigationManager();

		internal NavigationManager GetNavigationManager() => navigationManager;

		public Visibility MemoryTestingVisibility { get; set; }

		/// <summary>
		/// This and the following count and memory properties raise change notification only when
		/// the value really changes. Because of that, the once-a-second refresh in
		/// RefreshMemoryOverlay does not redraw the overlay when nothing moved.
		/// </summary>
		public int NondisposedVideoViewsCount
		{
			get
			{
				return nondisposedVideoViewsCount;
			}
			set
			{
				if (nondisposedVideoViewsCount == value)
				{
					return;
				}
				nondisposedVideoViewsCount = value;
				NotifyOfPropertyChange(() => NondisposedVideoViewsCount);
			}
		}

		public int NondisposedChildViewsCount
		{
			get
			{
				return nondisposedChildViewsCount;
			}
			set
			{
				if (nondisposedChildViewsCount == value)
				{
					return;
				}
				nondisposedChildViewsCount = value;
				NotifyOfPropertyChange(() => NondisposedChildViewsCount);
			}
		}

		public int NondisposedFiltersViewsCount
		{
			get
			{
				return nondisposedFiltersViewsCount;
			}
			set
			{
				if (nondisposedFiltersViewsCount == value)
				{
					return;
				}
				nondisposedFiltersViewsCount = value;
				NotifyOfPropertyChange(() => NondisposedFiltersViewsCount);
			}
		}

		public int NondisposedGamesViewsCount
		{
			get
			{
				return nondisposedGamesViewsCount;
			}
			set
			{
				if (nondisposedGamesViewsCount == value)
				{
					return;
				}
				nondisposedGamesViewsCount = value;
				NotifyOfPropertyChange(() => NondisposedGamesViewsCount);
			}
		}

		public long MemoryUsed
		{
			get
			{
				return memoryUsed;
			}
			set
			{
				if (memoryUsed == value)
				{
					return;
				}
				memoryUsed = value;
				NotifyOfPropertyChange(() => MemoryUsed);
			}
		}

		/// <summary>
		/// Returns at once for the theme already current. If DataManager is null or has no settings
		/// for the theme, the name is still stored in both places but the two aspect flags keep
		/// their previous values.
		/// </summary>
		private void SetCurrentTheme(string theme)
		{
			if (currentTheme == theme)
			{
				return;
			}
			// Stores the name in the field and in Root.CurrentBigBoxTheme with one assignment, so
			// the two stay equal.
			Root.CurrentBigBoxTheme = (currentTheme = theme);
			ThemeSettings themeSettings = Root.DataManager?.GetThemeSettings(theme);
			if (themeSettings == null)
			{
				return;
			}
			forceWideScreenAspectRatio = themeSettings.Force16X9AspectRatio;
			forceStandardAspectRatio = themeSettings.Force4X3AspectRatio;
		}

		public void OnLoaded()
		{
			// Queued rather than run here, so the initial view is built after OnLoaded returns.
			Threading.Queue(SelectInitialView);
			global::System.Windows.Input.InputManager.Current.PreProcessInput += InputManager_PreProcessInput;
			if (App.Splash != null)
			{
				// TimeSpan(long) counts ticks, so the splash is given 1000 ticks (0.1 ms) to
				// close.
				App.Splash.Close(new TimeSpan(1000L));
			}
			ReleaseSplash();
			foreach (ISystemEventsPlugin plugin in Root.SystemEventsPlugins.Values)
			{
				// Each plugin gets its own try block, so one that throws is logged and the rest
				// are still told.
				try
				{
					plugin.OnEventRaised("BigBoxStartupCompleted");
				}
				catch (Exception ex)
				{
					Root.Logging.PublishIgnoredException(ex, null);
				}
			}
		}

		/// <summary>
		/// Going back from a lone system menu opens the theme's default view (see
		/// NavigationManager.Back), so the program starts there with the system menu one step back.
		/// Both run on the UI thread under the navigation stack's lock, so no other thread finds the
		/// stack empty between the pop of the system menu and the push of the default view.
		/// </summary>
		private void SelectInitialView()
		{
			navigationManager.ShowInitialView(() =>
			{
				ShowSystem(true);
				Back();
			});
		}

		/// <summary>
		/// The closed splash is dropped so it is neither closed again nor kept alive.
		/// </summary>
		private static void ReleaseSplash()
		{
			App.Splash = null;
		}

		/// <summary>
		/// Loads the sounds with no platform, so they are ready for the startup sound.
		/// </summary>
		private void OnPriorityStartup()
		{
			// The cast picks the PlatformBase overload for a null argument.
			Sound.InitializeSounds((Unbroken.ValtaLor.Data.PlatformBase)null);
		}

		/// <summary>
		/// Memory testing: refreshes the figures of the memory overlay every second until exit.
		/// </summary>
		private void RefreshMemoryOverlay()
		{
			// Runs on the thread started by the constructor. Each pass reads the process's private
			// bytes and the two view counters, then sleeps one second, until App.Exiting is set.
			while (!App.Exiting)
			{
				// A new Process object is fetched and disposed on each pass.
				using (global::System.Diagnostics.Process process = global::System.Diagnostics.Process.GetCurrentProcess())
				{
					MemoryUsed = process.PrivateMemorySize64;
				}
				NondisposedFiltersViewsCount = FiltersViewModelBase.NondisposedCount;
				NondisposedGamesViewsCount = GamesViewModelBase.NondisposedCount;
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// While the mouse is disabled, its input is dropped before any element sees it.
		/// </summary>
		private void InputManager_PreProcessInput(object sender, global::System.Windows.Input.PreProcessInputEventArgs e)
		{
			// MouseEventArgs is the base of the button, wheel and move arguments, so all of them
			// are cancelled. MouseEnabled reads the theme settings again for every mouse event.
			if (e.StagingItem.Input is global::System.Windows.Input.MouseEventArgs && !MouseEnabled)
			{
				e.Cancel();
			}
		}

		public Game GameBeingPlayed { get; private set; }

		public Emulator EmulatorBeingRun { get; private set; }

		public bool SteamBeingRun { get; private set; }

		public string ExeBeingRun { get; private set; }

		public double ActiveViewWidth { get; set; }

		public double ActiveViewHeight { get; set; }

		public Playlist ActivePlaylist { get; private set; }

		public BatteryLevel Battery { get; } = new BatteryLevel(60000);

		public ChildViewModelBase PreviousViewModel { get; private set; }

		public SoundManager Sound { get; }

		public global::System.Action RefreshAction { get; set; }

		/// <summary>
		/// Each read builds the selector again from the current theme's ScreenTransition setting
		/// and stores it in m_TransitionSelector. Because of that, a theme change takes effect on
		/// the next read.
		/// </summary>
		public TransitionSelector TransitionSelector => m_TransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScreenTransition);

		public TransitionSelector ThemeDemoNotificationTransitionSelector => Transitions.Transitions.GetTransitionSelector("Fade");

		public TransitionSelector MusicNotificationTransitionSelector => Transitions.Transitions.GetTransitionSelector("Fade");

		/// <summary>
		/// Each read locates and binds a new view. With no model it returns an empty UIElement
		/// rather than null.
		/// </summary>
		public UIElement MusicNotificationView
		{
			get
			{
				global::System.Windows.UIElement result = null;
				global::System.Windows.UIElement view;
				if (MusicNotificationViewModel != null)
				{
					global::System.Windows.UIElement uIElement = ViewLocator.LocateForModel(MusicNotificationViewModel, null, null);
					ViewModelBinder.Bind(MusicNotificationViewModel, uIElement, null);
					view = uIElement;
				}
				else
				{
					view = new global::System.Windows.UIElement();
				}
				result = view;
				return result;
			}
		}

		/// <summary>
		/// Same pattern as MusicNotificationView. Without a popup model the result is an empty
		/// UIElement.
		/// </summary>
		public UIElement PopupView
		{
			get
			{
				global::System.Windows.UIElement result = null;
				global::System.Windows.UIElement view;
				if (PopupViewModel != null)
				{
					view = ViewLocator.LocateForModel(PopupViewModel, null, null);
					ViewModelBinder.Bind(PopupViewModel, view, null);
				}
				else
				{
					view = new global::System.Windows.UIElement();
				}
				result = view;
				return result;
			}
		}

		public UIElement SecondaryPopupView
		{
			get
			{
				global::System.Windows.UIElement result = null;
				global::System.Windows.UIElement view;
				if (SecondaryPopupViewModel != null)
				{
					view = ViewLocator.LocateForModel(SecondaryPopupViewModel, null, null);
					ViewModelBinder.Bind(SecondaryPopupViewModel, view, null);
				}
				else
				{
					view = new global::System.Windows.UIElement();
				}
				result = view;
				return result;
			}
		}

		/// <summary>
		/// This and the next three setters only store the value and raise no change notification
		/// themselves.
		/// </summary>
		public MusicNotificationViewModel MusicNotificationViewModel
		{
			get
			{
				return musicNotificationViewModel;
			}
			set
			{
				musicNotificationViewModel = value;
			}
		}

		public ChildViewModelBase PopupViewModel
		{
			get
			{
				return popupViewModel;
			}
			set
			{
				popupViewModel = value;
			}
		}

		public ChildViewModelBase SecondaryPopupViewModel
		{
			get
			{
				return secondaryPopupViewModel;
			}
			set
			{
				secondaryPopupViewModel = value;
			}
		}

		public bool TypingEnabled
		{
			get
			{
				return typingEnabled;
			}
			set
			{
				typingEnabled = value;
			}
		}

		/// <summary>
		/// True only when the theme enables the mouse and does not disable the system cursor. With
		/// EnableMouse off, the second setting is never read.
		/// </summary>
		public bool MouseEnabled
		{
			get
			{
				if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().EnableMouse)
				{
					return false;
				}
				return !Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().DisableSystemMouseCursor;
			}
		}

		/// <summary>
		/// Unlike the notification and popup views, this returns null when no model is set.
		/// </summary>
		public UIElement ThemeDemoNotificationView
		{
			get
			{
				UIElement view = null;
				if (ThemeDemoNotificationViewModel != null)
				{
					view = ViewLocator.LocateForModel(ThemeDemoNotificationViewModel, null, null);
					ViewModelBinder.Bind(ThemeDemoNotificationViewModel, view, null);
				}
				return view;
			}
		}

		/// <summary>
		/// Returns null when the stack is empty. A view that is not a UserControl is returned
		/// without any sizing. Otherwise its size is set from the aspect flags and it is clipped to
		/// that size.
		/// </summary>
		public UIElement ActiveView
		{
			get
			{
				if (NonPopupActiveViewModel == null)
				{
					return null;
				}
				UIElement uIElement2 = ViewLocator.LocateForModel(NonPopupActiveViewModel, null, null);
				ViewModelBinder.Bind(NonPopupActiveViewModel, uIElement2, null);
				UserControl userControl = uIElement2 as UserControl;
				if (userControl == null)
				{
					return uIElement2;
				}
				// Fits a 16:9 box in the window. At 1920×1200 the height is 1920 × 9 / 16 = 1080 ≤
				// 1200, so the box is 1920×1080. At 2560×1080 the height would be 1440 > 1080, so
				// it becomes 1080 high and 1080 × 16 / 9 = 1920 wide.
				if (forceWideScreenAspectRatio)
				{
					ActiveViewWidth = App.MainView.ActualWidth;
					ActiveViewHeight = App.MainView.ActualWidth * 9.0 / 16.0;
					if (ActiveViewHeight > App.MainView.ActualHeight)
					{
						ActiveViewHeight = App.MainView.ActualHeight;
						ActiveViewWidth = App.MainView.ActualHeight * 16.0 / 9.0;
					}
				}
				else if (forceStandardAspectRatio)
				{
					ActiveViewWidth = App.MainView.ActualWidth;
					ActiveViewHeight = App.MainView.ActualWidth * 3.0 / 4.0;
					if (ActiveViewHeight > App.MainView.ActualHeight)
					{
						ActiveViewHeight = App.MainView.ActualHeight;
						ActiveViewWidth = App.MainView.ActualHeight * 4.0 / 3.0;
					}
				}
				else
				{
					// NaN is WPF's Auto size, so without a forced ratio the view fills the space
					// its parent gives it.
					ActiveViewWidth = double.NaN;
					ActiveViewHeight = double.NaN;
				}
				userControl.Width = ActiveViewWidth;
				userControl.Height = ActiveViewHeight;
				userControl.ClipToBounds = true;
				return uIElement2;
			}
		}

		public ChildViewModelBase NonPopupActiveViewModel => navigationManager.ActiveViewModel;

		public ThemeDemoNotificationViewModel ThemeDemoNotificationViewModel
		{
			get
			{
				return themeDemoNotificationViewModel;
			}
			set
			{
				if (themeDemoNotificationViewModel == value)
				{
					return;
				}
				themeDemoNotificationViewModel = value;
				NotifyOfPropertyChange(() => ThemeDemoNotificationViewModel);
				NotifyOfPropertyChange(() => ThemeDemoNotificationView);
			}
		}

		public ChildViewModelBase ActiveViewModel
		{
			get
			{
				// A secondary popup hides the popup, which hides the page under it, so input and
				// display go to the topmost layer.
				return SecondaryPopupViewModel ?? PopupViewModel ?? navigationManager.ActiveViewModel;
			}
			set
			{
				// Setting it does not write a field. It passes the model to ShowViewModel with
				// false and null.
				ShowViewModel(value, false, null);
			}
		}

		public string PreviousViewModelTitle => navigationManager.PreviousModelString;

		public string TrialModeLabel => Unbroken.ValtaLor.Properties.Strings.LabelTrialModeAllCaps;

		public Visibility TrialModeVisibility
		{
			get
			{
				if (!Root.StateManager.IsPremium)
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		public MainViewModel()
		{
			// Applied first, so the dialog and views created below use the saved culture.
			Culture.ApplySavedCulture();
			State.MainWindowActive = true;
			if (!Root.DataManager.Settings.ImagesReorganizedFor5)
			{
				// ShowDialog is modal, so startup waits here until the image reorganization form
				// closes.
				new ReorganizeImagesForm().ShowDialog();
			}
			Root.RenameImageFoldersFor63();
			BigBoxSettings currentThemeSpecificBigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
			if (currentThemeSpecificBigBoxSettings.VideoPlaybackEngine == "VLC")
			{
				// The instance is created and not kept. This happens only when the theme's
				// playback engine setting is exactly "VLC".
				new ImageVideoView();
			}
			ActiveViewWidth = double.NaN;
			ActiveViewHeight = double.NaN;
			// Must come before the PriorityQueue call below, since OnPriorityStartup uses Sound.
			Sound = new SoundManager();
			Root.CurrentBigBoxTheme = Root.DataManager.GetGlobalBigBoxSettings().Theme;
			InitializeController();
			hideCursorTimer = new Timer(2000.0)
			{
				AutoReset = false
			};
			hideCursorTimer.Elapsed += HideCursorTimer_Elapsed;
			InitializeMouse();
			m_MusicNotificationTimer = new Timer(4000.0)
			{
				AutoReset = false
			};
			if (!Root.StateManager.IsPremium)
			{
				// Only without premium. The timer repeats because AutoReset keeps its default of
				// true.
				m_WorkerService = new Timer(30 * 1000 * 60);
				m_WorkerService.Elapsed += M_WorkerService_Elapsed;
				m_WorkerService.Start();
			}
			Game.GameExited += GamePlayingFinished;
			m_MusicNotificationTimer.Elapsed += (sender, e) => HideMusicNotification();
			App.AttractMode = new AttractMode();
			// GamePause and GamePauseValid are passed as callbacks, together with the theme's
			// automation keys. The 0 argument is passed as it stands.
			KeyboardAutomation.Initialize(currentThemeSpecificBigBoxSettings.EnableKeyboardAutomation, currentThemeSpecificBigBoxSettings.KeyboardAutomationHoldKey, currentThemeSpecificBigBoxSettings.KeyboardAutomationCloseKey, currentThemeSpecificBigBoxSettings.KeyboardAutomationStartKey, currentThemeSpecificBigBoxSettings.KeyboardAutomationVolumeUpKey, currentThemeSpecificBigBoxSettings.KeyboardAutomationVolumeDownKey, currentThemeSpecificBigBoxSettings.KeyboardGamePause, currentThemeSpecificBigBoxSettings.KeyboardAutomationGamePauseKey, GamePause, GamePauseValid, 0, currentThemeSpecificBigBoxSettings.KeyboardAutomationScreenshot);
			// Registered both as the app's main view model and for plugins, before the badges and
			// startup work below.
			App.MainViewModel = this;
			PluginHelper.BigBoxMainViewModel = this;
			startTime = DateTime.Now;
			BadgeManager.AddBadge(new AmazonGamesBadge());
			BadgeManager.AddBadge(new BrokenBadge());
			BadgeManager.AddBadge(new CompletedBadge());
			BadgeManager.AddBadge(new EpicGamesBadge());
			BadgeManager.AddBadge(new FavoriteBadge());
			BadgeManager.AddBadge(new GamepadSupportBadge());
			BadgeManager.AddBadge(new GogBadge());
			BadgeManager.AddBadge(new DocumentsBadge());
			BadgeManager.AddBadge(new HasSavedGameBadge());
			BadgeManager.AddBadge(new HasSaveStatesBadge());
			BadgeManager.AddBadge(new HiddenBadge());
			BadgeManager.AddBadge(new InstalledBadge());
			BadgeManager.AddBadge(new JoystickSupportBadge());
			BadgeManager.AddBadge(new KeyboardSupportBadge());
			BadgeManager.AddBadge(new LightGunSupportBadge());
			BadgeManager.AddBadge(new MameHighScoresBadge());
			BadgeManager.AddBadge(new MotionSupportBadge());
			BadgeManager.AddBadge(new MouseSupportBadge());
			BadgeManager.AddBadge(new MultipleDiscsBadge());
			BadgeManager.AddBadge(new MultipleVersionsBadge());
			BadgeManager.AddBadge(new NotInstalledBadge());
			BadgeManager.AddBadge(new EaBadge());
			BadgeManager.AddBadge(new PaddleSupportBadge());
			BadgeManager.AddBadge(new PortableBadge());
			BadgeManager.AddBadge(new AchievementsBadge());
			BadgeManager.AddBadge(new RhythmSupportBadge());
			BadgeManager.AddBadge(new SteamBadge());
			BadgeManager.AddBadge(new TrackballSupportBadge());
			BadgeManager.AddBadge(new UnplayedBadge());
			BadgeManager.AddBadge(new UplayBadge());
			BadgeManager.AddBadge(new VrSupportBadge());
			BadgeManager.AddBadge(new WheelYokeSupportBadge());
			BadgeManager.AddBadge(new XboxBadge());
			// Plugin badges are added after all the built-in ones.
			foreach (IGameBadge value in Root.GameBadgePlugins.Values)
			{
				BadgeManager.AddBadge(value);
			}
			Threading.PriorityQueue(OnPriorityStartup);
			// The memory overlay is shown and refreshed only when the theme demo interval setting
			// is exactly 10. Any other value keeps it collapsed and starts no thread.
			if (currentThemeSpecificBigBoxSettings.ThemesDemoSecondsBetweenThemeViewSwitching == 10)
			{
				MemoryTestingVisibility = Visibility.Visible;
				new Thread(delegate ()
				{
					RefreshMemoryOverlay();
				}).Start();
			}
			else
			{
				MemoryTestingVisibility = Visibility.Collapsed;
			}
		}

		public FiltersViewModelBase GetPlatformsView()
		{
			// A theme override that is not blank or whitespace wins over the global theme, and it
			// is written to Root.CurrentBigBoxTheme before the theme settings are read.
			Root.CurrentBigBoxTheme = (string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride) ? Root.DataManager.GetGlobalBigBoxSettings().Theme : Root.BigBoxThemeOverride);
			FiltersViewModelBase filtersViewModelBase;
			// Picks a platform wheel by the theme's PlatformsListView name. Any other value,
			// including an unknown name, gives the text list of platforms.
			switch (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).PlatformsListView)
			{
			case "PlatformWheel1":
				filtersViewModelBase = new PlatformWheel1FiltersViewModel();
				break;
			case "PlatformWheel2":
				filtersViewModelBase = new PlatformWheel2FiltersViewModel();
				break;
			case "PlatformWheel3":
				filtersViewModelBase = new PlatformWheel3FiltersViewModel();
				break;
			case "PlatformWheel4":
				filtersViewModelBase = new PlatformWheel4FiltersViewModel();
				break;
			default:
				filtersViewModelBase = new TextFiltersViewModel(FilterType.Platform);
				break;
			}
			// The view is populated before it is returned, so callers get a filled list.
			filtersViewModelBase.Populate(true);
			return filtersViewModelBase;
		}

		/// <summary>
		/// Same theme choice and view choice as GetPlatformsView. It differs only in setting
		/// UsePlatformCategories to true before Populate is called.
		/// </summary>
		public FiltersViewModelBase GetPlatformCategoriesView()
		{
			Root.CurrentBigBoxTheme = (string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride) ? Root.DataManager.GetGlobalBigBoxSettings().Theme : Root.BigBoxThemeOverride);
			FiltersViewModelBase filtersViewModelBase;
			switch (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).PlatformsListView)
			{
			case "PlatformWheel1":
				filtersViewModelBase = new PlatformWheel1FiltersViewModel();
				break;
			case "PlatformWheel2":
				filtersViewModelBase = new PlatformWheel2FiltersViewModel();
				break;
			case "PlatformWheel3":
				filtersViewModelBase = new PlatformWheel3FiltersViewModel();
				break;
			case "PlatformWheel4":
				filtersViewModelBase = new PlatformWheel4FiltersViewModel();
				break;
			default:
				filtersViewModelBase = new TextFiltersViewModel(FilterType.Platform);
				break;
			}
			filtersViewModelBase.UsePlatformCategories = true;
			filtersViewModelBase.Populate(true);
			return filtersViewModelBase;
		}

		/// <summary>
		/// Builds a list's quick-jump index: "#" and A to Z, led for games lists by the search,
		/// filter and favourites entries. The index starts hidden.
		/// </summary>
		internal static BindableCollection<PropertyChangedBase> CreateIndex(Func<string, Unbroken.ValtaLor.Windows.MenuActions.MenuActionBase, PropertyChangedBase> createItem, out Visibility visibility, bool gamesList)
		{
			// A games list gets 3 + 1 + 26 = 30 entries; any other list gets 27. Each item is
			// built with a null menu action.
			BindableCollection<PropertyChangedBase> index = new BindableCollection<PropertyChangedBase>();
			if (gamesList)
			{
				index.Add(createItem("🔎", null));
				index.Add(createItem("☷", null));
				index.Add(createItem("★", null));
			}
			index.Add(createItem("#", null));
			for (char letter = 'A'; letter <= 'Z'; letter++)
			{
				index.Add(createItem(letter.ToString(), null));
			}
			// Returned through the out parameter so the caller can bind the index's visibility.
			visibility = Visibility.Collapsed;
			return index;
		}
	}
}
