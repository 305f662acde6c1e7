using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  /// <summary>
  /// One achievement inside a recent-activity game entry. A click on an unselected entry selects
  /// it, and a click on the selected entry calls OnEnter on the grandparent.
  /// </summary>
  public class AchievementProfileGameAchievementViewModel : Screen
  {
    private ImageSource iconSource;

    /// <summary>
    /// Gets the value of the AchievementID associated with the <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public string AchievementID { get; }

    /// <summary>
    /// Gets the value of the Description associated with the <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public string Description { get; }

    /// <summary>
    /// Gets the value of the HeaderText associated with the <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public string HeaderText { get; }

    /// <summary>
    /// Gets the value of the EarnedText associated with the <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public string EarnedText { get; }

    /// <summary>
    /// Gets the visibility status of <see cref="EarnedText"/> in the containing <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public Visibility EarnedVisibility { get; }

    /// <summary>
    /// Gets the <see cref="AchievementProfileRecentActivityViewModel"/> that owns <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public AchievementProfileRecentActivityViewModel Parent { get; }

    /// <summary>
    /// Gets or sets the value of the IconSource associated with the <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    public ImageSource IconSource
    {
      get => this.iconSource;
      set
      {
        this.iconSource = value;
        this.NotifyOfPropertyChange( () => this.IconSource );
      }
    }

    /// <summary>
    /// The constructor of the <see cref="AchievementProfileGameAchievementViewModel"/>
    /// </summary>
    /// <param name="parent">The containing <see cref="AchievementProfileRecentActivityViewModel"/>.</param>
    /// <param name="id">The fetched 'BadgeURI' attribute as a <see cref="System.String"/>, defaults to <see cref="string.Empty"/></param>
    /// <param name="title">The fetched 'Title' attribute as a <see cref="System.String"/>, defaults to <see cref="string.Empty"/></param>
    /// <param name="description">The fetched 'Description' attribute as a <see cref="System.String"/>, defaults to <see cref="string.Empty"/></param>
    /// <param name="dateEarned">The fetched 'DateEarned' attribute as a <see cref="System.String"/>, defaults to <see cref="string.Empty"/></param>
    /// <param name="points">The fetched 'Points' attribute as <see cref="System.String"/>. defaults to "0"</param>
    /// <exception cref="NullReferenceException">If no identifier is supplied</exception>
    public AchievementProfileGameAchievementViewModel( AchievementProfileRecentActivityViewModel parent,
      string id,
      string title,
      string description,
      string dateEarned,
      string points )
    {
      // Parent is assigned before validation, but construction still fails for a missing id.
      this.Parent = parent;

      // Attach identifier
      if ( !string.IsNullOrWhiteSpace( id ) )
      {
        // The header combines title and points through a localized format string.
        this.AchievementID = id;
        this.HeaderText = string.Format( CultureInfo.CurrentCulture,
          Strings.LabelAchievementHeader,
          title,
          points );

        // EarnedText is always built, even for an empty date. Hidden rather than Collapsed keeps
        // its layout space, so rows stay the same height.
        this.EarnedText = string.Format( CultureInfo.CurrentCulture,
          Strings.LabelEarnedDate,
          dateEarned );

        // Show 'got earned' only where needed
        this.EarnedVisibility = string.IsNullOrWhiteSpace( dateEarned )
          ? Visibility.Hidden
          : Visibility.Visible;
      }
      else
      {
        // Thrown explicitly for a null, empty or whitespace id. Callers must expect this exception
        // type rather than an ArgumentException.
        throw new NullReferenceException();
      }

      // Attach remaining optional properties
      this.Description = description;
    }

    /// <summary>
    /// Overridden from <see cref="Screen.OnViewAttached(object, object)"/>
    /// </summary>
    /// <param name="view">The attached view.</param>
    /// <param name="context">Unused.</param>
    protected override void OnViewAttached( object view,
      object context )
    {
      base.OnViewAttached( view, context );
      // Without a Parent there is no one to notify, so clicks are not handled at all.
      if ( view is null || this.Parent is null ) return;
      ( ( UserControl )view ).MouseDown += this.OnMouseDown;
    }
    /// <summary>
    /// Any mouse button counts. If Parent.Parent is null, the comparison is null != this, which is
    /// true, and SelectItem is skipped by the null-conditional call, so the click does nothing.
    /// </summary>
    private void OnMouseDown( object sender,
      MouseButtonEventArgs e )
    {
      // Check if this instance is currently the selected 'Item', alert parent if it's true
      if ( this?.Parent?.Parent?.SelectedAchievement != this)
      {
        this?.Parent?.Parent?.SelectItem( this );
      }
      else
      {
        // Else, invoke expansion
        this?.Parent?.Parent?.OnEnter();
      }
    }
  }
}
