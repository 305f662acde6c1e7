using System;
using System.Windows;

using Caliburn.Micro;

using Unbroken.ValtaLor.Windows.BigBox.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Subclasses copy RequiresPremium from their options item and size their controls in AttachView
    /// from the stored View.
    /// </summary>
    public abstract class OptionsMenuItemViewModelBase : PropertyChangedBase, IViewAware
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether this menu item requires premium to use.
        /// </summary>
        public bool RequiresPremium { get; protected set; }

        /// <summary>
        /// Gets or sets the options item.
        /// </summary>
        public IOptionsItem OptionsItem { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// The result goes back to the caller on Enter. Premium-locked items return true.
        /// </summary>
        public abstract bool OnEnter();

        #endregion

        #region IViewAware

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public object View { get; protected set; }

        /// <summary>
        /// Overrides call this first, because they read View right afterwards to size their
        /// controls.
        /// </summary>
        public virtual void AttachView(object view, object context = null)
        {
            View = view;
        }

        public object GetView(object context = null)
        {
            return View;
        }

        #endregion
    }
}
