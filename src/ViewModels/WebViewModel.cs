using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Shows a web page or document, either as a page of its own (Escape goes back) or as a popup
    /// (Escape runs the given close action). The zoom keys scale the page.
    /// </summary>
    public class WebViewModel : ChildViewModelBase
    {
        private const double ZoomStep = 1.25;
        private readonly Action closeAction;
        private readonly bool isPopup;
        private readonly double percentageWidth;
        private readonly double percentageHeight;
        private double zoom = 1;

        /// <summary>A page opened over fromViewModel, which going back returns to.</summary>
        public WebViewModel(string title, string url, ChildViewModelBase fromViewModel)
        {
            Title = title;
            Url = url;
        }

        public WebViewModel(string title, string url, Action closeAction, float percentageWidth, float percentageHeight)
        {
            Title = title;
            Url = url;
            this.closeAction = closeAction;
            this.percentageWidth = percentageWidth;
            this.percentageHeight = percentageHeight;
            isPopup = true;
        }

        public string Title { get; }

        public string Url { get; }

        public void ZoomIn() => SetZoom(zoom * ZoomStep);

        public void ZoomOut() => SetZoom(zoom / ZoomStep);

        private void SetZoom(double value)
        {
            zoom = value;
            if ((View as UserControl)?.Content is FrameworkElement content)
                content.LayoutTransform = new ScaleTransform(zoom, zoom);
        }

        public override bool OnEnter() => OnEscape(false);

        public override bool OnEscape(bool held)
        {
            if (isPopup)
                closeAction?.Invoke();
            else
                MainScreen?.Back();
            return true;
        }

        public override void Remeasure()
        {
            if (isPopup)
                SizeView(percentageWidth, percentageHeight);
            SetZoom(zoom);
        }
    }
}
