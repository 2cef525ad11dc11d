// Stand-in for the FarseerPhysics library: polygon geometry tests (manifold, separation, overlap, ray).
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// A body transform: origin position plus rotation.
    /// </summary>
    internal struct Xf
    {
        public Vector2 P;
        public float C, S;

        public Xf(Vector2 position, float angle)
        {
            P = position;
            C = angle == 0 ? 1 : (float)Math.Cos(angle);
            S = angle == 0 ? 0 : (float)Math.Sin(angle);
        }

        public Vector2 Rot(Vector2 v)
        {
            return new Vector2(C * v.X - S * v.Y, S * v.X + C * v.Y);
        }

        public Vector2 Mul(Vector2 v)
        {
            return P + Rot(v);
        }

        public Vector2 MulT(Vector2 v)
        {
            Vector2 d = v - P;
            return new Vector2(C * d.X + S * d.Y, -S * d.X + C * d.Y);
        }
    }

    /// <summary>
    /// A polygon placed in the world, built from the shape's current vertices. Normals point
    /// outward whatever the winding; a zero-length edge gets a zero normal.
    /// </summary>
    internal sealed class Poly
    {
        public readonly Xf X;
        public readonly int Count;
        public readonly Vector2[] LV, LN, V, N;

        public Poly(Fixture fixture)
        {
            X = fixture.Body.Transform;
            Vertices local = ((PolygonShape)fixture.Shape).Vertices;
            Count = local.Count;
            LV = local.ToArray();
            LN = new Vector2[Count];
            V = new Vector2[Count];
            N = new Vector2[Count];
            // Farseer computes a polygon's normals once, when its vertices are set, and keeps them
            // on the shape; this stub rebuilds both the normals and the world-space vertices from
            // the live vertex list every time a Poly is constructed.
            float sign = PolygonShape.SignedArea(local) < 0 ? -1 : 1;
            for (int i = 0; i < Count; i++)
            {
                Vector2 e = LV[(i + 1) % Count] - LV[i];
                float length = e.Length();
                LN[i] = length > 1e-9f ? new Vector2(e.Y, -e.X) * (sign / length) : Vector2.Zero;
                V[i] = X.Mul(LV[i]);
                N[i] = X.Rot(LN[i]);
            }
        }
    }

    /// <summary>
    /// Narrow-phase tests between placed polygons.
    /// </summary>
    internal static class Narrowphase
    {
        private struct ClipVertex
        {
            public Vector2 V;
            public ContactFeature F;
        }

        /// <summary>
        /// Largest over p1's faces of the smallest distance of p2's vertices in front of that face.
        /// </summary>
        private static float MaxSeparation(Poly p1, Poly p2, out int edge)
        {
            float best = float.MinValue;
            edge = 0;
            for (int i = 0; i < p1.Count; i++)
            {
                float s = float.MaxValue;
                for (int j = 0; j < p2.Count; j++)
                {
                    s = Math.Min(s, Vector2.Dot(p1.N[i], p2.V[j] - p1.V[i]));
                }
                if (s > best)
                {
                    best = s;
                    edge = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Picks the reference face (biased toward a); returns false if the polygons are apart
        /// by more than the skin.
        /// </summary>
        private static bool FindReference(Poly a, Poly b, out bool flip, out int edge, out float separation)
        {
            flip = false;
            separation = MaxSeparation(a, b, out edge);
            if (separation > Settings.TotalRadius)
            {
                return false;
            }
            int edgeB;
            float sepB = MaxSeparation(b, a, out edgeB);
            if (sepB > Settings.TotalRadius || sepB > 0.98f * separation + 0.001f)
            {
                flip = true;
                edge = edgeB;
                separation = sepB;
            }
            return separation <= Settings.TotalRadius;
        }

        /// <summary>
        /// Core separation of a and b along the reference face normal (normal points from a to b).
        /// </summary>
        public static float Separation(Poly a, Poly b, out Vector2 normal)
        {
            bool flip;
            int edge;
            float separation;
            FindReference(a, b, out flip, out edge, out separation);
            normal = flip ? -b.N[edge] : a.N[edge];
            return separation;
        }

        /// <summary>
        /// Builds the polygon-polygon manifold of a (fixture A) and b (fixture B).
        /// </summary>
        public static void Collide(ref Manifold m, Poly a, Poly b)
        {
            m.PointCount = 0;
            bool flip;
            int edge1;
            float separation;
            if (!FindReference(a, b, out flip, out edge1, out separation))
            {
                return;
            }
            Poly p1 = flip ? b : a;
            Poly p2 = flip ? a : b;
            m.Type = flip ? ManifoldType.FaceB : ManifoldType.FaceA;

            // Incident edge: the face of p2 most opposed to the reference normal.
            Vector2 normal = p1.N[edge1];
            int i1 = 0;
            float min = float.MaxValue;
            for (int i = 0; i < p2.Count; i++)
            {
                float d = Vector2.Dot(normal, p2.N[i]);
                if (d < min)
                {
                    min = d;
                    i1 = i;
                }
            }
            int i2 = (i1 + 1) % p2.Count;
            ClipVertex[] incident = new ClipVertex[2];
            incident[0].V = p2.V[i1];
            incident[0].F = new ContactFeature(edge1, i1, ContactFeature.Face, ContactFeature.Vertex);
            incident[1].V = p2.V[i2];
            incident[1].F = new ContactFeature(edge1, i2, ContactFeature.Face, ContactFeature.Vertex);

            int iv1 = edge1;
            int iv2 = (edge1 + 1) % p1.Count;
            Vector2 v11 = p1.V[iv1];
            Vector2 v12 = p1.V[iv2];
            Vector2 tangent = Vector2.Normalize(v12 - v11);
            float r = Settings.TotalRadius;
            float frontOffset = Vector2.Dot(normal, v11);
            ClipVertex[] clip1 = new ClipVertex[2];
            ClipVertex[] clip2 = new ClipVertex[2];
            if (Clip(incident, clip1, -tangent, -Vector2.Dot(tangent, v11) + r, iv1) < 2)
            {
                return;
            }
            if (Clip(clip1, clip2, tangent, Vector2.Dot(tangent, v12) + r, iv2) < 2)
            {
                return;
            }

            m.LocalNormal = p1.LN[edge1];
            m.LocalPoint = 0.5f * (p1.LV[iv1] + p1.LV[iv2]);
            int count = 0;
            for (int i = 0; i < 2; i++)
            {
                if (Vector2.Dot(normal, clip2[i].V) - frontOffset <= r)
                {
                    ManifoldPoint mp = new ManifoldPoint();
                    mp.LocalPoint = p2.X.MulT(clip2[i].V);
                    mp.Id.Features = flip ? clip2[i].F.Swapped() : clip2[i].F;
                    m.Points[count++] = mp;
                }
            }
            m.PointCount = count;
        }

        /// <summary>
        /// Keeps the part of a segment behind a side plane; a cut point takes the reference
        /// vertex as its feature.
        /// </summary>
        private static int Clip(ClipVertex[] vIn, ClipVertex[] vOut, Vector2 normal, float offset, int vertexIndexA)
        {
            int count = 0;
            float d0 = Vector2.Dot(normal, vIn[0].V) - offset;
            float d1 = Vector2.Dot(normal, vIn[1].V) - offset;
            if (d0 <= 0)
            {
                vOut[count++] = vIn[0];
            }
            if (d1 <= 0)
            {
                vOut[count++] = vIn[1];
            }
            if (d0 * d1 < 0)
            {
                vOut[count].V = vIn[0].V + d0 / (d0 - d1) * (vIn[1].V - vIn[0].V);
                vOut[count].F = new ContactFeature(vertexIndexA, vIn[0].F.IndexB, ContactFeature.Vertex, ContactFeature.Face);
                count++;
            }
            return count;
        }

        /// <summary>
        /// True if the polygons overlap within the skin; works for either winding.
        /// </summary>
        public static bool Overlap(Poly a, Poly b)
        {
            float gap = float.MinValue;
            for (int k = 0; k < 2; k++)
            {
                Poly p = k == 0 ? a : b;
                for (int i = 0; i < p.Count; i++)
                {
                    float minA, maxA, minB, maxB;
                    Project(a, p.N[i], out minA, out maxA);
                    Project(b, p.N[i], out minB, out maxB);
                    gap = Math.Max(gap, Math.Max(minB - maxA, minA - maxB));
                }
            }
            return gap <= Settings.TotalRadius;
        }

        private static void Project(Poly p, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            for (int i = 0; i < p.Count; i++)
            {
                float d = Vector2.Dot(axis, p.V[i]);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        /// <summary>
        /// Segment p1-p2 against a polygon, within maxFraction; reports only a face the segment
        /// enters from outside.
        /// </summary>
        public static bool RayCast(Poly p, Vector2 p1, Vector2 p2, float maxFraction, out float fraction, out Vector2 normal)
        {
            fraction = 0;
            normal = Vector2.Zero;
            Vector2 d = p2 - p1;
            float lower = 0, upper = maxFraction;
            int index = -1;
            for (int i = 0; i < p.Count; i++)
            {
                float numerator = Vector2.Dot(p.N[i], p.V[i] - p1);
                float denominator = Vector2.Dot(p.N[i], d);
                if (denominator == 0)
                {
                    if (numerator < 0)
                    {
                        return false;
                    }
                }
                else if (denominator < 0 && numerator < lower * denominator)
                {
                    lower = numerator / denominator;
                    index = i;
                }
                else if (denominator > 0 && numerator < upper * denominator)
                {
                    upper = numerator / denominator;
                }
                if (upper < lower)
                {
                    return false;
                }
            }
            if (index < 0)
            {
                return false;
            }
            fraction = lower;
            normal = p.N[index];
            return true;
        }
    }
}
