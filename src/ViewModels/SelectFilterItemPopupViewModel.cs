using System.Threading.Tasks;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Says "please wait" while the filter item gathers the themes in the background, then closes and opens the theme
    /// manager on them, as the filter sets it up.
    /// </summary>
    public class SelectFilterItemPopupViewModel : ErrorPopupViewModel
    {
        public SelectFilterItemPopupViewModel(string title, FilterItem filterItem)
            : base(title, Strings.MessagePleaseWait, false)
        {
            var filter = filterItem.Filter;
            filterItem.Themes.ContinueWith(task => Threading.Invoke(() =>
            {
                if (App.MainViewModel.PopupViewModel == this)
                    HidePopup();
                if (task.Status != TaskStatus.RanToCompletion)
                {
                    Root.Logging.PublishIgnoredException(task.Exception, "Gathering the themes");
                    App.MainViewModel.ShowMessage(task.Exception?.GetBaseException().Message);
                    return;
                }
                App.MainViewModel.ShowViewModel(new ThemeManagerViewModel(task.Result, title, filter.ShowInstalled, filter.ShowAvailable, filter.ShowInstalledWithUpdates,
                    filter.ShowAvailableNewUpdated, filter.ShowAvailablePopular, filter.Startup, filter.Pause, filter.SelectedFilterValue), false, title);
            }, DispatcherPriority.Input));
        }
    }
}
