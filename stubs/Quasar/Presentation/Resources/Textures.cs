// Stand-in for the engine's texture registry (Quasar.Textures): every name gives a null Texture2D (no device).
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Textures
{
    /// <summary>
    /// Registry of textures by name; no texture is loaded, so every lookup gives null.
    /// </summary>
    public class TextureManager
    {
        /// <summary>The shared registry.</summary>
        public static TextureManager Textures { get; } = new TextureManager();

        /// <summary>The texture with this name (null here; never throws).</summary>
        public Texture2D this[string name]
        {
            get { return null; }
        }

        /// <summary>Loads a texture by content name (null here; never throws).</summary>
        public static Texture2D LoadTexture(string name)
        {
            return null;
        }

        /// <summary>Loads a texture by content name, optionally with mipmaps (null here; never throws).</summary>
        public static Texture2D LoadTexture(string name, bool mipmaps)
        {
            return null;
        }
    }
}
