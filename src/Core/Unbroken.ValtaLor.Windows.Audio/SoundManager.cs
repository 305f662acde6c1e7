using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Audio
{
    /// <summary>
    /// The interface sounds of the current sound pack (see SoundEffectsManager), each played at its
    /// own volume times the master volume and only when its setting allows it.
    /// </summary>
    public class SoundManager
    {
        private static readonly TimeSpan IdleTime = TimeSpan.FromMinutes(1);

        private readonly Dictionary<string, string> files = new Dictionary<string, string>();

        private DateTime lastPlayed = DateTime.UtcNow;

        private CancellationTokenSource releaseThread;

        public SoundManager()
        {
            InitializeSounds(null);
            InitializeDeviceReleaseThread();
        }

        private static BigBoxSettings Settings => Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();

        /// <summary>Finds the sounds of the pack chosen in the settings of the entry's own theme (of the current theme for null or an entry without one).</summary>
        public void InitializeSounds(PlatformBase platform)
        {
            var settings = !string.IsNullOrWhiteSpace(platform?.BigBoxTheme)
                ? Root.DataManager?.GetThemeSpecificBigBoxSettings(platform.BigBoxTheme)
                : Settings;
            lock (files)
            {
                foreach (var sound in new[] { "Move", "Select", "Back", "Startup" })
                {
                    files[sound] = SoundEffectsManager.GetSoundFile(SoundEffectsManager.SoundsFolder, settings?.SoundPack, sound);
                }
            }
        }

        /// <summary>The navigation sound; in attract mode, or with attractMode, at the attract-mode volumes.</summary>
        public void PlayMove(bool attractMode = false)
        {
            var settings = Settings;
            var attract = attractMode || Root.StateManager?.IsBigBoxInAttractMode == true;
            Play("Move", settings?.PlayNavigationSound, attract ? settings?.VolumeAttractModeNavigationSound : settings?.VolumeNavigationSound, attract);
        }

        public void PlaySelect()
        {
            Play("Select", Settings?.PlaySelectSound, Settings?.VolumeSelectSound, false);
        }

        public void PlayBack()
        {
            Play("Back", Settings?.PlayBackSound, Settings?.VolumeBackSound, false);
        }

        public void PlayStartup()
        {
            Play("Startup", Settings?.PlayStartupSound, Settings?.VolumeStartupSound, false);
        }

        /// <summary>Applies a changed master volume to the music playing; the interface sounds read it each time they play.</summary>
        public void UpdateVolume()
        {
            Music.UpdateVolume();
        }

        /// <summary>With AllowSleep, starts a thread that closes the sound players after a minute without sounds, so an open audio device does not keep the computer awake.</summary>
        public void InitializeDeviceReleaseThread()
        {
            KillDeviceReleaseThread();
            if (Settings?.AllowSleep != true)
            {
                return;
            }
            var stop = releaseThread = new CancellationTokenSource();
            new Thread(() =>
            {
                while (!stop.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(10)))
                {
                    if (DateTime.UtcNow - lastPlayed > IdleTime)
                    {
                        SourceVoicePool.Clear();
                    }
                }
            }) { IsBackground = true, Name = "Audio device release" }.Start();
        }

        public void KillDeviceReleaseThread()
        {
            releaseThread?.Cancel();
            releaseThread = null;
        }

        private void Play(string sound, bool? enabled, int? volume, bool attractMode)
        {
            string file;
            lock (files)
            {
                files.TryGetValue(sound, out file);
            }
            var settings = Settings;
            if (enabled != true || file == null || settings == null)
            {
                return;
            }
            lastPlayed = DateTime.UtcNow;
            // Send priority runs the sound at once on the UI thread, without a nested dispatcher loop.
            Threading.Invoke(() =>
            {
                var player = SourceVoicePool.Get(file);
                player.Volume = Math.Clamp(volume.Value / 100.0 * settings.GetMasterVolume(attractMode), 0, 1);
                player.Position = TimeSpan.Zero;
                player.Play();
            }, DispatcherPriority.Send);
        }
    }
}
