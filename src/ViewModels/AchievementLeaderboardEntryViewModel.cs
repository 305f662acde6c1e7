using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  /// <summary>
  /// The type of the view model for each row in the <see cref="AchievementLeaderboardViewModel"/>.
  /// </summary>
  public class AchievementLeaderboardEntryViewModel : ChildViewModelBase
  {
    /// <summary>
    /// The root view model of the view associated with the row.
    /// </summary>
    public AchievementProfilePopupViewModel RootViewModel { get; set; }

    /// <summary>
    /// The row index number.
    /// </summary>
    public string Rank { get; set; }

    /// <summary>
    /// The display name of the player.
    /// </summary>
    public string PlayerName { get; set; }

    /// <summary>
    /// The player's number of accumulated achievement points.
    /// </summary>
    public string PointsEarned { get; set; }

    /// <summary>
    /// The absolute file path to the icon associated with the player
    /// </summary>
    public string PlayerIconPath { get; set; }

    /// <summary>
    /// Only the owning leaderboard's ItemIndex setter changes this flag; the row's appearance
    /// follows it through BackgroundBrush.
    /// </summary>
    private bool isSelected;

    /// <inheritdoc cref="AchievementLeaderboardViewModel"/>
    public bool IsSelected
    {
      get => this.isSelected;
      set
      {
        // Skipping unchanged values avoids rebuilding the background brush for no visible change.
        if ( this.isSelected == value )
          return;

        this.isSelected = value;
        // BackgroundBrush is notified because its getter reads this flag; IsSelected itself raises
        // no notification.
        this.NotifyOfPropertyChange( () => this.BackgroundBrush );
      }
    }

    /// <inheritdoc cref="AchievementLeaderboardViewModel"/>
    public Brush BackgroundBrush
    {
      // Priority is selection, then the configured RetroAchievements user's own row, then
      // alternating shading by rank. Alphas are 64, 16 and 32 out of 255, so rank "3" gets the
      // faintest tint and rank "4" twice that. Rank must parse as an integer or the getter throws.
      // A new brush is created on every read.
      get
      {
        if ( IsSelected )
          return SystemColors.HighlightBrush;
        else if ( this.PlayerName == Root.DataManager.Settings.RetroAchievementsUsername )
          return new SolidColorBrush( Color.FromArgb( 64, 255, 255, 255 ) );
        else if ( int.Parse( this.Rank ) % 2 != 0 )
          return new SolidColorBrush( Color.FromArgb( 16, 255, 255, 255 ) );
        else
          return new SolidColorBrush( Color.FromArgb( 32, 255, 255, 255 ) );
      }
    }

    private ImageSource playerIconSource;

    /// <inheritdoc cref="AchievementLeaderboardViewModel"/>
    public ImageSource PlayerIconSource
    {
      get => this.playerIconSource;
      set
      {
        // Notifies on every set, even when the same source is assigned again.
        this.playerIconSource = value;
        this.NotifyOfPropertyChange( () => this.PlayerIconSource );
      }
    }

    /// <summary>
    /// Redirects to the player's profile page at the achievements service.
    /// </summary>
    /// <param name="sender">The element that was clicked.</param>
    public void OnSelect( object sender, EventArgs args )
    {
      // Get Website
      App.MainViewModel.ShowPopup( new WebViewModel(
        Strings.LabelRetroAchievements,
        ServiceAddresses.Combine( ServiceAddresses.RetroAchievements, $"user/{this.PlayerName}" ),
        () => OpenAchievementProfileMenuAction.Go( this.RootViewModel ),
        0.75f,
        0.9f ) );
    }

    /// <summary>
    /// The base always receives a null context, whatever was passed in. If the view is not a
    /// UserControl or has no element named RootGrid, no click handler is attached. Any mouse button
    /// on the row opens the profile page.
    /// </summary>
    public override void AttachView( object view, object context = null )
    {
      base.AttachView( view, null );

      if ( ( ( view as UserControl )?.Content as FrameworkElement )?.FindName( "RootGrid" ) is System.Windows.Controls.Grid gridRow )
      {
        gridRow.MouseDown += this.OnSelect;
      }
    }

    /// <summary>
    /// Every key handler returns false, so a row never consumes navigation keys; it responds only
    /// to mouse clicks.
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
