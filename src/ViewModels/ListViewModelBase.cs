using System;
using System.Windows;
using Caliburn.Micro;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// A list of items with an optional alphabet index beside it. The owning screen moves the
    /// selections; this class holds them and reports each change.
    /// </summary>
    public abstract class ListViewModelBase : PropertyChangedBase, IDisposable
    {
        private BindableCollection<PropertyChangedBase> items;
        private BindableCollection<PropertyChangedBase> index;
        private PropertyChangedBase selectedItem;
        private PropertyChangedBase selectedIndex;
        private bool indexActive;
        private string title;

        protected Visibility indexVisibility = Visibility.Collapsed;
        protected string logoPath;
        protected bool logoImageLoaded;

        public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        public event EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;

        public BindableCollection<PropertyChangedBase> Items
        {
            get { return items; }
            set
            {
                items = value;
                selectedItem = null;
                NotifyOfPropertyChange(() => Items);
            }
        }

        public BindableCollection<PropertyChangedBase> Index
        {
            get { return index; }
            set
            {
                index = value;
                NotifyOfPropertyChange(() => Index);
            }
        }

        /// <summary>
        /// With nothing selected, the first read selects the first item and reports it as the
        /// initial selection.
        /// </summary>
        public virtual PropertyChangedBase SelectedItem
        {
            get
            {
                if (selectedItem == null && Items?.Count > 0)
                {
                    selectedItem = Items[0];
                    SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                }
                return selectedItem;
            }
            set
            {
                if (selectedItem == value)
                    return;
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
                SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(false));
            }
        }

        public PropertyChangedBase SelectedIndex
        {
            get
            {
                if (selectedIndex == null && Index?.Count > 0)
                {
                    selectedIndex = Index[0];
                    SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                }
                return selectedIndex;
            }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
                SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(false));
            }
        }

        /// <summary>While the index is active, the index list shows and takes the moves.</summary>
        public bool IndexActive
        {
            get { return indexActive; }
            set
            {
                if (indexActive == value)
                    return;
                indexActive = value;
                IndexVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                NotifyOfPropertyChange(() => IndexActive);
            }
        }

        public Visibility IndexVisibility
        {
            get { return indexVisibility; }
            set
            {
                indexVisibility = value;
                NotifyOfPropertyChange(() => IndexVisibility);
            }
        }

        /// <summary>
        /// Opens the index on the given entry. The list itself does not move, so the change is
        /// reported as an initial selection.
        /// </summary>
        public void OpenIndexTo(PropertyChangedBase item)
        {
            selectedIndex = item;
            NotifyOfPropertyChange(() => SelectedIndex);
            SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
            IndexActive = true;
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        /// <summary>The logo shown above the list; a new path is loaded once the view can show it.</summary>
        public string LogoPath
        {
            get { return logoPath; }
            set
            {
                if (logoPath == value)
                    return;
                logoPath = value;
                logoImageLoaded = false;
                NotifyOfPropertyChange(() => LogoPath);
                InitializeLogoImage();
            }
        }

        /// <summary>The number of items the view shows at once, used to page through the list.</summary>
        public abstract int ItemsVisible { get; }

        public abstract void InitializeLogoImage();

        public abstract void Remeasure();

        public abstract void Dispose();
    }
}
