// Stand-in for the engine's sound players (Quasar.Audios): keep their settings, play nothing.
using System.Collections.Generic;

namespace Quasar.Audios
{
    /// <summary>
    /// A named sound effect; no audio data is loaded.
    /// </summary>
    public class SoundEffectData
    {
        /// <summary>Creates a sound effect with a name.</summary>
        public SoundEffectData(string name)
        {
            Name = name;
        }

        /// <summary>The sound name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Registry of sound effects by name; unknown names give a new dummy sound.
    /// </summary>
    public class SoundEffectManager
    {
        private readonly Dictionary<string, SoundEffectData> effects = new Dictionary<string, SoundEffectData>();

        /// <summary>The shared registry.</summary>
        public static SoundEffectManager SoundEffects { get; } = new SoundEffectManager();

        /// <summary>The sound with this name (created on first use).</summary>
        public SoundEffectData this[string name]
        {
            get
            {
                string key = name ?? string.Empty;
                SoundEffectData effect;
                if (!effects.TryGetValue(key, out effect))
                {
                    effect = new SoundEffectData(key);
                    effects[key] = effect;
                }
                return effect;
            }
        }
    }

    /// <summary>
    /// Plays one sound effect.
    /// </summary>
    public class SimpleAudio
    {
        /// <summary>Creates the player for a sound.</summary>
        public SimpleAudio(SoundEffectData effect)
        {
            Effect = effect;
        }

        /// <summary>The sound.</summary>
        public SoundEffectData Effect { get; }

        /// <summary>Playback speed factor.</summary>
        public float Speed { get; set; } = 1f;

        /// <summary>Stereo pan (-1..1).</summary>
        public float Pan { get; set; }

        /// <summary>Volume (0..1).</summary>
        public float Volume { get; set; } = 1f;

        /// <summary>Whether the sound loops.</summary>
        public bool Loop { get; set; }

        /// <summary>Whether Start was called since the last Stop.</summary>
        public bool IsPlaying { get; private set; }

        /// <summary>Starts the sound.</summary>
        public void Start()
        {
            IsPlaying = true;
        }

        /// <summary>Stops the sound.</summary>
        public void Stop()
        {
            IsPlaying = false;
        }

        /// <summary>Releases the player.</summary>
        public void Dispose()
        {
            IsPlaying = false;
        }
    }

    /// <summary>
    /// Plays one sound effect on a pool of voices.
    /// </summary>
    public class PooledAudio
    {
        /// <summary>Creates the player for a sound with a number of voices.</summary>
        public PooledAudio(SoundEffectData effect, int poolSize)
        {
            Effect = effect;
            PoolSize = poolSize;
        }

        /// <summary>The sound.</summary>
        public SoundEffectData Effect { get; }

        /// <summary>Number of voices.</summary>
        public int PoolSize { get; }

        /// <summary>Playback speed factor.</summary>
        public float Speed { get; set; } = 1f;

        /// <summary>Stereo pan (-1..1).</summary>
        public float Pan { get; set; }

        /// <summary>Volume (0..1).</summary>
        public float Volume { get; set; } = 1f;

        /// <summary>Starts one voice.</summary>
        public void Start()
        {
        }

        /// <summary>Releases the player.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Plays one of several sound effects.
    /// </summary>
    public class GroupedAudio
    {
        /// <summary>Creates an empty group.</summary>
        public GroupedAudio()
        {
        }

        /// <summary>The sounds of the group.</summary>
        public List<SoundEffectData> Effects { get; } = new List<SoundEffectData>();

        /// <summary>Stereo pan (-1..1).</summary>
        public float Pan { get; set; }

        /// <summary>Adds a sound to the group.</summary>
        public void AddAudio(SoundEffectData effect)
        {
            Effects.Add(effect);
        }

        /// <summary>Starts a sound of the group (nothing plays; no random draw).</summary>
        public void Start()
        {
        }

        /// <summary>Releases the group.</summary>
        public void Dispose()
        {
        }
    }
}
