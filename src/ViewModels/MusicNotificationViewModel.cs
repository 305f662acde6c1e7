using Caliburn.Micro;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class MusicNotificationViewModel : PropertyChangedBase, IViewAware
{
    private readonly string _ImagePath;

    private readonly string _Title;

    private readonly string _ArtistAlbum;

    private readonly string _Track;

    private object m_View;

    private EventHandler<ViewAttachedEventArgs> m_ViewAttached;

    public MusicNotificationViewModel(string title, string artist, string album, int track, int total, string image)
    {
        _Title = title;
        // If either part is null or empty, the two are simply concatenated, so only the present
        // one shows, or an empty string. For example, artist A with album B gives "A, B", and
        // artist A with no album gives "A".
        if (string.IsNullOrEmpty(artist) || string.IsNullOrEmpty(album))
        {
            _ArtistAlbum = artist + album;
        }
        else
        {
            _ArtistAlbum = $"{artist}, {album}";
        }
        // track and total are the two format arguments for the localized label, formatted in the
        // current culture.
        _Track = string.Format(CultureInfo.CurrentCulture, Strings.LabelTrack, track, total);
        _ImagePath = (string.IsNullOrEmpty(image) || image.StartsWith("attachment://")) ? "pack://application:,,,/Resources/Music.png" : image;
    }

    public string ImagePath => _ImagePath;

    public string Title => _Title;

    public string ArtistAlbum => _ArtistAlbum;

    public string Track => _Track;

    private object View
    {
        get
        {
            return m_View;
        }
        set
        {
            m_View = value;
        }
    }

    /// <summary>
    /// The same compare-and-swap pattern as a lock-free subscriber list: each add or remove retries
    /// until m_ViewAttached is unchanged between the read and the swap.
    /// </summary>
    public event EventHandler<ViewAttachedEventArgs> ViewAttached
    {
        add
        {
            EventHandler<ViewAttachedEventArgs> eventHandler = m_ViewAttached;
            EventHandler<ViewAttachedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ViewAttachedEventArgs> value2 = (EventHandler<ViewAttachedEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref m_ViewAttached, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<ViewAttachedEventArgs> eventHandler = m_ViewAttached;
            EventHandler<ViewAttachedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ViewAttachedEventArgs> value2 = (EventHandler<ViewAttachedEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref m_ViewAttached, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    public void AttachView(object view, object context = null)
    {
        // The view must be stored first because Remeasure reads it back through View.
        View = view;
        Remeasure();
    }

    public object GetView(object context = null)
    {
        return View;
    }

    public void Remeasure()
    {
        // View is cast to UserControl, and a null view skips all sizing. Each named block is sized
        // only if it is found, so a view lacking one of them still works.
        if (((UserControl)View)?.Content is FrameworkElement frameworkElement)
        {
            TextBlock textBlock = frameworkElement.FindName("Title") as TextBlock;
            TextBlock textBlock2 = frameworkElement.FindName("ArtistAlbum") as TextBlock;
            TextBlock textBlock3 = frameworkElement.FindName("Track") as TextBlock;
            double screenHeight = WpfTools.ScreenHeight;
            if (textBlock != null)
            {
                // Sizes step down from title to artist and album to track; at 1080 pixels they are
                // 27, about 19.6 and 14.4. Each block gets padding of 18 on the left, top and
                // right, and none at the bottom.
                textBlock.FontSize = screenHeight / 40.0;
                textBlock.Padding = new System.Windows.Thickness(screenHeight / 60.0, screenHeight / 60.0, screenHeight / 60.0, 0.0);
            }
            if (textBlock2 != null)
            {
                textBlock2.FontSize = screenHeight / 55.0;
                textBlock2.Padding = new System.Windows.Thickness(screenHeight / 60.0, screenHeight / 60.0, screenHeight / 60.0, 0.0);
            }
            if (textBlock3 != null)
            {
                textBlock3.FontSize = screenHeight / 75.0;
                textBlock3.Padding = new System.Windows.Thickness(screenHeight / 60.0, screenHeight / 60.0, screenHeight / 60.0, 0.0);
            }
        }
    }
}
