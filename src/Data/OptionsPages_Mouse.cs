/*
 * Builds the mouse options page, where each checkbox row copies one BigBoxSettings flag into and
 * out of the settings object through a save lambda and a load lambda.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Three independent checkboxes. The third row stores DisableSystemMouseCursor, which is
        /// separate from HideMouseCursor.
        /// </summary>
        public static OptionsPage GetMousePage( BigBoxSettings s )
        {
            // Each save lambda writes only its own property, so turning EnableMouse off leaves
            // both cursor flags stored as they were.
            return new OptionsPage( Strings.LabelMouse )
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem( Strings.LabelEnableMouse, item => s.EnableMouse = item.Value, item => item.Value = s.EnableMouse ),
                    new OptionsCheckBoxItem( Strings.LabelHideMouseCursor, item => s.HideMouseCursor = item.Value, item => item.Value = s.HideMouseCursor ),
                    new OptionsCheckBoxItem( Strings.LabelDisableSystemMouseCursor, item => s.DisableSystemMouseCursor = item.Value, item => item.Value = s.DisableSystemMouseCursor ),
                },
            };
        }
    }
}
