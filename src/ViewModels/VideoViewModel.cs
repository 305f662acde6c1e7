/*
 * Plays a game's video inside a child view that hosts an ImageVideoViewModel. The player is built
 * by SetupPlayer only after both a game (from Init) and a view (from AttachView) exist, so these
 * two calls may come in either order. Enter and Escape dispose the hosted view and go back through
 * MainViewModel.Back, while the other navigation keys report unhandled.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.Views;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
  public class VideoViewModel : ChildViewModelBase
  {
    private readonly MainViewModel m_MainViewModel;
    private ImageVideoViewModel m_ImageVideoViewModel;
    private ImageVideoView m_ImageVideoView;
    private Unbroken.ValtaLor.Windows.Data.Game m_Game;
    private bool m_IsDisposed;

    public VideoViewModel(MainViewModel mainViewModel) => this.m_MainViewModel = mainViewModel;

    /// <summary>
    /// Each read locates and binds a fresh view and replaces m_ImageVideoView with it. The getter
    /// returns null until SetupPlayer has created a player model.
    /// </summary>
    public UIElement ImageVideoView
    {
      get
      {
        if (this.m_ImageVideoViewModel == null)
          return (UIElement) null;
        this.m_ImageVideoView = (ImageVideoView) ViewLocator.LocateForModel((object) this.m_ImageVideoViewModel, (DependencyObject) null, (object) null);
        ViewModelBinder.Bind((object) this.m_ImageVideoViewModel, (DependencyObject) this.m_ImageVideoView, (object) null);
        return (UIElement) this.m_ImageVideoView;
      }
    }

    private void SetupPlayer()
    {
      if (this.m_Game == null || this.View == null)
        return;
      // Any engine setting other than "VLC" passes the video path into the constructor. With VLC
      // the model is created empty and receives the path only once its own view attaches, through
      // newModel_ViewAttached.
      if (!(Root.DataManager.GetGlobalBigBoxSettings().VideoPlaybackEngine == "VLC"))
      {
        this.m_ImageVideoViewModel = new ImageVideoViewModel((System.Windows.Media.ImageSource) null, this.m_Game.GetVideoPath(false), false);
        this.NotifyOfPropertyChange<UIElement>((Expression<Func<UIElement>>) (() => (UIElement) this.ImageVideoView));
      }
      else
      {
        this.m_ImageVideoViewModel = new ImageVideoViewModel(false);
        this.m_ImageVideoViewModel.ViewAttached += new EventHandler<ViewAttachedEventArgs>(this.newModel_ViewAttached);
        this.NotifyOfPropertyChange<UIElement>((Expression<Func<UIElement>>) (() => (UIElement) this.ImageVideoView));
      }
    }

    private void newModel_ViewAttached(object sender, ViewAttachedEventArgs e) => this.m_ImageVideoViewModel.Init((System.Windows.Media.ImageSource) null, this.m_Game.GetVideoPath(false));

    public void Init(Unbroken.ValtaLor.Windows.Data.Game newGame)
    {
      this.m_Game = newGame;
      this.SetupPlayer();
    }

    public override bool OnEnter() => this.OnEscape(false);

    public override bool OnEscape(bool held)
    {
      if (this.m_ImageVideoView != null)
        this.m_ImageVideoView.Dispose();
      this.m_MainViewModel.Back();
      return true;
    }

    public override bool OnUp(bool held, bool onlyUpPressed) => false;

    public override bool OnDown(bool held, bool onlyDownPressed) => false;

    public override bool OnLeft(bool held, bool onlyLeftPressed) => false;

    public override bool OnRight(bool held, bool onlyRightPressed) => false;

    public override bool OnPageDown() => false;

    public override bool OnPageUp() => false;

    public override void AttachView(object view, object context = null)
    {
      base.AttachView(view, context);
      this.SetupPlayer();
    }

    /// <summary>
    /// The flag is set only when disposing is true, so a call with false does nothing at all. A
    /// real dispose releases the hosted view and its model, clears View, and then runs
    /// GarbageCollection.Process.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (this.m_IsDisposed)
        return;
      if (disposing)
      {
        this.m_IsDisposed = true;
        base.Dispose(disposing);
        if (this.m_ImageVideoView != null)
          this.m_ImageVideoView.Dispose();
        this.m_ImageVideoView = (ImageVideoView) null;
        if (this.m_ImageVideoViewModel != null)
          this.m_ImageVideoViewModel.Dispose();
        this.View = (object) null;
        GarbageCollection.Process();
      }
    }
  }
}
