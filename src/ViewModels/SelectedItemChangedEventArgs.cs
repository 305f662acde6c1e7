using System;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Raised when a list's selection changes. InitialSelection marks a selection the list made by
    /// itself (its first item, or the index entry opened for the current item), not a user move.
    /// </summary>
    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(bool initialSelection)
        {
            InitialSelection = initialSelection;
        }

        public bool InitialSelection { get; }
    }
}
