// Stand-in for the FarseerPhysics library: axis-aligned boxes and contact manifold data.
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// An axis-aligned bounding box.
    /// </summary>
    public struct AABB
    {
        /// <summary>Lower-left and upper-right corners.</summary>
        public Vector2 LowerBound, UpperBound;

        /// <summary>Creates a box whose lower-left corner is <paramref name="position"/>.</summary>
        public AABB(float width, float height, Vector2 position)
        {
            LowerBound = position;
            UpperBound = position + new Vector2(width, height);
        }

        internal AABB(Vector2 lower, Vector2 upper)
        {
            LowerBound = lower;
            UpperBound = upper;
        }

        /// <summary>True if the boxes overlap; boxes that only touch count as overlapping.</summary>
        public static bool TestOverlap(ref AABB a, ref AABB b)
        {
            return b.LowerBound.X <= a.UpperBound.X && b.LowerBound.Y <= a.UpperBound.Y
                && a.LowerBound.X <= b.UpperBound.X && a.LowerBound.Y <= b.UpperBound.Y;
        }
    }

    /// <summary>
    /// Which polygon holds the reference face of a manifold.
    /// </summary>
    public enum ManifoldType
    {
        /// <summary>The reference face belongs to fixture A.</summary>
        FaceA,
        /// <summary>The reference face belongs to fixture B.</summary>
        FaceB,
    }

    /// <summary>
    /// The features that meet at a contact point: type 0 is a vertex, type 1 a face
    /// (face i runs from vertex i to vertex i+1).
    /// </summary>
    public struct ContactFeature
    {
        /// <summary>Feature index on fixture A.</summary>
        public byte IndexA;
        /// <summary>Feature index on fixture B.</summary>
        public byte IndexB;
        /// <summary>Feature type on fixture A (0 vertex, 1 face).</summary>
        public byte TypeA;
        /// <summary>Feature type on fixture B (0 vertex, 1 face).</summary>
        public byte TypeB;

        internal const byte Vertex = 0;
        internal const byte Face = 1;

        internal ContactFeature(int indexA, int indexB, byte typeA, byte typeB)
        {
            IndexA = (byte)indexA;
            IndexB = (byte)indexB;
            TypeA = typeA;
            TypeB = typeB;
        }

        internal ContactFeature Swapped()
        {
            return new ContactFeature(IndexB, IndexA, TypeB, TypeA);
        }
    }

    /// <summary>
    /// Identifies a contact point by its features.
    /// </summary>
    public struct ContactID
    {
        /// <summary>The features that meet at the point.</summary>
        public ContactFeature Features;
    }

    /// <summary>
    /// One contact point of a manifold.
    /// </summary>
    public struct ManifoldPoint
    {
        /// <summary>The clip point in the incident body's frame.</summary>
        public Vector2 LocalPoint;
        /// <summary>The features that produced the point.</summary>
        public ContactID Id;
    }

    /// <summary>
    /// The contact points of two touching polygons, relative to a reference face.
    /// </summary>
    public struct Manifold
    {
        /// <summary>Reference face normal in the reference body's frame.</summary>
        public Vector2 LocalNormal;
        /// <summary>Midpoint of the reference face in the reference body's frame.</summary>
        public Vector2 LocalPoint;
        /// <summary>Which fixture holds the reference face.</summary>
        public ManifoldType Type;
        /// <summary>Number of valid points (0 to 2).</summary>
        public int PointCount;
        /// <summary>The points.</summary>
        public FixedArray2<ManifoldPoint> Points;
    }
}
