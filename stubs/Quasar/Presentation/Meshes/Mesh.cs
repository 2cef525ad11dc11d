// Stand-in for the engine's mesh base (Quasar.Meshes): keeps shader, material and colour values.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Shaders;

namespace Quasar.Meshes
{
    /// <summary>
    /// Base of every mesh; nothing is drawn.
    /// </summary>
    public class Mesh
    {
        private readonly Material material = new Material();

        /// <summary>Shader used to draw.</summary>
        public Shader Shader { get; set; }

        /// <summary>The first material (never null).</summary>
        public Material FirstMaterial
        {
            get { return material; }
        }

        /// <summary>Texture of the first material.</summary>
        public Texture2D Texture
        {
            get { return material.Texture; }
            set { material.Texture = value; }
        }

        /// <summary>Diffuse colour of the first material.</summary>
        public Vector3 Diffuse
        {
            get { return material.Diffuse; }
            set { material.Diffuse = value; }
        }

        /// <summary>Mesh alpha.</summary>
        public float Alpha { get; set; } = 1f;

        /// <summary>2-D offset.</summary>
        public Vector2 Offset { get; set; }

        /// <summary>Text this mesh shows on the text screen, or null.</summary>
        public virtual string ScreenText => null;
    }
}
