// Stand-in for the FarseerPhysics library: fixtures, collision categories and filters, callbacks.
using System;
using System.Collections.Generic;
using System.Threading;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Collision category bits (CatN is bit N-1).
    /// </summary>
    [Flags]
    public enum Category
    {
        /// <summary>No category.</summary>
        None = 0,
        /// <summary>Category bits 1 to 9.</summary>
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5,
        Cat7 = 1 << 6, Cat8 = 1 << 7, Cat9 = 1 << 8,
        /// <summary>Every category.</summary>
        All = int.MaxValue,
    }

    /// <summary>
    /// Called when two fixtures start touching, as (own fixture, other fixture, contact);
    /// the result enables or disables the contact.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// Called for each fixture a ray enters. Return -1 to ignore it, 0 to stop, a fraction to
    /// clip the ray there, 1 to go on unclipped.
    /// </summary>
    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    /// <summary>
    /// Which fixtures a fixture may touch: both must accept each other's category and neither
    /// may ignore the other.
    /// </summary>
    public class CollisionFilter
    {
        private readonly HashSet<Fixture> ignored = new HashSet<Fixture>();

        internal CollisionFilter()
        {
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
        }

        /// <summary>The categories this fixture belongs to (Cat1 by default).</summary>
        public Category CollisionCategories { get; set; }

        /// <summary>The categories this fixture collides with (All by default).</summary>
        public Category CollidesWith { get; set; }

        /// <summary>Stops contacts with the given fixture (from the next step on).</summary>
        public void IgnoreCollisionWith(Fixture fixture)
        {
            ignored.Add(fixture);
        }

        /// <summary>Allows contacts with the given fixture again.</summary>
        public void RestoreCollisionWith(Fixture fixture)
        {
            ignored.Remove(fixture);
        }

        internal static bool ShouldCollide(Fixture a, Fixture b)
        {
            CollisionFilter fa = a.CollisionFilter;
            CollisionFilter fb = b.CollisionFilter;
            return (fa.CollidesWith & fb.CollisionCategories) != 0 && (fb.CollidesWith & fa.CollisionCategories) != 0
                && !fa.ignored.Contains(b) && !fb.ignored.Contains(a);
        }
    }

    /// <summary>
    /// A shape attached to a body, with its collision settings and handlers.
    /// </summary>
    public class Fixture
    {
        private static int lastId;

        internal readonly int Id;
        internal Body Body;
        internal AABB FatBox;

        internal Fixture(Body body, Shape shape)
        {
            Id = Interlocked.Increment(ref lastId);
            Body = body;
            Shape = shape;
            Friction = 0.2f;
            CollisionFilter = new CollisionFilter();
        }

        /// <summary>Called when this fixture starts touching another one.</summary>
        public OnCollisionEventHandler OnCollision;

        /// <summary>Any object the game attaches.</summary>
        public object UserData { get; set; }

        /// <summary>A sensor reports contacts but gets no collision response.</summary>
        public bool IsSensor { get; set; }

        /// <summary>Friction coefficient (0.2 by default); mixed as sqrt(a*b).</summary>
        public float Friction { get; set; }

        /// <summary>Category, mask and ignore list.</summary>
        public CollisionFilter CollisionFilter { get; private set; }

        /// <summary>The fixture's own shape.</summary>
        public Shape Shape { get; private set; }

        /// <summary>Detaches the fixture from its body, dropping its contacts; safe to repeat.</summary>
        public void Dispose()
        {
            if (Body != null)
            {
                Body.RemoveFixture(this);
            }
        }

        /// <summary>
        /// World box of the current vertices, swept by the given displacement.
        /// </summary>
        internal AABB ComputeBox(Vector2 sweep)
        {
            Xf xf = Body.Transform;
            Vertices local = ((PolygonShape)Shape).Vertices;
            Vector2 lower = new Vector2(float.MaxValue);
            Vector2 upper = new Vector2(float.MinValue);
            for (int i = 0; i < local.Count; i++)
            {
                Vector2 v = xf.Mul(local[i]);
                lower = Vector2.Min(lower, v);
                upper = Vector2.Max(upper, v);
            }
            lower = Vector2.Min(lower, lower + sweep);
            upper = Vector2.Max(upper, upper + sweep);
            return new AABB(lower, upper);
        }
    }
}
