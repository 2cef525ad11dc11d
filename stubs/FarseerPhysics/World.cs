// Stand-in for the FarseerPhysics library: the world (pairs, contact callbacks, motion, ray casts).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Holds bodies and contacts. A step finds pairs, updates contacts (calling handlers), clips
    /// velocities at touching contacts, moves dynamic bodies in sub-steps that stop at static
    /// ones, and pushes overlapping dynamic bodies apart.
    /// </summary>
    public class World
    {
        internal readonly List<Body> Bodies = new List<Body>();
        internal bool PairsDirty;
        private readonly List<Contact> contacts = new List<Contact>();
        private readonly Dictionary<long, Contact> pairs = new Dictionary<long, Contact>();
        private readonly List<Fixture> fixtures = new List<Fixture>();
        private readonly List<Contact> active = new List<Contact>();
        private Vector2 gravity;

        /// <summary>Creates an empty world.</summary>
        public World(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        /// <summary>Advances the world by dt seconds.</summary>
        public void Step(float dt)
        {
            UpdatePairs(dt);
            Contact[] snapshot = contacts.ToArray();
            foreach (Contact c in snapshot)
            {
                if (!c.Destroyed)
                {
                    c.Update();
                }
            }
            if (dt <= 0)
            {
                return;
            }
            if (PairsDirty)
            {
                UpdatePairs(dt);
            }
            Body[] bodies = Bodies.ToArray();
            foreach (Body b in bodies)
            {
                if (b.Enabled && b.IsDynamic && !b.IgnoreGravity)
                {
                    b.LinearVelocity += gravity * dt;
                }
            }
            SolveVelocities();
            foreach (Body b in bodies)
            {
                if (b.Enabled && b.IsDynamic && b.World == this)
                {
                    Move(b, dt);
                }
            }
            CorrectPositions();
        }

        /// <summary>Does nothing: no forces are kept between steps.</summary>
        public void ClearForces()
        {
        }

        /// <summary>
        /// Casts a ray from point1 to point2 over the fixtures of enabled bodies, calling the
        /// callback for each fixture it enters.
        /// </summary>
        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            float maxFraction = 1;
            for (int i = 0; i < Bodies.Count; i++)
            {
                Body body = Bodies[i];
                if (!body.Enabled)
                {
                    continue;
                }
                for (int j = 0; j < body.Fixtures.Count; j++)
                {
                    Fixture f = body.Fixtures[j];
                    Vector2 end = point1 + maxFraction * (point2 - point1);
                    AABB ray = new AABB(Vector2.Min(point1, end), Vector2.Max(point1, end));
                    // Farseer answers ray casts by walking its broad-phase tree, so fixtures are
                    // reported in no set order; this stub tests every fixture of every enabled
                    // body, in list order, against the ray's bounding box.
                    AABB box = f.ComputeBox(Vector2.Zero);
                    float fraction;
                    Vector2 normal;
                    if (!AABB.TestOverlap(ref ray, ref box)
                        || !Narrowphase.RayCast(new Poly(f), point1, point2, maxFraction, out fraction, out normal))
                    {
                        continue;
                    }
                    float value = callback(f, point1 + fraction * (point2 - point1), normal, fraction);
                    if (value == 0)
                    {
                        return;
                    }
                    if (value > 0)
                    {
                        maxFraction = value;
                    }
                }
            }
        }

        private static bool Qualifies(Fixture a, Fixture b)
        {
            return a.Body != b.Body && a.Body.Enabled && b.Body.Enabled && (a.Body.IsDynamic || b.Body.IsDynamic)
                && CollisionFilter.ShouldCollide(a, b) && AABB.TestOverlap(ref a.FatBox, ref b.FatBox);
        }

        private static long Key(Fixture a, Fixture b)
        {
            return ((long)Math.Min(a.Id, b.Id) << 32) | (uint)Math.Max(a.Id, b.Id);
        }

        /// <summary>
        /// Creates contacts for new qualifying pairs and destroys those that no longer qualify
        /// (filter, ignore list, boxes apart).
        /// </summary>
        private void UpdatePairs(float dt)
        {
            PairsDirty = false;
            fixtures.Clear();
            float margin = Settings.AABBExtension;
            foreach (Body b in Bodies)
            {
                if (!b.Enabled)
                {
                    continue;
                }
                foreach (Fixture f in b.Fixtures)
                {
                    AABB box = f.ComputeBox(b.IsDynamic ? b.LinearVelocity * dt : Vector2.Zero);
                    f.FatBox = new AABB(box.LowerBound - new Vector2(margin), box.UpperBound + new Vector2(margin));
                    fixtures.Add(f);
                }
            }
            for (int i = contacts.Count - 1; i >= 0; i--)
            {
                if (!Qualifies(contacts[i].FixtureA, contacts[i].FixtureB))
                {
                    Destroy(contacts[i]);
                }
            }
            // Farseer finds new pairs through its dynamic broad-phase tree; this stub compares
            // every fixture with every later one, so the cost grows with the square of the fixture
            // count.
            for (int i = 0; i < fixtures.Count; i++)
            {
                for (int j = i + 1; j < fixtures.Count; j++)
                {
                    Fixture a = fixtures[i];
                    Fixture b = fixtures[j];
                    if (!Qualifies(a, b) || pairs.ContainsKey(Key(a, b)))
                    {
                        continue;
                    }
                    if (b.Id < a.Id)
                    {
                        a = fixtures[j];
                        b = fixtures[i];
                    }
                    Contact c = new Contact(a, b);
                    contacts.Add(c);
                    pairs.Add(Key(a, b), c);
                    Link(a.Body, c.EdgeA);
                    Link(b.Body, c.EdgeB);
                }
            }
        }

        private static void Link(Body body, ContactEdge edge)
        {
            edge.Prev = null;
            edge.Next = body.ContactList;
            if (body.ContactList != null)
            {
                body.ContactList.Prev = edge;
            }
            body.ContactList = edge;
        }

        private static void Unlink(Body body, ContactEdge edge)
        {
            if (edge.Prev != null)
            {
                edge.Prev.Next = edge.Next;
            }
            else
            {
                body.ContactList = edge.Next;
            }
            if (edge.Next != null)
            {
                edge.Next.Prev = edge.Prev;
            }
        }

        internal void Destroy(Contact c)
        {
            // Farseer's contact manager raises the end-contact events when it destroys a contact
            // that is touching; this stub's Destroy only flags the contact, drops it from the
            // lists and unlinks its edges.
            c.Destroyed = true;
            contacts.Remove(c);
            pairs.Remove(Key(c.FixtureA, c.FixtureB));
            // EdgeA sits in A's list and points at B's body, EdgeB the other way round.
            Unlink(c.EdgeB.Other, c.EdgeA);
            Unlink(c.EdgeA.Other, c.EdgeB);
        }

        /// <summary>
        /// Removes the approaching velocity at enabled touching solid contacts, with friction
        /// (no rotation, no restitution).
        /// </summary>
        private void SolveVelocities()
        {
            active.Clear();
            foreach (Contact c in contacts)
            {
                if (c.Enabled && c.Touching && !c.IsSensor)
                {
                    c.Normal = WorldNormal(c);
                    // Farseer warm-starts each contact with the impulses kept from the previous
                    // step (warm starting is on by default); this stub starts every step from zero
                    // impulse.
                    c.NormalImpulse = 0;
                    c.TangentImpulse = 0;
                    active.Add(c);
                }
            }
            for (int it = 0; it < Settings.VelocityIterations; it++)
            {
                foreach (Contact c in active)
                {
                    Body a = c.FixtureA.Body;
                    Body b = c.FixtureB.Body;
                    float ia = a.InvMass, ib = b.InvMass;
                    if (ia + ib == 0)
                    {
                        continue;
                    }
                    Vector2 n = c.Normal;
                    Vector2 t = new Vector2(n.Y, -n.X);
                    float lt = -Vector2.Dot(b.LinearVelocity - a.LinearVelocity, t) / (ia + ib);
                    float maxFriction = c.Friction * c.NormalImpulse;
                    float newT = MathHelper.Clamp(c.TangentImpulse + lt, -maxFriction, maxFriction);
                    Apply(a, b, t * (newT - c.TangentImpulse));
                    c.TangentImpulse = newT;
                    // Farseer solves a normal impulse for each manifold point and applies it at
                    // that point; here a single impulse per contact changes linear velocity only.
                    float ln = -Vector2.Dot(b.LinearVelocity - a.LinearVelocity, n) / (ia + ib);
                    float newN = Math.Max(c.NormalImpulse + ln, 0);
                    Apply(a, b, n * (newN - c.NormalImpulse));
                    c.NormalImpulse = newN;
                }
            }
        }

        private static void Apply(Body a, Body b, Vector2 impulse)
        {
            if (a.IsDynamic)
            {
                a.LinearVelocity -= impulse * a.InvMass;
            }
            if (b.IsDynamic)
            {
                b.LinearVelocity += impulse * b.InvMass;
            }
        }

        private static Vector2 WorldNormal(Contact c)
        {
            if (c.Manifold.Type == ManifoldType.FaceA)
            {
                return c.FixtureA.Body.Transform.Rot(c.Manifold.LocalNormal);
            }
            return -c.FixtureB.Body.Transform.Rot(c.Manifold.LocalNormal);
        }

        /// <summary>
        /// Moves a dynamic body in sub-steps; after each one, pushes it out of static fixtures to
        /// the rest gap and clips its velocity. A contact reached this way is updated there, so its
        /// handlers run within the step.
        /// </summary>
        private static void Move(Body body, float dt)
        {
            Vector2 v = body.LinearVelocity;
            // Farseer moves each body once per step and relies on time-of-impact handling against
            // fast motion; here the move is split into k equal sub-steps of at most MaxSubMove,
            // e.g. speed 10 with dt 1/60 gives ceil(0.167 / 0.05) = 4.
            int k = Math.Max(1, (int)Math.Ceiling(v.Length() * dt / Settings.MaxSubMove));
            float h = dt / k;
            for (int s = 0; s < k && body.Enabled; s++)
            {
                body.Position += v * h;
                for (ContactEdge e = body.ContactList; e != null; e = e.Next)
                {
                    Contact c = e.Contact;
                    if (e.Other.IsDynamic || c.IsSensor || !c.Enabled)
                    {
                        continue;
                    }
                    bool own = c.FixtureA.Body == body;
                    Vector2 n;
                    float separation = Narrowphase.Separation(new Poly(own ? c.FixtureA : c.FixtureB),
                        new Poly(own ? c.FixtureB : c.FixtureA), out n);
                    if (separation >= Settings.RestGap - 1e-4f)
                    {
                        continue;
                    }
                    if (!c.Touching)
                    {
                        c.Update();
                        if (!c.Enabled || c.Destroyed)
                        {
                            continue;
                        }
                    }
                    body.Position -= n * (Settings.RestGap - separation);
                    float vn = Vector2.Dot(v, n);
                    if (vn > 0)
                    {
                        v -= vn * n;
                        float vt = v.Length();
                        float drop = c.Friction * vn;
                        v = vt > drop ? v * (1 - drop / vt) : Vector2.Zero;
                    }
                }
            }
            body.LinearVelocity = v;
        }

        /// <summary>
        /// Pushes apart overlapping dynamic bodies at enabled touching solid contacts.
        /// </summary>
        private void CorrectPositions()
        {
            for (int it = 0; it < Settings.PositionIterations; it++)
            {
                foreach (Contact c in contacts)
                {
                    Body a = c.FixtureA.Body;
                    Body b = c.FixtureB.Body;
                    // Farseer's position solver also pushes dynamic bodies out of static and
                    // kinematic ones; here such pairs are skipped, and Move pushes a body out of
                    // non-dynamic fixtures instead.
                    if (!c.Enabled || !c.Touching || c.IsSensor || !a.IsDynamic || !b.IsDynamic)
                    {
                        continue;
                    }
                    Vector2 n;
                    float separation = Narrowphase.Separation(new Poly(c.FixtureA), new Poly(c.FixtureB), out n)
                        - Settings.TotalRadius;
                    if (separation >= -Settings.LinearSlop)
                    {
                        continue;
                    }
                    float correction = Math.Min(Settings.ContactBaumgarte * (-separation - Settings.LinearSlop),
                        Settings.MaxLinearCorrection);
                    float ia = a.InvMass, ib = b.InvMass;
                    a.Position -= n * (correction * ia / (ia + ib));
                    b.Position += n * (correction * ib / (ia + ib));
                }
            }
        }
    }
}
