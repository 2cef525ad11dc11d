// Stand-in for the engine's material (Quasar): keeps the values set on it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar
{
    /// <summary>
    /// Surface parameters of a mesh; plain stored values.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// Drawing order hint.
        /// </summary>
        public enum Priority
        {
            /// <summary>Default order.</summary>
            Normal,
            /// <summary>Drawn last.</summary>
            Longest,
            /// <summary>HUD layer.</summary>
            HUD
        }

        /// <summary>Main texture.</summary>
        public Texture2D Texture { get; set; }

        /// <summary>Extra textures.</summary>
        public List<Texture2D> Textures { get; } = new List<Texture2D>();

        /// <summary>Diffuse colour.</summary>
        public Vector3 Diffuse { get; set; } = Vector3.One;

        /// <summary>Ambient colour.</summary>
        public Vector3 Ambient { get; set; }

        /// <summary>Specular colour.</summary>
        public Vector3 Specular { get; set; }

        /// <summary>Specular power.</summary>
        public float Shininess { get; set; }

        /// <summary>Alpha.</summary>
        public float Alpha { get; set; } = 1f;

        /// <summary>Alpha-test threshold.</summary>
        public float AlphaTest { get; set; }

        /// <summary>Shader float parameters.</summary>
        public List<float> FloatParameters { get; } = new List<float>();

        /// <summary>Shader vector parameters.</summary>
        public List<Vector4> Vector4Parameters { get; } = new List<Vector4>();

        /// <summary>Drawing order hint.</summary>
        public Priority RenderPriority { get; set; }

        /// <summary>Whether Alpha is forced.</summary>
        public bool ForcedAlpha { get; private set; }

        /// <summary>Diffuse colour with alpha.</summary>
        public Vector4 DiffuseWithAlpha
        {
            get { return new Vector4(Diffuse, Alpha); }
            set
            {
                Diffuse = new Vector3(value.X, value.Y, value.Z);
                Alpha = value.W;
            }
        }

        /// <summary>Forces the material's alpha to be used.</summary>
        public void SetForcedAlpha(bool forced)
        {
            ForcedAlpha = forced;
        }
    }
}
