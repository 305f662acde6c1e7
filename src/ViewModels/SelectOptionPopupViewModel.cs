/*
 * Shows a titled list of options in a popup, lets the user move the highlight with up and down,
 * and on Enter passes the highlighted option's value to a caller-supplied action. Each constructor
 * wraps the incoming values in PopupOption entries, skips entries whose display text is blank, and
 * preselects the entry equal to the current value. SelectedItem falls back to the first entry when
 * nothing is chosen, and both paths raise SelectedItemChanged. Attaching a view hooks the "Items"
 * list box so its selection scrolls into view, and Remeasure scales the font to the screen height.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class SelectOptionPopupViewModel<T> : ChildViewModelBase
    {
        public class PopupOption
        {
            readonly Action<T> onEnter;
            readonly string displayString;
            readonly T value;

            public string DisplayString
            {
                get { return displayString; }
            }

            public T Value
            {
                get { return value; }
            }

            public PopupOption(Action<T> onEnter, T value, string displayString = null)
            {
                this.onEnter = onEnter;
                // With no display string given, the value's own ToString text is used; a null
                // value leaves the label null.
                this.displayString = displayString ?? value?.ToString();
                this.value = value;
            }

            public void OnEnter()
            {
                // An option built without an action does nothing on Enter.
                if (onEnter != null)
                    onEnter(Value);
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        PopupOption selectedItem;
        bool itemsControlSelectionChangedRegistered;
        /// <summary>
        /// Stays 0 until Remeasure runs.
        /// </summary>
        double fontSize = 0f;

        readonly string title;
        readonly BindableCollection<PopupOption> items;

        public double FontSize
        {
            get { return fontSize; }
            private set { fontSize = value; }
        }

        public string PopupTitle
        {
            get { return title; }
        }

        public SelectOptionPopupViewModel(string title, Action<T> onSelectItemAction, IEnumerable<T> options, T currentOption)
        {
            this.title = title;
            this.items = new BindableCollection<PopupOption>();
            // A null sequence leaves an empty popup that has only its title.
            if (options == null)
                return;

            foreach (var option in options)
            {
                // Null options and options whose text is empty or whitespace are left out, so they
                // can never be shown or preselected.
                if (!string.IsNullOrWhiteSpace(option?.ToString()))
                {
                    Items.Add(new PopupOption(onSelectItemAction, option));
                    // Uses object.Equals, so value types and types that override Equals match by
                    // value; if several entries match, the last one stays selected.
                    if (object.Equals(option, currentOption))
                        SelectedItem = Items[Items.Count - 1];
                }
            }
        }

        public SelectOptionPopupViewModel(string title, Action<T> onSelectItemAction, IReadOnlyDictionary<T, string> options, T currentOption)
        {
            this.title = title;
            this.items = new BindableCollection<PopupOption>();
            if (options == null)
                return;

            foreach (var option in options)
            {
                // Here the dictionary value is the label, so an entry is dropped when its label is
                // blank, even if its key is valid.
                if (!string.IsNullOrWhiteSpace(option.Value))
                {
                    Items.Add(new PopupOption(onSelectItemAction, option.Key, option.Value));
                    if (object.Equals(option.Key, currentOption))
                        SelectedItem = Items[Items.Count - 1];
                }
            }
        }

        public BindableCollection<PopupOption> Items
        {
            get { return items; }
        }

        public PopupOption SelectedItem
        {
            get
            {
                if (Items == null)
                    return null;

                // On the first read with no selection, this picks the first item and raises the
                // event with true, but unlike the setter it sends no property-change notification.
                if (selectedItem == null && Items.Count > 0)
                {
                    selectedItem = Items[0];
                    if (SelectedItemChanged != null)
                        SelectedItemChanged(this, new SelectedItemChangedEventArgs(true));

                    return selectedItem;
                }
                return selectedItem;
            }
            set
            {
                // Assigning the same reference returns early, so no notification or event fires.
                if (selectedItem == value) return;
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
                if (SelectedItemChanged != null)
                    SelectedItemChanged(this, new SelectedItemChangedEventArgs(false));
            }
        }

        public override bool OnEscape(bool held)
        {
            // Escape closes the popup without calling any option's action.
            App.MainViewModel.HidePopup();
            return true;
        }

        public override bool OnEnter()
        {
            var item = SelectedItem;
            if (item != null)
            {
                item.OnEnter();

                return true;
            }

            // Returns false only when the list is empty, so the caller knows the key was not
            // handled.
            return false;
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (Items.Count == 0)
                return false;

            // Reading SelectedItem first guarantees a default. Example with 3 items: pressing Up
            // at index 0 moves to index 2; holding Up there stays put and returns false, so a held
            // key stops at the top instead of cycling.
            var index = Items.IndexOf(SelectedItem);
            if (index > 0)
            {
                SelectedItem = Items[index - 1];
                return true;
            }
            if (!held)
            {
                SelectedItem = Items[Items.Count - 1]; // wrap
                return true;
            }
            return false;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (Items.Count == 0)
                return false;

            var index = Items.IndexOf(SelectedItem);
            // Example with 3 items: a single press at index 2 moves to index 0, while a held key
            // stays at 2 and returns false.
            if (index < Items.Count - 1)
            {
                SelectedItem = Items[index + 1];
                return true;
            }
            if (!held)
            {
                SelectedItem = Items[0]; // wrap
                return true;
            }

            return false;
        }

        /// <summary>
        /// Left, right and paging keys are not handled here.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            return false;
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            return false;
        }

        public override bool OnPageDown()
        {
            return false;
        }

        public override bool OnPageUp()
        {
            return false;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // The flag stops a repeated attach from subscribing the handler twice.
            if (itemsControlSelectionChangedRegistered)
                return;

            // If no element named "Items" is found, or it is not a ListBox, nothing is registered
            // and a later attach tries again.
            var listBox = (view as System.Windows.FrameworkElement)?
                .FindName("Items") as ListBox;
            if (listBox != null)
            {
                itemsControlSelectionChangedRegistered = true;
                listBox.SelectionChanged += ItemsControl_SelectionChanged;
                return;
            }
        }

        static void ItemsControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
                listBox.ScrollIntoView(listBox.SelectedItem);
        }

        public override void Remeasure()
        {
            base.Remeasure();

            var height = WpfTools.ScreenHeight;

            // Example: a screen 1080 pixels high gives 1080 / 28.5 ≈ 37.9.
            FontSize = (height / 28.5);

            // The FontSize setter does not notify, so only this call updates the bindings.
            NotifyOfPropertyChange(() => FontSize);
        }
    }
}
