/*
 * Builds the statistics and detail text for one platform or one filter value, and scales its text
 * elements to the screen. Each constructor fills every label, raw value and visibility once,
 * through one of the two AssembleDetails overloads, which also join the lines that theme settings
 * allow into the Details string. AttachView stores the view and calls Remeasure straight away, so
 * font sizes and margins follow the screen height. Dispose and StopVideo pass visual-tree walks to
 * Threading.Invoke at Input priority to clear images or halt video players in the attached view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Data;
using IPlatform = Unbroken.ValtaLor.Plugins.Data.IPlatform;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

/// <summary>
/// View model for the details panel. It is either in platform mode, with a Platform and hardware
/// fields, or in filter mode, with only play statistics. Values are fixed after construction, so a
/// change in games or settings needs a new instance.
/// </summary>
public class FilterDetailsViewModel : PropertyChangedBase, IDisposable, IViewAware
{
    #region Constructors

    /// <summary>
    /// Platform-mode constructor. A null platform returns right after FilterType and Platform are
    /// set, which leaves Title and Details null and every visibility collapsed.
    /// </summary>
    public FilterDetailsViewModel(Platform platform, IEnumerable<Game> games)
    {
        FilterType = FilterType.Platform;

        this.Platform = platform;

        if (platform == null)
        {
            return;
        }

        // Details starts as the assembled statistics, and DetailsWithoutNotes keeps that text even
        // if notes are added below.
        this.Title    = platform.Name;
        this.DetailsWithoutNotes = this.Details = this.AssembleDetails(platform, games);
        // The notes switch comes from GetThemeSettings for the current theme, while every other
        // switch in this class comes from GetCurrentThemeSpecificBigBoxSettings.
        if (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).ShowPlatformNotes)
        {
            // Each assembled line already ends with a newline from AppendLine, so this extra "\n"
            // leaves a blank line before the notes. With no assembled lines, the notes start after
            // a single newline.
            this.Details = this.Details + "\n" + platform.Notes;
        }

        this.Notes = platform.Notes;

        // The platform title switch is separate from the filter title switch used by the other
        // constructor.
        this.TitleVisibility = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowPlatformTitle
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    /// <summary>
    /// Filter-mode constructor. There is no platform, so only the play-statistics overload runs and
    /// Notes stays null.
    /// </summary>
    public FilterDetailsViewModel(FilterType filterType, string title, IEnumerable<Game> games)
    {
        this.FilterType = filterType;
        this.Title      = title;
        this.DetailsWithoutNotes = this.Details = this.AssembleDetails(games);
        this.Notes               = null;

        // Filter mode reads ShowFiltersTitle, not ShowPlatformTitle.
        this.TitleVisibility = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFiltersTitle
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    /// <summary>
    /// Whenever Details has text, this and ScrollingDetailsVisibility are exact opposites, and the
    /// scroll setting for the current mode decides which one shows. For example, platform mode with
    /// ScrollPlatformDetails on shows the scrolling block and collapses this one. When Details is
    /// null the lifted comparison is false, so both collapse. The same happens when Details is
    /// empty.
    /// </summary>
    public Visibility DetailsVisibility
    {
        get
        {
            if (this.FilterType == FilterType.Platform)
            {
                // Platform mode checks the platform scroll setting; every filter type falls
                // through to the filter scroll setting below.
                return this.Details?.Length > 0
                       && !Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollPlatformDetails
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }

            return this.Details?.Length > 0
                   && !Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollFilterDetails
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Mirror of DetailsVisibility: visible only when Details has text and the mode's scroll
    /// setting is on.
    /// </summary>
    public Visibility ScrollingDetailsVisibility
    {
        get
        {
            if (this.FilterType == FilterType.Platform)
            {
                return this.Details?.Length > 0
                       && Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollPlatformDetails
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }

            return this.Details?.Length > 0
                   && Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScrollFilterDetails
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }

    #endregion

    #region Variables

    /// <summary>
    /// Set on the first Dispose call, so later calls return before anything is queued again.
    /// </summary>
    private bool _Disposed;

    #endregion

    #region Events

    public event EventHandler<ViewAttachedEventArgs>? ViewAttached;

    #endregion

    #region Properties

    /// <summary>
    /// The view given to AttachView. Remeasure, ClearFilterImages and PauseFilterVideo each do
    /// nothing unless it has the element type they need.
    /// </summary>
    private object? View { get; set; }

    public FilterType FilterType { get; }

    /// <summary>
    /// True for every FilterType except Platform, including filter types passed to the second
    /// constructor.
    /// </summary>
    public bool IsFilter => this.FilterType != FilterType.Platform;

    /// <summary>
    /// Set only by the platform constructor; null in filter mode and when that constructor received
    /// null.
    /// </summary>
    public Platform? Platform { get; }

    public string? Title { get; }

    public string? Notes { get; }

    /// <summary>
    /// Assembled statistics without the appended notes, for views that show the notes in a separate
    /// element.
    /// </summary>
    public string? DetailsWithoutNotes { get; }

    public Visibility TitleVisibility { get; }

    public string? Details { get; }

    /// <summary>
    /// From here on, each statistic is a triple: a formatted label, the raw value, and a
    /// visibility. They are written only inside AssembleDetails, and each visibility starts as
    /// Collapsed.
    /// </summary>
    public string? TotalGames
    {
        get;
        private set;
    }

    /// <summary>
    /// In platform mode this may differ from the number of games passed in, because a
    /// PlatformCategory reports its own count.
    /// </summary>
    public int TotalGamesCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Collapsed by default, so a triple that the active overload never assigns stays hidden. The
    /// hardware fields in filter mode are an example.
    /// </summary>
    public Visibility TotalGamesVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? GamesCompleted
    {
        get;
        private set;
    }

    public int GamesCompletedCount
    {
        get;
        private set;
    }

    public Visibility GamesCompletedVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? LastPlayed
    {
        get;
        private set;
    }

    public DateTime? LastPlayedDate
    {
        get;
        private set;
    }

    public Visibility LastPlayedVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? LastPlayedGameString
    {
        get;
        private set;
    }

    public Game? LastPlayedGame
    {
        get;
        private set;
    }

    public Visibility LastPlayedGameVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    /// <summary>
    /// Sums play counts only over games that have a last-played date, as traced in AssembleDetails.
    /// </summary>
    public string? PlayCountString
    {
        get;
        private set;
    }

    public int PlayCount
    {
        get;
        private set;
    }

    public Visibility PlayCountVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? MostPlayed
    {
        get;
        private set;
    }

    public Game? MostPlayedGame
    {
        get;
        private set;
    }

    public Visibility MostPlayedVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    /// <summary>
    /// Platform-only. DefaultEmulator holds the formatted label, and DefaultEmulatorName holds the
    /// raw emulator title or null.
    /// </summary>
    public string? DefaultEmulator
    {
        get;
        private set;
    }

    public string? DefaultEmulatorName
    {
        get;
        private set;
    }

    public Visibility DefaultEmulatorVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    /// <summary>
    /// ReleaseDateString is formatted with the long date pattern and has no fallback text when the
    /// date is missing.
    /// </summary>
    public string? ReleaseDateString
    {
        get;
        private set;
    }

    public DateTime? ReleaseDate
    {
        get;
        private set;
    }

    public Visibility ReleaseDateVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? DeveloperString
    {
        get;
        private set;
    }

    /// <summary>
    /// The platform's developer, trimmed, or null when the platform value is null, empty or only
    /// whitespace. The hardware fields that follow use the same rule.
    /// </summary>
    public string? Developer
    {
        get;
        private set;
    }

    public Visibility DeveloperVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? ManufacturerString
    {
        get;
        private set;
    }

    public string? Manufacturer
    {
        get;
        private set;
    }

    public Visibility ManufacturerVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? CpuString
    {
        get;
        private set;
    }

    public string? Cpu
    {
        get;
        private set;
    }

    public Visibility CpuVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? MemoryString
    {
        get;
        private set;
    }

    public string? Memory
    {
        get;
        private set;
    }

    public Visibility MemoryVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? GraphicsString
    {
        get;
        private set;
    }

    public string? Graphics
    {
        get;
        private set;
    }

    public Visibility GraphicsVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? SoundString
    {
        get;
        private set;
    }

    public string? Sound
    {
        get;
        private set;
    }

    public Visibility SoundVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? DisplayString
    {
        get;
        private set;
    }

    public string? Display
    {
        get;
        private set;
    }

    public Visibility DisplayVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? MediaString
    {
        get;
        private set;
    }

    public string? Media
    {
        get;
        private set;
    }

    public Visibility MediaVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    public string? MaxControllersString
    {
        get;
        private set;
    }

    public string? MaxControllers
    {
        get;
        private set;
    }

    public Visibility MaxControllersVisibility
    {
        get;
        private set;
    } = Visibility.Collapsed;

    #endregion

    /// <summary>
    /// Sizes named elements in proportion to the screen. On a 1080-pixel-high screen the title font
    /// is 1080 / 24.5 ≈ 44.1 with a bottom margin of about 9.5, and the details font is 1080 / 32.5
    /// ≈ 33.2 with a margin of about 19.0. It does nothing unless the view is a UserControl whose
    /// Content is a FrameworkElement.
    /// </summary>
    public void Remeasure()
    {
        if (this.View is UserControl control && control.Content is FrameworkElement frameworkElement)
        {
            // Screen size is read once per call, so a resolution change needs another Remeasure to
            // take effect.
            var screenHeight = WpfTools.ScreenHeight;
            var screenWidth  = WpfTools.ScreenWidth;

            // FindName searches the content's name scope. Any element that is missing or of
            // another type is skipped, so a theme may leave out any of these names.
            if (frameworkElement.FindName("Title") is TextBlock titleTextBlock)
            {
                titleTextBlock.FontSize = screenHeight / 24.5;
                titleTextBlock.Margin   = new Thickness(0, 0, 0, screenHeight / 113.7);
            }

            var textBlock = frameworkElement.FindName("Details") as TextBlock;

            if (textBlock != null)
            {
                textBlock.FontSize = screenHeight / 32.5;
                textBlock.Margin   = new Thickness(0, 0, 0, screenHeight / 56.85);
            }

            // The scrolling text gets the same font size as the static details, so switching the
            // scroll setting does not change the text size.
            var scrollTextBlock = frameworkElement.FindName("ScrollingDetails") as TextBlock;

            if (scrollTextBlock != null)
            {
                scrollTextBlock.FontSize = screenHeight / 32.5;
            }

            // The canvas around the scrolling text gets the same bottom margin as the static
            // details block, which keeps both layouts aligned.
            var detailsCanvas = frameworkElement.FindName("DetailsCanvas") as Canvas;

            if (detailsCanvas != null)
            {
                detailsCanvas.Margin = new Thickness(0, 0, 0, screenHeight / 56.85);
            }

            var notesTextBlock = frameworkElement.FindName("Notes") as TextBlock;

            // Only the notes width is set, as a fraction of screen width; for example, 1920 / 2.9
            // ≈ 662 pixels.
            if (notesTextBlock != null)
            {
                notesTextBlock.Width = screenWidth / 2.9;
            }
        }
    }

    /// <summary>
    /// Filter-mode statistics. In order it adds total games, games completed, last played date,
    /// last played game, play count and most played game. Each line is appended only when its
    /// ShowFilters switch allows it, and the joined text is returned.
    /// </summary>
    private string AssembleDetails(IEnumerable<Game> games)
    {
        // The input is materialized once, because it is enumerated several times below and might
        // be a deferred query.
        var gameList = games.ToList();
        var details  = new StringBuilder();
        // Settings are read once, so every line in one pass uses the same theme values.
        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

        this.TotalGames = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelTotalGames,
                                        gameList.Count);
        this.TotalGamesCount = gameList.Count;
        this.TotalGamesVisibility = settings.ShowFiltersTotalGames
            ? Visibility.Visible
            : Visibility.Collapsed;

        // Change notifications fire here as well as from the constructor path; any binding already
        // attached then sees the new values.
        this.NotifyOfPropertyChange(() => this.TotalGames);
        this.NotifyOfPropertyChange(() => this.TotalGamesCount);
        this.NotifyOfPropertyChange(() => this.TotalGamesVisibility);

        if (settings.ShowFiltersTotalGames)
        {
            details.AppendLine(this.TotalGames);
        }

        // Counts games flagged Completed; with no games both this and the total are 0.
        this.GamesCompletedCount = gameList.Count(game => game.Completed);
        this.GamesCompleted = string.Format(CultureInfo.CurrentCulture,
                                            Strings.LabelGamesCompleted,
                                            this.GamesCompletedCount);
        this.GamesCompletedVisibility = settings.ShowFiltersGamesCompleted
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.GamesCompleted);
        this.NotifyOfPropertyChange(() => this.GamesCompletedCount);
        this.NotifyOfPropertyChange(() => this.GamesCompletedVisibility);

        if (settings.ShowFiltersGamesCompleted)
        {
            details.AppendLine(this.GamesCompleted);
        }

        // Only games with a last-played date take part in the last-played and play-count figures
        // below.
        var playedOnGames = gameList.Where(game => game.LastPlayedDate != null).ToList();

        // Max runs only when at least one game qualifies, because Max over an empty sequence of
        // non-nullable dates throws.
        this.LastPlayedDate = playedOnGames.Any()
            ? playedOnGames.Max(game => game.LastPlayedDate!.Value)
            : null;

        // The date uses the culture's short date pattern; with no date the "never played" label is
        // used, though the line is then collapsed and not appended anyway.
        this.LastPlayed = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelLastPlayedParameter,
                                        this.LastPlayedDate?.ToString("d", CultureInfo.CurrentCulture)
                                     ?? Strings.LabelNeverPlayed);
        this.LastPlayedVisibility = playedOnGames.Any() && settings.ShowFiltersLastPlayed
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.LastPlayed);
        this.NotifyOfPropertyChange(() => this.LastPlayedDate);
        this.NotifyOfPropertyChange(() => this.LastPlayedVisibility);

        if (playedOnGames.Count > 0
            && settings.ShowFiltersLastPlayed)
        {
            details.AppendLine(this.LastPlayed);
        }

        // OrderByDescending is a stable sort, so when two games share the latest date, the one
        // earlier in the list wins. It returns null when nothing has been played.
        this.LastPlayedGame = playedOnGames.OrderByDescending(game => game.LastPlayedDate!.Value)
                                           .FirstOrDefault();

        this.LastPlayedGameString = string.Format(CultureInfo.CurrentCulture,
                                                  Strings.LabelLastPlayedGame,
                                                  this.LastPlayedGame?.Title ?? Strings.ValueNone);
        this.LastPlayedGameVisibility = playedOnGames.Any() && settings.ShowFiltersLastPlayedGame
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.LastPlayedGameString);
        this.NotifyOfPropertyChange(() => this.LastPlayedGame);
        this.NotifyOfPropertyChange(() => this.LastPlayedGameVisibility);

        if (playedOnGames.Any()
            && settings.ShowFiltersLastPlayedGame)
        {
            details.AppendLine(this.LastPlayedGameString);
        }

        // Games without a last-played date do not count here. For example, A (3 plays, dated) and
        // B (2 plays, no date) give 3.
        this.PlayCount = playedOnGames.Sum(game => game.PlayCount);
        this.PlayCountString = string.Format(CultureInfo.CurrentCulture,
                                             Strings.LabelPlayCountParameter,
                                             this.PlayCount);
        // Unlike the last-played lines, this is visible whenever the switch is on, even with a
        // total of 0.
        this.PlayCountVisibility = settings.ShowFiltersPlayCount
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.PlayCount);
        this.NotifyOfPropertyChange(() => this.PlayCountString);
        this.NotifyOfPropertyChange(() => this.PlayCountVisibility);

        if (settings.ShowFiltersPlayCount)
        {
            details.AppendLine(this.PlayCountString);
        }

        // Only games played at least once qualify. Ties in play count go to the longer PlayTime: A
        // (5 plays, time 100) and B (5 plays, time 300) pick B. A remaining tie keeps list order.
        this.MostPlayedGame = gameList.Where(game => game.PlayCount > 0)
                                      .OrderByDescending(game => game.PlayCount)
                                      .ThenByDescending(game => game.PlayTime)
                                      .FirstOrDefault();
        this.MostPlayed = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelMostPlayedGame,
                                        this.MostPlayedGame?.Title ?? Strings.ValueNone);
        // Shown only when some game qualified, so the "none" fallback text is never displayed
        // through this line.
        this.MostPlayedVisibility = this.MostPlayedGame != null && settings.ShowFiltersMostPlayed
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.MostPlayedGame);
        this.NotifyOfPropertyChange(() => this.MostPlayed);
        this.NotifyOfPropertyChange(() => this.MostPlayedVisibility);

        if (this.MostPlayedGame != null && settings.ShowFiltersMostPlayed)
        {
            details.AppendLine(this.MostPlayed);
        }

        return details.ToString();
    }

    /// <summary>
    /// Platform-mode statistics. In order it adds default emulator, total games, completed, last
    /// played, play count, most played, then release date, developer, manufacturer, CPU, memory,
    /// graphics, sound, display, media and max controllers. Each line appears only when its
    /// ShowPlatform switch allows it and, for the optional fields, a value exists.
    /// </summary>
    private string AssembleDetails(IPlatform platform, IEnumerable<Game> games)
    {
        var gameList = games.ToList();
        var details  = new StringBuilder();
        // Picks the first emulator, in the order the dictionary yields them, that has a platform
        // entry marked default whose name matches this platform's name, ignoring case. It is null
        // when none match.
        var defaultEmulator = Root.DataManager.Emulators.Values.FirstOrDefault(emulator => emulator.Platforms.FirstOrDefault(emulatorPlatform => emulatorPlatform.IsDefault && emulatorPlatform.Platform.Equals(value: platform.Name, comparisonType: StringComparison.OrdinalIgnoreCase)) is not null);
        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

        // A first total from the list size. It is overwritten below once the category count is
        // known.
        this.TotalGames = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelTotalGames,
                                        gameList.Count);
        this.TotalGamesCount = gameList.Count;
        this.TotalGamesVisibility = settings.ShowPlatformTotalGames
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.TotalGames);
        this.NotifyOfPropertyChange(() => this.TotalGamesCount);
        this.NotifyOfPropertyChange(() => this.TotalGamesVisibility);

        // The raw emulator title is kept apart from the formatted label so a view can bind to
        // either.
        this.DefaultEmulatorName = defaultEmulator?.Title;
        this.DefaultEmulator = string.Format(CultureInfo.CurrentCulture,
                                             Strings.LabelDefaultEmulator,
                                             defaultEmulator?.Title ?? Strings.ValueNone);
        this.DefaultEmulatorVisibility = defaultEmulator != null
                                      && settings.ShowPlatformDefaultEmulator
                                             ? Visibility.Visible
                                             : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.DefaultEmulatorName);
        this.NotifyOfPropertyChange(() => this.DefaultEmulator);
        this.NotifyOfPropertyChange(() => this.DefaultEmulatorVisibility);

        if (defaultEmulator != null && settings.ShowPlatformDefaultEmulator)
        {
            details.AppendLine(this.DefaultEmulator);
        }

        var gameCount = gameList.Count;
        // For a PlatformCategory, the total is the count the category itself reports under the
        // theme's hidden, broken and missing-media switches, not the size of the list passed in.
        if (platform is PlatformCategory platformCategory)
        {
            gameCount = platformCategory.GetGameCount(
                settings.ShowHiddenGames,
                settings.ShowBrokenGames,
                settings.HideGamesMissingVideos,
                settings.HideGamesMissingBoxFrontImage,
                settings.HideGamesMissingScreenshotImage,
                settings.HideGamesMissingClearLogoImage,
                settings.HideGamesMissingBackgroundImage);
        }

        // These assignments replace the earlier list-size total. Only this value reaches Details,
        // because the total line is appended only after this point.
        this.TotalGamesCount = gameCount;
        this.TotalGames = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelTotalGames,
                                        gameCount);
        this.TotalGamesVisibility = settings.ShowPlatformTotalGames
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.TotalGamesCount);
        this.NotifyOfPropertyChange(() => this.TotalGames);
        this.NotifyOfPropertyChange(() => this.TotalGamesVisibility);

        if (settings.ShowPlatformTotalGames)
        {
            details.AppendLine(this.TotalGames);
        }

        // Completed, last played and most played still use the passed list, even when the total
        // came from a category count.
        this.GamesCompletedCount = gameList.Count(game => game.Completed);
        this.GamesCompleted = string.Format(CultureInfo.CurrentCulture,
                                            Strings.LabelGamesCompleted,
                                            this.GamesCompletedCount);
        this.GamesCompletedVisibility = settings.ShowPlatformGamesCompleted
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.GamesCompletedCount);
        this.NotifyOfPropertyChange(() => this.GamesCompleted);
        this.NotifyOfPropertyChange(() => this.GamesCompletedVisibility);

        if (settings.ShowPlatformGamesCompleted)
        {
            details.AppendLine(this.GamesCompleted);
        }

        var playedOnGames = gameList.Where(game => game.LastPlayedDate != null).ToList();

        // Max is guarded for the same reason as in the filter overload: an empty sequence would
        // throw.
        this.LastPlayedDate = playedOnGames.Any()
            ? playedOnGames.Max(game => game.LastPlayedDate!.Value)
            : null;

        this.LastPlayed = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelLastPlayedParameter,
                                        this.LastPlayedDate?.ToString("d", CultureInfo.CurrentCulture)
                                     ?? Strings.LabelNeverPlayed);
        this.LastPlayedVisibility = playedOnGames.Any() && settings.ShowPlatformLastPlayed
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.LastPlayed);
        this.NotifyOfPropertyChange(() => this.LastPlayedDate);
        this.NotifyOfPropertyChange(() => this.LastPlayedVisibility);

        if (playedOnGames.Any() && settings.ShowPlatformLastPlayed)
        {
            details.AppendLine(this.LastPlayed);
        }

        // The last played game is set and shown under the ShowPlatformLastPlayed switch, but in
        // this overload it is only exposed through its own properties and is not added to Details.
        this.LastPlayedGame = playedOnGames.OrderByDescending(game => game.LastPlayedDate!.Value)
                                           .FirstOrDefault();

        this.LastPlayedGameString = string.Format(CultureInfo.CurrentCulture,
                                                  Strings.LabelLastPlayedGame,
                                                  this.LastPlayedGame?.Title ?? Strings.ValueNone);
        this.LastPlayedGameVisibility = this.LastPlayedGame != null && settings.ShowPlatformLastPlayed
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.LastPlayedGame);
        this.NotifyOfPropertyChange(() => this.LastPlayedGameString);
        this.NotifyOfPropertyChange(() => this.LastPlayedGameVisibility);

        // As in the filter overload, only games with a last-played date add to the sum.
        this.PlayCount = playedOnGames.Sum(game => game.PlayCount);
        this.PlayCountString = string.Format(CultureInfo.CurrentCulture,
                                             Strings.LabelPlayCountParameter,
                                             this.PlayCount);
        this.PlayCountVisibility = settings.ShowPlatformPlayCount
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.PlayCount);
        this.NotifyOfPropertyChange(() => this.PlayCountString);
        this.NotifyOfPropertyChange(() => this.PlayCountVisibility);

        if (settings.ShowPlatformPlayCount)
        {
            details.AppendLine(this.PlayCountString);
        }

        // Same selection as filter mode: games with at least one play, by play count, then
        // PlayTime, then list order.
        this.MostPlayedGame = gameList.Where(game => game.PlayCount > 0)
                                      .OrderByDescending(game => game.PlayCount)
                                      .ThenByDescending(game => game.PlayTime)
                                      .FirstOrDefault();
        this.MostPlayed = string.Format(CultureInfo.CurrentCulture,
                                        Strings.LabelMostPlayedGame,
                                        this.MostPlayedGame?.Title ?? Strings.ValueNone);
        this.MostPlayedVisibility = this.MostPlayedGame != null && settings.ShowPlatformMostPlayed
            ? Visibility.Visible
            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.PlayCount);
        this.NotifyOfPropertyChange(() => this.PlayCountString);
        this.NotifyOfPropertyChange(() => this.PlayCountVisibility);

        if (this.MostPlayedGame != null && settings.ShowPlatformMostPlayed)
        {
            details.AppendLine(this.MostPlayed);
        }

        // The release date is copied from the platform. string.Format without a provider uses the
        // current culture, and a null date fills the placeholder with empty text.
        this.ReleaseDate = platform.ReleaseDate;
        this.ReleaseDateString = string.Format(Strings.LabelReleaseDate,
                                               this.ReleaseDate?.ToString("D"));
        this.ReleaseDateVisibility = this.ReleaseDate != null
                                  && settings.ShowPlatformReleaseDate
                                         ? Visibility.Visible
                                         : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.ReleaseDate);
        this.NotifyOfPropertyChange(() => this.ReleaseDateString);
        this.NotifyOfPropertyChange(() => this.ReleaseDateVisibility);

        if (this.ReleaseDate != null && settings.ShowPlatformReleaseDate)
        {
            details.AppendLine(this.ReleaseDateString);
        }

        // Whitespace-only values count as absent, and present values are trimmed before
        // formatting, so " Acme " shows as "Acme".
        this.Developer = !string.IsNullOrWhiteSpace(platform.Developer)
            ? platform.Developer.Trim()
            : null;
        this.DeveloperString = this.Developer != null
                                   ? string.Format(CultureInfo.CurrentCulture,
                                                   Strings.LabelDeveloper,
                                                   this.Developer)
                                   : null;
        this.DeveloperVisibility = this.Developer != null
                                && settings.ShowPlatformDeveloper
                                       ? Visibility.Visible
                                       : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.ReleaseDate);
        this.NotifyOfPropertyChange(() => this.ReleaseDateString);
        this.NotifyOfPropertyChange(() => this.ReleaseDateVisibility);

        if (!string.IsNullOrEmpty(platform.Developer) && settings.ShowPlatformDeveloper)
        {
            details.AppendLine(this.DeveloperString);
        }

        // Manufacturer, CPU, memory, graphics, sound, display, media and max controllers each
        // repeat the developer pattern. Each has a trimmed value or null, a label that is null
        // when the value is absent, a visibility that needs both a value and its switch, and a
        // Details line.
        this.Manufacturer = !string.IsNullOrWhiteSpace(platform.Manufacturer)
            ? platform.Manufacturer.Trim()
            : null;
        this.ManufacturerString = this.Manufacturer != null
                                      ? string.Format(CultureInfo.CurrentCulture,
                                                      Strings.LabelManufacturer,
                                                      this.Manufacturer)
                                      : null;
        this.ManufacturerVisibility = this.Manufacturer != null
                                   && settings.ShowPlatformManufacturer
                                          ? Visibility.Visible
                                          : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Manufacturer);
        this.NotifyOfPropertyChange(() => this.ManufacturerString);
        this.NotifyOfPropertyChange(() => this.ManufacturerVisibility);

        if (!string.IsNullOrEmpty(platform.Manufacturer) && settings.ShowPlatformManufacturer)
        {
            details.AppendLine(this.ManufacturerString);
        }

        // CPU text is stored as given after trimming; no parsing or unit handling is done.
        this.Cpu = !string.IsNullOrWhiteSpace(platform.Cpu) ? platform.Cpu.Trim() : null;
        this.CpuString = this.Cpu != null
                             ? string.Format(CultureInfo.CurrentCulture,
                                             Strings.LabelCpu,
                                             this.Cpu)
                             : null;
        this.CpuVisibility = this.Cpu != null && settings.ShowPlatformCpu
                                 ? Visibility.Visible
                                 : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Cpu);
        this.NotifyOfPropertyChange(() => this.CpuString);
        this.NotifyOfPropertyChange(() => this.CpuVisibility);

        if (!string.IsNullOrEmpty(platform.Cpu) && settings.ShowPlatformCpu)
        {
            details.AppendLine(this.CpuString);
        }

        // Memory is kept as free text, so values in any unit pass through unchanged.
        this.Memory = !string.IsNullOrWhiteSpace(platform.Memory)
            ? platform.Memory.Trim()
            : null;
        this.MemoryString = this.Memory != null
                                ? string.Format(CultureInfo.CurrentCulture,
                                                Strings.LabelMemory,
                                                this.Memory)
                                : null;
        this.MemoryVisibility = this.Memory != null && settings.ShowPlatformMemory
                                    ? Visibility.Visible
                                    : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Memory);
        this.NotifyOfPropertyChange(() => this.MemoryString);
        this.NotifyOfPropertyChange(() => this.MemoryVisibility);

        if (!string.IsNullOrEmpty(platform.Memory) && settings.ShowPlatformMemory)
        {
            details.AppendLine(this.MemoryString);
        }

        // The graphics value goes through the same trim-or-null step before its label is built.
        this.Graphics = !string.IsNullOrWhiteSpace(platform.Graphics)
            ? platform.Graphics.Trim()
            : null;
        this.GraphicsString = this.Graphics != null
                                  ? string.Format(CultureInfo.CurrentCulture,
                                                  Strings.LabelGraphics,
                                                  this.Graphics)
                                  : null;
        this.GraphicsVisibility = this.Graphics != null
                               && settings.ShowPlatformGraphics
                                      ? Visibility.Visible
                                      : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Graphics);
        this.NotifyOfPropertyChange(() => this.GraphicsString);
        this.NotifyOfPropertyChange(() => this.GraphicsVisibility);

        if (!string.IsNullOrEmpty(platform.Graphics) && settings.ShowPlatformGraphics)
        {
            details.AppendLine(this.GraphicsString);
        }

        // A sound value that is null or only whitespace gives a null SoundString and a collapsed
        // SoundVisibility.
        this.Sound = !string.IsNullOrWhiteSpace(platform.Sound) ? platform.Sound.Trim() : null;
        this.SoundString = this.Sound != null
                               ? string.Format(CultureInfo.CurrentCulture,
                                               Strings.LabelSound,
                                               this.Sound)
                               : null;
        this.SoundVisibility = this.Sound != null && settings.ShowPlatformSound
                                   ? Visibility.Visible
                                   : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Sound);
        this.NotifyOfPropertyChange(() => this.SoundString);
        this.NotifyOfPropertyChange(() => this.SoundVisibility);

        if (!string.IsNullOrEmpty(platform.Sound) && settings.ShowPlatformSound)
        {
            details.AppendLine(this.SoundString);
        }

        // Display text is trimmed and formatted like the other optional fields.
        this.Display = !string.IsNullOrWhiteSpace(platform.Display)
            ? platform.Display.Trim()
            : null;
        this.DisplayString = this.Display != null
                                 ? string.Format(CultureInfo.CurrentCulture,
                                                 Strings.LabelDisplay,
                                                 this.Display)
                                 : null;
        this.DisplayVisibility = this.Display != null && settings.ShowPlatformDisplay
                                     ? Visibility.Visible
                                     : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Display);
        this.NotifyOfPropertyChange(() => this.DisplayString);
        this.NotifyOfPropertyChange(() => this.DisplayVisibility);

        if (!string.IsNullOrEmpty(platform.Display) && settings.ShowPlatformDisplay)
        {
            details.AppendLine(this.DisplayString);
        }

        // Media text follows the same pattern as the other optional fields.
        this.Media = !string.IsNullOrWhiteSpace(platform.Media) ? platform.Media.Trim() : null;
        this.MediaString = this.Media != null
                               ? string.Format(CultureInfo.CurrentCulture,
                                               Strings.LabelMedia,
                                               this.Media)
                               : null;
        this.MediaVisibility = this.Media != null && settings.ShowPlatformMedia
                                   ? Visibility.Visible
                                   : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.Media);
        this.NotifyOfPropertyChange(() => this.MediaString);
        this.NotifyOfPropertyChange(() => this.MediaVisibility);

        if (!string.IsNullOrEmpty(platform.Media) && settings.ShowPlatformMedia)
        {
            details.AppendLine(this.MediaString);
        }

        // Max controllers is a string here, so non-numeric values are accepted and shown as given.
        this.MaxControllers = !string.IsNullOrWhiteSpace(platform.MaxControllers)
            ? platform.MaxControllers.Trim()
            : null;
        this.MaxControllersString = this.MaxControllers != null
                                        ? string.Format(CultureInfo.CurrentCulture,
                                                        Strings.LabelMaxControllers,
                                                        this.MaxControllers)
                                        : null;
        this.MaxControllersVisibility = this.MaxControllers != null
                                     && settings.ShowPlatformMaxControllers
                                            ? Visibility.Visible
                                            : Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => this.MaxControllers);
        this.NotifyOfPropertyChange(() => this.MaxControllersString);
        this.NotifyOfPropertyChange(() => this.MaxControllersVisibility);

        if (!string.IsNullOrEmpty(platform.MaxControllers)
            && settings.ShowPlatformMaxControllers)
        {
            details.AppendLine(this.MaxControllersString);
        }

        // Lines come out in the order they were appended, each ending with a newline; an empty
        // string means no line passed its switch.
        return details.ToString();
    }

    #region IViewAware Members

    /// <summary>
    /// Called when a view is bound to this model. The context is ignored, and Remeasure runs at
    /// once so the first render already has screen-scaled sizes.
    /// </summary>
    public void AttachView(object view, object? context = null)
    {
        this.View = view;

        this.Remeasure();
    }

    /// <summary>
    /// Returns the last attached view, or null if AttachView has not run; the context argument is
    /// ignored.
    /// </summary>
    public object GetView(object? context = null)
    {
        return this.View;
    }

    #endregion

    #region IDispose members

    /// <summary>
    /// Runs once: the flag is set before the work is queued, so a second call returns even if the
    /// first clear has not run yet.
    /// </summary>
    public void Dispose()
    {
        if (this._Disposed)
        {
            return;
        }

        this._Disposed = true;

        // The tree walk is passed to Threading.Invoke at Input priority instead of touching the
        // elements directly here.
        Threading.Invoke(this.ClearFilterImages, DispatcherPriority.Input);
    }

    #endregion

    /// <summary>
    /// Pauses or stops every video player in the attached view. It is not gated by the disposed
    /// flag, so it can still be called after Dispose.
    /// </summary>
    public void StopVideo()
    {
        Threading.Invoke(this.PauseFilterVideo, DispatcherPriority.Input);
    }

    /// <summary>
    /// Walks every visual child of the view, releases image sources and disposes other disposable
    /// children. It returns at once when no FrameworkElement view is attached.
    /// </summary>
    private void ClearFilterImages()
    {
        if (!(this.View is FrameworkElement view))
        {
            return;
        }

        var visuals = ChildViewModelBase.GetAllVisualChildren(view);

        foreach (var child in visuals)
        {
            // Images are checked first, so an Image only has its Source cleared and is never also
            // disposed through the else branch.
            if (child is Image image)
            {
                image.Source = null;
            }
            else if (child is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Stops cover-flow videos and pauses both kinds of video control found in the view's visual
    /// tree. It returns when no FrameworkElement view is attached.
    /// </summary>
    private void PauseFilterVideo()
    {
        if (!(this.View is FrameworkElement view))
        {
            return;
        }

        var visuals = ChildViewModelBase.GetAllVisualChildren(view);

        foreach (var child in visuals)
        {
            // Fully qualified names are needed because two classes named VideoControl come from
            // namespaces that are both imported at the top of the file.
            if (child is global::Unbroken.ValtaLor.Windows.Controls.CoverFlow.FlowVideo flowVideo)
            {
                flowVideo.StopPlay();
            }
            else if (child is global::Unbroken.ValtaLor.Windows.Controls.VideoControl videoControl)
            {
                // The shared video control is paused, while cover-flow videos above are stopped.
                videoControl.PauseVideo();
            }
            else if (child is global::Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl bigBoxVideoControl)
            {
                bigBoxVideoControl.PauseVideo();
            }
        }
    }
}
