using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// One entry of a filters list: a platform, category or playlist, or a value of a game field
    /// such as a genre or developer.
    /// </summary>
    public class FilterViewModel : PropertyChangedBase, IViewAware
    {
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public FilterViewModel(FilterType filterType, string name)
        {
            Name = name;
        }

        public FilterViewModel(Platform platform, string name)
            : this(FilterType.Platform, name)
        {
            Platform = platform;
        }

        public string Name { get; }

        /// <summary>The platform, category or playlist; null for field values.</summary>
        public Platform Platform { get; }

        /// <summary>The name the alphabet index jumps by.</summary>
        public string SortName => Platform?.SortTitleOrTitle ?? Name;

        public object View { get; private set; }

        /// <summary>The platform's own background, else the background of a random game of the filter.</summary>
        public string GetRandomBackgroundImagePath(List<Game> games)
        {
            var path = Platform?.GetBigBoxPlatformRandomBackgroundImagePath();
            if (!string.IsNullOrEmpty(path) || games == null)
                return path;

            // Games are tried in random order until one has a background.
            return games.OrderBy(g => Root.Random.Next()).Select(g => g.GetRandomImageFilePath("Fanart - Background")).FirstOrDefault(p => p != null);
        }

        /// <summary>The platform's clear logo; field values have no image of their own.</summary>
        public string GetRandomMainImagePath()
        {
            return Platform?.GetBigBoxPlatformRandomClearLogoImagePath();
        }

        public void AttachView(object view, object context = null)
        {
            View = view;
            Remeasure();
            ViewAttached?.Invoke(this, new ViewAttachedEventArgs { View = view, Context = context });
        }

        public object GetView(object context = null)
        {
            return View;
        }

        public void Remeasure()
        {
            if (!((View as UserControl)?.Content is FrameworkElement content))
                return;

            var screenHeight = WpfTools.ScreenHeight;
            if (content.FindName("Name") is TextBlock name)
                name.FontSize = screenHeight / 32.5;
            if (content is Border border)
                border.Padding = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
        }
    }
}
