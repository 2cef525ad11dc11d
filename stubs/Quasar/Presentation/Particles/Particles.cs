// Stand-in for the engine's particle systems (Quasar.Particles): elements with named emitters, emit nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Particles.Emitters;

namespace Quasar.Particles
{
    /// <summary>
    /// Base of particle emitters.
    /// </summary>
    public class Emitter
    {
        /// <summary>Creates an emitter with a name.</summary>
        public Emitter(string name)
        {
            Name = name;
        }

        /// <summary>The emitter name.</summary>
        public string Name { get; }

        /// <summary>Number of bursts asked for.</summary>
        public int BurstCount { get; protected set; }
    }

    /// <summary>
    /// A particle system loaded by name; no particles are simulated (no random draws).
    /// </summary>
    public class ParticleSystem : Element
    {
        private readonly Dictionary<string, Emitter> emitters = new Dictionary<string, Emitter>();

        /// <summary>Creates a system with a name.</summary>
        public ParticleSystem(string name)
        {
            Name = name;
        }

        /// <summary>Loads the named particle system.</summary>
        public static ParticleSystem Load(string name)
        {
            return new ParticleSystem(name);
        }

        /// <summary>The system name.</summary>
        public string Name { get; }

        /// <summary>Whether the emitters emit continuously.</summary>
        public bool EnableEmitters { get; set; } = true;

        /// <summary>Number of bursts asked for.</summary>
        public int BurstCount { get; private set; }

        /// <summary>The emitter with this name (created on first use; never null).</summary>
        public Emitter getEmitter(string name)
        {
            string key = name ?? string.Empty;
            Emitter emitter;
            if (!emitters.TryGetValue(key, out emitter))
            {
                emitter = new RectangleEmitter(key);
                emitters[key] = emitter;
            }
            return emitter;
        }

        /// <summary>Emits a burst at the system's position.</summary>
        public void Burst()
        {
            BurstCount++;
        }

        /// <summary>Emits a burst at a position.</summary>
        public void Burst(Vector3 position)
        {
            BurstCount++;
        }
    }
}

namespace Quasar.Particles.Emitters
{
    /// <summary>
    /// An emitter over a rectangle area.
    /// </summary>
    public class RectangleEmitter : Emitter
    {
        /// <summary>Area width.</summary>
        public float width;

        /// <summary>Area height.</summary>
        public float height;

        /// <summary>Creates the emitter.</summary>
        public RectangleEmitter(string name)
            : base(name)
        {
        }

        /// <summary>Emits a burst at a position.</summary>
        public void Burst(ref Vector3 position)
        {
            BurstCount++;
        }
    }
}
