using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// The View Model for the Platform Marquee.
    /// </summary>
    public class PlatformMarqueeViewModel : PropertyChangedBase, IViewAware, IDisposable
    {
        /// <summary>
        /// The audio state of each video, saved while this instance is inactive.
        /// </summary>
        private readonly Dictionary<FlowVideo, bool> m_VideoAudioStates = new Dictionary<FlowVideo, bool>();
        /// <summary>
        /// Whether this instance has been disposed of.
        /// </summary>
        private bool m_IsDisposed;
        /// <summary>
        /// An parameter to hold the active value.
        /// </summary>
        private bool m_IsActive;
        /// <summary>
        /// An parameter to hold the selected platform.
        /// </summary>
        private Platform m_SelectedPlatform;
        /// <summary>
        /// An parameter to hold the view attach event.
        /// </summary>
        private EventHandler<ViewAttachedEventArgs> m_ViewAttached;
        /// <summary>
        /// An parameter to hold the view.
        /// </summary>
        private object m_View;
        /// <summary>
        /// Occurs when [view attached].
        /// </summary>
        public event EventHandler<ViewAttachedEventArgs> ViewAttached
        {
            // Lock-free subscribe. If another thread changes the field between the read and the
            // CompareExchange, the loop retries on the new value so no handler is lost.
            add
            {
                EventHandler<ViewAttachedEventArgs> eventHandler = this.m_ViewAttached;
                EventHandler<ViewAttachedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ViewAttachedEventArgs> value2 = (EventHandler<ViewAttachedEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ViewAttachedEventArgs>>(ref this.m_ViewAttached, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Same retry loop as add, so concurrent removals and additions don't overwrite each
            // other.
            remove
            {
                EventHandler<ViewAttachedEventArgs> eventHandler = this.m_ViewAttached;
                EventHandler<ViewAttachedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ViewAttachedEventArgs> value2 = (EventHandler<ViewAttachedEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ViewAttachedEventArgs>>(ref this.m_ViewAttached, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                return this.m_IsActive;
            }
            // Going inactive saves each video's PlayAudio and mutes it, and going active puts the
            // saved values back. Without the equality guard, a second false would overwrite the
            // saved states with the muted ones, and the audio could never be restored.
            set
            {
                if (this.m_IsActive == value)
                    return;
                this.m_IsActive = value;
                if (this.m_IsActive)
                {
                    foreach (KeyValuePair<FlowVideo, bool> keyValuePair in this.m_VideoAudioStates)
                        keyValuePair.Key.PlayAudio = keyValuePair.Value;
                }
                else
                {
                    // The old snapshot is dropped first, so only videos present at this
                    // deactivation get restored. Videos that appear while inactive are neither
                    // muted nor restored.
                    this.m_VideoAudioStates.Clear();
                    UserControl userControl = this.View as UserControl;
                    if (userControl != null)
                    {
                        foreach (FlowVideo flowVideo in ChildViewModelBase.FindVisualChildren<FlowVideo>((DependencyObject)userControl))
                        {
                            this.m_VideoAudioStates[flowVideo] = flowVideo.PlayAudio;
                            flowVideo.PlayAudio = false;
                        }
                    }
                }
                this.NotifyOfPropertyChange<bool>((() => IsActive));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformMarqueeViewModel" /> class.
        /// </summary>
        /// <param name="platform">The platform.</param>
        public PlatformMarqueeViewModel(Platform platform)
        {
            this.SelectedPlatform = platform;
            this.m_IsActive = true;
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        public object View
        {
            get
            {
                return this.m_View;
            }
            private set
            {
                this.m_View = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected platform.
        /// </summary>
        public Platform SelectedPlatform
        {
            get
            {
                return this.m_SelectedPlatform;
            }
            set
            {
                if (this.m_SelectedPlatform == value)
                    return;
                this.m_SelectedPlatform = value;
                this.NotifyOfPropertyChange(() => SelectedPlatform);
            }
        }

        /// <summary>
        /// Gets the platform's banner image, or null when it has none.
        /// </summary>
        public string BannerImagePath => this.SelectedPlatform?.GetBigBoxPlatformRandomBannerImagePath();

        /// <summary>
        /// Gets the visibility of the platform's name, which is shown only when there is no banner.
        /// </summary>
        public Visibility TitleVisibility => this.BannerImagePath == null ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Associates a view with the view-model.
        /// </summary>
        /// <param name="view">The view to attach.</param>
        /// <param name="context">The view context.</param>
        public void AttachView(object view, object context = null)
        {
            // Unhook Loaded from the previous view first, so a view that is being replaced can't
            // mark its videos later.
            UserControl userControl = this.View as UserControl;
            if (userControl != null)
                userControl.Loaded -= OnViewLoaded;
            this.View = view;
            // Raised after View is set, so handlers see the new view.
            this.m_ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
            UserControl userControl2 = this.View as UserControl;
            if (userControl2 != null)
                userControl2.Loaded += OnViewLoaded;
        }


        /// <summary>
        /// Returns the bound view.
        /// </summary>
        /// <param name="context">The view context.</param>
        /// <returns>The view.</returns>
        public object GetView(object context = null)
        {
            return this.View;
        }

        /// <summary>
        /// Marks the videos of the loaded view as marquee videos.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            UserControl userControl = sender as UserControl;
            if (userControl != null)
            {
                // The handler removes itself, so videos are flagged only on the first load of this
                // view.
                userControl.Loaded -= OnViewLoaded;
                foreach (FlowVideo flowVideo in ChildViewModelBase.FindVisualChildren<FlowVideo>((DependencyObject)userControl))
                    flowVideo.IsInMarquee = true;
            }
        }

        /// <summary>
        /// Releases the view.
        /// </summary>
        private void DisposeView(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops. A false argument releases nothing.
            if (this.m_IsDisposed || !disposing)
                return;
            this.m_IsDisposed = true;
            Threading.Invoke(new Action(ReleaseVisuals), DispatcherPriority.Input);
            this.View = (object)null;
            GarbageCollection.Process();
        }

        /// <summary>
        /// Dispose this instance. 
        /// </summary>
        public void Dispose()
        {
            this.DisposeView(true);
        }

        /// <summary>
        /// Clears the images and disposes the disposable elements of the view.
        /// </summary>
        private void ReleaseVisuals()
        {
            // Images only lose their Source and are never disposed. Any other visual child that
            // implements IDisposable is disposed.
            foreach (DependencyObject child in ChildViewModelBase.GetAllVisualChildren(this.View as DependencyObject))
            {
                Image image = child as Image;
                if (image != null)
                {
                    image.Source = (ImageSource)null;
                }
                else
                {
                    IDisposable disposable = child as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }
        }
    }
}
