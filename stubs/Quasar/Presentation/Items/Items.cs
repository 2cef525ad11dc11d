// Stand-in for the engine's ready-made items (Quasar.Items, Quasar.Items._2D): render items built around one mesh.
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace Quasar.Items
{
    /// <summary>
    /// A render item showing one text mesh.
    /// </summary>
    public class BasicText : RenderItem
    {
        /// <summary>Creates the item and its text mesh.</summary>
        public BasicText(BitmapFont font, TextDrawProperties properties, int capacity)
            : base(new TextMesh(font, properties, capacity, true))
        {
        }

        /// <summary>The text mesh.</summary>
        public TextMesh TextMesh
        {
            get { return (TextMesh)Mesh; }
        }

        /// <summary>The text (replaces the mesh's text).</summary>
        public string Text
        {
            get { return TextMesh.Text; }
            set { TextMesh.Text = value; }
        }

        /// <summary>Text colour.</summary>
        public Vector3 Diffuse
        {
            get { return TextMesh.Diffuse; }
            set { TextMesh.Diffuse = value; }
        }
    }
}

namespace Quasar.Items._2D
{
    /// <summary>
    /// A coloured 2-D rectangle item.
    /// </summary>
    public class Rectangle : RenderItem
    {
        /// <summary>Creates a rectangle of a size and colour.</summary>
        public Rectangle(Vector2 size, Vector3 colour)
            : base(new Sized2DRectangleMesh(size, colour))
        {
        }
    }
}
