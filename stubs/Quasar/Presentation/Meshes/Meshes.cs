// Stand-in for the engine's mesh kinds (Quasar.Meshes): keep their construction values, draw nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Meshes
{
    /// <summary>
    /// A mesh loaded from a model file by name; no geometry is loaded.
    /// </summary>
    public class XMesh : Mesh
    {
        /// <summary>Creates the mesh for a model name.</summary>
        public XMesh(string name)
        {
            Name = name;
        }

        /// <summary>The model name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Registry of meshes by name; each lookup gives a fresh mesh (never throws).
    /// </summary>
    public class MeshManager
    {
        /// <summary>The shared registry.</summary>
        public static MeshManager Meshes { get; } = new MeshManager();

        /// <summary>A new mesh for this name.</summary>
        public Mesh this[string name]
        {
            get { return new XMesh(name); }
        }
    }

    /// <summary>
    /// A 2-D rectangle of a given size, textured or flat-coloured.
    /// </summary>
    public class Sized2DRectangleMesh : Mesh
    {
        /// <summary>Creates a textured rectangle.</summary>
        public Sized2DRectangleMesh(Vector2 size, Texture2D texture)
        {
            Size = size;
            Texture = texture;
        }

        /// <summary>Creates a flat-coloured rectangle.</summary>
        public Sized2DRectangleMesh(Vector2 size, Vector3 colour)
        {
            Size = size;
            Diffuse = colour;
        }

        /// <summary>Rectangle size.</summary>
        public Vector2 Size { get; set; }
    }

    /// <summary>
    /// A 2-D rectangle drawn from a texture with fixed borders (nine-slice).
    /// </summary>
    public class BorderedRectangle : Mesh
    {
        /// <summary>Creates the rectangle.</summary>
        public BorderedRectangle(Texture2D texture, Vector2 size, float[] borders)
            : this(texture, size, Vector2.Zero, borders)
        {
        }

        /// <summary>Creates the rectangle with an offset.</summary>
        public BorderedRectangle(Texture2D texture, Vector2 size, Vector2 offset, float[] borders)
        {
            Texture = texture;
            Size = size;
            Offset = offset;
            Borders = borders;
        }

        /// <summary>Rectangle size.</summary>
        public Vector2 Size { get; set; }

        /// <summary>Border widths (left, right, top, bottom).</summary>
        public float[] Borders { get; }
    }

    /// <summary>
    /// A batch of textured rectangles rebuilt each frame.
    /// </summary>
    public class RectangleListMesh : Mesh
    {
        /// <summary>
        /// One rectangle of the batch.
        /// </summary>
        public struct RectangleData
        {
            /// <summary>Colour with alpha.</summary>
            public Vector4 Diffuse;

            /// <summary>Centre position.</summary>
            public Vector3 Position;

            /// <summary>Size.</summary>
            public Vector2 Size;
        }

        private readonly List<RectangleData> rectangles;

        /// <summary>Creates the batch with room for <paramref name="capacity"/> rectangles.</summary>
        public RectangleListMesh(int capacity, Texture2D texture)
        {
            Capacity = capacity;
            Texture = texture;
            rectangles = new List<RectangleData>(capacity > 0 ? capacity : 0);
        }

        /// <summary>Maximum number of rectangles.</summary>
        public int Capacity { get; }

        /// <summary>Whether rectangles lie in the XZ plane.</summary>
        public bool UseXZCoords { get; set; }

        /// <summary>The rectangles added since the last clear.</summary>
        public IReadOnlyList<RectangleData> Rectangles
        {
            get { return rectangles; }
        }

        /// <summary>Removes all rectangles.</summary>
        public void ClearRectangles()
        {
            rectangles.Clear();
        }

        /// <summary>Adds a rectangle (ignored once the capacity is reached).</summary>
        public void AddRectangle(ref RectangleData rectangle)
        {
            if (rectangles.Count < Capacity)
            {
                rectangles.Add(rectangle);
            }
        }

        /// <summary>Uploads the rectangles (nothing to upload here).</summary>
        public void UpdateData()
        {
        }
    }
}
