/*
 * Scales a game-details view's text and spacing to the screen size, and tears the view down on
 * disposal. Remeasure looks up named elements in the view's content and sets font sizes, bottom
 * margins and one width as fractions of screen height or width, skipping any element it can't
 * find. Dispose releases the rating image and queues ReleaseViewElements through Threading.Invoke
 * at render priority. It then drops View and asks for a collection pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class GameDetailsViewModel
    : GameDetailsViewModelBase
{
    private bool _Disposed;

    public GameDetailsViewModel(Game game, FilterType filterType)
        : base(game, filterType)
    {
    }

    public override void Remeasure()
    {
        // Returns early when View is null or its content is not a FrameworkElement; a View that is
        // set but not a UserControl makes the cast throw.
        if (((UserControl)View)?.Content is not FrameworkElement window)
        {
            return;
        }

        var title = window.FindName("Title") as TextBlock;
        var subtitle = window.FindName("Details") as TextBlock;
        var scrollingSubtitle = window.FindName("ScrollingDetails") as TextBlock;
        var detailsCanvas = window.FindName("DetailsCanvas") as Canvas;
        var notes = window.FindName("Notes") as TextBlock;
        var scrollingNotes = window.FindName("ScrollingNotes") as TextBlock;
        var screenHeight = WpfTools.ScreenHeight;
        var screenWidth = WpfTools.ScreenWidth;

        if (title != null)
        {
            // At a screen height of 1080, the title gets a font size of about 44.1 and a bottom
            // margin of about 9.5.
            title.FontSize = screenHeight / 24.5;
            title.Margin = new Thickness(0, 0, 0, screenHeight / 113.7);
        }

        if (subtitle != null)
        {
            subtitle.FontSize = screenHeight / 32.5;
            subtitle.Margin = new Thickness(0, 0, 0, screenHeight / 56.85);
        }

        // HACK DUPE: Can't double-bind with Caliburn.Micro - it breaks (one or the other silently unbinds)
        if (scrollingSubtitle != null)
        {
            scrollingSubtitle.FontSize = screenHeight / 32.5;
        }

        // HACK: Automated margins for overdrawn overview section
        if (detailsCanvas != null)
        {
            detailsCanvas.Margin = new Thickness(0, 0, 0, screenHeight / 56.85);
        }

        if (notes != null)
        {
            notes.FontSize = screenHeight / 38.5;
        }

        // HACK DUPE: Can't double-bind with Caliburn.Micro - it breaks (one or the other silently unbinds)
        if (scrollingNotes != null)
        {
            scrollingNotes.FontSize = screenHeight / 38.5;

            // At a screen width of 1920, the scrolling notes are 600 wide.
            scrollingNotes.Width = screenWidth / 3.2;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (!_Disposed)
        {
            if (disposing)
            {
                // The flag is set only on the disposing path, so a call with false leaves the
                // object free to dispose later.
                _Disposed = true;

                RatingImage?.Dispose();

                // ReleaseViewElements reads View, so it is handed off before View is cleared.
                Threading.Invoke(ReleaseViewElements, DispatcherPriority.Render);

                View = null!;

                GarbageCollection.Process();
            }
        }
    }

    private void ReleaseViewElements()
    {
        if (View is not FrameworkElement element)
        {
            return;
        }

        // Images only lose their source and are not disposed; any other disposable visual child is
        // disposed.
        foreach (var element1 in ChildViewModelBase.GetAllVisualChildren(element))
        {
            if (element1 is Image image)
            {
                image.Source = null!;
            }
            else if (element1 is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
