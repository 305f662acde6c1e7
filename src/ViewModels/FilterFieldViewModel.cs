using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Converters;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class FilterFieldViewModel : PropertyChangedBase, IViewAware
    {
        #region Events
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public event EventHandler<Field> SelectedFieldChanged;

        public event EventHandler<Field> ComboClosed;
        #endregion

        #region Fields
        private readonly List<Field> m_Fields;
        private ComboBox m_Combo;
        private BindableCollection<string> m_FieldNames;
        private Border m_Border;
        private string m_SelectedFieldName;
        private bool m_SubsequentChange;
        #endregion

        public FilterFieldViewModel()
        {
            m_FieldNames = new BindableCollection<string>();
            // Fields are sorted by label, so the list order matches the order shown in the combo
            // after the blank entry.
            m_Fields = Fields.GetDictionary().Values
                .OrderBy(f => f.Label)
                .ToList();

            // The blank entry at index 0 shifts every label by one, so FieldNames[i + 1] is the
            // label of m_Fields[i].
            m_FieldNames.Add(string.Empty);
            foreach (var field in m_Fields)
            {
                m_FieldNames.Add(field.Label);
            }

        }

        #region Properties

        public BindableCollection<string> FieldNames
        {
            get => m_FieldNames;
            set => m_FieldNames = value;
        }

        public bool SubsequentChange
        {
            get { return m_SubsequentChange; }
            set { m_SubsequentChange = value; }
        }

        public Field SelectedField
        {
            // Returns the first field whose label equals the selected name, or null when nothing
            // matches, as for the blank entry or a null selection.
            get { return m_Fields.FirstOrDefault(IsSelectedField); }
        }

        public string SelectedFieldName
        {
            get { return m_SelectedFieldName; }
            set
            {
                m_SelectedFieldName = value;
                NotifyOfPropertyChange(() => SelectedFieldName);
            }
        }

        public object View { get; private set; }
        #endregion
        public virtual void AttachView(object view, object context = null)
        {
            View = view;

            // A view that is not a UserControl throws here, while a null view leaves both elements
            // null and every later member a no-op.
            var ele = ((UserControl)View)?.Content as FrameworkElement;

            // Find our fields, ready for size updates
            m_Combo = ele?.FindName("FieldNames") as ComboBox;
            m_Border = ele as Border;

            // Hook up event handlers
            if (m_Combo != null)
            {
                m_Combo.SelectionChanged += OnFieldSelected;
                m_Combo.DropDownClosed += OnDropDownClosed;
            }

            // And resize
            Remeasure();
        }

        public object GetView(object context = null)
        {
            return View;
        }

        public void Remeasure()
        {
            // First, to work out our resolution multiplier
            var screenHeight = WpfTools.ScreenHeight;
            var resolutionConverter = new ScaleWithResolutionConverter
            {
                SourceResolutionWidth = 2560,
                SourceResolutionHeight = 1440,
            };

            var fontScale = (double)resolutionConverter.Convert(3.166, typeof(double), null, CultureInfo.CurrentCulture);

            if (m_Border != null)
            {
                m_Border.Height = screenHeight / 13.6;
                m_Border.Padding = new Thickness(
                    screenHeight / 94.75,
                    screenHeight / 94.75,
                    screenHeight / 70.0,
                    screenHeight / 94.75);
            }

            if (m_Combo != null)
            {
                m_Combo.LayoutTransform = new ScaleTransform(fontScale, fontScale);
                m_Combo.FontSize = (double)resolutionConverter.Convert(15, typeof(double), null, CultureInfo.CurrentCulture);
            }
        }

        public bool ComboOpen
        {
            get
            {
                // Reads as closed until a combo has been found.
                return m_Combo?.IsDropDownOpen ?? false;
            }
            set
            {
                if (m_Combo != null)
                    m_Combo.IsDropDownOpen = value;
            }
        }

        /// <summary>
        /// This is used to handle if the enter key has been passed to this control.
        /// In our case we're going to toggle the combobox open or closed, and then
        /// return true.
        /// </summary>
        public bool OnEnter()
        {
            ComboOpen = !ComboOpen;
            // Always reports the key as handled.
            return true;
        }

        /// <summary>
        /// This is used to handle if the escape key has been passed to this control.
        /// In our case we're going to try and close the combobox, and then return
        /// true or false based on if that was successful.
        /// </summary>
        public bool OnEscape()
        {
            // Returns false when already closed, so the escape is left to the caller.
            if (!ComboOpen)
                return false;

            ComboOpen = false;
            return true;
        }

        /// <summary>
        /// This is used to handle if the up key has been passed to this control.
        /// In our case we're going to try and move the combobox selection up one.
        /// </summary>
        public bool OnUp(bool held)
        {
            if (ComboOpen)
            {
                // With no selection, the first step in either direction lands on the blank entry.
                if (SelectedFieldName == null)
                {
                    SelectedFieldName = FieldNames[0];
                    return true;
                }
                var index = FieldNames.IndexOf(SelectedFieldName);
                // A name missing from the list gives an index of -1. It wraps to the last entry
                // when the key is not held.
                if (index > 0)
                {
                    SelectedFieldName = FieldNames[index - 1];
                    return true;
                }

                // Wrapping only on a fresh press keeps a held key from cycling past the top.
                if (!held)
                {
                    SelectedFieldName = FieldNames[FieldNames.Count - 1];
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// This is used to handle if the down key has been passed to this control.
        /// In our case we're going to try and move the combobox selection down one.
        /// </summary>
        public bool OnDown(bool held)
        {
            if (!ComboOpen)
                return false;

            if (SelectedFieldName == null)
            {
                SelectedFieldName = FieldNames[0];
                return true;
            }
            var index = FieldNames.IndexOf(SelectedFieldName);
            // A held key stops at the bottom, and a fresh press wraps to the blank entry.
            if (index >= FieldNames.Count - 1)
            {
                if (!held)
                {
                    SelectedFieldName = FieldNames[0];
                    return true;
                }
                return false;
            }

            // A name missing from the list gives index -1, so this lands on the blank entry.
            SelectedFieldName = FieldNames[index + 1];
            return true;
        }

        /// <summary>
        /// This is used to handle if the control has been moved onto but not
        /// actually used yet, eg. moved to from a different field.
        /// </summary>
        public void FocusCombo()
        {
            // Focus is routed through Threading.Invoke at Input priority rather than set directly.
            Threading.Invoke(new Action(FocusPrivate), DispatcherPriority.Input);
        }

        private bool IsSelectedField(Field field)
        {
            return field.Label == SelectedFieldName;
        }

        #region Event handlers
        /// <summary>
        /// Event handler for when a combo selection has changed.
        /// </summary>
        private void OnFieldSelected(object sender, SelectionChangedEventArgs e)
        {
            SelectedFieldChanged?.Invoke(this, SelectedField);
        }

        /// <summary>
        /// Event handler for when a combo has been closed.
        /// </summary>
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            ComboClosed?.Invoke(this, SelectedField);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Actual implementation of the focus combo method.
        /// </summary>
        private void FocusPrivate()
        {
            m_Combo?.Focus();
        }
        #endregion
    }
}
