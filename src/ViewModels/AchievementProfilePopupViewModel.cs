using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.RetroAchievements;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.RetroAchievements;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// The achievements service profile of the configured user: the games played lately with the achievements earned
    /// in them, and the service's leaderboard, read in the background. Up and down move through all achievements (a
    /// fresh press wraps); Enter opens the selected achievement's game page, which returns here when closed; Escape
    /// closes.
    /// </summary>
    public class AchievementProfilePopupViewModel : ChildViewModelBase
    {
        public AchievementProfilePopupViewModel()
        {
            PopupTitle = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", Strings.LabelRetroAchievements, Root.DataManager.Settings.RetroAchievementsUsername);
            Items = new BindableCollection<AchievementProfileRecentActivityViewModel> { Line(Strings.LabelLoadingData) };
            Threading.Queue(() =>
            {
                var api = new RetroAchievementsApi();
                var games = api.GetRecentAchievements();
                var users = api.GetTopUsers();
                Threading.Invoke(() =>
                {
                    Items.Clear();
                    Items.AddRange(games.Count > 0 ? games.Select(g => new AchievementProfileRecentActivityViewModel(this, g.GameTitle, g.GameId, g.Achievements)) : new[] { Line(Strings.LabelNone) });
                    SelectItem(Achievements.FirstOrDefault());
                    Leaderboard = new AchievementLeaderboardViewModel(users.Select((u, i) => new AchievementLeaderboardEntryViewModel
                    {
                        RootViewModel = this,
                        Rank = (i + 1).ToString(CultureInfo.InvariantCulture),
                        PlayerName = u.User,
                        PointsEarned = u.Points.ToString(CultureInfo.CurrentCulture),
                        PlayerIconSource = new BitmapImage(new Uri(ServiceAddresses.Combine(ServiceAddresses.RetroAchievements, "UserPic/" + Uri.EscapeDataString(u.User ?? string.Empty) + ".png"))),
                    }).ToList(), 0);
                    NotifyOfPropertyChange(() => Leaderboard);
                });
            });
        }

        public string PopupTitle { get; }

        /// <summary>The recent games, or a single loading or "None" line.</summary>
        public BindableCollection<AchievementProfileRecentActivityViewModel> Items { get; }

        /// <summary>The service's top users, shown beside the recent activity once read.</summary>
        public AchievementLeaderboardViewModel Leaderboard { get; private set; }

        public AchievementProfileGameAchievementViewModel SelectedAchievement { get; private set; }

        private IEnumerable<AchievementProfileGameAchievementViewModel> Achievements => Items.SelectMany(g => g.Items);

        private AchievementProfileRecentActivityViewModel Line(string text)
        {
            return new AchievementProfileRecentActivityViewModel(this, text, 0, Enumerable.Empty<Achievement>());
        }

        public void SelectItem(AchievementProfileGameAchievementViewModel achievement)
        {
            SelectedAchievement = achievement;
            NotifyOfPropertyChange(() => SelectedAchievement);
            foreach (var game in Items)
                game.OnSelectionChanged();
            (achievement?.GetView() as FrameworkElement)?.BringIntoView();
        }

        public override bool OnUp(bool held, bool onlyUpPressed) => Move(-1, held);

        public override bool OnDown(bool held, bool onlyDownPressed) => Move(1, held);

        // Up and Down come from the controller loop; the items, which the load replaces, and their views are used on the UI thread.
        private bool Move(int step, bool held) => Threading.InvokeFunc(() =>
        {
            var all = Achievements.ToList();
            var index = all.IndexOf(SelectedAchievement) + step;
            if (index < 0 || index >= all.Count)
            {
                if (held || all.Count == 0)
                    return false;
                index = index < 0 ? all.Count - 1 : 0;
            }
            SelectItem(all[index]);
            return true;
        });

        public override bool OnEnter()
        {
            var game = SelectedAchievement?.Parent;
            if (game == null || string.IsNullOrEmpty(ServiceAddresses.RetroAchievements))
                return false;
            MainScreen?.ShowPopup(new WebViewModel(Strings.LabelRetroAchievements, ServiceAddresses.Combine(ServiceAddresses.RetroAchievements, "game/" + game.GameId.ToString(CultureInfo.InvariantCulture)),
                () => MainScreen?.ShowPopup(this), 0.75f, 0.9f));
            return true;
        }

        public override bool OnEscape(bool held)
        {
            HidePopup();
            return true;
        }

        public override void Remeasure()
        {
            SizeView(0.75, 0.9);
        }
    }
}
