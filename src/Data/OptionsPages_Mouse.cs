using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        /// <summary>
        /// Three independent checkboxes. The third row is labelled as disabling the system cursor
        /// but stores HideSystemMouseCursor, which is separate from HideMouseCursor.
        /// </summary>
        public static OptionsPage GetMousePage( BigBoxSettings s )
        {
            return new OptionsPage( Strings.LabelMouse )
            {
                MenuItems =
                {
                    new OptionsCheckBoxItem( Strings.LabelEnableMouse, item => item.IsChecked = s.EnableMouse, item => s.EnableMouse = item.IsChecked ),
                    new OptionsCheckBoxItem( Strings.LabelHideMouseCursor, item => item.IsChecked = s.HideMouseCursor, item => s.HideMouseCursor = item.IsChecked ),
                    new OptionsCheckBoxItem( Strings.LabelDisableSystemMouseCursor, item => item.IsChecked = s.HideSystemMouseCursor, item => s.HideSystemMouseCursor = item.IsChecked ),
                },
            };
        }
    }
}
