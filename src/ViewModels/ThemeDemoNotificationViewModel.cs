/*
 * Holds three caller-supplied label strings for a theme demo notification, plus one fixed label
 * read from the localized Strings resources. The constructor fills the three labels through their
 * setters, and each can be replaced afterwards; the setters raise no change notification.
 */
namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class ThemeDemoNotificationViewModel
    {
        private string themeLabel;
        private string viewLabel;
        private string platformLabel;

        /// <summary>
        /// Values are stored exactly as given, with no null or empty checks.
        /// </summary>
        public ThemeDemoNotificationViewModel(string themeLabel, string viewLabel, string platformLabel)
        {
            this.ThemeLabel = themeLabel;
            this.ViewLabel = viewLabel;
            this.PlatformLabel = platformLabel;
        }

        public string ThemeLabel
        {
            get
            {
                return this.themeLabel;
            }
            set
            {
                this.themeLabel = value;
            }
        }

        public string ViewLabel
        {
            get
            {
                return this.viewLabel;
            }
            set
            {
                this.viewLabel = value;
            }
        }

        public string PlatformLabel
        {
            get
            {
                return this.platformLabel;
            }
            set
            {
                this.platformLabel = value;
            }
        }

        /// <summary>
        /// Read-only and not cached; the resource value is looked up on every access.
        /// </summary>
        public string ThemeDemoLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelThemeDemo;
            }
        }
    }
}
