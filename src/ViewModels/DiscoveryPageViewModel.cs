/*
 * Drives the discovery page of the full-screen interface, which shows several content lists of
 * games and platforms and lets the user move between them with directional input. When the view is
 * attached, the view model finds the page's list control, builds five content lists and queues the
 * first selection. Each directional input forwards the move to the list control on the UI
 * dispatcher and restarts a 450 ms idle timer. A single background worker waits for that timer to
 * expire and then commits the list's selection to ActiveItem, whose setter updates the marquee,
 * LED output, plugin listeners and music. Pause, resume and dispose helpers walk the view's visual
 * tree to control every video and image element in it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using VideoControl = Unbroken.ValtaLor.Windows.Controls.VideoControl;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Holds two notions of the current item: the list control's live selection, which changes on
    /// every move, and ActiveItem, which trails it until input has been idle for 450 ms so that the
    /// heavier side effects run once per pause rather than once per step.
    /// </summary>
    public sealed class DiscoveryPageViewModel :
      ChildViewModelBase
    {
      /// <summary>
      /// Guards Dispose so that the base dispose and the view teardown run at most once.
      /// </summary>
      private bool Disposed_;
      private bool NavigationInProgress_;
      /// <summary>
      /// Time of the latest navigation input. Every move and QueueActiveItemUpdate refresh it, and
      /// the background worker reads it to decide when input has gone idle.
      /// </summary>
      private DateTime LastUpdateFinished_;
      /// <summary>
      /// Null until the first up or down move. Afterwards it holds that move's time and is used to
      /// throttle vertical input.
      /// </summary>
      private DateTime? LastDirectionalInput_;
      /// <summary>
      /// The list control found in the attached view. It stays null when the view contains no such
      /// control, and every navigation method checks for that.
      /// </summary>
      private DiscoveryPageList m_DiscoveryPageList;
      private int NavigationEndedCounter_;
      private int NavigationStartedCounter_;
      private object _ActiveItem;
      private System.Windows.Point NavigationDirection_;
      /// <summary>
      /// Non-null while the idle worker runs. QueueActiveItemUpdate starts a new worker only when
      /// this is null, and the worker clears it in its finally block.
      /// </summary>
      private Thread _ActiveItemWorker;
      private ContentList FavoritesList_;
      private ContentList m_HighlyRatedList;
      private ContentList MameHighScoresList_;
      private readonly string DiscoverString_;
      private ContentList PlatformsList_;
      private ContentList RecentlyPlayedList_;

      public object ActiveItem
      {
         get 
         { 
            return this._ActiveItem; 
         }
         private set
         {
            this._ActiveItem = value;
            // Property-change notification goes out before the side effects below, so bindings see
            // the new item even if a later call throws.
            base.NotifyOfPropertyChange<object>((Expression<Func<object>>) (() => this.ActiveItem));
            // Clearing this resets NavigationDirection to (0,0) and bumps NavigationEndedCounter,
            // which marks the end of the move that led to this item.
            this.NavigationInProgress = false;
            Platform activeItem1 = this._ActiveItem as Platform;
            if (activeItem1 != null)
            {
               App.MarqueeViewModel?.SelectPlatform(activeItem1);
               LedBlinky.ListChange(((PlatformBase) activeItem1).Name);
               // Plugins receive the platform itself and a null game.
               base.OnPluginSelectionChanged(FilterType.DiscoveryCenter, Strings.LabelGameDiscoveryCenter, (object) activeItem1, (Game) null);
               Music.StopAndResumeBackground();
            }
            else
            {
               Game activeItem2 = this._ActiveItem as Game;
               if (activeItem2 != null)
               {
                  BigBoxSettings themeSpecificBigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
                  // Video audio has priority by default. A game with a video path stops the music
                  // unless the theme settings prefer music over video audio; otherwise auto-play
                  // music for the game is tried.
                  if (!string.IsNullOrWhiteSpace(activeItem2.GetVideoPath()) && !themeSpecificBigBoxSettings.PrioritizeMusicOverVideoAudio)
                  {
                     Music.StopAndResumeBackground();
                  }
                  else if (themeSpecificBigBoxSettings.AutoPlayMusicGamesList && !string.IsNullOrEmpty(activeItem2.GetMusicPath()))
                  {
                     if (themeSpecificBigBoxSettings.AutoPlayMusicGamesList && !string.IsNullOrEmpty(activeItem2.GetMusicPath()))
                     {
                        // Flow videos are muted before forced playback, so the video soundtrack
                        // does not compete with the game's music track.
                        foreach (FlowVideo descendant in ChildViewModelBase.FindVisualChildren<FlowVideo>(this.View as DependencyObject))
                                        descendant.SetVolume(0.0);
                                    new PlayMusicMenuAction(activeItem2, (Action) null, (Action) null, true).ForcePlay();
                     }
                     else
                        Music.StopAndResumeBackground();
                  }
                  else
                     Music.StopAndResumeBackground();
                  App.MarqueeViewModel?.SelectGame(activeItem2);
                  LedBlinky.ListChange(((GameBase) activeItem2).Platform);
                  LedBlinky.GameSelect(activeItem2);
                  PlatformBase platform;
                  // The game's platform name is looked up in the data manager's dictionary. When
                  // the name is unknown, plugins receive null as the platform together with the
                  // game.
                  base.OnPluginSelectionChanged(FilterType.DiscoveryCenter, Strings.LabelGameDiscoveryCenter, ((DataManagerBase) Root.DataManager).Platforms.TryGetValue(((GameBase) activeItem2).Platform, out platform) ? (object) platform as Platform : null, activeItem2);
               }
            }
         }
      }

      public ContentList FavoritesList
      {
         get { return this.FavoritesList_; }
         private set { this.FavoritesList_ = value; }
      }

      public ContentList HighlyRatedList
      {
         get { return this.m_HighlyRatedList; }
         private set { this.m_HighlyRatedList = value; }
      }

      public ContentList MameHighScoresList
      {
         get { return this.MameHighScoresList_; }
         private set { this.MameHighScoresList_ = value; }
      }

      public System.Windows.Point NavigationDirection
      {
         get
         {
            return this.NavigationDirection_;
         }
         set
         {
            this.NavigationDirection_ = value;
            // The direction is a unit vector: (0,1) up, (0,-1) down, (-1,0) left, (1,0) right.
            // (0,0) means that no move is in progress.
            base.NotifyOfPropertyChange<System.Windows.Point>((Expression<Func<System.Windows.Point>>) (() => this.NavigationDirection));
         }
      }

      public int NavigationEndedCounter
      {
         get
         {
            return this.NavigationEndedCounter_;
         }
         set
         {
            // An unchanged value is ignored, so no notification is raised when a counter is set to
            // its current value.
            if (value == this.NavigationEndedCounter_)
               return;
            this.NavigationEndedCounter_ = value;
            base.NotifyOfPropertyChange<int>((Expression<Func<int>>) (() => this.NavigationEndedCounter));
         }
      }

      /// <summary>
      /// Every transition fires one counter: false to true increments NavigationStartedCounter, and
      /// true to false resets the direction and increments NavigationEndedCounter. Setting the same
      /// value again does nothing, so moving twice before the item settles counts only one start.
      /// </summary>
      public bool NavigationInProgress
      {
         get
         {
            return this.NavigationInProgress_;
         }
         set
         {
            if (value == this.NavigationInProgress_)
               return;
            this.NavigationInProgress_ = value;
            base.NotifyOfPropertyChange<bool>((Expression<Func<bool>>) (() => this.NavigationInProgress));
            // Example: a move sets this to true and the started counter goes from 0 to 1. Once
            // ActiveItem is later assigned, this goes back to false, the direction becomes (0,0)
            // and the ended counter goes from 0 to 1.
            if (!value)
            {
               this.NavigationDirection = new System.Windows.Point(0.0, 0.0);
               ++this.NavigationEndedCounter;
            }
            else
               ++this.NavigationStartedCounter;
         }
      }

      public int NavigationStartedCounter
      {
         get
         {
            return this.NavigationStartedCounter_;
         }
         set
         {
            if (value == this.NavigationStartedCounter_)
               return;
            this.NavigationStartedCounter_ = value;
            base.NotifyOfPropertyChange<int>((Expression<Func<int>>) (() => this.NavigationStartedCounter));
         }
      }

      public string PageTitle
      {
         // Returns the discover label captured once in the constructor.
         get{ return this.DiscoverString_; }
      }

      public ContentList PlatformsList
      {
         get { return this.PlatformsList_; }
         private set { this.PlatformsList_ = value; }
      }

      public ContentList RecentlyPlayedList
      {
         get { return this.RecentlyPlayedList_; }
         private set { this.RecentlyPlayedList_ = value; }
      }

      public DiscoveryPageViewModel()
      {
        this.DiscoverString_ = Strings.LabelDiscover;
        // This is read again in AttachView, so the back target reflects the page shown before each
        // attach and not only the page shown before construction.
        this.PreviousPage = App.MainViewModel.PreviousViewModelTitle;
      }

      public override void AttachView(object view, object context = null)
      {
        base.AttachView(view, context);
        this.PreviousPage = App.MainViewModel.PreviousViewModelTitle;
        // The list control is looked up only on the first attach that finds one. Later attaches
        // only refresh PreviousPage.
        if (this.m_DiscoveryPageList != null)
          return;
        if (view is DependencyObject target)
        {
          IEnumerable<DiscoveryPageList> pageList;
          // The first DiscoveryPageList found in the logical tree is used. If none exists, the
          // field stays null and the lists are not built.
          this.m_DiscoveryPageList = (pageList = ChildViewModelBase.FindLogicalChildren<DiscoveryPageList>(target)) != null ? pageList.FirstOrDefault<DiscoveryPageList>() : (DiscoveryPageList) null;
          if (this.m_DiscoveryPageList != null)
          {
            // The five lists are built together, so a null FavoritesList means none of them exist
            // yet.
            if (this.FavoritesList == null)
            {
              // Favorites: games whose Favorite field is true, in random order, capped at 25.
              List<GameContentListCriteria> contentListCriteriaList1 = new List<GameContentListCriteria>();
              contentListCriteriaList1.Add(new GameContentListCriteria()
              {
                Field = Fields.Favorite.Key,
                Comparison = FieldComparisonTypes.IsTrue.Key,
                Value = string.Empty
              });
              this.FavoritesList = new GameContentList()
              {
                Title = Strings.LabelYourFavoriteGames,
                ListType = "Favorites",
                MaximumItems = new int?(25),
                Sort = "Random",
                Criteria = new ObservableCollection<GameContentListCriteria>((IEnumerable<GameContentListCriteria>) contentListCriteriaList1)
              };
              // Highly rated: games with a star rating above 4.0, in random order, with at least 5
              // and at most 25 items.
              List<GameContentListCriteria> contentListCriteriaList2 = new List<GameContentListCriteria>();
              contentListCriteriaList2.Add(new GameContentListCriteria()
              {
                Field = Fields.StarRating.Key,
                Comparison = FieldComparisonTypes.GreaterThan.Key,
                Value = "4.0"
              });
              this.HighlyRatedList = new GameContentList()
              {
                Title = Strings.LabelHighlyRecommendedGames,
                ListType = "Recommended",
                MinimumItems = new int?(5),
                MaximumItems = new int?(25),
                Sort = "Random",
                Criteria = new ObservableCollection<GameContentListCriteria>((IEnumerable<GameContentListCriteria>) contentListCriteriaList2)
              };
              // Recently played: games last played within 30 days, sorted by last-played time,
              // capped at 25.
              List<GameContentListCriteria> contentListCriteriaList3 = new List<GameContentListCriteria>();
              contentListCriteriaList3.Add(new GameContentListCriteria()
              {
                Field = Fields.LastPlayed.Key,
                Comparison = FieldComparisonTypes.RecentDays.Key,
                Value = "30"
              });
              this.RecentlyPlayedList = new GameContentList()
              {
                Title = Strings.LabelContinuePlaying,
                ListType = "RecentlyPlayed",
                MaximumItems = new int?(25),
                Sort = "LastPlayed",
                Criteria = new ObservableCollection<GameContentListCriteria>((IEnumerable<GameContentListCriteria>) contentListCriteriaList3)
              };
              // The platforms list has no criteria, sort or item limits set here.
              this.PlatformsList = new PlatformsContentList()
              {
                Title = Strings.LabelPlatforms,
                ListType = "Platforms"
              };
              // High scores: games that support high scores, in random order, with at least 5 and
              // at most 25 items.
              List<GameContentListCriteria> contentListCriteriaList4 = new List<GameContentListCriteria>();
              contentListCriteriaList4.Add(new GameContentListCriteria()
              {
                Field = Fields.HighScoreSupport.Key,
                Comparison = FieldComparisonTypes.IsTrue.Key,
                Value = string.Empty
              });
              this.MameHighScoresList = new GameContentList()
              {
                Title = Strings.LabelCompeteForHighScores,
                ListType = "MameHighScores",
                MinimumItems = new int?(5),
                MaximumItems = new int?(25),
                Sort = "Random",
                Criteria = new ObservableCollection<GameContentListCriteria>((IEnumerable<GameContentListCriteria>) contentListCriteriaList4)
              };
              // The setters above raise no notifications, so each list property is announced here
              // by name so that the view binds the newly built lists.
              this.NotifyOfPropertyChange("FavoritesList");
              this.NotifyOfPropertyChange("HighlyRatedList");
              this.NotifyOfPropertyChange("MameHighScoresList");
              this.NotifyOfPropertyChange("PlatformsList");
              this.NotifyOfPropertyChange("RecentlyPlayedList");
              // The first selection is queued rather than made directly, so it runs after the
              // lists have had a chance to bind.
              Threading.PriorityQueue(new Action(this.InvokeSelectInitialItem));
            }
          }
        }
      }

      protected override void Dispose(bool disposing)
      {
         if (this.Disposed_)
            return;
         this.Disposed_ = true;
         base.Dispose(disposing);
         // View teardown happens only on an explicit dispose, not on the finalizer path.
         if (!disposing)
            return;
         this.Disposed_ = true;
         // Controls are torn down on the dispatcher at Input priority because they are UI
         // elements. A collection pass is requested afterwards.
         Threading.Invoke(new Action(this.DisposeViewControls), DispatcherPriority.Input);
         GarbageCollection.Process();
      }

      public override bool OnEscape(bool held)
      {
         // Leaving back to the system menu with a short press is refused when the global settings
         // require a hold. With no global settings, or a held press, the page always leaves.
         if (App.MainViewModel.GetNavigationManager().PreviousModelIsSystemMenu && !held)
         {
            bool? nullable;
            if (Root.DataManager.GetGlobalBigBoxSettings() is BigBoxSettings globalBigBoxSettings)
                nullable = new bool?(globalBigBoxSettings.RequireHoldToBackToSystem);
            else
                nullable = new bool?();
            bool flag = true;
            // Matches only a present value that is true. A null setting falls through to the exit
            // path below.
            if ((bool) nullable.GetValueOrDefault() == flag & nullable.HasValue)
               return false;
         }
         Music.StopAndResumeBackground();
         this.PauseVideo();
         // Music is stopped and video paused before the system screen is shown, so page media does
         // not keep playing behind it.
         App.MainViewModel.ShowSystem();
         return true;
      }

      public override bool OnEnter()
      {
         // The list's live selection is used instead of ActiveItem, so Enter acts on the
         // highlighted item even before the 450 ms idle delay has committed it.
         object selectedListItem = this.m_DiscoveryPageList?.SelectedListItem;
         if (selectedListItem != null)
         {
            Music.StopAndResumeBackground();
            this.PauseVideo();
            if (selectedListItem is Game game)
            {
               // SkipGameDetailsScreen decides between opening the game's details and launching
               // the game directly with default options.
               if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().SkipGameDetailsScreen)
                  App.MainViewModel.ShowGame((IGame) game, Unbroken.ValtaLor.Plugins.Data.FilterType.DiscoveryCenter);
               else
                  App.MainViewModel.PlayGame(game, (AdditionalApplication) null, (Action) null, (Action) null, (Emulator) null, (string) null, false);
               return true;
            }
            if (selectedListItem is Platform platform)
            {
               // A platform opens its games list.
               App.MainViewModel.ShowGames((Unbroken.ValtaLor.Plugins.Data.IPlatform) platform);
               return true;
            }
         }
         // Returns false when nothing is selected or the selection is neither a game nor a
         // platform, leaving the key unhandled.
         return false;
      }

      public override bool OnUp(bool held, bool onlyUpPressed)
      {
         // Vertical moves are throttled to one per 300 ms. For example, a press at t=0 is
         // accepted, a press at t=200 is rejected and does not reset the timer, and a press at
         // t=310 is accepted.
         DateTime? nullable = this.LastDirectionalInput_;
         if (nullable.HasValue)
         {
            double totalMilliseconds = (DateTime.Now - this.LastDirectionalInput_.Value).TotalMilliseconds;
            if (totalMilliseconds < 300.0)
               return false;
         }
         this.LastDirectionalInput_ = new DateTime?(DateTime.Now);
         bool calllbackResult = false;
        this.LastUpdateFinished_ = DateTime.Now;
        // The move runs on the dispatcher at Input priority. The value returned below is whatever
        // the callback has stored in the captured flag by the time Threading.Invoke returns.
        Threading.Invoke(MoveUp, DispatcherPriority.Input);
        // Restarts the idle timer and makes sure a worker is waiting to commit the new selection
        // to ActiveItem.
        this.QueueActiveItemUpdate();
        return calllbackResult;
        void MoveUp()
        {
            this.LastUpdateFinished_ = DateTime.Now;
            this.NavigationInProgress = true;
            this.NavigationDirection = new System.Windows.Point(0.0, 1.0);
            // Only the marquee follows the live selection immediately. Music, LED and plugin
            // updates wait for ActiveItem.
            calllbackResult = this.m_DiscoveryPageList?.OnUp(held, onlyUpPressed) ?? false;
            if (this.m_DiscoveryPageList == null)
                return;
            if (this.m_DiscoveryPageList.SelectedListItem is Game selectedListItem1)
                App.MarqueeViewModel?.SelectGame(selectedListItem1);
            else if (m_DiscoveryPageList.SelectedListItem is Platform selectedListItem2)
                App.MarqueeViewModel?.SelectPlatform(selectedListItem2);
        }
      }

      public override void OnActivated()
      {
         // Sounds are reinitialized with no platform, because this page is not tied to one.
         App.MainViewModel?.Sound?.InitializeSounds((PlatformBase) null);
         // Restoring the media touches view elements, so it is dispatched to the UI thread.
         Threading.Invoke(new Action(this.ResumeViewOnActivated), DispatcherPriority.Input);
      }

      public override void OnDeactivated()
      {
         this.PauseVideo();
      }

      public override bool OnDown(bool held, bool onlyDownPressed)
      {
         // Uses the same 300 ms vertical throttle as OnUp, sharing its timestamp, so an up move
         // followed within 300 ms by a down move is also rejected.
         DateTime? nullable = this.LastDirectionalInput_;
         if (nullable.HasValue)
         {
            double totalMilliseconds = (DateTime.Now - this.LastDirectionalInput_.Value).TotalMilliseconds;
            if (totalMilliseconds < 300.0)
               return false;
         }
         this.LastDirectionalInput_ = new DateTime?(DateTime.Now);
        bool calllbackResult = false;
        this.LastUpdateFinished_ = DateTime.Now;
        Threading.Invoke(MoveDown, DispatcherPriority.Input);
        this.QueueActiveItemUpdate();
        return calllbackResult;
        void MoveDown()
        {
            this.LastUpdateFinished_ = DateTime.Now;
            this.NavigationInProgress = true;
            this.NavigationDirection = new System.Windows.Point(0.0, -1.0);
            calllbackResult = this.m_DiscoveryPageList?.OnDown(held, onlyDownPressed) ?? false;
            if (this.m_DiscoveryPageList == null)
                return;
            if (this.m_DiscoveryPageList.SelectedListItem is Game selectedListItem1)
                App.MarqueeViewModel?.SelectGame(selectedListItem1);
            else if (m_DiscoveryPageList.SelectedListItem is Platform selectedListItem2)
                App.MarqueeViewModel?.SelectPlatform(selectedListItem2);
        }
      }

      /// <summary>
      /// Horizontal moves are not throttled. Each one forwards directly to the list and restarts
      /// the idle timer.
      /// </summary>
      public override bool OnLeft(bool held, bool onlyLeftPressed)
      {
        bool calllbackResult = false;
        this.LastUpdateFinished_ = DateTime.Now;
        Threading.Invoke(MoveLeft, DispatcherPriority.Input);
        this.QueueActiveItemUpdate();
        return calllbackResult;
        void MoveLeft()
        {
            this.LastUpdateFinished_ = DateTime.Now;
            this.NavigationInProgress = true;
            this.NavigationDirection = new System.Windows.Point(-1.0, 0.0);
            calllbackResult = this.m_DiscoveryPageList?.OnLeft(held, onlyLeftPressed) ?? false;
            if (this.m_DiscoveryPageList == null)
                return;
            if (this.m_DiscoveryPageList.SelectedListItem is Game selectedListItem1)
                App.MarqueeViewModel?.SelectGame(selectedListItem1);
            else if (m_DiscoveryPageList.SelectedListItem is Platform selectedListItem2)
                App.MarqueeViewModel?.SelectPlatform(selectedListItem2);
        }
      }

      public override bool OnRight(bool held, bool onlyRightPressed)
      {
        bool calllbackResult = false;
        this.LastUpdateFinished_ = DateTime.Now;
        Threading.Invoke(MoveRight, DispatcherPriority.Input);
        this.QueueActiveItemUpdate();
        return calllbackResult;
        void MoveRight()
        {
            this.LastUpdateFinished_ = DateTime.Now;
            this.NavigationInProgress = true;
            this.NavigationDirection = new System.Windows.Point(1.0, 0.0);
            calllbackResult = this.m_DiscoveryPageList?.OnRight(held, onlyRightPressed) ?? false;
            if (this.m_DiscoveryPageList == null)
                return;
            if (this.m_DiscoveryPageList.SelectedListItem is Game selectedListItem1)
                App.MarqueeViewModel?.SelectGame(selectedListItem1);
            else if (m_DiscoveryPageList.SelectedListItem is Platform selectedListItem2)
                App.MarqueeViewModel?.SelectPlatform(selectedListItem2);
        }
      }

      /// <summary>
      /// Paging is not handled on this page. Returning false leaves the key to other handlers.
      /// </summary>
      public override bool OnPageDown()
      {
         return false;
      }

      public override bool OnPageUp()
      {
         return false;
      }

      public void PauseVideo()
      {
        // Dispatched at Input priority because the helper walks and changes visual elements.
        Threading.Invoke(this.PauseViewVideos, DispatcherPriority.Input);
      }

      public void ResumeVideo()
      {
        Threading.Invoke(this.ResumeViewVideos, DispatcherPriority.Input);
      }

      public bool ShowGameDetails()
      {
         // Uses the committed ActiveItem, so during the 450 ms after a move it may still name the
         // previous game. Returns false when the item is a platform or null.
         if (this._ActiveItem is Game game)
         {
            Music.StopAndResumeBackground();
            this.PauseVideo();
            App.MainViewModel.ShowGame((IGame) game, Unbroken.ValtaLor.Plugins.Data.FilterType.DiscoveryCenter);
            return true;
         }
         else
            return false;
      }

      private void QueueActiveItemUpdate()
      {
        // The timestamp is refreshed before the worker check, so a worker that is already running
        // sees the new input and keeps waiting.
        this.LastUpdateFinished_ = DateTime.Now;
        if (this._ActiveItemWorker != null)
          return;
        // A dedicated thread is started. Its sleeping therefore does not block the UI thread,
        // while the UI work it needs is sent back through Threading.Invoke.
        this._ActiveItemWorker = new Thread(SetActiveItemWhenIdle);
        this._ActiveItemWorker.Start();
        return;
        void SetActiveItemWhenIdle()
        {
            try
            {
                Root.Logging?.PublishInfo("ActiveItem thread started!");
                bool calllbackResult = false;
                // Repeats until a dispatcher callback has found input idle and committed the item.
                // Input arriving between the sleep and the callback makes the check fail and
                // starts another wait.
                while (!calllbackResult)
                {
                    // Example: the last input was 100 ms ago, so the worker sleeps 350 ms. If
                    // another move arrives during that sleep, the next pass computes a fresh
                    // remainder from the new timestamp.
                    int num;
                    // Sleeps for the time remaining until 450 ms after the last input.
                    while ((DateTime.Now - this.LastUpdateFinished_).TotalMilliseconds < 450.0 && (num = 450 - (int) (DateTime.Now - this.LastUpdateFinished_).TotalMilliseconds) > 0)
                        Thread.Sleep(num);
                    Threading.Invoke(() =>
                    {
                        // Checked again on the UI thread, because input may have arrived after the
                        // worker woke and before this callback ran.
                        if ((DateTime.Now - this.LastUpdateFinished_).TotalMilliseconds > 450.0)
                        {
                            Root.Logging?.PublishInfo("ActiveItem thread setting ActiveItem!");
                            // Goes through the setter, so the marquee, LED, plugin and music side
                            // effects run once for the settled item.
                            this.ActiveItem = this.m_DiscoveryPageList.SelectedListItem;
                            Root.Logging?.PublishInfo("ActiveItem thread: Item set to " + ((this.ActiveItem as Game)?.Title ?? "NOT A GAME!!!"));
                            calllbackResult = true;
                        }
                    }, DispatcherPriority.Input);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the worker after logging. Moves keep working, but ActiveItem
                // is updated only when the next input starts a new worker.
                Root.Logging?.PublishInfo("Caught exception changing active item in Discovery Center!");
                Root.Logging?.PublishIgnoredException(ex);
            }
            finally
            {
                Root.Logging?.PublishInfo("ActiveItem thread stopped!");
                // Cleared in finally so the next QueueActiveItemUpdate can start a new worker even after
                // an exception.
                this._ActiveItemWorker = null;
            }
        }
      }

      private void InvokeSelectInitialItem()
      {
         // Sends selection to the UI thread at Input priority, since it is reached from a queued
         // action.
         Threading.Invoke(new Action(this.SelectInitialItem), DispatcherPriority.Input);
      }

      private void SelectInitialItem()
      {
         // Makes the list control choose its starting content. The selection read afterwards is
         // whatever that call picked, and may be null.
         this.m_DiscoveryPageList.SelectContent();
         if (this.m_DiscoveryPageList.SelectedListItem is Game selectedListItem1)
            App.MarqueeViewModel?.SelectGame(selectedListItem1);
         else if (m_DiscoveryPageList.SelectedListItem is Platform selectedListItem2)
            App.MarqueeViewModel?.SelectPlatform(selectedListItem2);
         // The backing field is set directly, bypassing the setter. The first item therefore
         // updates the marquee and bindings but does not trigger music, LED or plugin
         // notifications and does not touch the navigation counters.
         this._ActiveItem = this.m_DiscoveryPageList.SelectedListItem;

         this.NotifyOfPropertyChange((Expression<Func<object>>) (() => this.ActiveItem));
         if (this.ActiveItem is Platform platform1)
            App.MarqueeViewModel?.SelectPlatform(platform1);
         else if (this.ActiveItem is Game platform2)
            App.MarqueeViewModel?.SelectGame(platform2);
      }

      private void DisposeViewControls()
      {
         // Without a UserControl view there is nothing to tear down.
         if (!(this.View is UserControl view))
            return;
         // Each element receives at most one action, chosen by the first matching type. The
         // specific video and flow controls are therefore checked before the general IDisposable
         // fallback, and images only lose their source.
         foreach (DependencyObject visualChild in ChildViewModelBase.GetAllVisualChildren(view))
         {
            if (visualChild is Unbroken.ValtaLor.Windows.Controls.VideoControl videoControl1)
            {
               videoControl1.PauseVideo();
               videoControl1.Dispose();
            }
            else if (visualChild is Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl videoControl2)
            {
               videoControl2.PauseVideo();
               videoControl2.Dispose();
            }
            else if (visualChild is FlowVideo flowVideo)
            {
               flowVideo.StopPlay();
               flowVideo.Dispose();
            }
            else if (visualChild is FlowControl flowControl)
               flowControl.Dispose();
            else if (visualChild is Image image)
               image.Source = (ImageSource) null;
            else if (visualChild is IDisposable disposable)
               disposable.Dispose();
         }
      }

      private void ResumeViewOnActivated()
      {
         // Captured as parent for the delayed resume below, which searches the same view.
         if (!(this.View is UserControl parent))
            return;
         foreach (Unbroken.ValtaLor.Windows.Controls.VideoControl descendant in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(parent))
            descendant.ResumeVideo();
         foreach (Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl descendant in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>(parent))
            descendant.ResumeVideo();
         // Flow controls requeue their images before their videos are resumed.
         foreach (FlowControl descendant in ChildViewModelBase.FindVisualChildren<FlowControl>(parent))
            descendant.RequeueImages();
         // Flow videos are resumed in a separately queued step rather than together with the video
         // controls above.
         Threading.PriorityQueue(new Action(ResumeFlowVideosLater));
         return;

         void ResumeFlowVideosLater()
         {
            // Waits 1500 ms after the other media has resumed before resuming the flow videos.
            Thread.Sleep(1500);
            // The resume is sent back through the dispatcher because it changes visual elements.
            Threading.Invoke(() =>
            {
               foreach (FlowVideo descendant in ChildViewModelBase.FindVisualChildren<FlowVideo>(parent))
                  descendant.ResumePlay();
            }, DispatcherPriority.Input);
         }
      }

      private void PauseViewVideos()
      {
         if (!(this.View is UserControl parent))
            return;
         foreach (Unbroken.ValtaLor.Windows.Controls.VideoControl descendant in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(parent))
            descendant.PauseVideo();
         foreach (Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl descendant in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>(parent))
            descendant.PauseVideo();
         // Flow videos are stopped rather than paused. ResumeViewVideos restarts them with
         // ResumePlay.
         foreach (FlowVideo descendant in ChildViewModelBase.FindVisualChildren<FlowVideo>(parent))
            descendant.StopPlay();
      }

      private void ResumeViewVideos()
      {
         // Mirrors PauseViewVideos and handles the same three control types.
         if (!(this.View is UserControl parent))
            return;
         foreach (Unbroken.ValtaLor.Windows.Controls.VideoControl descendant in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(parent))
            descendant.ResumeVideo();
         foreach (Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl descendant in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>(parent))
            descendant.ResumeVideo();
         foreach (FlowVideo descendant in ChildViewModelBase.FindVisualChildren<FlowVideo>(parent))
            descendant.ResumePlay();
      }
   }
}
