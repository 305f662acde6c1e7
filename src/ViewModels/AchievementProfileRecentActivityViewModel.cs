using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.RetroAchievements;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// One game of the achievements profile's recent activity: its title and the achievements the user earned in it
    /// lately, with their badge images. The profile popup owns the selection.
    /// </summary>
    public class AchievementProfileRecentActivityViewModel : PropertyChangedBase
    {
        public AchievementProfileRecentActivityViewModel(AchievementProfilePopupViewModel parent, string title, int gameId, IEnumerable<Achievement> achievements)
        {
            Parent = parent;
            Title = title;
            GameId = gameId;
            // An entry needs a badge name, its id.
            Items = new BindableCollection<AchievementProfileGameAchievementViewModel>(achievements.Where(a => !string.IsNullOrWhiteSpace(a.BadgeName))
                .Select(a => new AchievementProfileGameAchievementViewModel(this, a.BadgeName, a.Title, a.Description, a.DateEarned, a.Points.ToString())));
            foreach (var item in Items)
                LoadIcon(item);
        }

        public AchievementProfilePopupViewModel Parent { get; }

        public string Title { get; }

        /// <summary>The game's id at the achievements service; 0 for a line that is not a game.</summary>
        public int GameId { get; }

        public BindableCollection<AchievementProfileGameAchievementViewModel> Items { get; }

        /// <summary>The profile's selected achievement when it is one of this game's.</summary>
        public AchievementProfileGameAchievementViewModel SelectedItem => Items.Contains(Parent.SelectedAchievement) ? Parent.SelectedAchievement : null;

        internal void OnSelectionChanged()
        {
            NotifyOfPropertyChange(() => SelectedItem);
        }

        // The badge cached by the game achievements popup when there is one, else the service's image when its address is set.
        private static void LoadIcon(AchievementProfileGameAchievementViewModel item)
        {
            var cached = Path.Combine(Paths.GetValtaLorImagesCacheFolderPath(), "RetroAchievements", item.AchievementID + ".png");
            if (File.Exists(cached))
                ImageLoader.Enqueue(cached, source => Threading.Invoke(() => item.IconSource = source));
            else if (!string.IsNullOrEmpty(ServiceAddresses.RetroAchievements))
                item.IconSource = new BitmapImage(new System.Uri(ServiceAddresses.Combine(ServiceAddresses.RetroAchievements, "Badge/" + item.AchievementID + ".png")));
        }
    }
}
