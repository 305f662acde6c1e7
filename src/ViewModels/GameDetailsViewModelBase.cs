/*
 * Builds display text and WPF Visibility values for one game's details panel, gated by the
 * theme-specific BigBox settings. The constructor reads those settings once and caches the title,
 * notes, details, rating image and flag visibilities. Most text/visibility pairs below are
 * recomputed on every get from the game and those cached settings, but the four notes and details
 * scroll properties fetch the current settings on each read instead. A view is attached through
 * AttachView, which stores it and calls the derived Remeasure before raising ViewAttached; derived
 * classes also supply Remeasure and Dispose(bool).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Caliburn.Micro;
using System.Globalization;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Base for BigBox game details view models; derived classes supply layout measurement in
    /// Remeasure and cleanup in Dispose(bool).
    /// </summary>
    public abstract class GameDetailsViewModelBase : PropertyChangedBase, IViewAware, IDisposable
    {
        /// <summary>
        /// Settings snapshot taken once in the constructor; every property that reads this field
        /// reflects the settings as they were at construction.
        /// </summary>
        private readonly BigBoxSettings _BigBoxSettings;
        private readonly string _Title;
        private Visibility _FavoriteVisibility;
        private Visibility _CompletedVisibility;
        private Visibility _PortableVisibility;
        private Visibility _BrokenVisibility;
        private Visibility _TitleVisibility;
        private readonly string _Notes;
        private readonly string _Details;
        /// <summary>
        /// Stays null when ShowGameRating was off at construction, so a binding to RatingImage gets
        /// null in that case.
        /// </summary>
        private readonly Image _RatingImage;
        private readonly Game _Game;
        /// <summary>
        /// Set by AttachView and returned by GetView; the View setter stores the value without
        /// raising a change notification.
        /// </summary>
        private object _View;

        /// <summary>
        /// Called by AttachView right after the view is stored and before ViewAttached is raised.
        /// </summary>
        public abstract void Remeasure();

        protected GameDetailsViewModelBase(Game game, FilterType filterType)
        {
            // The settings are fetched once here, and all the cached values below depend on this
            // single read.
            _BigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            // When titles are hidden the title is an empty string, not null, and TitleVisibility
            // is set to Collapsed to match.
            _Title = _BigBoxSettings.ShowGameTitle ? game.Title : string.Empty;
            this.TitleVisibility = _BigBoxSettings.ShowGameTitle ? Visibility.Visible : Visibility.Collapsed;
            _Notes = _BigBoxSettings.ShowGameNotes ? game.Notes : string.Empty;
            // The flag passed in is true for every filter type except Platform.
            _Details = game.GetBigBoxDetails(filterType != FilterType.Platform);
            // Each flag indicator needs both the game's flag and its setting; for example a
            // favorite game with ShowGameFavorite off gets Collapsed.
            _FavoriteVisibility = game.Favorite && _BigBoxSettings.ShowGameFavorite ? Visibility.Visible : Visibility.Collapsed;
            _BrokenVisibility = game.Broken && _BigBoxSettings.ShowGameBroken ? Visibility.Visible : Visibility.Collapsed;
            // Assigned through the property, so the setter's equality check compares against the
            // field's default value, Visible, and a change notification is raised only when the
            // result is Collapsed.
            this.CompletedVisibility = game.Completed && _BigBoxSettings.ShowGameCompleted ? Visibility.Visible : Visibility.Collapsed;
            _PortableVisibility = game.Portable && _BigBoxSettings.ShowGamePortable ? Visibility.Visible : Visibility.Collapsed;
            _Game = game;
            if (_BigBoxSettings.ShowGameRating)
            {
                // The image is loaded only when ratings are shown; otherwise _RatingImage keeps
                // its default of null.
                _RatingImage = game.GetRatingImage();
            }
        }

        public Game SelectedGame
        {
            get { return _Game; }
        }

        public object View
        {
            get { return _View; }
            set { _View = value; }
        }

        /// <summary>
        /// Notes and ScrollingNotes are exact opposites: ScrollGameNotes on gives Collapsed here
        /// and Visible for the scrolling version. Both query the current settings on every get
        /// instead of using the cached snapshot.
        /// </summary>
        public Visibility NotesVisibility
        {
            get
            {
                if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollGameNotes)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility ScrollingNotesVisibility
        {
            get
            {
                if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollGameNotes)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// DetailsVisibility and ScrollingDetailsVisibility are opposites driven by
        /// ScrollGameDetails, read fresh from the current settings on every get.
        /// </summary>
        public Visibility DetailsVisibility
        {
            get
            {
                if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollGameDetails)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ScrollingDetailsVisibility
        {
            get
            {
                if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollGameDetails)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Favorite, Completed and Broken raise PropertyChanged only when the value actually
        /// changes; assigning the same value is a no-op.
        /// </summary>
        public Visibility FavoriteVisibility
        {
            get { return _FavoriteVisibility; }
            set
            {
                if (_FavoriteVisibility == value)
                {
                    return;
                }

                _FavoriteVisibility = value;
                NotifyOfPropertyChange(() => this.FavoriteVisibility);
            }
        }

        public Visibility CompletedVisibility
        {
            get { return _CompletedVisibility; }
            set
            {
                if (value == _CompletedVisibility)
                {
                    return;
                }

                _CompletedVisibility = value;
                NotifyOfPropertyChange(() => CompletedVisibility);
            }
        }

        /// <summary>
        /// Has no setter, so it keeps the value computed in the constructor for the life of the
        /// instance.
        /// </summary>
        public Visibility PortableVisibility
        {
            get { return _PortableVisibility; }
        }

        public Visibility BrokenVisibility
        {
            get { return _BrokenVisibility; }
            set
            {
                if (_BrokenVisibility == value)
                {
                    return;
                }

                _BrokenVisibility = value;
                NotifyOfPropertyChange(() => BrokenVisibility);

            }
        }

        /// <summary>The names of the registered badges (plugins' included) that the game displays.</summary>
        public List<string> Badges => BadgeManager.GetBadges(_Game).Select(b => b.Name).ToList();

        /// <summary>
        /// Empty when ShowGameTitle was off at construction; the game's title itself is still
        /// reachable through SelectedGame.
        /// </summary>
        public string Title
        {
            get
            {
                return _Title;
            }
        }

        public Visibility TitleVisibility
        {
            get { return _TitleVisibility; }
            // The protected setter raises no change notification, so a change made after a view
            // binds is not pushed to it.
            protected set { _TitleVisibility = value; }
        }

        public string Notes
        {
            get
            {
                return _Notes;
            }
        }

        public string Details
        {
            get
            {
                return _Details;
            }
        }

        public Image RatingImage
        {
            get
            {
                return _RatingImage;
            }
        }

        /// <summary>
        /// Each String/Visibility pair below follows one pattern: the string is null when the game
        /// value is null or whitespace and is otherwise the trimmed value in a localized format,
        /// while the visibility also needs its setting on; a null settings object counts as off.
        /// </summary>
        public string PlatformString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Platform))
                {
                    // Platform uses its own format string with the value, whereas most other
                    // fields combine a label and value through LabelPair.
                    return string.Format(Strings.LabelPlatformWithValue, this.SelectedGame.Platform.Trim());
                }

                return null;
            }
        }

        public Visibility PlatformVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Platform) &&
                    this._BigBoxSettings?.ShowGamePlatform == true)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string DeveloperString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.SelectedGame?.Developer))
                {
                    return null;
                }

                return string.Format(Strings.LabelDeveloperColon, this.SelectedGame.Developer.Trim());
            }
        }

        public Visibility DeveloperVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Developer) &&
                    (this._BigBoxSettings?.ShowGameDeveloper ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string PublisherString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Publisher))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelPublisherColon, this.SelectedGame.Publisher.Trim());
                }

                return null;
            }
        }

        public Visibility PublisherVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Publisher) &&
                    (this._BigBoxSettings?.ShowGamePublisher ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string ReleaseDateString
        {
            get
            {
                if (this.SelectedGame?.ReleaseDate.HasValue ?? false)
                {
                    // The date is rendered with ToLongDateString, so its text follows the current
                    // culture.
                    return string.Format(Strings.MessageReleasedOn, this.SelectedGame.ReleaseDate.Value.ToLongDateString());
                }

                return null;
            }
        }

        public Visibility ReleaseDateVisibility
        {
            get
            {
                if ((this.SelectedGame?.ReleaseDate.HasValue ?? false) &&
                    (this._BigBoxSettings?.ShowGameReleaseDate ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Unlike the other strings this one is never null; missing or near-zero ratings appear as
        /// ValueNone inside the tooltip format.
        /// </summary>
        public string StarRatingString
        {
            get
            {
                // Ratings at or below 0.01 count as unrated; others are shown with up to two
                // decimals, so 3.456 gives "3.46" and 4.0 gives "4".
                var rating = (this.SelectedGame?.StarRatingFloat ?? 0) > 0.01
                    ? (this.SelectedGame?.StarRatingFloat ?? 0).ToString("0.##")
                    : Strings.ValueNone;

                var ratingCount = (this.SelectedGame?.CommunityStarRating ?? 0) > 0.01
                    ? (this.SelectedGame?.CommunityStarRating ?? 0).ToString("0.##")
                    : Strings.ValueNone;

                // A missing game yields a vote count of "0" rather than ValueNone.
                var voteCount = (this.SelectedGame?.CommunityStarRatingTotalVotes ?? 0).ToString();

                return string.Format(Strings.LabelStarRatingToolTip, rating, ratingCount, voteCount);
            }
        }

        /// <summary>
        /// Depends only on the setting, not on whether the game has any rating data.
        /// </summary>
        public Visibility StarRatingVisibility
        {
            get
            {
                if (this._BigBoxSettings?.ShowGameStarRating ?? false)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string FileNameString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.FileName))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelFileName, this.SelectedGame.FileName.Trim());
                }
                else
                {
                    return null;
                }
            }
        }

        public Visibility FileNameVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.FileName) &&
                    (this._BigBoxSettings?.ShowGameFileName ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string VersionString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Version))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelVersionDetail, this.SelectedGame.Version.Trim());
                }
                else
                {
                    return null;
                }
            }
        }

        public Visibility VersionVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Version) &&
                    (this._BigBoxSettings?.ShowGameVersion ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string GenresString
        {
            get
            {
                // GetGenresString(true) is called here and again below to build the text, so the
                // genre string is produced twice per get.
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.GetGenresString(true)))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelGenres, this.SelectedGame.GetGenresString(true).Trim());
                }

                return null;
            }
        }

        public Visibility GenresVisibility
        {
            get
            {
                // Tests the formatted GenresString, so reading this property builds the whole
                // genre text again.
                if (!string.IsNullOrWhiteSpace(this.GenresString) &&
                    (this._BigBoxSettings?.ShowGameGenres ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string SeriesString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.SelectedGame?.Series))
                {
                    return null;
                }

                return string.Format(Strings.LabelPair, Strings.LabelSeries, this.SelectedGame.Series.Trim());
            }
        }

        public Visibility SeriesVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Series) &&
                    (this._BigBoxSettings?.ShowGameSeries ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string PlayModeString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.PlayMode))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelPlayMode, this.SelectedGame.PlayMode.Trim());
                }
                else
                {
                    return null;
                }
            }
        }

        public Visibility PlayModeVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.PlayMode) &&
                    (this._BigBoxSettings?.ShowGamePlayMode ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string RegionString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Region))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelRegion, this.SelectedGame.Region.Trim());
                }

                return null;
            }
        }

        public Visibility RegionVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Region) &&
                    (this._BigBoxSettings?.ShowGameRegion ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string StatusString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Status))
                {
                    return string.Format(Strings.LabelPair, Strings.LabelStatus, this.SelectedGame.Status.Trim());
                }

                return null;
            }
        }

        public Visibility StatusVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Status) &&
                    (this._BigBoxSettings?.ShowGameStatus ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string SourceString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.SelectedGame?.Source))
                {
                    return null;
                }

                return string.Format(Strings.LabelPair, Strings.LabelSource, this.SelectedGame.Source.Trim());
            }
        }

        public Visibility SourceVisibility
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.SelectedGame?.Source) &&
                    (this._BigBoxSettings?.ShowGameSource ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Installed is nullable; null hides the line entirely, while true or false shows ValueYes
        /// or ValueNo.
        /// </summary>
        public string InstalledString
        {
            get
            {
                if (this.SelectedGame?.Installed.HasValue ?? false)
                {
                    return string.Format(Strings.LabelPair,
                        Strings.LabelInstalled,
                        this.SelectedGame.Installed.Value ? Strings.ValueYes : Strings.ValueNo);
                }

                return null;
            }
        }

        public Visibility InstalledVisibility
        {
            get
            {
                if ((this.SelectedGame?.Installed.HasValue ?? false) &&
                    (this._BigBoxSettings?.ShowGameInstalled ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds one line per usable custom field and returns null when no field qualifies, so an
        /// empty or all-blank field list hides the section.
        /// </summary>
        public string CustomFieldsString
        {
            get
            {
                if (this.SelectedGame?.CustomFields != null)
                {
                    // Called on the game before enumeration on every get, so the lines follow
                    // whatever order SortCustomFields leaves the list in.
                    this.SelectedGame.SortCustomFields();

                    var sb = new StringBuilder();

                    // A field is kept only when both name and value contain non-whitespace text;
                    // the kept name and value are written untrimmed.
                    foreach (var field in this.SelectedGame.CustomFields.Where(field =>
                                 field.Name != null && field.Name.Trim().Length > 0 && field.Value != null && field.Value.Trim().Length > 0))
                    {
                        // AppendLine ends each entry with a newline, so non-null results always
                        // end with one.
                        sb.AppendLine(string.Format(CultureInfo.CurrentCulture, 
                            Strings.LabelPair, 
                            string.Format(Strings.LabelWithColon, field.Name),
                            field.Value));
                    }

                    if (sb.Length > 0)
                    {
                        return sb.ToString();
                    }
                }

                return null;
            }
        }

        public Visibility CustomFieldsVisibility
        {
            get
            {
                // Checks the full formatted string, so each read of this property sorts and
                // formats the custom fields again.
                if (!string.IsNullOrWhiteSpace(this.CustomFieldsString) &&
                    (this._BigBoxSettings?.ShowDetailsCustomFields ?? false))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Always returns text: a game with no last-played date shows ValueNever in place of a
        /// date.
        /// </summary>
        public string LastPlayedString
        {
            get
            {
                return string.Format(Strings.LabelPair, Strings.LabelLastPlayed,
                    this.SelectedGame?.LastPlayedDate?.ToLongDateString() ?? Strings.ValueNever);
            }
        }

        /// <summary>
        /// Last played, play count and play time show whenever their setting is on, because their
        /// strings always have a fallback value.
        /// </summary>
        public Visibility LastPlayedVisibility
        {
            get
            {
                if (this._BigBoxSettings?.ShowGameLastPlayed ?? false)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string PlayCountString
        {
            get
            {
                // A missing game is shown as a play count of 0.
                return string.Format(Strings.LabelPair, Strings.LabelPlayCount,
                    this.SelectedGame?.PlayCount ?? 0);
            }
        }

        public Visibility PlayCountVisibility
        {
            get
            {
                if (this._BigBoxSettings?.ShowGamePlayCount ?? false)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string PlayTimeString
        {
            get
            {
                // A missing game or missing PlayTimeHms falls back to the literal "0h 0m 0s".
                return string.Format(Strings.LabelPair, Strings.LabelPlayTimeColon,
                    this.SelectedGame?.PlayTimeHms ?? "0h 0m 0s");
            }
        }

        public Visibility PlayTimeVisibility
        {
            get
            {
                if (this._BigBoxSettings?.ShowDetailsPlayTime ?? false)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Raised at the end of each AttachView call, after Remeasure has run for the new view.
        /// </summary>
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        /// <summary>
        /// Called to attach a view to this instance of ViewAware.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="context">The context in which the view appears.</param>
        public virtual void AttachView(object view, object context = null)
        {
            // The view must be stored before Remeasure runs, since a derived Remeasure may read
            // View; the context argument is ignored.
            this.View = view;
            Remeasure();

            // The handler is copied to a local first so that a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var viewAttached = ViewAttached;
            if (viewAttached == null)
            {
                return;
            }

            viewAttached(this, new ViewAttachedEventArgs());
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <param name="context">The context denoting which view to retrieve.</param>
        /// <returns>
        /// The view.
        /// </returns>
        public object GetView(object context = null)
        {
            // Returns the one attached view whatever context is passed, or null before AttachView
            // is called.
            return this.View;
        }

        /// <summary>
        /// Derived classes release their own resources here; this base class holds nothing of its
        /// own to release.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            // Every call to Dispose passes true and nothing here tracks earlier calls, so an
            // override must tolerate being called more than once.
            this.Dispose(true);
        }
    }
}
