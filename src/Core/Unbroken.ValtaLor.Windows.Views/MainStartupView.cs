using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.ViewModels;

namespace Unbroken.ValtaLor.Windows.Views
{
    /// <summary>
    /// The full-screen window of a game launch: it shows the theme's startup screen while the game
    /// starts, steps aside while it runs, and shows the shutdown screen when it ends.
    /// </summary>
    public class MainStartupView : Window
    {
        private readonly List<Window> hiddenWindows = new List<Window>();

        public MainStartupView()
        {
            Instance = this;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            Background = Brushes.Black;
            if (Application.Current?.MainWindow is Window main && main != this)
            {
                Left = main.Left;
                Top = main.Top;
            }
            WindowState = WindowState.Maximized;
            Loaded += (sender, e) => Start();
            KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape && !FocusGameStarted)
                    IsAborted = true;
            };
            Closed += (sender, e) =>
            {
                if (Instance == this)
                    Instance = null;
            };
        }

        /// <summary>The window of the launch under way, or null.</summary>
        public static MainStartupView Instance { get; set; }

        /// <summary>Set when the user cancels the launch; the launcher stops at its next check.</summary>
        public bool IsAborted { get; set; }

        /// <summary>Set once the game has started and has the screen.</summary>
        public bool FocusGameStarted { get; set; }

        private MainStartupViewModel Model => DataContext as MainStartupViewModel;

        private void Start()
        {
            var model = Model;
            if (model == null)
                return;

            Content = ViewFor(ViewLocator.LocateForModel(model.StartupViewModel, null, null), model.StartupViewModel);
            if (model.HideMouseCursorOnStartupScreens)
                Mouse.OverrideCursor = Cursors.None;
            model.StartupViewModel.OnProcessLaunched = () => OnProcessLaunched(model);
            model.StartupViewModel.Start();
        }

        private static UIElement ViewFor(UIElement view, object viewModel)
        {
            ViewModelBinder.Bind(viewModel, view, null);
            return view;
        }

        // Called on the launch thread once the game's process is running (the model is taken on the UI thread).
        private void OnProcessLaunched(MainStartupViewModel model)
        {
            var process = Unbroken.ValtaLor.Data.GameBase.LaunchingProcess;
            Threading.QueueLongRunning(() =>
            {
                if (!model.AggressiveWindowHiding)
                    Thread.Sleep(Math.Max(0, model.StartupLoadDelay));
                Threading.Invoke(() =>
                {
                    FocusGameStarted = true;
                    if (IsAborted || model.SteamBeingRun)
                    {
                        CloseAndDispose();
                        return;
                    }
                    if (model.HideAllNonExclusiveFullscreenWindows)
                    {
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window != this && window.IsVisible)
                            {
                                hiddenWindows.Add(window);
                                window.Hide();
                            }
                        }
                    }
                    Mouse.OverrideCursor = model.HideMouseCursorInGame ? Cursors.None : null;
                    Hide();
                });
                // The shutdown screen follows the game's end; a launch with no process of its own ends at once.
                if (Instance == this)
                {
                    process?.WaitForExit();
                    ShutDown();
                }
            });
        }

        /// <summary>
        /// The game has ended: shows the theme's shutdown screen for its minimum time (unless it is
        /// disabled), then closes.
        /// </summary>
        public void ShutDown()
        {
            Threading.Invoke(ShowShutdownScreen);
        }

        private void ShowShutdownScreen()
        {
            var model = Model;
            // The shutdown screen's view class is found by name: it is made by the program's view factory.
            var shutdownViewType = GetType().Assembly.GetType("Unbroken.ValtaLor.Windows.BigBox.Views.ShutdownView");
            if (model == null || model.DisableShutdownScreen || shutdownViewType == null)
            {
                CloseAndDispose();
                return;
            }

            Content = ViewFor(ViewLocator.GetOrCreateViewType(shutdownViewType), model.StartupViewModel);
            Show();
            Activate();
            Threading.Queue(() =>
            {
                Thread.Sleep(Math.Max(0, model.MinimumShutdownScreenDisplayTime));
                CloseAndDispose();
            });
        }

        /// <summary>Closes the window (from any thread) and gives back the screen, the cursor and the hidden windows.</summary>
        public void CloseAndDispose()
        {
            if (Instance == this)
                Instance = null;
            Threading.Invoke(() =>
            {
                foreach (var window in hiddenWindows)
                    window.Show();
                hiddenWindows.Clear();
                Mouse.OverrideCursor = null;
                Close();
            });
        }
    }
}
