/*
 * Checks how SoundEffectsManager.GetSoundFile turns a pack and sound name into a .wav path under a
 * sounds folder: the pack's own file wins, a sound the pack lacks comes from the Default pack, a
 * null pack reads Default directly, and a sound found in neither gives null.
 */
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace BigBox.Tests
{
    public class SoundPackTests
    {
        [Fact]
        public void PackSoundFallsBackToTheDefaultPack()
        {
            var sounds = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(sounds, "Default"));
                Directory.CreateDirectory(Path.Combine(sounds, "Retro"));
                File.WriteAllBytes(Path.Combine(sounds, "Default", "Move.wav"), new byte[1]);
                File.WriteAllBytes(Path.Combine(sounds, "Default", "Select.wav"), new byte[1]);
                File.WriteAllBytes(Path.Combine(sounds, "Retro", "Select.wav"), new byte[1]);

                Assert.Equal(Path.Combine(sounds, "Retro", "Select.wav"), SoundEffectsManager.GetSoundFile(sounds, "Retro", "Select"));
                Assert.Equal(Path.Combine(sounds, "Default", "Move.wav"), SoundEffectsManager.GetSoundFile(sounds, "Retro", "Move"));
                Assert.Equal(Path.Combine(sounds, "Default", "Move.wav"), SoundEffectsManager.GetSoundFile(sounds, null, "Move"));
                Assert.Null(SoundEffectsManager.GetSoundFile(sounds, "Retro", "Back"));
            }
            finally
            {
                // The recursive delete clears the pack folders even when an assertion above fails.
                Directory.Delete(sounds, true);
            }
        }
    }
}
