/*
 * Marquee view model that shows one child view model for the selected game or platform, or
 * nothing. SelectGame, SelectPlatform and ShowBlank each pass the previous child to
 * ChildViewModelBase.DelayDispose, replace it, and raise a change on ActiveView. Reading
 * ActiveView then builds and binds a view for the current child. All three calls do nothing while
 * App.MarqueeVisible is false or when the same object, or blank, is already shown.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Transitions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class MarqueeViewModel : PropertyChangedBase, IDisposable
{
    private bool _isDisposed;

    private PropertyChangedBase _currentViewModel;

    private TransitionSelector _transitionSelector;

    private object _selected;

    public MarqueeViewModel()
    {
        // Registers itself as App.MarqueeViewModel on construction, so the most recently created
        // instance replaces any earlier one there.
        App.MarqueeViewModel = this;
    }

    public void ShowBlank()
    {
        if (!App.MarqueeVisible || _selected == null)
        {
            return;
        }
        ChildViewModelBase.DelayDispose(_currentViewModel as IDisposable);
        _selected = null;
        _currentViewModel = null;
        NotifyOfPropertyChange(() => ActiveView);
    }

    public void SelectGame(Game game)
    {
        // _selected holds either a Game or a Platform and is compared by reference, so selecting
        // the same object again keeps the current child and its view.
        if (App.MarqueeVisible && _selected != game)
        {
            ChildViewModelBase.DelayDispose(_currentViewModel as IDisposable);
            _selected = game;
            _currentViewModel = new GameMarqueeViewModel(game);
            NotifyOfPropertyChange(() => ActiveView);
        }
    }

    public void SelectPlatform(Platform platform)
    {
        if (App.MarqueeVisible && _selected != platform)
        {
            ChildViewModelBase.DelayDispose(_currentViewModel as IDisposable);
            _selected = platform;
            _currentViewModel = new PlatformMarqueeViewModel(platform);
            NotifyOfPropertyChange(() => ActiveView);
        }
    }

    /// <summary>
    /// Created on first read from the current theme's BigBox settings, then cached, so later
    /// setting changes do not reach it.
    /// </summary>
    public TransitionSelector TransitionSelector => _transitionSelector ?? (_transitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ScreenTransition));

    public UIElement ActiveView
    {
        get
        {
            if (_currentViewModel != null)
            {
                // Each read locates and binds a new view, so two reads produce two separate
                // elements for the same child.
                UIElement uIElement = ViewLocator.LocateForModel(_currentViewModel, null, null);
                ViewModelBinder.Bind(_currentViewModel, uIElement, null);
                return uIElement;
            }
            return null;
        }
    }

    public bool IsActive
    {
        set
        {
            // Forwards the value only to the two known child types. A blank marquee ignores it,
            // and the property has no getter.
            if (_currentViewModel is GameMarqueeViewModel gameMarqueeViewModel)
            {
                gameMarqueeViewModel.IsActive = value;
            }
            else if (_currentViewModel is PlatformMarqueeViewModel platformMarqueeViewModel)
            {
                platformMarqueeViewModel.IsActive = value;
            }
        }
    }

    private void Dispose(bool disposing)
    {
        // Work is done only through the explicit Dispose path, and only once. Here the child is
        // disposed at once, unlike the delayed disposal used on selection changes.
        if (!_isDisposed && disposing)
        {
            (_currentViewModel as IDisposable)?.Dispose();
            _currentViewModel = null;
            _selected = null;
            GarbageCollection.Process();
            _isDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
