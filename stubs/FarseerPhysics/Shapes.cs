// Stand-in for the FarseerPhysics library: collision shapes (convex polygons only).
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// Base of the shapes a fixture can hold.
    /// </summary>
    public abstract class Shape
    {
        internal float Density;
    }

    /// <summary>
    /// A convex polygon. Its vertex list is live: edits take effect at the next step.
    /// </summary>
    public class PolygonShape : Shape
    {
        internal PolygonShape(Vertices vertices, float density)
        {
            Vertices = vertices;
            Density = density;
        }

        /// <summary>The polygon's own vertices in body coordinates.</summary>
        public Vertices Vertices { get; private set; }

        internal static float SignedArea(List<Vector2> v)
        {
            float area2 = 0;
            for (int i = 0; i < v.Count; i++)
            {
                Vector2 a = v[i];
                Vector2 b = v[(i + 1) % v.Count];
                area2 += a.X * b.Y - a.Y * b.X;
            }
            return 0.5f * area2;
        }

        internal float Mass
        {
            get { return Density * Math.Abs(SignedArea(Vertices)); }
        }
    }
}
