using System;
using System.Globalization;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Themes;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// The theme manager's details panel for one theme. While active it takes the keys: Enter uses the theme as the
    /// manager's kind of theme (startup, pause, or the main theme), which needs it installed.
    /// </summary>
    public class ThemeDetailsViewModel : PropertyChangedBase, IDisposable
    {
        private readonly Theme theme;
        // The ThemeManagerViewModel, read for its Startup and Pause flags.
        private readonly dynamic manager;
        private bool active;

        public ThemeDetailsViewModel(Theme theme, ChildViewModelBase manager)
        {
            this.theme = theme;
            this.manager = manager;
        }

        public string Name => theme.Name;

        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                NotifyOfPropertyChange(() => Active);
            }
        }

        /// <summary>Reports to the usage events that a theme is in use.</summary>
        public static void PublishUsed(int themeId)
        {
            Telemetry.ThemeChanged(themeId.ToString(CultureInfo.InvariantCulture));
        }

        public bool OnEnter()
        {
            if (!theme.Installed)
            {
                ChildViewModelBase.MainScreen?.ShowMessage(Strings.ErrorMustInstallTheme);
                return true;
            }
            PublishUsed(theme.ThemeId);
            var settings = Root.DataManager.GetGlobalBigBoxSettings();
            if (manager.Startup)
                settings.StartupTheme = theme.Name;
            else if (manager.Pause)
                settings.PauseTheme = theme.Name;
            else
            {
                ChildViewModelBase.MainScreen?.OnSwitchTheme(theme.Name);
                return true;
            }
            Root.DataManager.Save(false);
            return true;
        }

        // The panel shows the theme alone, so the directions have nothing to move.
        public bool OnUp(bool held, bool onlyUpPressed) => false;

        public bool OnDown(bool held, bool onlyDownPressed) => false;

        public bool OnLeft(bool held, bool onlyLeftPressed) => false;

        public bool OnRight(bool held, bool onlyRightPressed) => false;

        public void Dispose()
        {
            Active = false;
        }
    }
}
