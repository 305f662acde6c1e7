/*
 * Builds a theme browser: a root page of five category rows (installed, installed with updates,
 * most popular, new or updated, all available), each holding its own sorted list, plus a details
 * panel for the selected theme. The constructor splits the supplied themes into those lists and
 * may open straight into one category. Navigation arrives as OnEnter, OnEscape, OnUp and OnDown
 * calls: Enter on a category row swaps Themes to that row's children, Escape goes back to the root
 * or closes the page, and Up and Down move the selection with wrap-around. A change to
 * SelectedTheme queues delayed work that builds a ThemeDetailsViewModel only if the selection is
 * still the same 500 ms later, and m_IgnoreSetSelected and m_FirstActivate carry an Enter press
 * made during that wait. While the details panel is active, input is passed on to it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Caliburn.Micro;
using CefSharp;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Themes;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using UPF;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class ThemeManagerViewModel : ChildViewModelBase
    {
        ThemeViewModel m_SelectedTheme;
        /// <summary>
        /// The five category lists are filled once in the constructor and never rebuilt here; the
        /// root rows in m_GeneralThemeItems hold references to these same collections as their
        /// children.
        /// </summary>
        readonly BindableCollection<ThemeViewModel> m_AvailableThemes = new BindableCollection<ThemeViewModel>();
        readonly BindableCollection<ThemeViewModel> m_InstalledThemes = new BindableCollection<ThemeViewModel>();
        readonly BindableCollection<ThemeViewModel> m_InstalledThemesWithUpdates = new BindableCollection<ThemeViewModel>();
        readonly BindableCollection<ThemeViewModel> m_AvailableThemesNewOrUpdated = new BindableCollection<ThemeViewModel>();
        readonly BindableCollection<ThemeViewModel> m_AvailableThemesPopular = new BindableCollection<ThemeViewModel>();

        /// <summary>
        /// Root page rows. Their Theme is not set, so OnEscape treats a selection with a null Theme
        /// as being on the root page.
        /// </summary>
        readonly BindableCollection<ThemeViewModel> m_GeneralThemeItems = new BindableCollection<ThemeViewModel>();
        /// <summary>
        /// The list currently shown: either m_GeneralThemeItems or one of the category collections,
        /// swapped through the Themes setter.
        /// </summary>
        BindableCollection<ThemeViewModel> m_ThemeItems;
        /// <summary>
        /// Title of the root page, restored by OnEscape when leaving a category.
        /// </summary>
        readonly string m_InitialTitle;
        string m_Title;
        ThemeDetailsViewModel m_ThemeDetails;
        readonly bool m_StartUp;
        readonly bool m_Pause;

        /// <summary>
        /// Cached only by reading ThemeDetailsTransitionSelector; until that getter runs it stays
        /// null and the Forward updates in the navigation methods are skipped.
        /// </summary>
        TransitionSelector m_ThemeDetailsTransitionSelector;

        /// <summary>
        /// True from a SelectedTheme change until its delayed details work finishes; OnEnter defers
        /// while it is set.
        /// </summary>
        bool m_IgnoreSetSelected;

        /// <summary>
        /// Records an Enter press that came in while a selection was pending, so the delayed work
        /// can replay OnEnter once.
        /// </summary>
        bool m_FirstActivate;

        /// <summary>
        /// Theme name to select at start; matched by exact Name, falling back to the first item
        /// when absent or not found.
        /// </summary>
        readonly string m_InitialSelected;


        public ThemeManagerViewModel(IEnumerable<Theme> themes, string title, bool showInstalled, bool showAvailable, bool showInstalledThemesWithUpdates, bool showAvailableThemesNewOrUpdated, bool showAvailableThemesPopular, bool startup, bool pause, string themeNameToSelect)
        {
            m_StartUp = startup;
            m_Pause = pause;
            m_InitialSelected = themeNameToSelect;

            // Materialised once because the sequence is enumerated five times below.
            themes = themes.ToList();
            foreach (var t in themes.Where(t => t.Installed).OrderBy(t => t.Name))
                InstalledThemes.Add(new ThemeViewModel(t));

            foreach (var t in themes.Where(t => !t.Installed).OrderBy(t => t.Name))
                AvailableThemes.Add(new ThemeViewModel(t));

            // An installed theme counts as updatable only when a newer version exists, or when no
            // installed version is recorded but a latest applicable version is.
            foreach (var t in themes.Where(t => t.Installed && t.LatestApplicableVersion != null &&
		    (t.InstalledVersion == null || t.InstalledVersion < t.LatestApplicableVersionNumber)).OrderBy(t => t.Name))
                InstalledThemesWithUpdates.Add(new ThemeViewModel(t));

            // Newest approvals first, capped at 20; themes with no applicable version sort as
            // DateTime.MinValue and so land last.
            foreach (var t in themes.Where(t => !t.Installed).OrderByDescending(t => t.LatestApplicableVersion?.DateApproved ?? DateTime.MinValue).Take(20))
                AvailableThemesNewOrUpdated.Add(new ThemeViewModel(t));

            foreach (var t in themes.Where(t => !t.Installed).OrderByDescending(t => t.Popularity).Take(20))
                AvailableThemesPopular.Add(new ThemeViewModel(t));

            // Each root row gets a label with its count, an upper-cased title shown when the row
            // is entered, and the category list as its children.
            m_GeneralThemeItems.Add(new ThemeViewModel((string.Format(CultureInfo.CurrentCulture, Strings.LabelInstalledThemesWithCount, InstalledThemes.Count)), string.Format(CultureInfo.CurrentCulture, Strings.LabelInstalledThemes).ToUpper(CultureInfo.CurrentCulture), InstalledThemes));
            m_GeneralThemeItems.Add(new ThemeViewModel((string.Format(CultureInfo.CurrentCulture, Strings.LabelInstalledWithUpdatesThemesWithCount, InstalledThemesWithUpdates.Count)), string.Format(CultureInfo.CurrentCulture, Strings.LabelInstalledWithUpdatesThemes).ToUpper(CultureInfo.CurrentCulture), InstalledThemesWithUpdates));
            m_GeneralThemeItems.Add(new ThemeViewModel((string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableMostPopularThemesWithCount, AvailableThemesPopular.Count)), string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableMostPopularThemes).ToUpper(CultureInfo.CurrentCulture), AvailableThemesPopular));
            m_GeneralThemeItems.Add(new ThemeViewModel((string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableNewUpdatedThemesWithCount, AvailableThemesNewOrUpdated.Count)), string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableNewUpdatedThemes).ToUpper(CultureInfo.CurrentCulture), AvailableThemesNewOrUpdated));
            m_GeneralThemeItems.Add(new ThemeViewModel((string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableThemesWithCount, AvailableThemes.Count)), string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableThemes).ToUpper(CultureInfo.CurrentCulture), AvailableThemes));

            // The first category whose flag is set and whose list is non-empty wins, checked in
            // this order rather than parameter order; installed with updates is checked last.
            if (showInstalled && InstalledThemes.Count > 0)
            {
                m_InitialTitle = title.ToUpper(CultureInfo.CurrentCulture);
                m_Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelInstalledThemes).ToUpper(CultureInfo.CurrentCulture);
                m_ThemeItems = InstalledThemes;
                // Starts details on the theme named by themeNameToSelect, or on the list's first
                // theme when that name is empty or not in this list.
                m_ThemeDetails =
		  new ThemeDetailsViewModel(string.IsNullOrEmpty(m_InitialSelected) ? InstalledThemes[0].Theme : (InstalledThemes.FirstOrDefault(t => t.Name == (m_InitialSelected))?.Theme ?? InstalledThemes[0].Theme), this);
                return;
            }
            if (showAvailable && AvailableThemes.Count > 0)
            {
                m_InitialTitle = title.ToUpper(CultureInfo.CurrentCulture);
                m_Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableThemes).ToUpper(CultureInfo.CurrentCulture);
                m_ThemeItems = AvailableThemes;
                m_ThemeDetails =
		  new ThemeDetailsViewModel(string.IsNullOrEmpty(m_InitialSelected) ? AvailableThemes[0].Theme : (AvailableThemes.FirstOrDefault(t => t.Name == (m_InitialSelected))?.Theme ?? AvailableThemes[0].Theme), this);
                return;
            }
            if (showAvailableThemesNewOrUpdated && AvailableThemesNewOrUpdated.Count > 0)
            {
                m_InitialTitle = title.ToUpper(CultureInfo.CurrentCulture);
                m_Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableNewUpdatedThemes).ToUpper(CultureInfo.CurrentCulture);
                m_ThemeItems = AvailableThemesNewOrUpdated;
                m_ThemeDetails =
		  new ThemeDetailsViewModel(string.IsNullOrEmpty(m_InitialSelected) ? AvailableThemesNewOrUpdated[0].Theme : (AvailableThemesNewOrUpdated.FirstOrDefault(t => t.Name == (m_InitialSelected))?.Theme ?? AvailableThemesNewOrUpdated[0].Theme), this);
                return;
            }
            if (showAvailableThemesPopular && AvailableThemesPopular.Count > 0)
            {
                m_InitialTitle = title.ToUpper(CultureInfo.CurrentCulture);
                m_Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelAvailableMostPopularThemes).ToUpper(CultureInfo.CurrentCulture);
                m_ThemeItems = AvailableThemesPopular;
                m_ThemeDetails =
		  new ThemeDetailsViewModel(string.IsNullOrEmpty(m_InitialSelected) ? AvailableThemesPopular[0].Theme : (AvailableThemesPopular.FirstOrDefault(t => t.Name == (m_InitialSelected))?.Theme ?? AvailableThemesPopular[0].Theme), this);
                return;
            }
            if (showInstalledThemesWithUpdates && InstalledThemesWithUpdates.Count > 0)
            {
                m_InitialTitle = title.ToUpper(CultureInfo.CurrentCulture);
                m_Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelInstalledWithUpdatesThemes).ToUpper(CultureInfo.CurrentCulture);
                m_ThemeItems = InstalledThemesWithUpdates;
                m_ThemeDetails =
		  new ThemeDetailsViewModel(string.IsNullOrEmpty(m_InitialSelected) ? InstalledThemesWithUpdates[0].Theme : (InstalledThemesWithUpdates.FirstOrDefault(t => t.Name == (m_InitialSelected))?.Theme ?? InstalledThemesWithUpdates[0].Theme), this);
                return;
            }
            // No category matched, so the page opens on the root rows with no details panel.
            m_Title = m_InitialTitle = title.ToUpper(CultureInfo.CurrentCulture);
            m_ThemeItems = m_GeneralThemeItems;
        }

        ~ThemeManagerViewModel()
        {
            // Called from the finalizer, so disposing is false and m_ThemeDetails is left alone.
            Dispose(false);
        }

        public TransitionSelector ThemeDetailsTransitionSelector
        {
            get
            {
                // Re-reads the transition from the current theme-specific settings on every get
                // and caches it for the Forward flag set during navigation.
                return m_ThemeDetailsTransitionSelector =
		  Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GameDetailsTransition);
            }
        }

        public BindableCollection<ThemeViewModel> AvailableThemes
        {
            get { return m_AvailableThemes; }
        }

        public BindableCollection<ThemeViewModel> InstalledThemes
        {
            get { return m_InstalledThemes; }
        }

        public BindableCollection<ThemeViewModel> InstalledThemesWithUpdates
        {
            get { return m_InstalledThemesWithUpdates; }
        }

        public BindableCollection<ThemeViewModel> AvailableThemesNewOrUpdated
        {
            get { return m_AvailableThemesNewOrUpdated; }
        }

        public BindableCollection<ThemeViewModel> AvailableThemesPopular
        {
            get { return m_AvailableThemesPopular; }
        }

        public bool Startup
        {
            get { return m_StartUp; }
        }

        public bool Pause
        {
            get { return m_Pause; }
        }

        public string Title
        {
            get { return m_Title; }
            set
            {
                if (m_Title == value) return;
                m_Title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public BindableCollection<ThemeViewModel> Themes
        {
            get { return m_ThemeItems; }
            set
            {
                // Setting the same list again does nothing, so selection and details survive.
                if (m_ThemeItems == value) return;
                m_ThemeItems = value;
                // Selection and details are cleared before the change notice so the view never
                // pairs the new list with an old selection.
                SelectedTheme = null;
                ThemeDetails = null;

                NotifyOfPropertyChange(() => Themes);

                if (value?.Count > 0)
                {
		    // Setting SelectedTheme also queues the delayed details work, which rebuilds details
		    // for this item again after 500 ms.
		    SelectedTheme = value[0];
                    // Root rows have no Theme, so no details panel is built for them.
                    ThemeDetails = value[0]?.Theme == null ? null : new ThemeDetailsViewModel(value[0].Theme, this);
                }
            }
        }

        public ThemeViewModel SelectedTheme
        {
            get { 
	      // Lazily picks a selection when none is set: the initial name if found in the current
	      // list, otherwise the first item; an empty list leaves it null.
	      if(m_SelectedTheme==null && Themes.Count>0) {
		m_IgnoreSetSelected=false;
		m_SelectedTheme = string.IsNullOrEmpty(m_InitialSelected) ? Themes[0]
		  : (Themes.FirstOrDefault(IsInitialSelected) ?? Themes[0]);
		return m_SelectedTheme;
	      }
	      return m_SelectedTheme;
	    }
            set
            {
                if (m_SelectedTheme == value) return;
                // Marks a pending change so OnEnter waits until details for this selection exist.
                m_IgnoreSetSelected = true;
                m_SelectedTheme = value;
                NotifyOfPropertyChange(() => SelectedTheme);
                // Debounce: after a 500 ms sleep, details are built only if the selection has not
                // moved in the meantime. Scrolling past five items quickly builds details just for
                // the last one, since each earlier callback sees a different m_SelectedTheme and
                // returns.
                Threading.PriorityQueue(delegate() {
                        Thread.Sleep(500);

                        if (m_SelectedTheme != value) return;
			ThemeDetails = value?.Theme == null ? null : new ThemeDetailsViewModel(m_SelectedTheme.Theme, this);
			m_IgnoreSetSelected = false;
		        // Replays an Enter that was pressed during the wait, now that ThemeDetails is
		        // ready.
		        if(m_FirstActivate) {
			  m_FirstActivate = false;
			  // With this invoked from a seperate thread there appears to be some condition
			  // which unbalances the CEF message queue.
			  // So we get the UI thread to call OnEnter
			  Threading.Invoke(() => OnEnter(), DispatcherPriority.Input);
			}
                    });
            }
        }

        bool IsInitialSelected(ThemeViewModel theme) {
	  return theme.Name == m_InitialSelected;
	}
	
        public ThemeDetailsViewModel ThemeDetails
        {
            get { return m_ThemeDetails; }
            set
            {
                if (m_ThemeDetails == value) return;
                // The outgoing details are disposed before the replacement is stored, so each
                // details object is disposed once when replaced.
                m_ThemeDetails?.Dispose();
                m_ThemeDetails = value;
                NotifyOfPropertyChange(() => ThemeDetails);
                // ThemeDetailsView depends on ThemeDetails, so it is raised too, making the view
                // re-read it and bind a fresh view.
                NotifyOfPropertyChange(() => ThemeDetailsView);
            }
        }

        public UIElement ThemeDetailsView
        {
            get
            {
                if (ThemeDetails == null) return null;
                // Locates and binds a new view on every read; returns null when there are no
                // details.
                var v = ViewLocator.LocateForModel(ThemeDetails, null, null);
                ViewModelBinder.Bind(ThemeDetails, v, null);

                return v;
            }
        }

        public override bool OnEnter()
        {
            // An active details panel takes Enter first.
            if (ThemeDetails?.Active ?? false) return ThemeDetails.OnEnter();

            // During a pending selection the press is only recorded in m_FirstActivate and
            // reported as handled; the delayed work calls OnEnter again.
            if (!m_IgnoreSetSelected)
            {
                if (m_ThemeDetailsTransitionSelector is ForwardBackwardTransitionSelector fbts) fbts.Forward = true;
                if (SelectedTheme == null) return false;

                var children = SelectedTheme.Children;
                // A theme row has no children: Enter opens its details panel when one exists,
                // otherwise it is not handled.
                if (!(children?.Count > 0))
                {
                    if (ThemeDetails != null)
                    {
                        ThemeDetails.Active = true;
                        return true;
                    }

                    return false;
                }

                // A category row: drill into its list, which also selects the first child and
                // builds its details.
                Title = SelectedTheme.ChildrenTitle;
                Themes = SelectedTheme.Children;
            }
	    else
	      m_FirstActivate = true;
            return true;
        }

        public override bool OnEscape(bool held)
        {
            if (ThemeDetails?.Active ?? false)
            {
                ThemeDetails.Active = false;
                return true;
            }

            // Below this point Escape moves backward, so the transition plays in reverse.
            if (m_ThemeDetailsTransitionSelector is ForwardBackwardTransitionSelector fbts2) fbts2.Forward = false;
            // A null Theme means a root row or an empty list, so Escape leaves the page and
            // disposes this view model.
            if (SelectedTheme?.Theme == null)
            {
                // At theme root page
                App.MainViewModel?.ShowSystem(true);
                base.Dispose();
                return true;
            }

            // Inside a category, Escape returns to the root rows, even when the page was opened
            // straight into that category.
            Title = m_InitialTitle;
            Themes = m_GeneralThemeItems;

            return true;
        }

        public override bool OnPageDown()
        {
            // Page keys are not handled here.
            return false;
        }

        public override bool OnPageUp()
        {
            return false;
        }
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            // Left and right only mean something inside an active details panel.
            return (ThemeDetails?.Active ?? false) && ThemeDetails.OnLeft(held, onlyLeftPressed);
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            return (ThemeDetails?.Active ?? false) && ThemeDetails.OnRight(held, onlyRightPressed);
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (ThemeDetails?.Active ?? false) return ThemeDetails.OnUp(held, onlyUpPressed);

            if (m_ThemeDetailsTransitionSelector is ForwardBackwardTransitionSelector fbts) fbts.Forward = true;

            // IndexOf gives -1 when the selection is not in the list, which the check below treats
            // like the top.
            var idx = Themes.IndexOf(SelectedTheme);
            // At the top a fresh press wraps to the bottom; with 5 items index 0 goes to 4. A held
            // key stops at the top and returns false.
            if (idx <= 0)
            {
                if (!held && Themes.Count > 0)
                {
                    SelectedTheme = Themes[Themes.Count - 1];
                    return true;
                }

                return false;
            }

            SelectedTheme = Themes[idx - 1];
            return true;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (ThemeDetails?.Active ?? false) return ThemeDetails.OnDown(held, onlyDownPressed);

            if (m_ThemeDetailsTransitionSelector is ForwardBackwardTransitionSelector fbts2) fbts2.Forward = false;

            var idx = Themes.IndexOf(SelectedTheme);
            // At the bottom a fresh press wraps to the top; with 5 items index 4 goes to 0. With
            // an empty list idx is -1, which equals Count - 1, so it returns false.
            if (idx >= Themes.Count - 1)
            {
                if (held || Themes.Count <= 0) return false;
                SelectedTheme = Themes[0];
                return true;
            }

            SelectedTheme = Themes[idx + 1];
            return true;
        }

        public override void Remeasure()
        {
            if ((this.View as UserControl)?.Content is not FrameworkElement content)
                return;

            // Title sizes scale with screen height; at 1080 the font is about 33.2, padding left
            // 11.4, right 17.1 and bottom 5.7, and the top and bottom margins about 11.9.
            var screenHeight = WpfTools.ScreenHeight;

            if (content.FindName("Title") is TextBlock title)
            {
                title.FontSize = screenHeight / 32.5;
                title.Padding = new Thickness(screenHeight / 94.75, 0, screenHeight / 63.167, screenHeight / 189.5);
                title.Margin = new Thickness(0, screenHeight / 90.96, 0, screenHeight / 90.96);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the details panel is released only on an explicit
            // dispose, not from the finalizer.
            base.Dispose(disposing);

            if (!disposing)
                return;

            m_ThemeDetails?.Dispose();
            m_ThemeDetails = null;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if ((this.View as UserControl)?.Content is not FrameworkElement content)
                return;

            // Keeps the selected item visible whenever the list's selection changes, including a
            // wrap from last to first.
            if (content.FindName("Themes") is ListBox themes)
                themes.SelectionChanged += (sender, args) =>
                {
                    if (sender is ListBox listBox)
                        listBox.ScrollIntoView(listBox.SelectedItem);
                };
        }
    }
}
