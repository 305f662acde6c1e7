using System;
using System.IO;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Controls
{
    /// <summary>The video player inside the video controls: a media element at the video volume of the settings.</summary>
    internal sealed class VideoSurface
    {
        internal readonly MediaElement Media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual };

        internal VideoSurface(bool loop)
        {
            var settings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
            if (settings != null)
            {
                Media.Volume = settings.GetMasterVolume(Root.StateManager?.IsBigBoxInAttractMode ?? false) * settings.VolumeVideo / 100.0;
            }
            Media.MediaEnded += (sender, e) =>
            {
                if (loop)
                {
                    Media.Position = TimeSpan.Zero;
                    Media.Play();
                }
                Ended?.Invoke();
            };
            Media.MediaFailed += (sender, e) => Ended?.Invoke();
        }

        /// <summary>Raised when a video that does not loop ends, or when a video can't be played.</summary>
        internal event Action Ended;

        /// <summary>The video of a data context: a game's video, or a path.</summary>
        internal static string PathOf(object context)
        {
            return context switch
            {
                Game game => game.GetVideoPath(),
                string path => path,
                _ => null
            };
        }

        /// <summary>Plays a video file; a missing file leaves the player empty.</summary>
        internal void Open(string path)
        {
            Media.Source = string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new Uri(Path.GetFullPath(path));
            Resume();
        }

        internal void Pause()
        {
            Media.Pause();
        }

        internal void Resume()
        {
            if (Media.Source != null)
            {
                Media.Play();
            }
        }

        internal void Close()
        {
            Media.Stop();
            Media.Close();
            Media.Source = null;
        }
    }
}
