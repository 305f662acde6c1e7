using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Views
{
    /// <summary>
    /// An image with a looping video over it, bound to an ImageVideoViewModel (Image,
    /// ImageVisibility, VideoVisibility); the view model starts and stops the video.
    /// </summary>
    public class ImageVideoView : UserControl, IDisposable
    {
        private readonly Image image = new Image { Stretch = Stretch.Uniform };
        private readonly MediaElement video = new MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual,
            Stretch = Stretch.Uniform
        };

        public ImageVideoView()
        {
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            image.SetBinding(VisibilityProperty, new Binding("ImageVisibility"));
            video.SetBinding(VisibilityProperty, new Binding("VideoVisibility"));
            video.MediaEnded += (sender, e) =>
            {
                video.Position = TimeSpan.Zero;
                video.Play();
            };
            Content = new Grid { Children = { image, video } };
        }

        /// <summary>Fills the whole area with the video, cropping it, instead of fitting it inside.</summary>
        public bool StretchVideo
        {
            get { return video.Stretch == Stretch.UniformToFill; }
            set { video.Stretch = value ? Stretch.UniformToFill : Stretch.Uniform; }
        }

        /// <summary>Centres the video in the area; otherwise it keeps to the top.</summary>
        public bool CenterVideo
        {
            get { return video.VerticalAlignment == VerticalAlignment.Center; }
            set { video.VerticalAlignment = value ? VerticalAlignment.Center : VerticalAlignment.Top; }
        }

        /// <summary>Plays the video at path, starting it over only when the path changes.</summary>
        public void Play(string path)
        {
            var source = new Uri(path, UriKind.RelativeOrAbsolute);
            if (video.Source != source)
                video.Source = source;
            video.Play();
        }

        public void Pause()
        {
            video.Pause();
        }

        public void Mute()
        {
            video.IsMuted = true;
        }

        // Screens leaving are disposed on the navigation's clean-up thread, so the player is closed on the UI thread.
        public void Dispose()
        {
            Threading.Invoke(() =>
            {
                video.Stop();
                video.Close();
                video.Source = null;
            });
        }
    }
}
