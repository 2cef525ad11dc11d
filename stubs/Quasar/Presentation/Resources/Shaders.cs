// Stand-in for the engine's shader registry (Quasar.Shaders): named dummy shaders.
using System.Collections.Generic;

namespace Quasar.Shaders
{
    /// <summary>
    /// A named shader; nothing is compiled.
    /// </summary>
    public class Shader
    {
        /// <summary>Creates a shader with a name.</summary>
        public Shader(string name)
        {
            Name = name;
        }

        /// <summary>The shader name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Registry of shaders by name; unknown names give a new dummy shader.
    /// </summary>
    public class ShaderManager
    {
        private readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The shared registry.</summary>
        public static ShaderManager Shaders { get; } = new ShaderManager();

        /// <summary>The shader with this name (created on first use).</summary>
        public Shader this[string name]
        {
            get
            {
                string key = name ?? string.Empty;
                Shader shader;
                if (!shaders.TryGetValue(key, out shader))
                {
                    shader = new Shader(key);
                    shaders[key] = shader;
                }
                return shader;
            }
        }
    }
}
