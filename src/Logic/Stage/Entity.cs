/*
 * Wraps one Farseer body and box fixture for a stage object, giving it a sequential id along with
 * position, velocity and enable state read straight from the body. The constructor calls the
 * virtual InitPhysics before any subclass constructor body runs, so overrides can extend the
 * fixture but cannot rely on state set in their own constructors. Dispose releases the body and
 * the fixture and leaves both null.
 */
using System;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace AvatarPanic.Logic.Stage
{
    class Entity : IDisposable
    {
        /// <summary>
        /// Shared by all entities; ResetIDs restarts the count, so ids are unique only between
        /// resets.
        /// </summary>
        private static int idCount = 0;
        private int id;

        protected FarseerPhysics.Dynamics.Body entityBody;
        protected Fixture entityFixture;
        private Stage stage;

        public Entity(Stage stage, Vector2 size)
        {
            this.stage = stage;
            InitPhysics(stage.World, size);

            RenewID();
        }

        public static void ResetIDs()
        {
            idCount = 0;
        }

        protected void RenewID()
        {
            // Uses post-increment, so the first entity after a reset gets 0 and the next gets 1.
            id = idCount++;
        }

        public int Id
        {
            get { return id; }
        }

        protected virtual void InitPhysics(World world, Vector2 size)
        {
            // With no rotation, no sleeping, no damping and no gravity, a velocity set by game
            // code holds unchanged until code or a contact changes it.
            entityBody = FarseerPhysics.Factories.BodyFactory.CreateBody(world, Vector2.Zero);
            entityBody.FixedRotation = true;
            entityBody.BodyType = BodyType.Dynamic;
            entityBody.SleepingAllowed = false;
            entityBody.LinearDamping = 0;
            entityBody.IgnoreGravity = true;

            FarseerPhysics.Common.Vertices vertices = new FarseerPhysics.Common.Vertices(4);
            // Builds a box of width size.X centred on the body origin and reaching size.Y along y;
            // for size (2, 1) the corners are (-1, 1), (-1, 0), (1, 0) and (1, 1).
            vertices.Add(new Vector2(-size.X * 0.5f, size.Y));
            vertices.Add(new Vector2(-size.X * 0.5f, 0));
            vertices.Add(new Vector2(size.X * 0.5f, 0));
            vertices.Add(new Vector2(size.X * 0.5f, size.Y));

            entityFixture = FarseerPhysics.Factories.FixtureFactory.CreatePolygon(vertices, 1, entityBody);
            // Collision handlers read UserData to recover the entity behind a fixture.
            entityFixture.UserData = this;
            entityFixture.IsSensor = false;
            entityFixture.Friction = 0;
        }

        public Body Body
        {
            get { return entityBody; }
        }

        public Fixture Fixture
        {
            get { return entityFixture; }
        }

        public bool Enabled
        {
            get { return entityBody.Enabled; }
            set { SetEnabled(value); }
        }

        public Stage Stage
        {
            get { return stage; }
        }

        public Vector2 Speed
        {
            get { return entityBody.LinearVelocity; }
        }

        public bool Moving
        {
            get { return !GameMath.ZeroLength(entityBody.LinearVelocity); }
        }

        public Vector2 Position
        {
            get { return entityBody.Position; }
        }

        public void SetPosition(Vector2 position)
        {
            entityBody.Position = position;
        }

        protected virtual void SetEnabled(Boolean value)
        {
            // Skips the write to the body when the state already matches.
            if (Enabled == value)
            {
                return;
            }

            entityBody.Enabled = value;
        }

        public Vector3 WorldPosition
        {
            get
            {
                return AvatarPanic.Logic.Stage.Stage.WorldPosition(Position);
            }
        }

        /// <summary>
        /// The null checks make a second Dispose call harmless.
        /// </summary>
        public virtual void Dispose()
        {
            if (entityBody != null)
            {
                entityBody.Dispose();
            }
            entityBody = null;

            if (entityFixture != null)
            {
                entityFixture.Dispose();
            }
            entityFixture = null;
        }

        public virtual void Update()
        {
        }
    }
}
