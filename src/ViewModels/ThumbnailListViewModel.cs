/*
 * Shows a titled list of thumbnail game entries that is supplied whole at construction. AttachView
 * stores the view and hooks the Items list box to scroll each selection into view. It then sizes
 * the title from the screen height and raises ViewAttached. Changing SelectedItem either
 * force-plays the selected game's music or stops it and resumes background music. ItemsVisible is
 * fixed at 0 and logo initialization does nothing here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class ThumbnailListViewModel : ListViewModelBase, IViewAware
    {
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public ThumbnailListViewModel(string title, BindableCollection<PropertyChangedBase> items, bool playMusic)
        {
            _playMusicOnSelect = playMusic;
            Title = title;
            Items = items;
        }

        object View { get; set; }
        /// <summary>
        /// This flag is set from the constructor and gates music on selection, together with the
        /// theme setting.
        /// </summary>
        readonly bool _playMusicOnSelect;

        public override int ItemsVisible => 0;

        PropertyChangedBase _selectedItem;
        public override PropertyChangedBase SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;

                // Playback needs a non-null item, the theme's AutoPlayMusicRecentFavorites setting
                // and the constructor flag. A non-null item must be a ThumbnailGameViewModel for
                // the cast to succeed. A null selection, or either switch being off, stops the
                // music instead.
                if (_selectedItem != null && Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().AutoPlayMusicRecentFavorites && _playMusicOnSelect)
                    new PlayMusicMenuAction(((ThumbnailGameViewModel)_selectedItem).Game, forceStart: true).ForcePlay();
                else
                    Music.StopAndResumeBackground();

                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        /// <summary>
        /// This is null when nothing is selected or the selection is not a ThumbnailGameViewModel.
        /// </summary>
        public ThumbnailGameViewModel SelectedBox => SelectedItem as ThumbnailGameViewModel;

        public void AttachView(object view, object context = null)
        {
            View = view;

            var control = View as UserControl;
            var frameworkElement = (control?.Content) as FrameworkElement;
            if (frameworkElement != null && frameworkElement.FindName("Items") is ListBox listItems)
                listItems.SelectionChanged += ListBoxSelectionChanged;

            Remeasure();

            this.ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
        }

        public object GetView(object context = null)
        {
            return View;
        }

        public override void Remeasure()
        {
            var control = View as UserControl;
            if (!((control?.Content) is FrameworkElement frameworkElement))
                return;

            var screenHeight = WpfTools.ScreenHeight;

            if (frameworkElement.FindName("Title") is TextBlock title)
            {
                // For example, a 1080-pixel screen gives a font size of 1080/38.5 ≈ 28.1 and a
                // bottom margin of about 9.5.
                title.FontSize = screenHeight / 38.5;
                title.Margin = new Thickness(0, 0, 0, screenHeight / 113.7);
            }
        }

        static void ListBoxSelectionChanged(object sender, object e)
        {
            var list = sender as ListBox;
            // Unlike the text list, exceptions from ScrollIntoView are not caught here.
            list?.ScrollIntoView(list.SelectedItem);
        }

        public override void InitializeLogoImage()
        {
            
        }

        bool disposed;
        /// <summary>
        /// Only the disposing path does work. Items are disposed, cleared and nulled, the view is
        /// dropped, and then GarbageCollection.Process runs once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (Items != null)
                    {
                        foreach (var item in Items)
                        {
                            if (item is IDisposable disposable)
                                disposable.Dispose();
                        }

                        Items.Clear();
                        Items = null;
                    }

                    View = null;

                    GarbageCollection.Process();

                    disposed = true;
                }
            }
        }

        public override void Dispose()
        {
            Dispose(true);
        }
    }
}
