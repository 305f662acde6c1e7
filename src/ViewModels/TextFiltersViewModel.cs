/*
 * Presents a list of filters in a ListBox named "Filters" and keeps the view model and that list
 * in step. AttachView hooks selection changes on the "Filters" and "Index" lists and sizes the UI
 * from the screen height. OnActivated pushes the current SelectedFilter into the list on the
 * dispatcher. Up/down moves play a move sound depending on attract mode and the BigBox settings.
 * Paging jumps by the number of rows the list can show; that count is measured once on the
 * dispatcher and then cached.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels {
    public class TextFiltersViewModel : FiltersViewModelBase {

        

        public TextFiltersViewModel(FilterType filterType) : base(filterType) {

            this.indexEnabled = true;
        }

        /// <summary>
        /// Cached count of rows the filters list can show. Zero means not measured yet; once it is
        /// nonzero it is never measured again.
        /// </summary>
        private int visibleRowCount;

        private int GetVisibleRowCount()
        {
            if (this.visibleRowCount != 0)
            {
                return visibleRowCount;
            }
            // Measures synchronously on the dispatcher at Input priority. visibleRowCount stays 0 if
            // no list is found.
            Threading.Invoke(MeasureVisibleRowCount, DispatcherPriority.Input);
            return this.visibleRowCount;
        }

        public override void Remeasure() {

            var view = (UserControl)base.View;
            var uiRoot = view?.Content as FrameworkElement;

            if (uiRoot == null) {
                return;
            }

            // Every size is a fraction of the screen height. For example, a height of 1080 gives a
            // title font size of 1080 / 32.5 ≈ 33.2.
            double height = WpfTools.ScreenHeight;

            var title = uiRoot.FindName("Title") as TextBlock;
            if (title != null) {

                title.FontSize = height / 32.5;
                title.Padding = new Thickness(height / 94.75, 0.0, height / 63.167, height / 189.5);
                title.Margin = new Thickness(0.0, height / 90.96, 0.0, height / 90.96);
            }

            // Passes the remeasure on to each child view model that exists, so they rescale
            // together with the title.
            var details = this.DetailsViewModel;
            if (details != null) {
                details.Remeasure();
            }

            if (this.Filters != null) {
                foreach (var filter in this.Filters) {
                    filter.Remeasure();
                }
            }

            var topBoxes = this.TopBoxesViewModel;
            if (topBoxes != null) {
                topBoxes.Remeasure();
            }

            var bottomBoxes = this.BottomBoxesViewModel;
            if (bottomBoxes != null) {
                bottomBoxes.Remeasure();
            }
        }

        public override void OnActivated() {

            var mainModel = App.MainViewModel;

            if (mainModel != null) {

                var sound = mainModel.Sound;
                if (sound != null) {
                    sound.InitializeSounds(null);
                }
            }

            var marqueeModel = App.MarqueeViewModel;
            if (marqueeModel != null) {
                marqueeModel.SelectPlatform(this.SelectedPlatform);
            }

            this.NotifyOfPropertyChange(() => TitleVisibility);

            if (this.SelectedFilter != null) {
                // The list is updated on the dispatcher rather than here, so the selection is set
                // through UI-thread code.
                Threading.Invoke(SyncFiltersListSelection, DispatcherPriority.Input);
            }

            // Passes null when no filter is selected.
            LedBlinky.GameSelect(this.SelectedFilter?.Name);

            // Raised after activation so bindings on the index and count read fresh values.
            this.NotifyOfPropertyChange(() => SelectedItemIndex);
            this.NotifyOfPropertyChange(() => Count);
        }

        public override void OnMoveNext(bool held) {

            // OnDown reports whether the selection moved, so no sound plays at the ends of the
            // list. Theme-specific settings win; the global settings are used only when the theme
            // returns null.
            if (this.OnDown(held, true)) {

                var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ??
                               Root.DataManager.GetGlobalBigBoxSettings();

                if (!Root.StateManager.IsBigBoxInAttractMode) {

                    // Outside attract mode, a single press always plays the sound, but a held
                    // input plays it only if PlayMoveWhileInputHeld is set. In attract mode,
                    // PlayMoveInAttractMode decides.
                    if (held) {
                        if (settings?.PlayMoveWhileInputHeld == true) {
                            App.MainViewModel.Sound.PlayMove();
                        }
                    }
                    else {
                        App.MainViewModel.Sound.PlayMove();
                    }
                }
                else if (settings?.PlayMoveInAttractMode == true) {
                    App.MainViewModel.Sound.PlayMove();
                }
            }
        }

        public override void OnMovePrevious(bool held) {

            // Same sound rules as OnMoveNext, applied to upward moves.
            if (this.OnUp(held, true)) {

                var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ??
                               Root.DataManager.GetGlobalBigBoxSettings();

                if (!Root.StateManager.IsBigBoxInAttractMode) {

                    if (held) {
                        if (settings?.PlayMoveWhileInputHeld == true) {
                            App.MainViewModel.Sound.PlayMove();
                        }
                    }
                    else {
                        App.MainViewModel.Sound.PlayMove();
                    }
                }
                else if (settings?.PlayMoveInAttractMode == true) {
                    App.MainViewModel.Sound.PlayMove();
                }
            }
        }

        public override bool OnPageDown() {
            
            SetSelectorDirections(true);

            try {
                int SelectedFilterIndex = Filters.IndexOf(SelectedFilter);
                // Jumps forward one page and clamps at the last item. With 8 visible rows, 10
                // filters and index 5, 8 + 5 = 13 ≥ 10, so the last filter is chosen. With index
                // 1, Filters[9] is chosen. If the row count is still 0, the target is the current
                // filter and the method returns false.
                FilterViewModel ToBeSelected = (this.GetVisibleRowCount() + SelectedFilterIndex >= Filters.Count) ? Filters[Filters.Count - 1] : Filters[this.GetVisibleRowCount() + SelectedFilterIndex];
            
                // Returns false when nothing would change, for example when the last filter is
                // already selected.
                if (this.SelectedFilter == ToBeSelected) {
                    return false;
                }

                this.SelectedFilter = ToBeSelected;
                return true;
            } catch (ArgumentOutOfRangeException) {
                return false;
            }
            

        }

        public override bool OnPageUp() {

            SetSelectorDirections(false);

            try {
                int PreviousFilterIndex = Filters.IndexOf(SelectedFilter);
                int SelectedFilterIndex = PreviousFilterIndex;

                // Jumps back one page and clamps at the first item. With 8 visible rows, index 10
                // goes to index 2, while index 8 or below goes to index 0.
                var ToBeSelected = (PreviousFilterIndex > this.GetVisibleRowCount()) ? this.Filters[SelectedFilterIndex - this.GetVisibleRowCount()] : Filters[0];

                if (this.SelectedFilter == ToBeSelected) {
                    return false;
                }

                this.SelectedFilter = ToBeSelected;
                return true;
            } catch (ArgumentOutOfRangeException) {
                return false;
            }
        }

        public override void AttachView(object view, object context = null) {

            base.AttachView(view, context);

            var uiRoot = ((UserControl)base.View)?.Content as FrameworkElement;
            if (uiRoot == null) {
                return;
            }

            var lbFilters = uiRoot.FindName("Filters") as ListBox;
            if (lbFilters != null) {
                // Both lists share one handler, so either list's selection scrolls into view and
                // refreshes SelectedItemIndex.
                lbFilters.SelectionChanged += this.OnListSelectionChanged;
            }

            var lbIndex = uiRoot.FindName("Index") as ListBox;
            if (lbIndex != null) {
                lbIndex.SelectionChanged += this.OnListSelectionChanged;
            }

            // Runs after the base attach so that View and its content exist when sizes are
            // applied.
            this.Remeasure();
        }



        /// <summary>
        /// Keeps the newly selected item visible and tells bindings that SelectedItemIndex may have
        /// changed.
        /// </summary>
        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if ((sender as ListBox) is not null) {
                (sender as ListBox).ScrollIntoView((sender as ListBox).SelectedItem);
            }
            this.NotifyOfPropertyChange(() => this.SelectedItemIndex);
        }

        /// <summary>
        /// Finds the element named "Filters". If it is not itself a ListBox, looks in its logical
        /// tree for a ListBox named "CenteredLB". The count is left unchanged when neither is
        /// found.
        /// </summary>
        private void MeasureVisibleRowCount()
        {
            if ((UserControl)base.View is not null)
            {
                var uiRootList = ((UserControl)base.View)?.Content as FrameworkElement;
                if (uiRootList?.FindName("Filters") is DependencyObject ListBox)
                {
                    if (ListBox as ListBox is not null)
                    {
                        this.visibleRowCount = ListBoxHelper.GetNumberOfVerticalVisibleItems(ListBox as ListBox);
                    }
                    else if (LogicalTreeHelper.FindLogicalNode(ListBox, "CenteredLB") as ListBox is not null)
                    {
                        this.visibleRowCount = ListBoxHelper.GetNumberOfVerticalVisibleItems(LogicalTreeHelper.FindLogicalNode(ListBox, "CenteredLB") as ListBox);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the list's index from SelectedFilter. IndexOf gives -1 when the filter is not in
        /// Filters, which the ListBox treats as no selection.
        /// </summary>
        private void SyncFiltersListSelection()
        {var lbTemp = ((UserControl)base.View)?.Content as FrameworkElement;
            if (lbTemp?.FindName("Filters") as ListBox is not null)
            {
                (lbTemp.FindName("Filters") as ListBox).SelectedIndex = Filters.IndexOf(SelectedFilter);
            }
        }

    }

}
