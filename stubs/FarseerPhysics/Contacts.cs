// Stand-in for the FarseerPhysics library: contacts between fixtures and the per-body contact lists.
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// A node of a body's contact list.
    /// </summary>
    public class ContactEdge
    {
        internal ContactEdge Prev;
        internal Body Other;

        /// <summary>The contact.</summary>
        public Contact Contact { get; internal set; }

        /// <summary>The next node, or null.</summary>
        public ContactEdge Next { get; internal set; }
    }

    /// <summary>
    /// A pair of fixtures whose boxes overlap; touching once their shapes are within the skin.
    /// </summary>
    public class Contact
    {
        internal bool Enabled = true;
        internal bool Touching;
        internal bool Destroyed;
        internal readonly ContactEdge EdgeA = new ContactEdge();
        internal readonly ContactEdge EdgeB = new ContactEdge();
        internal Vector2 Normal;
        internal float NormalImpulse, TangentImpulse;

        internal Contact(Fixture a, Fixture b)
        {
            FixtureA = a;
            FixtureB = b;
            EdgeA.Contact = this;
            EdgeA.Other = b.Body;
            EdgeB.Contact = this;
            EdgeB.Other = a.Body;
        }

        /// <summary>The first fixture.</summary>
        public Fixture FixtureA { get; private set; }

        /// <summary>The second fixture.</summary>
        public Fixture FixtureB { get; private set; }

        /// <summary>The contact points as of the last evaluation (none for sensors).</summary>
        public Manifold Manifold;

        /// <summary>True while the shapes touch and the contact is enabled.</summary>
        public bool IsTouching()
        {
            return Touching;
        }

        /// <summary>Asks for the filter to be checked again; filters are checked at every step.</summary>
        public void FlagForFiltering()
        {
        }

        /// <summary>World normal (pointing from A to B) and contact points.</summary>
        public void GetWorldManifold(out Vector2 normal, out FixedArray2<Vector2> points)
        {
            points = new FixedArray2<Vector2>();
            normal = Vector2.Zero;
            if (Manifold.PointCount == 0)
            {
                return;
            }
            bool faceA = Manifold.Type == ManifoldType.FaceA;
            Xf xfRef = (faceA ? FixtureA : FixtureB).Body.Transform;
            Xf xfInc = (faceA ? FixtureB : FixtureA).Body.Transform;
            normal = xfRef.Rot(Manifold.LocalNormal);
            Vector2 planePoint = xfRef.Mul(Manifold.LocalPoint);
            float r = Settings.PolygonRadius;
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                Vector2 clipPoint = xfInc.Mul(Manifold.Points[i].LocalPoint);
                Vector2 onRef = clipPoint + (r - Vector2.Dot(clipPoint - planePoint, normal)) * normal;
                Vector2 onInc = clipPoint - r * normal;
                points[i] = 0.5f * (onRef + onInc);
            }
            if (!faceA)
            {
                normal = -normal;
            }
        }

        internal float Friction
        {
            get { return (float)System.Math.Sqrt(FixtureA.Friction * FixtureB.Friction); }
        }

        internal bool IsSensor
        {
            get { return FixtureA.IsSensor || FixtureB.IsSensor; }
        }

        /// <summary>
        /// Evaluates the shapes and, on starting to touch, calls A's handlers then B's; the last
        /// result enables or disables the contact (a disabled one counts as not touching).
        /// </summary>
        internal void Update()
        {
            Enabled = true;
            bool wasTouching = Touching;
            Poly a = new Poly(FixtureA);
            Poly b = new Poly(FixtureB);
            if (IsSensor)
            {
                Manifold.PointCount = 0;
                Touching = Narrowphase.Overlap(a, b);
            }
            else
            {
                Narrowphase.Collide(ref Manifold, a, b);
                Touching = Manifold.PointCount > 0;
            }
            if (Touching && !wasTouching)
            {
                if (FixtureA.OnCollision != null)
                {
                    Enabled = FixtureA.OnCollision(FixtureA, FixtureB, this);
                }
                if (FixtureB.OnCollision != null)
                {
                    Enabled = FixtureB.OnCollision(FixtureB, FixtureA, this);
                }
                if (!Enabled)
                {
                    Touching = false;
                }
            }
        }
    }
}
