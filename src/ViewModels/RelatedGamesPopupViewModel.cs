using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  /// <summary>
  /// The View Model for the Related Games Popup.
  /// </summary>
  public class RelatedGamesPopupViewModel : ChildViewModelBase
  {
    /// <summary>
    /// The similar games game suggester.
    /// </summary>
    private readonly GameSuggester m_SimilarGamesSuggester;
    /// <summary>
    /// The possible ports game suggester.
    /// </summary>
    private readonly GameSuggester m_PossiblePortsSuggester;
    /// <summary>
    /// The recommended game suggester.
    /// </summary>
    private readonly GameSuggester m_RecommendedGamesSuggester;
    /// <summary>
    /// The selected list index of each tab.
    /// </summary>
    private readonly int[] m_SelectedIndexes = new int[3];
    /// <summary>
    /// Has this section been disposed of.
    /// </summary>
    private bool m_IsDisposed;
    /// <summary>
    /// The possible ports.
    /// </summary>
    private List<GameSuggestion> m_PossiblePorts;
    /// <summary>
    /// The recommended games.
    /// </summary>
    private List<GameSuggestion> m_RecommendedGames;
    /// <summary>
    /// The similar games.
    /// </summary>
    private List<GameSuggestion> m_SimilarGames;
    /// <summary>
    /// The tab control.
    /// </summary>
    private TabControl m_TabControl;
    /// <summary>
    /// The possible ports loading visibility.
    /// </summary>
    private Visibility m_PossiblePortsLoadingVisibility;
    /// <summary>
    /// The similar games loading visibility.
    /// </summary>
    private Visibility m_SimilarGamesLoadingVisibility;
    /// <summary>
    /// The recommended games loading visibility.
    /// </summary>
    private Visibility m_RecommendedGamesLoadingVisibility;
    /// <summary>
    /// The large font size.
    /// </summary>
    private readonly double m_LargeFontSize;
    /// <summary>
    /// The small font size.
    /// </summary>
    private readonly double m_SmallFontSize;
    /// <summary>
    /// The tab header font size.
    /// </summary>
    private readonly double m_TabHeaderFontSize;

    /// <summary>
    /// Gets the large font size.
    /// </summary>
    /// <value>
    /// The large font size.
    /// </value>
    public double LargeFontSize
    {
      get
      {
        return this.m_LargeFontSize;
      }
    }

    /// <summary>
    /// Gets the title of the loading.
    /// </summary>
    /// <value>
    /// The title of the loading.
    /// </value>
    public string LoadingLabel
    {
      get
      {
        return Unbroken.ValtaLor.Properties.Strings.LabelAchievementsLoading;
      }
    }

    /// <summary>
    /// Gets the title of the no games found.
    /// </summary>
    /// <value>
    /// The title of the no games found.
    /// </value>
    public string NoGamesFoundLabel
    {
      get
      {
        return Unbroken.ValtaLor.Properties.Strings.LabelNoGamesWereFound;
      }
    }

    /// <summary>
    /// Gets the title of the popup.
    /// </summary>
    /// <value>
    /// The title of the popup.
    /// </value>
    public string PopupTitle
    {
      get
      {
        return Unbroken.ValtaLor.Properties.Strings.LabelRelatedGames;
      }
    }

    /// <summary>
    /// Gets the possible ports.
    /// </summary>
    /// <value>
    /// The possible ports.
    /// </value>
    public IEnumerable<GameSuggestion> PossiblePorts
    {
      get
      {
        // Lazy load. The first read with no cached list shows the loading indicator, queues
        // LoadPossiblePorts and returns an empty list. LoadPossiblePorts then caches, hides the
        // indicator and raises change so the binding reads again and gets the cached list.
        if (this.m_PossiblePorts != null)
          return (IEnumerable<GameSuggestion>) this.m_PossiblePorts;
        this.PossiblePortsLoadingVisibility = Visibility.Visible;
        Threading.PriorityQueue(new Action(this.LoadPossiblePorts));
        return (IEnumerable<GameSuggestion>) new List<GameSuggestion>();
      }
    }

    /// <summary>
    /// Gets the title of the possible ports.
    /// </summary>
    /// <value>
    /// The title of the possible ports.
    /// </value>
    public string PossiblePortsLabel
    {
      get
      {
        return Unbroken.ValtaLor.Properties.Strings.LabelPossiblePorts;
      }
    }

    /// <summary>
    /// Gets or sets the possible ports loading visibility.
    /// </summary>
    /// <value>
    /// The possible ports loading visibility.
    /// </value>
    public Visibility PossiblePortsLoadingVisibility
    {
      get
      {
        return this.m_PossiblePortsLoadingVisibility;
      }
      set
      {
        this.m_PossiblePortsLoadingVisibility = value;
        this.NotifyOfPropertyChange((() => PossiblePortsLoadingVisibility));
      }
    }

    /// <summary>
    /// Gets the recommended games.
    /// </summary>
    /// <value>
    /// The recommended games.
    /// </value>
    public IEnumerable<GameSuggestion> RecommendedGames
    {
      get
      {
        // Same lazy pattern as PossiblePorts. Until LoadRecommendedGames runs, readers get an
        // empty list and the loading indicator stays visible.
        if (this.m_RecommendedGames != null)
          return (IEnumerable<GameSuggestion>) this.m_RecommendedGames;
        this.RecommendedGamesLoadingVisibility = Visibility.Visible;
        Threading.PriorityQueue(new Action(this.LoadRecommendedGames));
        return (IEnumerable<GameSuggestion>) new List<GameSuggestion>();
      }
    }

    /// <summary>
    /// Gets the title of the recommended games.
    /// </summary>
    /// <value>
    /// The title of the recommended games.
    /// </value>
    public string RecommendedGamesLabel
    {
      get
      {
        return Unbroken.ValtaLor.Properties.Strings.LabelRecommendedGames;
      }
    }

    /// <summary>
    /// Gets or sets the recommended games loading visibility.
    /// </summary>
    /// <value>
    /// The recommended loading games visibility.
    /// </value>
    public Visibility RecommendedGamesLoadingVisibility
    {
      get
      {
        return this.m_RecommendedGamesLoadingVisibility;
      }
      set
      {
        this.m_RecommendedGamesLoadingVisibility = value;
        this.NotifyOfPropertyChange((() => RecommendedGamesLoadingVisibility));
      }
    }

    /// <summary>
    /// Gets the title of the similar games.
    /// </summary>
    /// <value>
    /// The title of the similar games.
    /// </value>
    public string SimilarGamesLabel
    {
      get
      {
        return Unbroken.ValtaLor.Properties.Strings.LabelSimilarGames;
      }
    }

    /// <summary>
    /// Gets the similar games.
    /// </summary>
    /// <value>
    /// The similar games.
    /// </value>
    public IEnumerable<GameSuggestion> SimilarGames
    {
      get
      {
        // Same lazy pattern as PossiblePorts, backed by LoadSimilarGames.
        if (this.m_SimilarGames != null)
          return (IEnumerable<GameSuggestion>) this.m_SimilarGames;
        this.SimilarGamesLoadingVisibility = Visibility.Visible;
        Threading.PriorityQueue(new Action(this.LoadSimilarGames));
        return (IEnumerable<GameSuggestion>) new List<GameSuggestion>();
      }
    }

    /// <summary>
    /// Gets or sets the similar games loading visibility.
    /// </summary>
    /// <value>
    /// The similar games loading visibility.
    /// </value>
    public Visibility SimilarGamesLoadingVisibility
    {
      get
      {
        return this.m_SimilarGamesLoadingVisibility;
      }
      set
      {
        this.m_SimilarGamesLoadingVisibility = value;
        this.NotifyOfPropertyChange((() => SimilarGamesLoadingVisibility));
      }
    }

    /// <summary>
    /// Gets the small font size.
    /// </summary>
    /// <value>
    /// The small font size.
    /// </value>
    public double SmallFontSize
    {
      get
      {
        return this.m_SmallFontSize;
      }
    }

    /// <summary>
    /// Gets the tab header font size.
    /// </summary>
    /// <value>
    /// The tab header font size.
    /// </value>
    public double TabHeaderFontSize
    {
      get
      {
        return this.m_TabHeaderFontSize;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RelatedGamesPopupViewModel" /> class.
    /// </summary>
    /// <param name="game">The game.</param>
    public RelatedGamesPopupViewModel(Unbroken.ValtaLor.Data.GameBase game)
    {
      // Each suggester is built from a non-blank settings string, or else from the matching
      // default. Similar games tests the condition the other way round but follows the same rule.
      this.m_SimilarGamesSuggester = !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SimilarGamesXmlString) ? new GameSuggester(game, Root.DataManager.Settings.SimilarGamesXmlString) : Unbroken.ValtaLor.Windows.Data.GameSuggester.GetSimilarGamesDefault(game, true);
      this.m_RecommendedGamesSuggester = string.IsNullOrWhiteSpace(Root.DataManager.Settings.RecommendedGamesXmlString) ? Unbroken.ValtaLor.Windows.Data.GameSuggester.GetRecommendedGamesDefault(game) : new GameSuggester(game, Root.DataManager.Settings.RecommendedGamesXmlString);
      this.m_PossiblePortsSuggester = string.IsNullOrWhiteSpace(Root.DataManager.Settings.PossiblePortsXmlString) ? Unbroken.ValtaLor.Windows.Data.GameSuggester.GetPossiblePorts(game) : new GameSuggester(game, Root.DataManager.Settings.PossiblePortsXmlString);
      // Sizes scale with the shorter screen side. For example, at 1920x1080 this gives 24 large,
      // 20 small and 33.75 for tab headers.
      double num = Math.Min(WpfTools.ScreenHeight, WpfTools.ScreenWidth);
      this.m_LargeFontSize = num / 45.0;
      this.m_SmallFontSize = num / 54.0;
      this.m_TabHeaderFontSize = num / 32.0;
    }

    /// <summary>
    /// Associates a view with the view-model.
    /// </summary>
    /// <param name="view">The view to attach.</param>
    /// <param name="context">The view context.</param>
    public override void AttachView(object view, object context = null)
    {
      base.AttachView(view, context);
      if (this.m_TabControl != null)
        return;
      FrameworkElement frameworkElement = view as FrameworkElement;
      if (frameworkElement == null)
        return;
      this.m_TabControl = frameworkElement.FindName("RootControl") as TabControl;
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (this.m_IsDisposed)
        return;
      if (disposing)
      {
        // The flag is set before the base dispose runs, so a nested or repeated call returns at
        // once.
        this.m_IsDisposed = true;
        base.Dispose(disposing);
        // Image sources are cleared through Threading.Invoke at Input priority, after the base
        // dispose.
        Threading.Invoke(new Action(this.ClearImages), DispatcherPriority.Input);
        GarbageCollection.Process();
      }
    }

    /// <summary>
    /// Called when the down gamepad direction has been pressed.
    /// </summary>
    /// <param name="held">if set to <c>true</c> the direction is held down.</param>
    /// <param name="onlyDownPressed">if set to <c>true</c> only the down direction has been pressed.</param>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnDown(bool held, bool onlyDownPressed)
    {
      RelatedGamesPopupViewModel.DownMove downMove = new RelatedGamesPopupViewModel.DownMove();
      downMove.OnlyDownPressed = onlyDownPressed;
      downMove.Owner = this;
      downMove.Handled = false;
      // Handled is read as soon as Invoke returns, so MoveDown must have run by then for the
      // result to count.
      Threading.Invoke(new Action(downMove.MoveDown), DispatcherPriority.Input);
      return downMove.Handled;
    }

    /// <summary>
    /// Called when the gamepad enter button has been pressed.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnEnter()
    {
      if (this.m_TabControl != null && this.m_TabControl.SelectedIndex != -1)
      {
        TabItem tabItem = this.m_TabControl.SelectedItem as TabItem;
        if (tabItem != null)
        {
          // Only the first ListBox in the selected tab is looked at. Whether or not it has a
          // usable selection, the loop ends there.
          foreach (ListBox listBox in ChildViewModelBase.FindVisualChildren<ListBox>(tabItem.Content as DependencyObject))
          {
            if (listBox.SelectedIndex >= 0)
            {
              GameSuggestion gameSuggestion = listBox.SelectedItem as GameSuggestion;
              if (gameSuggestion != null)
              {
                if (gameSuggestion.LocalGame != null)
                {
                  // Read before the popup is disposed and hidden, then handed to ShowGameDirectly
                  // together with the local game.
                  ChildViewModelBase previousViewModel = App.MainViewModel.PreviousViewModel;
                  this.Dispose(true);
                  App.MainViewModel.HidePopup();
                  App.MainViewModel.ShowGameDirectly((object) gameSuggestion.LocalGame as Unbroken.ValtaLor.Windows.Data.Game, previousViewModel);
                  return true;
                }
                // A suggestion with no local game opens its database page in a secondary popup,
                // using 0.8 and 0.75 for both the page and the popup.
                if (!string.IsNullOrEmpty(ServiceAddresses.GamesDatabase))
                  App.MainViewModel.ShowSecondaryPopup(new WebViewModel((string) null, ServiceAddresses.Combine(ServiceAddresses.GamesDatabase, "games/dbid/" + gameSuggestion.ValtaLorDatabaseId.Value.ToString() + "/"), new Action(App.MainViewModel.HidePopup), 0.8f, 0.75f), 0.8f, 0.75f);
                return true;
              }
            }
            return false;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Called when the gamepad escape button has been pressed.
    /// </summary>
    /// <param name="held">if set to <c>true</c> the direction is held down.</param>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnEscape(bool held)
    {
      // The popup is hidden before this instance is disposed.
      App.MainViewModel.HidePopup();
      this.Dispose();
      return true;
    }

    /// <summary>
    /// Called when the left gamepad direction has been pressed.
    /// </summary>
    /// <param name="held">if set to <c>true</c> the direction is held down.</param>
    /// <param name="onlyLeftPressed">if set to <c>true</c> only the left direction has been pressed.</param>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnLeft(bool held, bool onlyLeftPressed)
    {
      RelatedGamesPopupViewModel.LeftMove leftMove = new RelatedGamesPopupViewModel.LeftMove();
      leftMove.OnlyLeftPressed = onlyLeftPressed;
      leftMove.Owner = this;
      leftMove.Handled = false;
      // Handled is read as soon as Invoke returns. An early return inside MoveLeft leaves it at
      // the false set here.
      Threading.Invoke(new Action(leftMove.MoveLeft), DispatcherPriority.Input);
      return leftMove.Handled;
    }

    /// <summary>
    /// Called when the gamepad page down button has been pressed.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnPageDown()
    {
      return false;
    }

    /// <summary>
    /// Called when the gamepad page up button has been pressed.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnPageUp()
    {
      return false;
    }

    /// <summary>
    /// Called when the right gamepad direction has been pressed.
    /// </summary>
    /// <param name="held">if set to <c>true</c> the direction is held down.</param>
    /// <param name="onlyRightPressed">if set to <c>true</c> only the right direction has been pressed.</param>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnRight(bool held, bool onlyRightPressed)
    {
      RelatedGamesPopupViewModel.RightMove rightMove = new RelatedGamesPopupViewModel.RightMove();
      rightMove.OnlyRightPressed = onlyRightPressed;
      rightMove.Owner = this;
      rightMove.Handled = false;
      Threading.Invoke(new Action(rightMove.MoveRight), DispatcherPriority.Input);
      return rightMove.Handled;
    }

    /// <summary>
    /// Called when the up gamepad direction has been pressed.
    /// </summary>
    /// <param name="held">if set to <c>true</c> the direction is held down.</param>
    /// <param name="onlyUpPressed">if set to <c>true</c> only the up direction has been pressed.</param>
    /// <returns>
    /// <c>true</c> if the input was handled; otherwise, <c>false</c>.
    /// </returns>
    public override bool OnUp(bool held, bool onlyUpPressed)
    {
      RelatedGamesPopupViewModel.UpMove upMove = new RelatedGamesPopupViewModel.UpMove();
      upMove.OnlyUpPressed = onlyUpPressed;
      upMove.Owner = this;
      upMove.Handled = false;
      Threading.Invoke(new Action(upMove.MoveUp), DispatcherPriority.Input);
      return upMove.Handled;
    }

    /// <summary>
    /// Loads the possible ports.
    /// </summary>
    private void LoadPossiblePorts()
    {
      RelatedGamesPopupViewModel gamesPopupViewModel = this;
      GameSuggester gameSuggester = this.m_PossiblePortsSuggester;
      List<GameSuggestion> list;
      if (gameSuggester == null)
        list = (List<GameSuggestion>) null;
      else
        list = gameSuggester.GetSuggestions(25, false).ToList<GameSuggestion>();
      // Cache first, then hide the indicator, then notify. The re-read caused by the notification
      // must find the cached list rather than queue another load.
      gamesPopupViewModel.m_PossiblePorts = list;
      this.PossiblePortsLoadingVisibility = Visibility.Collapsed;
      this.NotifyOfPropertyChange((() => PossiblePorts));
    }

    /// <summary>
    /// Loads the recommended games.
    /// </summary>
    private void LoadRecommendedGames()
    {
      RelatedGamesPopupViewModel gamesPopupViewModel = this;
      GameSuggester gameSuggester = this.m_RecommendedGamesSuggester;
      List<GameSuggestion> list;
      if (gameSuggester == null)
        list = (List<GameSuggestion>) null;
      else
        list = gameSuggester.GetSuggestions(25, false).ToList<GameSuggestion>();
      gamesPopupViewModel.m_RecommendedGames = list;
      this.RecommendedGamesLoadingVisibility = Visibility.Collapsed;
      this.NotifyOfPropertyChange((() => RecommendedGames));
    }

    /// <summary>
    /// Loads the similar games.
    /// </summary>
    private void LoadSimilarGames()
    {
      RelatedGamesPopupViewModel gamesPopupViewModel = this;
      GameSuggester gameSuggester = this.m_SimilarGamesSuggester;
      List<GameSuggestion> list;
      if (gameSuggester == null)
        list = (List<GameSuggestion>) null;
      else
        list = gameSuggester.GetSuggestions(25, false).ToList<GameSuggestion>();
      gamesPopupViewModel.m_SimilarGames = list;
      this.SimilarGamesLoadingVisibility = Visibility.Collapsed;
      this.NotifyOfPropertyChange((() => SimilarGames));
    }

    /// <summary>
    /// Clears the images of the view.
    /// </summary>
    private void ClearImages()
    {
      foreach (Image image in ChildViewModelBase.FindVisualChildren<Image>(this.View as DependencyObject))
        image.Source = (ImageSource) null;
    }

    /// <summary>
    /// Moves the selection of the current list down.
    /// </summary>
    private sealed class DownMove
    {
      public bool OnlyDownPressed;
      public RelatedGamesPopupViewModel Owner;
      public bool Handled;

      public DownMove()
      {
      }

      /// <summary>
      /// Selects the next game of the current list.
      /// </summary>
      internal void MoveDown()
      {
        if (this.OnlyDownPressed && this.Owner.m_TabControl != null)
        {
          TabItem tabItem = this.Owner.m_TabControl.SelectedItem as TabItem;
          if (tabItem != null)
          {
            // Tab index 0 is recommended, 1 is similar and 2 is ports. While that tab is still
            // loading, the press is reported unhandled.
            if ((this.Owner.m_TabControl.SelectedIndex == 0 && this.Owner.RecommendedGamesLoadingVisibility == Visibility.Visible)
              || (this.Owner.m_TabControl.SelectedIndex == 1 && this.Owner.SimilarGamesLoadingVisibility == Visibility.Visible)
              || (this.Owner.m_TabControl.SelectedIndex == 2 && this.Owner.PossiblePortsLoadingVisibility == Visibility.Visible))
            {
              this.Handled = false;
              return;
            }
            using (IEnumerator<ListBox> enumerator = ChildViewModelBase.FindVisualChildren<ListBox>(tabItem.Content as DependencyObject).GetEnumerator())
            {
              // A tab with no ListBox returns with Handled still false from OnDown.
              if (!enumerator.MoveNext())
                return;
              ListBox current = enumerator.Current;
              // At the last item, or with an empty list where Count - 1 is -1, nothing moves.
              // Unhandled lets the press go elsewhere.
              if (current.SelectedIndex >= ((ItemCollection) current.Items).Count - 1)
              {
                this.Handled = false;
                return;
              }
              ++current.SelectedIndex;
              // Remember the new position for this tab so returning to it restores the selection.
              this.Owner.m_SelectedIndexes[this.Owner.m_TabControl.SelectedIndex] = current.SelectedIndex;
              current.ScrollIntoView(current.SelectedItem);
              this.Handled = true;
              return;
            }
          }
        }
        this.Handled = false;
      }
    }

    /// <summary>
    /// Moves to the previous tab.
    /// </summary>
    private sealed class LeftMove
    {
      public bool OnlyLeftPressed;
      public RelatedGamesPopupViewModel Owner;
      public bool Handled;

      public LeftMove()
      {
      }

      /// <summary>
      /// Selects the previous tab and restores its list selection.
      /// </summary>
      internal void MoveLeft()
      {
        // Only a plain left press moves, and never before the first tab. In those cases Handled
        // keeps the false set by OnLeft.
        if (!this.OnlyLeftPressed || this.Owner.m_TabControl == null || this.Owner.m_TabControl.SelectedIndex <= 0)
          return;
        // The tab changes first, so SelectedItem and SelectedIndex below refer to the newly shown
        // tab.
        --this.Owner.m_TabControl.SelectedIndex;
        TabItem tabItem = this.Owner.m_TabControl.SelectedItem as TabItem;
        if (tabItem != null)
        {
          DependencyObject dependencyObject = tabItem.Content as DependencyObject;
          if (dependencyObject != null)
          {
            using (IEnumerator<ListBox> enumerator = ChildViewModelBase.FindVisualChildren<ListBox>(dependencyObject).GetEnumerator())
            {
              if (enumerator.MoveNext())
                enumerator.Current.SelectedIndex = this.Owner.m_SelectedIndexes[this.Owner.m_TabControl.SelectedIndex];
            }
          }
        }
        this.Handled = true;
      }
    }

    /// <summary>
    /// Moves to the next tab.
    /// </summary>
    private sealed class RightMove
    {
      public bool OnlyRightPressed;
      public RelatedGamesPopupViewModel Owner;
      public bool Handled;

      public RightMove()
      {
      }

      /// <summary>
      /// Selects the next tab and restores its list selection.
      /// </summary>
      internal void MoveRight()
      {
        // Stops at the last tab. For 3 tabs, a right press on index 2 does nothing.
        if (!this.OnlyRightPressed || this.Owner.m_TabControl == null || this.Owner.m_TabControl.SelectedIndex >= ((ItemCollection) this.Owner.m_TabControl.Items).Count - 1)
          return;
        ++this.Owner.m_TabControl.SelectedIndex;
        TabItem tabItem = this.Owner.m_TabControl.SelectedItem as TabItem;
        if (tabItem != null)
        {
          DependencyObject dependencyObject = tabItem.Content as DependencyObject;
          if (dependencyObject != null)
          {
            using (IEnumerator<ListBox> enumerator = ChildViewModelBase.FindVisualChildren<ListBox>(dependencyObject).GetEnumerator())
            {
              if (enumerator.MoveNext())
                enumerator.Current.SelectedIndex = this.Owner.m_SelectedIndexes[this.Owner.m_TabControl.SelectedIndex];
            }
          }
        }
        this.Handled = true;
      }
    }

    /// <summary>
    /// Moves the selection of the current list up.
    /// </summary>
    private sealed class UpMove
    {
      public bool OnlyUpPressed;
      public RelatedGamesPopupViewModel Owner;
      public bool Handled;

      public UpMove()
      {
      }

      /// <summary>
      /// Selects the previous game of the current list.
      /// </summary>
      internal void MoveUp()
      {
        if (this.OnlyUpPressed && this.Owner.m_TabControl != null)
        {
          TabItem tabItem = this.Owner.m_TabControl.SelectedItem as TabItem;
          if (tabItem != null)
          {
            if ((this.Owner.m_TabControl.SelectedIndex == 0 && this.Owner.RecommendedGamesLoadingVisibility == Visibility.Visible)
              || (this.Owner.m_TabControl.SelectedIndex == 1 && this.Owner.SimilarGamesLoadingVisibility == Visibility.Visible)
              || (this.Owner.m_TabControl.SelectedIndex == 2 && this.Owner.PossiblePortsLoadingVisibility == Visibility.Visible))
            {
              this.Handled = false;
              return;
            }
            using (IEnumerator<ListBox> enumerator = ChildViewModelBase.FindVisualChildren<ListBox>(tabItem.Content as DependencyObject).GetEnumerator())
            {
              if (!enumerator.MoveNext())
                return;
              ListBox current = enumerator.Current;
              // At the first item, or with no selection (-1), nothing moves and the press is
              // unhandled.
              if (current.SelectedIndex <= 0)
              {
                this.Handled = false;
                return;
              }
              --current.SelectedIndex;
              this.Owner.m_SelectedIndexes[this.Owner.m_TabControl.SelectedIndex] = current.SelectedIndex;
              current.ScrollIntoView(current.SelectedItem);
              this.Handled = true;
              return;
            }
          }
        }
        this.Handled = false;
      }
    }
  }
}
