using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Audio
{
    /// <summary>The open players of the interface sounds, one per file, kept so that a sound starts at once.</summary>
    public static class SourceVoicePool
    {
        private static readonly Dictionary<string, MediaPlayer> players = new Dictionary<string, MediaPlayer>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The file's player, opened on first use; call on the UI thread.</summary>
        internal static MediaPlayer Get(string path)
        {
            lock (players)
            {
                if (!players.TryGetValue(path, out var player))
                {
                    player = new MediaPlayer();
                    player.Open(new Uri(path));
                    players[path] = player;
                }
                return player;
            }
        }

        /// <summary>Closes every player, which releases the audio device; later sounds open theirs again.</summary>
        public static void Clear()
        {
            MediaPlayer[] open;
            lock (players)
            {
                open = players.Values.ToArray();
                players.Clear();
            }
            foreach (var player in open.Where(p => !p.Dispatcher.HasShutdownStarted))
            {
                player.Dispatcher.Invoke(player.Close);
            }
        }
    }
}
