/*
 * Drives a popup for editing a list of playlist filters laid out as three parallel columns: a
 * field, a comparison and a value, with one row per filter and a blank row kept at the end for
 * adding another. The Fields, Comparisons and Values collections are kept the same length and
 * indexed together, so row i is Fields[i], Comparisons[i] and Values[i]. Remote-style keys arrive
 * through OnUp, OnDown, OnLeft, OnRight, OnEnter and OnEscape. These either move the active cell,
 * held in SelectedField, SelectedComparison or SelectedValue, or pass the key to an open combo.
 * Picking a field or comparison fills in defaults and moves the active cell onward. Activating
 * Apply builds a new Playlist from the complete rows and passes it to the callback given to the
 * constructor.
 */
namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Caliburn.Micro;
    using Unbroken.ValtaLor.Windows.Data;

    public class FilterPopupViewModel : ChildViewModelBase
    {
        #region Fields

        /// <summary>
        /// The active cell. The navigation methods move between these by clearing the one they
        /// leave, and moving to the Apply button clears all three.
        /// </summary>
        private FilterFieldViewModel selectedField;
        private FilterComparisonViewModel selectedComparison;
        private FilterValueViewModel selectedValue;
        /// <summary>
        /// Controls looked up by name in AttachView; they are null until then, and stay null if the
        /// view has no element with that name.
        /// </summary>
        private ListBox _lstFields;
        private ListBox _lstComparisons;
        private ListBox _lstValues;
        private Button _btnApply;

        /// <summary>
        /// Receives the Playlist built by GetFilterList when Apply is activated; closing with
        /// Escape doesn't call it.
        /// </summary>
        private readonly Action<Playlist> doneAction;
        private BindableCollection<FilterFieldViewModel> _Fields;
        private BindableCollection<FilterComparisonViewModel> _Comparisons;
        private BindableCollection<FilterValueViewModel> _Values;

        #endregion

        #region Constructor

        /// <summary>
        /// filters may be null, in which case the popup starts with only the blank row.
        /// </summary>
        public FilterPopupViewModel(Playlist filters, Action<Playlist> doneAction)
        {
            this.doneAction = doneAction;

            this.Fields = new BindableCollection<FilterFieldViewModel>();
            this.Comparisons = new BindableCollection<FilterComparisonViewModel>();
            this.Values = new BindableCollection<FilterValueViewModel>();

            if (filters != null)
            {
                // Each saved filter becomes one row. The field and comparison are restored through
                // the display labels looked up from the saved keys, and the value text is copied
                // as it is.
                foreach (var filter in filters.Filters)
                {
                    // Like rows built by AddEmptyFilterChoice, these rows set SubsequentChange
                    // once their handlers are attached, so the user's first change fills in
                    // defaults right away.
                    var newFilterField = new FilterFieldViewModel();
                    var newFilterComparison = new FilterComparisonViewModel();
                    var newFilterValue = new FilterValueViewModel();

                    this.Fields.Add(newFilterField);
                    this.Comparisons.Add(newFilterComparison);
                    this.Values.Add(newFilterValue);

                    // Fully qualified so that it reaches the Data.Fields lookup rather than this
                    // class's Fields property.
                    newFilterField.SelectedFieldName = Unbroken.ValtaLor.Windows.Data.Fields.GetField(filter.FieldKey).Label;

                    // The null check covers a label that resolves to no field; such a row gets no
                    // comparison choices, and its comparison combo is collapsed below.
                    if (newFilterField.SelectedField != null)
                    {
                        newFilterComparison.PopulateComparisonTypesForField(newFilterField.SelectedField);
                        newFilterComparison.SelectedComparisonType = FieldComparisonTypes
                                .GetComparisonType(filter.ComparisonTypeKey).Label;
                    }
                    newFilterComparison.ComboVisibility = newFilterField.SelectedField == null ? Visibility.Collapsed : Visibility.Visible;

                    newFilterValue.Value = filter.Value;

                    // Handlers are attached only after the saved field, comparison and value are
                    // assigned. Those assignments therefore don't reach ApplyFieldChoice or
                    // ApplyComparisonChoice, so they neither append rows nor overwrite the saved
                    // value.
                    newFilterField.SelectedFieldChanged += OnSelectedFieldChanged;
                    newFilterField.ComboClosed += OnFieldComboClosed;
                    newFilterComparison.SelectedComparisonTypeChanged += OnSelectedComparisonTypeChanged;
                    newFilterComparison.ComboClosed += OnComparisonComboClosed;
                    newFilterField.SubsequentChange = true;
                    newFilterComparison.SubsequentChange = true;
                }
            }

            // The blank row goes after the restored rows, so Fields[0] exists even when filters is
            // null or empty, and the first row's field combo gets initial focus.
            this.AddEmptyFilterChoice();
            this.SelectedField = this.Fields[0];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigned only in the constructor and then changed in place; the setter raises no change
        /// notification.
        /// </summary>
        public BindableCollection<FilterFieldViewModel> Fields
        {
            get { return _Fields; }
            set { _Fields = value; }
        }

        public BindableCollection<FilterComparisonViewModel> Comparisons
        {
            get { return _Comparisons; }
            set { _Comparisons = value; }
        }

        public BindableCollection<FilterValueViewModel> Values
        {
            get { return _Values; }
            set { _Values = value; }
        }

        /// <summary>
        /// Setting a row makes its field combo the active cell and moves keyboard focus to it; null
        /// means the field column isn't active. The equality check skips re-notifying and
        /// refocusing when the same row is set again.
        /// </summary>
        public FilterFieldViewModel SelectedField
        {
            get
            {
                return selectedField;
            }
            set
            {
                if (selectedField == value)
                {
                    return;
                }

                selectedField = value;

                NotifyOfPropertyChange(() => SelectedField);

                selectedField?.FocusCombo();
            }
        }

        /// <summary>
        /// Same pattern as SelectedField, for the comparison column.
        /// </summary>
        public FilterComparisonViewModel SelectedComparison
        {
            get
            {
                return selectedComparison;
            }
            set
            {
                if (selectedComparison == value)
                {
                    return;
                }

                selectedComparison = value;

                NotifyOfPropertyChange(() => SelectedComparison);

                selectedComparison?.FocusCombo();
            }
        }

        /// <summary>
        /// Unlike the other two setters, this one moves no focus; it only records the row and
        /// notifies the view.
        /// </summary>
        public FilterValueViewModel SelectedValue
        {
            get
            {
                return selectedValue;
            }
            set
            {
                if (selectedValue == value)
                {
                    return;
                }

                selectedValue = value;

                NotifyOfPropertyChange(() => SelectedValue);
            }
        }

        /// <summary>
        /// Column headings are upper-cased with the current culture's casing rules, while the Apply
        /// label is used unchanged.
        /// </summary>
        public string FieldHeaderText => Unbroken.ValtaLor.Properties.Strings.LabelField.ToUpper(CultureInfo.CurrentCulture);

        public string ComparisonHeaderText => Unbroken.ValtaLor.Properties.Strings.LabelComparison.ToUpper(CultureInfo.CurrentCulture);

        public string ValueHeaderText => Unbroken.ValtaLor.Properties.Strings.LabelValue.ToUpper(CultureInfo.CurrentCulture);

        public string ApplyText => Unbroken.ValtaLor.Properties.Strings.LabelApply;

        #endregion

        #region RaiseEvent methods

        /// <summary>
        /// Escape closes the popup only when neither the field combo nor the comparison combo of
        /// the active row is open. Otherwise the key goes to the open combo, and that combo's
        /// result is returned. Closing here doesn't call doneAction, so the edits are dropped.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            if (!(SelectedField?.ComboOpen ?? false) && !(SelectedComparison?.ComboOpen ?? false))
            {
                App.MainViewModel.HidePopup();

                return true;
            }
            else if (SelectedField?.ComboOpen ?? false)
            {
                return SelectedField.OnEscape();
            }
            else
            {
                // Reached only when the comparison combo is open, so SelectedComparison isn't null
                // here.
                return SelectedComparison.OnEscape();
            }
        }

        /// <summary>
        /// Builds a fresh AutoPopulate playlist from the rows. A row is kept only when both a field
        /// and a comparison are chosen and, if the comparison takes a value, the value text isn't
        /// null or empty. For example, a row with a field and a value-taking comparison but a blank
        /// value is skipped, and so is the trailing blank row, whose field is null. A row whose
        /// comparison takes no value is kept with whatever text its value column holds.
        /// </summary>
        private Playlist GetFilterList()
        {
            var newFilters = new Playlist
            {
                AutoPopulate = true
            };

            for (int i = 0; i < Fields.Count; i++)
            {
                var field = Fields[i].SelectedField;
                var comparison = Comparisons[i].SelectedFieldComparisonType;
                var value = Values[i].Value;

                if (field != null && comparison != null)
                {
                    if (!comparison.ValueAccepted || !string.IsNullOrEmpty(value))
                    {
                        // Each filter is tied to the new playlist's PlaylistId.
                        newFilters.Filters.Add(new PlaylistFilter(newFilters.PlaylistId, field.Key, comparison.Key, value));
                    }
                }
            }

            return newFilters;
        }

        /// <summary>
        /// The work runs through Threading.Invoke at Input priority, and the result the lambda
        /// stores in x is what gets returned. With Apply focused, Enter hides the popup and then
        /// hands the built playlist to doneAction. Otherwise the key goes to the active cell's
        /// OnEnter, checked in the order field, comparison, value.
        /// </summary>
        public override bool OnEnter()
        {
            var x = false;
            Threading.Invoke(() =>
            {
                if (this._btnApply.IsFocused)
                {
                    App.MainViewModel.HidePopup();
                    this.doneAction?.Invoke(this.GetFilterList());

                    x = true;
                }
                else if (this.SelectedField == null)
                {
                    if (this.SelectedComparison != null)
                    {
                        x = this.SelectedComparison.OnEnter();
                    }
                    else
                    {
                        // With no cell active and Apply not focused, Enter isn't handled and false
                        // is returned.
                        x = (this.SelectedValue != null && this.SelectedValue.OnEnter());
                    }
                }
                else
                {
                    x = this.SelectedField.OnEnter();
                }
            }, DispatcherPriority.Input);
            return x;
        }

        /// <summary>
        /// Moves the active cell up within its column, and from the top row it jumps to the Apply
        /// button. Leaving the top row needs a fresh press: when held is true the move stops there
        /// and false is returned, so an auto-repeating key doesn't wrap to Apply. An open combo
        /// takes the key instead, so Up then moves through that combo's options.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            var x = false;
            Threading.Invoke(() =>
            {
                if (!this._btnApply.IsFocused)
                {
                    if (this.SelectedField == null)
                    {
                        if (this.SelectedComparison == null)
                        {
                            // Going up from a value lands on the nearest usable cell of the
                            // previous row: its value if its comparison takes one, else its
                            // comparison if a field is set, else its field. For example, moving up
                            // from row 2's value when row 1's comparison takes no value goes to
                            // row 1's comparison.
                            if (this.SelectedValue != null)
                            {
                                var index = this.Values.IndexOf(this.SelectedValue);
                                if (index > 0)
                                {
                                    var type = this.Comparisons[index - 1].SelectedFieldComparisonType;
                                    if (type?.ValueAccepted ?? false)
                                    {
                                        this.SelectedValue = this.Values[index - 1];
                                    }
                                    else if (this.Fields[index - 1].SelectedField != null)
                                    {
                                        this.SelectedValue = null;
                                        this.SelectedComparison = this.Comparisons[index - 1];
                                    }
                                    else
                                    {
                                        this.SelectedValue = null;
                                        this.SelectedField = this.Fields[index - 1];
                                    }

                                    x = true;
                                }
                                else if (!held)
                                {
                                    this.SelectedValue = null;
                                    this._btnApply.Focus();
                                    x = true;
                                }
                            }
                        }
                        else
                        {
                            // An open comparison combo takes the key. A closed one moves up a row,
                            // but drops to the previous row's field when that row has no field,
                            // since its comparison combo is hidden.
                            if (this.SelectedComparison.ComboOpen)
                            {
                                x = this.SelectedComparison.OnUp(held);
                            }
                            else
                            {
                                var index = this.Comparisons.IndexOf(this.SelectedComparison);
                                if (index > 0)
                                {
                                    if (this.Fields[index - 1].SelectedField == null)
                                    {
                                        this.SelectedComparison = null;
                                        this.SelectedField = this.Fields[index - 1];
                                    }
                                    else
                                    {
                                        this.SelectedComparison = this.Comparisons[index - 1];
                                    }

                                    x = true;
                                }
                                else if (!held)
                                {
                                    this.SelectedComparison = null;
                                    this._btnApply.Focus();
                                    x = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.SelectedField.ComboOpen)
                        {
                            x = this.SelectedField.OnUp(held);
                        }
                        else
                        {
                            var index = this.Fields.IndexOf(this.SelectedField);
                            if (index > 0)
                            {
                                this.SelectedField = this.Fields[index - 1];
                                x = true;
                            }
                            else if (!held)
                            {
                                this.SelectedField = null;
                                this._btnApply.Focus();
                                x = true;
                            }
                        }
                    }
                }
                else
                {
                    // From Apply, Up moves keyboard focus off the button and makes the last row's
                    // field active, so the cycle wraps from Apply to the bottom row.
                    this._btnApply.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    this.SelectedField = this.Fields[this.Fields.Count - 1];
                    x = true;
                }
            }, DispatcherPriority.Input);
            return x;
        }

        /// <summary>
        /// Mirrors OnUp. It moves down the active column and goes from the last row to Apply unless
        /// the key is held. From Apply, Down goes to the first row's field, so Up and Down cycle
        /// through the rows and the Apply button.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            var x = false;
            Threading.Invoke(() =>
            {
                if (!this._btnApply.IsFocused)
                {
                    if (this.SelectedField != null)
                    {
                        if (!this.SelectedField.ComboOpen)
                        {
                            var index = this.Fields.IndexOf(this.SelectedField);
                            if (index < this.Fields.Count - 1)
                            {
                                this.SelectedField = this.Fields[index + 1];
                                x = true;
                            }
                            else if (!held)
                            {
                                this.SelectedField = null;
                                this._btnApply.Focus();
                                x = true;
                            }
                        }
                        else
                        {
                            x = this.SelectedField.OnDown(held);
                        }
                    }
                    else if (this.SelectedComparison != null)
                    {
                        if (!this.SelectedComparison.ComboOpen)
                        {
                            var index = this.Comparisons.IndexOf(this.SelectedComparison);
                            if (index < this.Comparisons.Count - 1)
                            {
                                // A row with no field keeps its comparison combo hidden, so the
                                // move drops to that row's field instead.
                                if (this.Fields[index + 1].SelectedField == null)
                                {
                                    this.SelectedComparison = null;
                                    this.SelectedField = this.Fields[index + 1];
                                }
                                else
                                {
                                    this.SelectedComparison = this.Comparisons[index + 1];
                                }

                                x = true;
                            }
                            else if (!held)
                            {
                                this.SelectedComparison = null;
                                this._btnApply.Focus();
                                x = true;
                            }
                        }
                        else
                        {
                            x = this.SelectedComparison.OnDown(held);
                        }
                    }
                    else if (this.SelectedValue != null)
                    {
                        var index = this.Values.IndexOf(this.SelectedValue);
                        if (index < this.Values.Count - 1)
                        {
                            // Same choice as in OnUp, for the next row: its value if its
                            // comparison takes one, else its field if none is set, else its
                            // comparison.
                            var type = this.Comparisons[index + 1].SelectedFieldComparisonType;
                            if (type?.ValueAccepted ?? false)
                            {
                                this.SelectedValue = this.Values[index + 1];
                            }
                            else if (this.Fields[index + 1].SelectedField == null)
                            {
                                this.SelectedValue = null;
                                this.SelectedField = this.Fields[index + 1];
                            }
                            else
                            {
                                this.SelectedValue = null;
                                this.SelectedComparison = this.Comparisons[index + 1];
                            }

                            x = true;
                        }
                        else if (!held)
                        {
                            this.SelectedValue = null;
                            this._btnApply.Focus();
                            x = true;
                        }
                    }
                }
                else
                {
                    this._btnApply.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    this.SelectedField = this.Fields[0];
                    x = true;
                }
            }, DispatcherPriority.Input);

            return x;
        }

        /// <summary>
        /// Moves one column left within the same row: from value to comparison and from comparison
        /// to field. The new cell is set before the old one is cleared. With the field column
        /// active, or nothing active, Left is unhandled and false is returned.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (this.SelectedValue != null)
            {
                var index = this.Values.IndexOf(this.SelectedValue);
                this.SelectedComparison = this.Comparisons[index];
                this.SelectedValue = null;
                return true;
            }
            else if (this.SelectedComparison != null)
            {
                var index = this.Comparisons.IndexOf(this.SelectedComparison);
                this.SelectedField = this.Fields[index];
                this.SelectedComparison = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves one column right only when the target can be used. It goes from a field to its
        /// comparison once a field is chosen, and from a comparison to its value only if the chosen
        /// comparison takes a value. Otherwise Right is unhandled and false is returned.
        /// </summary>
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (this.SelectedField != null)
            {
                if (this.SelectedField.SelectedField != null)
                {
                    var index = this.Fields.IndexOf(this.SelectedField);
                    this.SelectedComparison = this.Comparisons[index];
                    this.SelectedField = null;

                    return true;
                }
            }
            else if (this.SelectedComparison != null)
            {
                var type = this.SelectedComparison.SelectedFieldComparisonType;
                if (type != null && type.ValueAccepted)
                {
                    var index = this.Comparisons.IndexOf(this.SelectedComparison);
                    this.SelectedValue = this.Values[index];
                    this.SelectedComparison = null;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Paging does nothing in this popup and reports false.
        /// </summary>
        public override bool OnPageDown()
        {
            return false;
        }

        public override bool OnPageUp()
        {
            return false;
        }

        /// <summary>
        /// Looks up the three list boxes and the Apply button by name inside the view's content.
        /// The view must therefore be a UserControl whose Content is a FrameworkElement carrying
        /// those names; otherwise the fields stay null. Each list gets the same scroll-sync
        /// handler, a click on Apply runs the Enter path, and sizes are then set from the screen
        /// height.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if ((this.View as UserControl)?.Content is FrameworkElement root)
            {
                this._lstFields = root.FindName("Fields") as ListBox;
                this._lstComparisons = root.FindName("Comparisons") as ListBox;
                this._lstValues = root.FindName("Values") as ListBox;
                this._btnApply = root.FindName("Apply") as Button;

                if (this._lstFields != null)
                {
                    this._lstFields.SelectionChanged += this.OnSelectionChanged;
                }

                if (this._lstComparisons != null)
                {
                    this._lstComparisons.SelectionChanged += this.OnSelectionChanged;
                }

                if (this._lstValues != null)
                {
                    this._lstValues.SelectionChanged += this.OnSelectionChanged;
                }

                if (this._btnApply != null)
                {
                    this._btnApply.Click += this.OnApplyClick;
                }

                this.Remeasure();
            }
        }

        /// <summary>
        /// Keeps the three columns scrolled to the same row. After bringing the selected item into
        /// view, it scrolls the item at the same index in each other list into view. The
        /// Items.Count check skips a list too short for that index, and a cleared selection, with
        /// SelectedItem null, does nothing.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (sender is ListBox listbox && listbox.SelectedItem != null)
            {
                listbox.ScrollIntoView(listbox.SelectedItem);

                if (this._lstFields != null && listbox != this._lstFields &&
                    this._lstFields.Items.Count > listbox.SelectedIndex)
                {
                    this._lstFields.ScrollIntoView(this._lstFields.Items[listbox.SelectedIndex]);
                }

                if (this._lstComparisons != null && listbox != this._lstComparisons &&
                    this._lstComparisons.Items.Count > listbox.SelectedIndex)
                {
                    this._lstComparisons.ScrollIntoView(this._lstComparisons.Items[listbox.SelectedIndex]);
                }

                if (this._lstValues != null && listbox != this._lstValues &&
                    this._lstValues.Items.Count > listbox.SelectedIndex)
                {
                    this._lstValues.ScrollIntoView(this._lstValues.Items[listbox.SelectedIndex]);
                }
            }
        }

        /// <summary>
        /// Sizes text and margins as fractions of the screen height. For a screen 1080 pixels high,
        /// h is 1080, which gives a font size of 1080 / 32.5 ≈ 33.2, a left margin of 1080 / 94.75
        /// ≈ 11.4 and a top margin of 1080 * 5 / 900 = 6. Each row's view models then remeasure
        /// themselves.
        /// </summary>
        public override void Remeasure()
        {
            var h = WpfTools.ScreenHeight;

            if ((this.View as UserControl)?.Content is FrameworkElement root)
            {
                if (root.FindName("FieldHeaderText") is TextBlock tblFieldHeader)
                {
                    tblFieldHeader.FontSize = h / 32.5;
                    tblFieldHeader.Margin = new Thickness(h / 94.75,
                                                      h * 5 / 900,
                                                      0, 0);
                }

                if (root.FindName("ComparisonHeaderText") is TextBlock tblComparisonHeader)
                {
                    tblComparisonHeader.FontSize = h / 32.5;
                    tblComparisonHeader.Margin = new Thickness(h / 94.75,
                                                            h * 5 / 900,
                                                            0, 0);
                }


                if (root.FindName("ValueHeaderText") is TextBlock tblValueHeader)
                {
                    tblValueHeader.FontSize = h / 32.5;
                    tblValueHeader.Margin = new Thickness(h / 94.75,
                                                          h * 5 / 900,
                                                          0, 0);
                }

                if (root.FindName("Apply") is Button btnApply)
                {
                    btnApply.FontSize = h / 32.5;
                    btnApply.Margin = new Thickness(h / 94.75);
                }
            }

            // These use the controls found in AttachView. Before the view is attached they are
            // null and these steps are skipped, while the header and button lookups above are
            // repeated on each call.
            if (_lstFields != null)
            {
                _lstFields.FontSize = h / 32.5;
            }

            if (_lstComparisons != null)
            {
                _lstComparisons.FontSize = h / 32.5;
            }

            if (_lstValues != null)
            {
                _lstValues.FontSize = h / 32.5;
            }

            if (Fields != null)
            {
                foreach (var field in Fields)
                {
                    field.Remeasure();
                }
            }

            if (Comparisons != null)
            {
                foreach (var comparison in Comparisons)
                {
                    comparison.Remeasure();
                }
            }

            if (Values != null)
            {
                foreach (var value in Values)
                {
                    value.Remeasure();
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Appends one blank row to all three collections together, which keeps them the same
        /// length. Unlike restored rows, this row gets its handlers and SubsequentChange before it
        /// is added, and no field, comparison or value is assigned to it.
        /// </summary>
        private void AddEmptyFilterChoice()
        {
            var newFilterField = new FilterFieldViewModel();
            newFilterField.SelectedFieldChanged += OnSelectedFieldChanged;
            newFilterField.ComboClosed += OnFieldComboClosed;
            // The comparison combo isn't made visible here. ApplyFieldChoice shows it once a field
            // is picked.
            newFilterField.SubsequentChange = true;
            this.Fields.Add(newFilterField);

            var newFilterComparison = new FilterComparisonViewModel();
            newFilterComparison.SelectedComparisonTypeChanged += OnSelectedComparisonTypeChanged;
            newFilterComparison.ComboClosed += OnComparisonComboClosed;
            newFilterComparison.SubsequentChange = true;
            this.Comparisons.Add(newFilterComparison);

            var newFilterValue = new FilterValueViewModel();
            this.Values.Add(newFilterValue);
        }

        /// <summary>
        /// Receives the final comparison picked from an open combo.
        /// </summary>
        private void OnComparisonComboClosed(object sender, FieldComparisonType comparison)
        {
            var newFilterComp = (FilterComparisonViewModel)sender;

            this.ApplyComparisonChoice(newFilterComp, comparison);
        }

        /// <summary>
        /// Changes while the combo is open come from moving through its options and are ignored.
        /// The final choice arrives through ComboClosed and OnComparisonComboClosed.
        /// </summary>
        private void OnSelectedComparisonTypeChanged(object sender, FieldComparisonType comparison)
        {
            var newFilterComp = (FilterComparisonViewModel)sender;

            if (!newFilterComp.ComboOpen)
            {
                this.ApplyComparisonChoice(newFilterComp, comparison);
            }
        }

        /// <summary>
        /// Fills in the row's value for a newly chosen comparison. For a row whose SubsequentChange
        /// is false, the first call only sets the flag and changes nothing; every row built in this
        /// class already has it set. A comparison that takes no value puts the LabelUnused text in
        /// the value column. Otherwise the value is the comparison's default, else the field's
        /// default, else empty, and the value cell becomes active. For example, a comparison with
        /// an empty default on a field whose default is 5 gives 5.
        /// </summary>
        private void ApplyComparisonChoice(FilterComparisonViewModel newFilterComp, FieldComparisonType comparison)
        {
            if (newFilterComp.SubsequentChange)
            {
                var index = this.Comparisons.IndexOf(newFilterComp);
                if (comparison != null)
                {
                    var field = this.Fields[index].SelectedField;

                    if (!comparison.ValueAccepted)
                    {
                        this.Values[index].Value = Unbroken.ValtaLor.Properties.Strings.LabelUnused;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(comparison.DefaultValue))
                        {
                            this.Values[index].Value = comparison.DefaultValue;
                        }
                        else if (!string.IsNullOrEmpty(field?.DefaultValue))
                        {
                            this.Values[index].Value = field.DefaultValue;
                        }
                        else
                        {
                            this.Values[index].Value = string.Empty;
                        }

                        this.SelectedField = null;
                        this.SelectedComparison = null;
                        this.SelectedValue = this.Values[index];
                    }
                }
                else
                {
                    // A cleared comparison empties the value text but leaves the active cell where
                    // it is.
                    this.Values[index].Value = string.Empty;
                }
            }
            else
            {
                newFilterComp.SubsequentChange = true;
            }
        }

        /// <summary>
        /// Receives the final field picked from an open combo.
        /// </summary>
        private void OnFieldComboClosed(object sender, Field field)
        {
            var newFilterField = (FilterFieldViewModel)sender;

            this.ApplyFieldChoice(newFilterField, field);
        }

        /// <summary>
        /// Same rule as OnSelectedComparisonTypeChanged: only a change made with the combo closed
        /// is acted on here, and the final pick from an open combo comes through OnFieldComboClosed.
        /// </summary>
        private void OnSelectedFieldChanged(object sender, Field field)
        {
            var newFilterField = (FilterFieldViewModel)sender;

            if (!newFilterField.ComboOpen)
            {
                this.ApplyFieldChoice(newFilterField, field);
            }
        }

        /// <summary>
        /// Reacts to a new field choice on a row. Choosing a field on the last row first appends a
        /// new blank row, which keeps a free row at the bottom. The index is read before that
        /// append, so it still points at the edited row. The comparison combo is then shown,
        /// populated for the field and set to the field's default comparison. The active cell then
        /// skips to the value when that default takes one, and otherwise goes to the comparison.
        /// </summary>
        private void ApplyFieldChoice(FilterFieldViewModel newFilterField, Field field)
        {
            if (newFilterField.SubsequentChange)
            {
                var newFielfIndex = this.Fields.IndexOf(newFilterField);

                if (newFielfIndex == this.Fields.Count - 1 && field != null)
                {
                    this.AddEmptyFilterChoice();
                }

                if (field != null)
                {
                    this.Comparisons[newFielfIndex].ComboVisibility = Visibility.Visible;
                    this.Comparisons[newFielfIndex].PopulateComparisonTypesForField(field);
                    // The default comparison is found by DefaultComparisonTypeKey and assigned by
                    // its label, the same way the constructor restores saved comparisons.
                    this.Comparisons[newFielfIndex].SelectedComparisonType =
                            FieldComparisonTypes.GetDictionary()[field.DefaultComparisonTypeKey].Label;
                    this.SelectedField = null;
                    if (this.Comparisons[newFielfIndex].SelectedFieldComparisonType != null &&
                            this.Comparisons[newFielfIndex].SelectedFieldComparisonType.ValueAccepted)
                    {
                        this.SelectedValue = this.Values[newFielfIndex];
                        this.SelectedComparison = null;
                    }
                    else
                    {
                        this.SelectedComparison = this.Comparisons[newFielfIndex];
                        this.SelectedValue = null;
                    }
                }
                else
                {
                    // Clearing the field hides the row's comparison combo but leaves its
                    // comparison and value in place. GetFilterList skips the row because its field
                    // is null.
                    this.Comparisons[newFielfIndex].ComboVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                newFilterField.SubsequentChange = true;
            }
        }

        /// <summary>
        /// A click goes through OnEnter, whose apply branch acts only while the Apply button has
        /// keyboard focus.
        /// </summary>
        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            this.OnEnter();
        }

        #endregion
    }
}
