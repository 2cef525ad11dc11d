// Stand-in for the FarseerPhysics library: rigid bodies (translation only, moved by the game).
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// How a body takes part in the simulation.
    /// </summary>
    public enum BodyType
    {
        /// <summary>Never moves.</summary>
        Static,
        /// <summary>Moved by its velocity and kept out of static bodies.</summary>
        Dynamic,
    }

    /// <summary>
    /// A body: a transform, a velocity and fixtures. Rotation changes only through its setter.
    /// </summary>
    public class Body
    {
        private bool enabled = true;
        internal World World;
        internal readonly List<Fixture> Fixtures = new List<Fixture>();
        internal float Mass;

        internal Body(World world)
        {
            World = world;
        }

        /// <summary>Static (default) or dynamic.</summary>
        public BodyType BodyType { get; set; }

        /// <summary>Kept; rotation never changes in the simulation anyway.</summary>
        public bool FixedRotation { get; set; }

        /// <summary>Kept; bodies never sleep.</summary>
        public bool SleepingAllowed { get; set; }

        /// <summary>Kept; no damping is applied.</summary>
        public float LinearDamping { get; set; }

        /// <summary>True to leave the world's gravity out.</summary>
        public bool IgnoreGravity { get; set; }

        /// <summary>Kept; motion against static bodies is always sub-stepped.</summary>
        public bool IsBullet { get; set; }

        /// <summary>Velocity; after a step it holds the velocity left once contacts clipped it.</summary>
        public Vector2 LinearVelocity { get; set; }

        /// <summary>The body origin in world coordinates.</summary>
        public Vector2 Position { get; set; }

        /// <summary>The body angle in radians.</summary>
        public float Rotation { get; set; }

        /// <summary>The body's fixtures, in add order.</summary>
        public List<Fixture> FixtureList
        {
            get { return Fixtures; }
        }

        /// <summary>Head of the list of this body's contacts (newest first), or null.</summary>
        public ContactEdge ContactList { get; internal set; }

        /// <summary>
        /// A disabled body has no contacts (they are destroyed at once), does not move and is not
        /// hit by rays. Enabling lets contacts form at the next step.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (value == enabled)
                {
                    return;
                }
                enabled = value;
                if (value)
                {
                    if (World != null)
                    {
                        World.PairsDirty = true;
                    }
                }
                else
                {
                    while (ContactList != null)
                    {
                        World.Destroy(ContactList.Contact);
                    }
                }
            }
        }

        /// <summary>Removes the body, its fixtures and contacts from the world.</summary>
        public void Dispose()
        {
            if (World == null)
            {
                return;
            }
            Enabled = false;
            foreach (Fixture f in Fixtures)
            {
                f.Body = null;
            }
            Fixtures.Clear();
            World.Bodies.Remove(this);
            World = null;
        }

        internal Xf Transform
        {
            get { return new Xf(Position, Rotation); }
        }

        internal bool IsDynamic
        {
            get { return BodyType == BodyType.Dynamic; }
        }

        internal float InvMass
        {
            get { return IsDynamic && Mass > 0 ? 1 / Mass : 0; }
        }

        internal void AddFixture(Fixture fixture)
        {
            Fixtures.Add(fixture);
            Mass += ((PolygonShape)fixture.Shape).Mass;
            World.PairsDirty = true;
        }

        internal void RemoveFixture(Fixture fixture)
        {
            ContactEdge edge = ContactList;
            while (edge != null)
            {
                ContactEdge next = edge.Next;
                if (edge.Contact.FixtureA == fixture || edge.Contact.FixtureB == fixture)
                {
                    World.Destroy(edge.Contact);
                }
                edge = next;
            }
            Fixtures.Remove(fixture);
            fixture.Body = null;
        }
    }
}
