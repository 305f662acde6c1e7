using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Lists the themes a filter item lets through, once its filter has run in the background, with the filter's
    /// selected value preselected. Moving and closing are the list popup's; Enter switches to the chosen theme.
    /// </summary>
    public class SelectFilterItemPopupViewModel : ListPopupViewModel
    {
        public SelectFilterItemPopupViewModel(string title, FilterItem filterItem)
            : base(title, new Dictionary<object, string>(), value => SwitchTheme(filterItem, (string)value))
        {
            filterItem.Values.ContinueWith(task => Threading.Invoke(() =>
            {
                if (task.Status != TaskStatus.RanToCompletion)
                {
                    Root.Logging.PublishIgnoredException(task.Exception);
                    return;
                }
                Items.AddRange(task.Result.Select(name => new KeyValuePair<object, string>(name, name)));
                SelectedItem = Items.FirstOrDefault(i => (string)i.Key == filterItem.Filter.SelectedFilterValue);
                NotifyOfPropertyChange(nameof(SelectedItem));
            }));
        }

        private static void SwitchTheme(FilterItem filterItem, string theme)
        {
            filterItem.Filter.SelectedFilterValue = theme;
            MainScreen?.OnSwitchTheme(theme);
        }
    }
}
