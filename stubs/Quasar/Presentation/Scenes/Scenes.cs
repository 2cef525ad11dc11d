// Stand-in for the engine's scene kinds (Quasar.Scenes): a 2-D scene with its own camera and post-process scenes.
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements.Cameras;
using Quasar.Shaders;

namespace Quasar.Scenes
{
    /// <summary>
    /// A scene seen through its own default 2-D camera.
    /// </summary>
    public class Scene2D : Scene
    {
        /// <summary>Creates the scene and its camera.</summary>
        public Scene2D()
        {
            Camera = new Camera2D();
        }
    }

    /// <summary>
    /// A full-screen effect applied to a texture.
    /// </summary>
    public class Postprocess
    {
        /// <summary>Creates the effect over a texture (which may be null).</summary>
        public Postprocess(Texture2D texture, Shader shader)
        {
            Texture = texture;
            Shader = shader;
            Material.Texture = texture;
        }

        /// <summary>The source texture.</summary>
        public Texture2D Texture { get; }

        /// <summary>The shader.</summary>
        public Shader Shader { get; }

        /// <summary>The material (never null).</summary>
        public Material Material { get; } = new Material();
    }

    /// <summary>
    /// A scene that draws one post-process effect over a texture.
    /// </summary>
    public class PostprocessScene : Scene2D
    {
        /// <summary>Creates the scene.</summary>
        public PostprocessScene(Texture2D texture, Shader shader)
        {
            PostProcess = new Postprocess(texture, shader);
        }

        /// <summary>The effect.</summary>
        public Postprocess PostProcess { get; }
    }
}
