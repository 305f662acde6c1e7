/*
 * Menu entry view model that holds a label, an action and optionally a child options page, and
 * sizes its own view to the screen. When a view is attached, AttachView stores it, Remeasure
 * scales the text and border from the screen height, and only then is ViewAttached raised. The
 * first constructor is for plain entries and can force white text. The second links a child page
 * and leaves that flag false.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class MenuItemViewModel : PropertyChangedBase, IViewAware
{
    private string _Text;

    private readonly bool m_WithBorder;

    private EventHandler<ViewAttachedEventArgs> m_ViewAttached;

    private object m_View;

    private readonly MenuActionBase m_Action;

    private readonly OptionsPageViewModel m_ChildPage;

    /// <summary>
    /// Subscriptions use a compare-and-swap loop. The combined delegate is stored only if
    /// m_ViewAttached still holds the value it was built from; otherwise the loop retries with the
    /// newer value, so concurrent add or remove calls don't lose handlers.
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

    public MenuItemViewModel(string text, MenuActionBase action, bool forceWhite = false)
    {
        Text = text;
        m_Action = action;
        m_WithBorder = forceWhite;
    }

    public MenuItemViewModel(string text, OptionsPageViewModel optionsPageViewModel, MenuActionBase action)
    {
        Text = text;
        m_ChildPage = optionsPageViewModel;
        m_Action = action;
    }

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

    public string Text
    {
        get
        {
            return _Text;
        }
        set
        {
            _Text = value;
            NotifyOfPropertyChange(() => Text);
        }
    }

    public MenuActionBase Action => m_Action;

    public OptionsPageViewModel OptionsPageViewModel => m_ChildPage;

    /// <summary>
    /// The view is stored and remeasured before ViewAttached fires, so handlers see the element
    /// already sized.
    /// </summary>
    public void AttachView(object view, object context = null)
    {
        View = view;
        Remeasure();
        m_ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
    }

    public object GetView(object context = null)
    {
        return View;
    }

    public void Remeasure()
    {
        // View is cast to UserControl. When View is null the chain yields null and nothing is
        // measured. The content must be a FrameworkElement to go on.
        if (((ContentControl)(UserControl)View)?.Content is FrameworkElement frameworkElement)
        {
            // A child named Text gets the font size, and the root itself gets padding when it is a
            // Border.
            TextBlock textBlock = frameworkElement.FindName("Text") as TextBlock;
            Border border = frameworkElement as Border;
            double screenHeight = WpfTools.ScreenHeight;
            if (textBlock != null)
            {
                // Font size scales with screen height; at 1080 pixels it is about 33.2.
                textBlock.FontSize = screenHeight / 32.5;
                // m_WithBorder, which comes from forceWhite, only makes the text opaque white and
                // does not touch the border.
                if (m_WithBorder)
                {
                    textBlock.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
                }
            }
            if (border != null)
            {
                // Padding is left, top, right, bottom; at 1080 pixels that is roughly 11.4, 5.7,
                // 17.1 and 5.7.
                border.Padding = new System.Windows.Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
            }
        }
    }
}
