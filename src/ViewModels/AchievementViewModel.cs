/*
 * Wraps one achievement from Steam, GOG or RetroAchievements, or a plain text line, as a bindable
 * item for a view. Exactly one source field is set, depending on which constructor was used, and
 * every display property checks Steam first, then GOG, then Retro. AttachView must run before any
 * image is shown: it stores the view, sizes its text from screen height, finds the element named
 * "Image" and starts LoadImage. LoadImage uses a cached badge file if one exists; otherwise it
 * downloads the badge in a queued background job, moves it into the cache and loads it from there.
 * Dispose releases the image and the view.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.RetroAchievements;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Integrations.Gog.Models;
using ContentControl = System.Windows.Controls.ContentControl;
using TextBlock = System.Windows.Controls.TextBlock;
using UserControl = System.Windows.Controls.UserControl;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class AchievementViewModel : PropertyChangedBase, IViewAware, IDisposable
    {
        #region Instance Fields

        private bool disposed;
        /// <summary>
        /// Set only by the text constructor; Title returns it whenever no Steam or GOG name and no
        /// Retro title is available.
        /// </summary>
        private readonly string text; // Used when no Retro is available
        private readonly Achievement retroAchievement;
        /// <summary>
        /// The element named "Image" found in the attached view; it stays null until AttachView
        /// finds one, and every image loader returns early while it is null.
        /// </summary>
        private Image image;
        /// <summary>
        /// Non-null only when the Steam constructor received a non-null achievement; it pairs the
        /// achievement with its earned date.
        /// </summary>
        private readonly SteamAchievementInfo steamAchievement;
        /// <summary>
        /// Used only as the prefix of cached Steam image file names, so icons from different Steam
        /// ids do not collide.
        /// </summary>
        private readonly string steamId;
        private readonly GogAchievementData gogAchievement;
        /// <summary>
        /// Backing delegate for ViewAttached; it is changed only through the compare-exchange loops
        /// in the event accessors.
        /// </summary>
        private EventHandler<ViewAttachedEventArgs> viewAttached;
        private object view;
        #endregion

        #region Read-Only Properties

        public Visibility ImageVisibility
        {
            get
            {
                // Collapsed only for the text-only model, where no achievement source exists to
                // supply a badge.
                if (this.retroAchievement == null && this.steamAchievement == null && this.gogAchievement == null)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public string Title
        {
            get
            {
                // Steam
                if (!string.IsNullOrWhiteSpace(steamAchievement?.Achievement.displayName))
                {
                    // An earned achievement shows its name and its short date through the same
                    // label used for Retro title and points. An unearned one shows its name only
                    // while hidden is 0.
                    if (steamAchievement.EarnedDate.HasValue)
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            Strings.LabelAchievementWithPoints,
                            steamAchievement.Achievement.displayName,
                            steamAchievement.EarnedDate.Value.ToShortDateString());
                    }
                    else
                    {
                        if (steamAchievement.Achievement.hidden == 0)
                        {
                            return steamAchievement.Achievement.displayName;
                        }
                        else
                        {
                            return Strings.LabelHiddenAchievement;
                        }
                    }
                }

                // Gog
                if (!string.IsNullOrWhiteSpace(gogAchievement?.Name))
                {
                    // Same rules as Steam: the unlock date is formatted when it is present, and
                    // otherwise Visible decides between the name and the hidden label.
                    if (gogAchievement.DateUnlocked != null)
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            Strings.LabelAchievementWithPoints,
                            this.gogAchievement.Name,
                            this.gogAchievement.DateUnlocked?.ToShortDateString());
                    }
                    else
                    {
                        if (gogAchievement.Visible)
                        {
                            return this.gogAchievement.Name;
                        }
                        else
                        {
                            return Strings.LabelHiddenAchievement;
                        }
                    }
                }

                // Retro
                if (this.retroAchievement?.Title == null)
                {
                    return this.text;
                }

                // Any non-empty hardcore date selects the hardcore label. The softcore date is not
                // checked here, so a softcore-only achievement gets the plain label with its
                // points.
                if (!string.IsNullOrEmpty(this.retroAchievement.DateEarnedHardcore)) // Hardcore
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        Strings.LabelAchievementTitleWithHardcoreAndPoints,
                        this.retroAchievement.Title, this.retroAchievement.Points);
                }

                return string.Format(CultureInfo.CurrentCulture,
                    Strings.LabelAchievementWithPoints,
                    this.retroAchievement.Title, this.retroAchievement.Points);
            }
        }

        public string Description
        {
            get
            {
                // Steam
                if (this.steamAchievement != null)
                {
                    if (this.steamAchievement.EarnedDate.HasValue) // Earned
                    {
                        return this.steamAchievement.Achievement.description;
                    }

                    // Not earned
                    if (this.steamAchievement.Achievement.hidden != 0)
                    {
                        return Strings.LabelHiddenAchievement;
                    }

                    // Shown
                    return this.steamAchievement.Achievement.description;
                }

                // Gog
                if (this.gogAchievement != null)
                {
                    if (gogAchievement.DateUnlocked != null) // Earned
                    {
                        return this.gogAchievement.Description;
                    }

                    // Not earned
                    if (gogAchievement.Visible)
                    {
                        return this.gogAchievement.Description;
                    }
                    else
                    {
                        return Strings.LabelHiddenAchievement;
                    }
                }

                // Retro
                return this.retroAchievement?.Description;
            }
        }

        public DateTime? DateEarned
        {
            get
            {
                if (this.steamAchievement != null)
                {
                    // Steam and GOG return their stored dates directly, so an unearned achievement
                    // gives null.
                    return this.steamAchievement.EarnedDate;
                }
                else if (this.gogAchievement != null)
                {
                    return this.gogAchievement.DateUnlocked;
                }
                else // Retro
                {
                    // The hardcore date wins when it parses; otherwise the softcore date is tried.
                    // For example, a blank hardcore date and a parseable DateEarned return the
                    // DateEarned value. Text that does not parse under the current culture counts
                    // as not earned and gives null.
                    if (!string.IsNullOrWhiteSpace(this.retroAchievement?.DateEarnedHardcore) &&
                        DateTime.TryParse(this.retroAchievement.DateEarnedHardcore, out DateTime dt))
                    {
                        return dt;
                    }
                    else if (!string.IsNullOrWhiteSpace(this.retroAchievement?.DateEarned) &&
                             DateTime.TryParse(this.retroAchievement.DateEarned, out dt))
                    {
                        return dt;
                    }

                    return null;
                }
            }
        }

        public string DateEarnedString
        {
            get
            {
                if (this.DateEarned == null)
                {
                    return null;
                }

                // DateEarned is evaluated twice here. The format call passes no provider, so
                // LabelEarnedDate is filled using the current culture.
                return string.Format(Strings.LabelEarnedDate, this.DateEarned.Value);
            }
        }

        /// <summary>
        /// True only for Retro achievements with a non-blank hardcore date; Steam and GOG are never
        /// hardcore.
        /// </summary>
        public bool EarnedHardcore => !string.IsNullOrWhiteSpace(this.retroAchievement?.DateEarnedHardcore);

        #endregion

        private object View
        {
            get => this.view;
            set => view = value;
        }

        /// <summary>
        /// Each accessor reads the current delegate, builds a combined or reduced delegate, and
        /// swaps it in only if the field still holds what was read. The loop retries when another
        /// thread changed the field in between, so concurrent subscribers are not lost.
        /// </summary>
        public event EventHandler<ViewAttachedEventArgs> ViewAttached
        {
            add
            {
                EventHandler<ViewAttachedEventArgs> handler2;
                EventHandler<ViewAttachedEventArgs> viewAttached = this.viewAttached;
                do
                {
                    handler2 = viewAttached;
                    EventHandler<ViewAttachedEventArgs> handler3 = (EventHandler<ViewAttachedEventArgs>)Delegate.Combine(handler2, value);
                    viewAttached = System.Threading.Interlocked.CompareExchange(ref this.viewAttached, handler3, handler2);
                } while (viewAttached != handler2);
            }
            remove
            {
                EventHandler<ViewAttachedEventArgs> handler2;
                EventHandler<ViewAttachedEventArgs> viewAttached = this.viewAttached;
                do
                {
                    handler2 = viewAttached;
                    EventHandler<ViewAttachedEventArgs> handler3 = (EventHandler<ViewAttachedEventArgs>)Delegate.Remove(handler2, value);
                    viewAttached = System.Threading.Interlocked.CompareExchange(ref this.viewAttached, handler3, handler2);
                } while (viewAttached != handler2);
            }
        }

        public AchievementViewModel(string text)
        {
            this.text = text;
        }

        public AchievementViewModel(Achievement retroAchievement)
        {
            this.retroAchievement = retroAchievement;
        }

        public AchievementViewModel(string steamId, SteamAchievement achievement,
            DateTime? earnedDateTime = null)
        {
            this.steamId = steamId;
            // A null Steam achievement leaves steamAchievement null. The model then has no source
            // at all, Title falls through to the unset text field and returns null, and LoadImage
            // takes the Retro path, which does nothing.
            this.steamAchievement = achievement == null ? null : new SteamAchievementInfo(achievement, earnedDateTime);
        }

        public AchievementViewModel(GogAchievementData achievement)
        {
            this.gogAchievement = achievement;
        }

        /// <summary>
        /// The view must be a UserControl or null, because the cast throws for any other type. The
        /// text is sized before the image search so fonts apply even when no Image element exists.
        /// ViewAttached is raised last, after the image load has been started.
        /// </summary>
        public void AttachView(object view, object context = null)
        {
            this.View = view;

            this.Remeasure();

            if (((UserControl)this.View)?.Content is FrameworkElement fe)
            {
                // FindName searches the name scope of the control's content. A missing or
                // non-Image element leaves image null, and the loaders then return without doing
                // anything.
                this.image = fe.FindName("Image") as Image;

                this.LoadImage();
            }

            this.viewAttached?.Invoke(this, new ViewAttachedEventArgs());
        }

        public object GetView(object context = null)
        {
            return this.View;
        }

        public void Remeasure()
        {
            // Each size is a fixed fraction of screen height. At a height of 1080, the title is
            // about 33.2, the description about 21.4 and each side of the padding about 5.7.
            // Elements that are missing are skipped, and padding is set only when the content root
            // is a Border.
            if (((ContentControl)(UserControl)this.View)?.Content is FrameworkElement fe)
            {
                if (fe.FindName("Title") is TextBlock title)
                {
                    title.FontSize = WpfTools.ScreenHeight / 32.5;
                }

                if (fe.FindName("Description") is TextBlock description)
                {
                    description.FontSize = WpfTools.ScreenHeight / 50.5;
                }

                if (fe is Border border)
                {
                    border.Padding = new Thickness(WpfTools.ScreenHeight / 189.5,
                        WpfTools.ScreenHeight / 189.5,
                        WpfTools.ScreenHeight / 189.5,
                        WpfTools.ScreenHeight / 189.5);
                }
            }
        }

        /// <summary>
        /// Cleanup runs only when disposing is true, and only then is disposed set. Clearing the
        /// Source and the view drops this model's references before GarbageCollection.Process is
        /// called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.image != null)
                    {
                        this.image.Source = null;
                        this.image = null;
                    }

                    this.View = null;

                    GarbageCollection.Process();

                    this.disposed = true;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void LoadImage()
        {
            // Retro
            if (this.steamAchievement == null && this.gogAchievement == null)
            {
                this.LoadRetroImage();
            }
            // Gog
            else if (this.steamAchievement == null)
            {
                this.LoadGogImage();
            }
            // Steam
            else
            {
                this.LoadSteamImage();
            }
        }

        private void LoadRetroImage()
        {
            if (this.retroAchievement is { } achievement)
            {
                // The image is captured in a local so the queued callbacks still target the same
                // control after Dispose nulls the field.
                Image targetImage = this.image;
                if (targetImage == null)
                {
                    return;
                }

                var achievementsFolder =
                    Path.Combine(Paths.GetValtaLorImagesCacheFolderPath(), "RetroAchievements");

                // An achievement earned in either mode uses the plain badge; otherwise the "_lock"
                // variant is used. For example, badge name B unearned gives B_lock.png in the
                // RetroAchievements cache folder.
                var addAchievement = !string.IsNullOrEmpty(achievement.DateEarned) ||
                                     !string.IsNullOrEmpty(achievement.DateEarnedHardcore);

                var destinationImagePath = Path.Combine(achievementsFolder,
                    $"{achievement.BadgeName}{(addAchievement ? "" : "_lock")}.png");

                if (File.Exists(destinationImagePath))
                {
                    // The image is decoded through ImageLoader, and the Source is assigned in a
                    // Threading.Invoke callback at Input dispatcher priority.
                    ImageLoader.Enqueue(destinationImagePath, source =>
                    {
                        Threading.Invoke(() => { targetImage.Source = source; },
                            System.Windows.Threading.DispatcherPriority.Input);
                    });
                }
                else if (!string.IsNullOrEmpty(ServiceAddresses.RetroAchievements))
                {
                    // Download from Retro
                    Threading.Queue(() =>
                    {
                        try
                        {
                            using (var wc = new WebClient())
                            {
                                string tempPath = Paths.GetTempFilePath();

                                string Url = ServiceAddresses.Combine(ServiceAddresses.RetroAchievements, "Badge/");

                                // The remote file name repeats the earned test above, so the
                                // downloaded badge matches the cache name it is moved to.
                                wc.DownloadFile(Url + $"{achievement.BadgeName}" +
                                                $"{(!string.IsNullOrEmpty(achievement.DateEarned) || !string.IsNullOrEmpty(achievement.DateEarnedHardcore) ? "" : "_lock")}" +
                                                ".png", tempPath);
                                // The file is downloaded to a temp path and moved into place
                                // afterwards, so a failed download never leaves a partial file
                                // under the cache name. An existing file is deleted first because
                                // File.Move fails when the destination exists.
                                if (File.Exists(destinationImagePath))
                                {
                                    File.Delete(destinationImagePath);
                                }

                                // The cache folder is created only here, just before the move,
                                // because the cache-hit path never needs it.
                                Directory.CreateDirectory(achievementsFolder);
                                File.Move(tempPath, destinationImagePath);

                                ImageLoader.Enqueue(destinationImagePath,
                                    source =>
                                    {
                                        Threading.Invoke(() => { targetImage.Source = source; },
                                            System.Windows.Threading.DispatcherPriority.Input);
                                    });
                            }
                        }
                        catch
                        {
                        }
                    });
                }
            }
        }

        // Steam
        private void LoadSteamImage()
        {
            if (this.steamAchievement != null)
            {
                if (this.image == null)
                {
                    return;
                }

                string imagesFolder = Path.Combine(Paths.GetValtaLorImagesCacheFolderPath(), "SteamAchievements");
         
                // Create directory
                try 
                {
                    // If the cache folder cannot be created, icons go to the temp folder instead.
                    // Those files are still found on later cache checks as long as they remain
                    // there.
                    if (!Directory.Exists(imagesFolder))
                    {
                        Directory.CreateDirectory(imagesFolder);
                    }
                } 
                catch 
                {
                    imagesFolder = Paths.GetTempFolderPath();
                }

                // Earned icons and gray icons are cached under separate names, for example
                // id_name.jpg and id_name_gray.jpg, so a later unlock does not reuse the gray
                // file.
                string imageName = this.steamId + "_" + this.steamAchievement.Achievement.name +
                                   (this.steamAchievement.EarnedDate.HasValue ? ".jpg" : "_gray.jpg");
                Image targetImage = this.image;

                string destinationImagePath = Path.Combine(imagesFolder, imageName);

                if (File.Exists(destinationImagePath))
                {
                    ImageLoader.Enqueue(destinationImagePath,
                        source =>
                        {
                            Threading.Invoke(() => { targetImage.Source = source; },
                                System.Windows.Threading.DispatcherPriority.Input);
                        });
                }
                else
                {
                    // Download
                    Threading.Queue(() =>
                    {
                        try
                        {
                            using (var wc = new WebClient())
                            {
                                string tempPath = Paths.GetTempFilePath();

                                // The URL follows the same earned test as the file name: icon when
                                // earned, icongray otherwise.
                                wc.DownloadFile(
                                    this.steamAchievement.EarnedDate.HasValue
                                        ? this.steamAchievement.Achievement.icon
                                        : this.steamAchievement.Achievement.icongray, tempPath);
                                if (File.Exists(destinationImagePath))
                                {
                                    File.Delete(destinationImagePath);
                                }

                                File.Move(tempPath, destinationImagePath);

                                ImageLoader.Enqueue(destinationImagePath,
                                    source =>
                                    {
                                        Threading.Invoke(() => { targetImage.Source = source; },
                                            System.Windows.Threading.DispatcherPriority.Input);
                                    });
                            }
                        }
                        catch
                        {
                        }
                    });
                }
            }
        }

        #region Gog

        private void LoadGogImage()
        {
            if (this.gogAchievement != null)
            {
                if (this.image == null)
                {
                    return;
                }

                string imagesFolder = Path.Combine(Paths.GetValtaLorImagesCacheFolderPath(), "GogAchievements");
     
                // Create directory
                try 
                {
                    if (!Directory.Exists(imagesFolder))
                    {
                        Directory.CreateDirectory(imagesFolder);
                    }
                } 
                catch 
                {
                    imagesFolder = Paths.GetTempFolderPath();
                }

                // A missing unlock date selects the locked image and the "_locked.jpg" suffix; an
                // unlocked achievement uses Id.jpg.
                string imageName = this.gogAchievement.Id + (this.gogAchievement.DateUnlocked == null ? "_locked.jpg" : ".jpg");
                Image targetImage = this.image;

                string destinationImagePath = Path.Combine(imagesFolder, imageName);

                if (File.Exists(destinationImagePath))
                {
                    ImageLoader.Enqueue(destinationImagePath,
                        source =>
                        {
                            Threading.Invoke(() => { targetImage.Source = source; },
                                System.Windows.Threading.DispatcherPriority.Input);
                        });
                }
                else
                {
                    // Download
                    Threading.Queue(() =>
                    {
                        try
                        {
                            using (var wc = new WebClient())
                            {
                                string tempPath = Paths.GetTempFilePath();

                                // Locked and unlocked URLs follow the same unlock test as the
                                // cache name, so each cached file holds the matching image.
                                wc.DownloadFile(
                                    this.gogAchievement.DateUnlocked == null
                                        ? this.gogAchievement.ImageLockedUrl
                                        : this.gogAchievement.ImageUnlockedUrl,
                                    tempPath);
                                if (File.Exists(destinationImagePath))
                                {
                                    File.Delete(destinationImagePath);
                                }

                                File.Move(tempPath, destinationImagePath);

                                ImageLoader.Enqueue(destinationImagePath,
                                    source =>
                                    {
                                        Threading.Invoke(() => { targetImage.Source = source; },
                                            System.Windows.Threading.DispatcherPriority.Input);
                                    });
                            }
                        }
                        catch
                        {
                        }
                    });
                }
            }
        }

        #endregion

        #region ExtraStructures

        /// <summary>
        /// Holds a Steam achievement together with the date it was earned, if any. A null date
        /// means not earned, and Title, Description, DateEarned and the image loaders all test it
        /// that way.
        /// </summary>
        private class SteamAchievementInfo
        {
            private readonly SteamAchievement achievement;
            private readonly DateTime? earnedDate;

            public SteamAchievement Achievement => this.achievement;

            public DateTime? EarnedDate => this.earnedDate;

            public SteamAchievementInfo(SteamAchievement achievement, DateTime? earnedDate)
            {
                this.achievement = achievement;
                this.earnedDate = earnedDate;
            }
        }

        #endregion
    }
}
