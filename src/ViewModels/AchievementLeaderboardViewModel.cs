using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  /// <summary>
  /// A view located in the <see cref="Views.AchievementProfilePopupView"/> when retrieving and evaluating user data using the RA service
  /// </summary>
  public class AchievementLeaderboardViewModel : ChildViewModelBase
  {
    /// <summary>
    /// Each entry in the leaderboard. Selectable using arrowkeys or mouse.
    /// </summary>
    public BindableCollection<AchievementLeaderboardEntryViewModel> Items { get; }

    /// <summary>
    /// The static string identifier for the "Rank" column.
    /// </summary>
    public string RankLabel { get => string.Format( CultureInfo.CurrentCulture, Strings.LabelRank ); }
    
    /// <summary>
    /// The static string identifier for the "Player Name" column.
    /// </summary>
    public string PlayerNameLabel { get => string.Format( CultureInfo.CurrentCulture, Strings.LabelProfileName ); }
    /// <summary>
    /// The static string identifier for the "Points" column.
    /// </summary>
    public string PointLabel { get => string.Format( CultureInfo.CurrentCulture, Strings.LabelPoints ); }

    /// <summary>
    /// The current <see cref="AchievementLeaderboardEntryViewModel"/> to select.
    /// </summary>
    public AchievementLeaderboardEntryViewModel SelectedItem { get; set; }

    /// <summary>
    /// BoardHeight is 80% of this value, e.g. 600 gives 480; a zero height falls back to 1000.
    /// </summary>
    private double parentGridHeight;

    /// <inheritdoc cref="AchievementLeaderboardViewModel"/>
    public double ParentGridHeight
    {
      get => this.parentGridHeight;
      // Setting this value notifies BoardHeight, not ParentGridHeight.
      set
      {
        this.parentGridHeight = value;
        this.NotifyOfPropertyChange( () => this.BoardHeight );
      }
    }

    /// <inheritdoc cref="AchievementLeaderboardViewModel"/>
    public double BoardHeight => this.ParentGridHeight != 0 ? this.ParentGridHeight * 0.8 : 1000;

    private int itemIndex;

    /// <inheritdoc cref="AchievementLeaderboardViewModel"/>
    public int ItemIndex
    {
      // Out-of-range values, e.g. -1 or Count, clear SelectedItem but are still stored. ItemIndex
      // can therefore hold an index with no matching item.
      get => this.itemIndex;
      set
      {
        // Check index validity
        if ( value >= 0 && value < ( this.Items?.Count ?? 0 ) )
        {
          // Deselect
          if ( this.SelectedItem != null )
            this.SelectedItem.IsSelected = false;

          // Select
          this.SelectedItem = this.Items[ value ];
          // Setting the flag makes the row recompute its highlighted background.
          this.SelectedItem.IsSelected = true;
          this.itemIndex = value;
          // SelectedItem is an auto-property, so the change has to be announced here. ItemIndex
          // itself is never notified.
          this.NotifyOfPropertyChange( () => this.SelectedItem );
        }
        else
        {
          // Deselect
          if ( this.SelectedItem != null )
            this.SelectedItem.IsSelected = false;
          this.SelectedItem = null;
          this.itemIndex = value;
          this.NotifyOfPropertyChange( () => this.SelectedItem );
        }
      }
    }

    /// <summary>
    /// Applies an (optional) set of pre-existing data to the collection of <see cref="Items"/>
    /// </summary>
    /// <param name="entries">The <see cref="ICollection{T}"/> of  pre-existing entries. May be <see langword="null"/>, which creates an empty view.</param>
    /// <param name="parentGridHeight">The intended height of the leaderboard.</param>
    public AchievementLeaderboardViewModel( ICollection<AchievementLeaderboardEntryViewModel> entries,
      double parentGridHeight )
    {
      // The entries are copied into a new collection, so later changes to the passed collection
      // are not seen. A null argument gives an empty board.
      this.Items = new BindableCollection<AchievementLeaderboardEntryViewModel>( entries ?? new List<AchievementLeaderboardEntryViewModel>() );
      // The field is written directly, so no BoardHeight notification fires during construction.
      this.parentGridHeight = parentGridHeight;
    }

    public override void AttachView( object view,
      object context = null )
    {
      base.AttachView( view, context );

      // The view must be a DependencyObject or the cast throws. Without a ListBox named "Items" in
      // the logical tree, selection changes do not scroll.
      if ( LogicalTreeHelper.FindLogicalNode( ( DependencyObject ) view, "Items" ) is ListBox gridItems )
        gridItems.SelectionChanged += ( sender,
          eArgs ) =>
        {
          // Scrolling on every selection change keeps an item chosen through ItemIndex visible in
          // a long list.
          if ( sender is ListBox lib )
            lib.ScrollIntoView( lib.SelectedItem );
        };
    }

    /// <summary>
    /// Every key handler returns false, leaving navigation to the enclosing view model.
    /// </summary>
    public override bool OnEscape( bool held )
    {
      return false;
    }

    public override bool OnEnter()
    {
      return false;
    }

    public override bool OnUp( bool held,
      bool onlyUpPressed )
    {
      return false;
    }

    public override bool OnDown( bool held,
      bool onlyDownPressed )
    {
      return false;
    }

    public override bool OnLeft( bool held,
      bool onlyLeftPressed )
    {
      return false;
    }

    public override bool OnRight( bool held,
      bool onlyRightPressed )
    {
      return false;
    }

    public override bool OnPageDown()
    {
      return false;
    }

    public override bool OnPageUp()
    {
      return false;
    }
  }
}
