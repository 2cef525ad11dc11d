// Stand-in for the engine's music player and global volumes (Quasar.GameUtils.Audio, Quasar.Global): keep state, play nothing.
namespace Quasar.GameUtils.Audio
{
    /// <summary>
    /// Music player over named song lists.
    /// </summary>
    public class XACTJukebox
    {
        /// <summary>The shared player.</summary>
        public static XACTJukebox Instance { get; } = new XACTJukebox();

        /// <summary>The current song list, or null when stopped.</summary>
        public string CurrentSonglist { get; private set; }

        /// <summary>Whether the music is paused.</summary>
        public bool Paused { get; private set; }

        /// <summary>Player volume (times the global music volume).</summary>
        public float Volume { get; set; } = 1f;

        /// <summary>Starts a song list.</summary>
        public void StartSonglist(string name)
        {
            CurrentSonglist = name;
            Paused = false;
        }

        /// <summary>Pauses the music.</summary>
        public void Pause()
        {
            Paused = true;
        }

        /// <summary>Resumes the music.</summary>
        public void Resume()
        {
            Paused = false;
        }

        /// <summary>Stops the music.</summary>
        public void Stop()
        {
            CurrentSonglist = null;
            Paused = false;
        }

        /// <summary>Applies the global music volume (nothing to apply here).</summary>
        public void UpdateVolume()
        {
        }
    }
}

namespace Quasar.Global
{
    /// <summary>
    /// Global sound and music volumes.
    /// </summary>
    public static class Audio
    {
        /// <summary>Sound-effect volume (0..1).</summary>
        public static float SoundVolume { get; set; } = 1f;

        /// <summary>Music volume (0..1).</summary>
        public static float MusicVolume { get; set; } = 1f;
    }
}
