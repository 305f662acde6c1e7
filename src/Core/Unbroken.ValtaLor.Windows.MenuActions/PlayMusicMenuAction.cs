using System;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.MenuActions
{
    /// <summary>
    /// Plays the game's music in place of the background music. Chosen again while that music
    /// plays, it stops it, unless forceStart is set (as when music starts with a selection).
    /// onPlaying runs when the music starts and onStopped when it ends or is stopped.
    /// </summary>
    public class PlayMusicMenuAction : MenuActionBase
    {
        private readonly Action onPlaying;
        private readonly Action onStopped;
        private readonly bool forceStart;

        public PlayMusicMenuAction(Game game, Action onPlaying = null, Action onStopped = null, bool forceStart = false)
            : base(game)
        {
            this.onPlaying = onPlaying;
            this.onStopped = onStopped;
            this.forceStart = forceStart;
        }

        public override void OnEnter()
        {
            ForcePlay();
        }

        public void ForcePlay()
        {
            var playingThisGame = Music.IsManuallyPlaying && Music.LastGame == Game;
            if (playingThisGame && forceStart)
                return;

            // Ends the music playing (this game's or another's) and tells its listener.
            Music.StopAndResumeBackground();
            if (playingThisGame || !Music.PlayGameMusic(Game))
                return;

            if (onStopped != null)
                Music.OnMusicStopped += (sender, e) => onStopped();
            onPlaying?.Invoke();
        }
    }
}
