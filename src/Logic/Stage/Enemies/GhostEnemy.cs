/*
 * Drives a ghost enemy that walks left or right on the ground, falls at constant speed when
 * unsupported, and turns round on side contacts. While walking it eats balls it touches, at most
 * one per chomp interval. A first grapple strike stuns it; a second strike after a minimum
 * interval starts a countdown, after which it explodes, pops nearby balls for the attacking
 * player, scores and removes itself. Each Update scans the body's contacts for side and ground
 * features against its five-vertex outline, advances the state timers and then sets the velocity
 * directly.
 */
using System;
using System.Xml.Linq;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;

namespace AvatarPanic.Logic.Stage.Enemies
{
    class GhostEnemy : Enemy
    {

        /// <summary>
        /// Walking becomes Hit on a first grapple strike. Hit returns to Walking after the recover
        /// time, or becomes Countdown on a later strike. Countdown ends in Dead through Explode.
        /// </summary>
        public enum States
        {
            Walking,
            Hit,
            Countdown,
            Dead
        }

        public States State
        {
            get { return state; }
        }

        /// <summary>
        /// Parsed from the enemy's XML element. direction true starts the ghost walking right.
        /// </summary>
        public class GhostParameters : LevelDefinition.IEnemyParameters
        {
            public bool direction;
            public void Parse(XElement element)
            {
                direction = XDocHelper.ParseBoolAttribute(element, "direction");
            }
        }

        public enum AirStates
        {
            Ground,
            Falling,
            Stair
        }

        public AirStates AirState
        {
            get { return airState; }
        }

        States state;
        /// <summary>
        /// Starts as Falling so that a ghost spawned in the air drops until CheckIsGround finds
        /// support.
        /// </summary>
        AirStates airState = AirStates.Falling;

        bool currentDirection;
        /// <summary>
        /// lastChomp, lastHit and countdownStart hold timer TotalTime stamps, which are compared
        /// through TimeSince. attacker is the player credited when the ghost explodes.
        /// </summary>
        long lastChomp;
        long lastHit;
        long countdownStart;
        Player attacker;

        public GhostEnemy(Stage stage, LevelDefinition.EnemyData data)
            : base(stage, GameGlobals.GhostSize)
        {
            SetPosition(data.position);
            // The cast throws if the enemy data carries a different parameter type.
            var ghostParameters = (GhostParameters)data.creationParameters;
            this.currentDirection = ghostParameters.direction;
        }

        protected override void InitPhysics(World world, Vector2 size)
        {
            entityBody = BodyFactory.CreateBody(world);
            entityBody.FixedRotation = true;
            entityBody.BodyType = BodyType.Dynamic;
            entityBody.SleepingAllowed = false;
            entityBody.LinearDamping = 0;
            entityBody.IgnoreGravity = true;
            // The outline's sides are vertical at plus and minus half the width, running from the
            // full height down to 0.1, and both meet a point at the origin. The bottom is
            // therefore a shallow V with its tip at the body position. IsGroundFeature and
            // IsSideFeature depend on this vertex order.
            Vertices vs = new Vertices(5);
            vs.Add(new Vector2(-size.X * 0.5f, size.Y));
            vs.Add(new Vector2(-size.X * 0.5f, 0.1f));
            vs.Add(new Vector2(0f, 0f));
            vs.Add(new Vector2(size.X * 0.5f, 0.1f));
            vs.Add(new Vector2(size.X * 0.5f, size.Y));
            entityFixture = FixtureFactory.CreatePolygon(vs, 1, entityBody);
            this.entityFixture.UserData = this;
            this.entityFixture.IsSensor = false;
            this.entityFixture.Friction = 0;
            this.entityFixture.OnCollision += OnCollision;
            // Cat9 is included in the Ball's mask. This mask includes Cat3, the balls, and Cat4,
            // which OnCollision treats as grapples.
            this.entityFixture.CollisionFilter.CollisionCategories = Category.Cat9;
            this.entityFixture.CollisionFilter.CollidesWith = Category.Cat1 | Category.Cat3 | Category.Cat4 | Category.Cat5 | Category.Cat7;
        }

        private bool OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            // The categories must match exactly, so a fixture carrying several category bits falls
            // to the default case and collides normally.
            switch (f2.CollisionFilter.CollisionCategories)
            {
                case Category.Cat3:
                    // A walking ghost chomps one ball per GhostChompInterval, popping it with no
                    // player and no score. Only a chomp returns true; otherwise balls pass
                    // through.
                    if (state == States.Walking)
                    {
                        var ball = f2.UserData as Ball;
                        if (ball != null)
                        {
                            if (!ball.IsHit && !ball.IsAppearing && this.Stage.Timer.TimeSince(lastChomp) > GameGlobals.GhostChompInterval)
                            {
                                lastChomp = this.Stage.Timer.TotalTime;
                                ball.Hit(null, false);
                                return true;
                            }
                        }
                    }
                    return false;
                case Category.Cat4:

                    var grapple = f2.UserData as Grapple;
                    // Grapples that have already collided, and Cat4 fixtures that are not
                    // grapples, reach the final return true.
                    if(grapple != null && !grapple.Collided)
                    {
                        switch (state)
                        {
                            // The first strike stops the grapple, notifies the stage and stuns the
                            // ghost.
                            case States.Walking:
                                this.Stage.EnemyHit(this);
                                grapple.Collide();
                                state = States.Hit;
                                lastHit = this.Stage.Timer.TotalTime;
                                return true;
                            
                            case States.Hit:
                                // A second strike counts only after GhostMinHitInterval since the
                                // first, so one grapple touching over several steps is not two
                                // strikes. The grapple's owner becomes the attacker.
                                if (this.Stage.Timer.TimeSince(lastHit) > GameGlobals.GhostMinHitInterval)
                                {
                                    grapple.Collide();
                                    StartCountdown(grapple.Weapon.Player);
                                    this.Stage.EnemyHit(this);
                                    return true;
                                }
                                break;

                            default:
                                break;
                        }
                        // Uncounted strikes, and strikes during Countdown, let the grapple pass
                        // through.
                        return false;
                    }
                    break;

                default:
                    break;
            }
            // Everything else, terrain included, collides normally.
            return true;
        }

        public Vector2 GroundTangent
        {
            get
            {
                // Falls back to +X when there is no walkable ground, so movement stays horizontal.
                Vector2 tangent = Vector2.UnitX;
                if(IsOnWalkableGround && groundEdge != null)
                {
                    tangent = GameMath.RotateVector(groundNormal, -MathHelper.PiOver2);
                }
                return tangent;
            }
        }
        
        public bool IsOnGround
        {
            get
            {
                return isOnGround;
            }
        }
        public bool IsOnWalkableGround
        {
            get
            {
                return isOnWalkableGround;
            }
        }

        /// <summary>
        /// Type 1 is a face feature and anything else a vertex feature. The indices refer to the
        /// five-vertex outline, so a change to the outline needs a change here.
        /// </summary>
        private bool IsGroundFeature(byte type, byte index)
        {
            // Faces 1 and 2 are the edges from vertex 1 to 2 and from 2 to 3, the two sloped
            // bottom edges. Vertices 1, 2 and 3 are their end points.
            if (type == 1)
            {
                return index == 1 || index == 2;
            }
            else
            {
                return index == 1 || index == 2 || index == 3;
            }
        }

        /// <summary>
        /// Side true means right: face 3 or vertices 3 and 4. Side false means left: face 0 or
        /// vertices 0 and 1.
        /// </summary>
        private bool IsSideFeature(bool side, byte type, byte index)
        {
            if (type == 1)
            {
                return index == (side ? 3 : 0);
            }
            else
            {
                return side ? (index == 3 || index == 4) : (index == 0 || index == 1);
            }
        }
        
        /// <summary>
        /// Refilled by CheckIsGround and CheckSideCollision on each Update. groundNormal feeds
        /// GroundTangent.
        /// </summary>
        protected ContactEdge groundEdge;
        protected Vector2 groundNormal;
        protected ContactEdge sideEdge;

        bool isOnWalkableGround;
        bool isOnGround;
        /// <summary>
        /// Walks the body's contact list and considers only touching contacts whose other fixture
        /// is in category 1, 2, 5 or 6. A contact counts as ground when all its manifold points lie
        /// on bottom features of the ghost. It stops at the first walkable ground; otherwise the
        /// last non-walkable ground contact stays recorded.
        /// </summary>
        protected void CheckIsGround()
        {
            groundEdge = null;
            var edge = this.entityBody.ContactList;
            isOnWalkableGround = false;
            isOnGround = false;
            while (edge != null)
            {
                var contact = edge.Contact;
                if (contact.IsTouching())
                {
                    bool thisIsA = this.entityFixture == contact.FixtureA;
                    bool walkable = false, normalFeature;

                    if (thisIsA && (contact.FixtureB.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat6)) == 0
                        || !thisIsA && (contact.FixtureA.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat6)) == 0)
                    {
                        normalFeature = false;
                    }
                    else if (thisIsA)
                    {
                        if (contact.Manifold.PointCount == 1)
                        {
                            normalFeature = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeA, contact.Manifold.Points[0].Id.Features.IndexA);
                            // Walkable means the normal's Y is larger than its absolute X.
                            // Example: (0.6, 0.8) is walkable, but (0.8, 0.6) is not.
                            walkable = contact.Manifold.LocalNormal.Y > Math.Abs(contact.Manifold.LocalNormal.X);
                        }
                        else
                        {
                            normalFeature = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeA, contact.Manifold.Points[0].Id.Features.IndexA)
                                && IsGroundFeature(contact.Manifold.Points[1].Id.Features.TypeA, contact.Manifold.Points[1].Id.Features.IndexA);
                            walkable = contact.Manifold.LocalNormal.Y > Math.Abs(contact.Manifold.LocalNormal.X);
                        }
                    }
                    else
                    {
                        if (contact.Manifold.PointCount == 1)
                        {
                            normalFeature = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeB, contact.Manifold.Points[0].Id.Features.IndexB);
                            // With the ghost as fixture B, a FaceB manifold, whose reference face
                            // is the ghost's, counts as walkable without the slope test.
                            walkable = contact.Manifold.Type == ManifoldType.FaceB || contact.Manifold.LocalNormal.Y > Math.Abs(contact.Manifold.LocalNormal.X);
                        }
                        else
                        {
                            normalFeature = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeB, contact.Manifold.Points[0].Id.Features.IndexB)
                                && IsGroundFeature(contact.Manifold.Points[1].Id.Features.TypeB, contact.Manifold.Points[1].Id.Features.IndexB);
                            // A two-point contact with the ghost as fixture B is always walkable.
                            walkable = true;
                        }
                    }

                    if(normalFeature)
                    {
                        this.groundEdge = edge;
                        // Only FaceA manifolds supply the ground normal; any other type assumes
                        // flat ground.
                        if (contact.Manifold.Type == ManifoldType.FaceA)
                        {
                            this.groundNormal = contact.Manifold.LocalNormal;
                        }
                        else
                        {
                            this.groundNormal = Vector2.UnitY;
                        }
                        isOnGround = true;
                        isOnWalkableGround = walkable;
                        if (isOnWalkableGround)
                        {
                            return;
                        }
                    }
                }
                edge = edge.Next;
            }
        }

        /// <summary>
        /// Runs the same contact scan as CheckIsGround. It returns true at the first touching
        /// terrain contact whose points all lie on the requested side, and records that contact in
        /// sideEdge.
        /// </summary>
        protected bool CheckSideCollision(bool side)
        {
            sideEdge = null;
            var edge = this.entityBody.ContactList;
            while (edge != null)
            {
                var contact = edge.Contact;
                if (contact.IsTouching())
                {
                    bool thisIsA = this.entityFixture == contact.FixtureA;
                    bool sideFeature;

                    if(thisIsA && (contact.FixtureB.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat6)) == 0
                        || !thisIsA && (contact.FixtureA.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat6)) == 0)
                    {
                        sideFeature = false;
                    }
                    else if (thisIsA)
                    {
                        if (contact.Manifold.PointCount == 1)
                        {
                            sideFeature = IsSideFeature(side , contact.Manifold.Points[0].Id.Features.TypeA, contact.Manifold.Points[0].Id.Features.IndexA);
                        }
                        else
                        {
                            sideFeature = IsSideFeature(side, contact.Manifold.Points[0].Id.Features.TypeA, contact.Manifold.Points[0].Id.Features.IndexA)
                                && IsSideFeature(side , contact.Manifold.Points[1].Id.Features.TypeA, contact.Manifold.Points[1].Id.Features.IndexA);
                        }
                    }
                    else
                    {
                        if (contact.Manifold.PointCount == 1)
                        {
                            sideFeature = IsSideFeature(side, contact.Manifold.Points[0].Id.Features.TypeB, contact.Manifold.Points[0].Id.Features.IndexB);
                        }
                        else
                        {
                            sideFeature = IsSideFeature(side, contact.Manifold.Points[0].Id.Features.TypeB, contact.Manifold.Points[0].Id.Features.IndexB)
                                && IsSideFeature(side , contact.Manifold.Points[1].Id.Features.TypeB, contact.Manifold.Points[1].Id.Features.IndexB);
                        }
                    }

                    if(sideFeature)
                    {
                        this.sideEdge = edge;
                        return true;
                    }
                }
                edge = edge.Next;
            }
            return false;
        }

        public override void Update()
        {
            if (state != States.Dead)
            {
                // The direction is flipped before movement is computed, so the ghost walks away
                // from the wall in the same frame.
                if (CheckSideCollision(currentDirection))
                {
                    currentDirection = !currentDirection;
                }

                Vector2 movementSpeed = Vector2.Zero;
                CheckIsGround();

                Vector2 curSpeed = Vector2.Zero;

                switch (state)
                {
                    case States.Hit:
                        // The ghost stands still in the Hit state until GhostHitRecoverTime has
                        // passed.
                        if (this.Stage.Timer.TimeSince(lastHit) > GameGlobals.GhostHitRecoverTime)
                        {
                            state = States.Walking;
                        }
                        break;

                    case States.Countdown:
                        if (this.Stage.Timer.TimeSince(countdownStart) > GameGlobals.GhostExplodeCountdown)
                        {
                            Explode();
                        }
                        break;
                }


                switch (airState)
                {
                    // Falling has no acceleration. The goto lets the landing frame use ground
                    // movement at once.
                    case AirStates.Falling:
                        if (IsOnGround)
                        {
                            this.airState = AirStates.Ground;
                            goto case AirStates.Ground;
                        }
                        curSpeed.Y = -GameGlobals.GhostFallSpeed;
                        break;
                    case AirStates.Ground:
                        if (!IsOnGround)
                        {
                            this.airState = AirStates.Falling;
                            // Leaving the ground applies the fall speed in that same frame.
                            goto case AirStates.Falling;
                        }

                        switch (state)
                        {
                            case States.Walking:
                                // CheckMovement uses only the sign of x. Hit and Countdown ghosts
                                // reach default with zero movement and stand still.
                                movementSpeed = new Vector2(currentDirection ? 0.5f : -0.5f, 0);
                                goto default;

                            default:
                                CheckMovement(ref movementSpeed, ref curSpeed);
                                break;

                        }

                        break;
                    default:
                        break;
                }

                // The velocity is set directly, since the body ignores engine gravity.
                this.entityBody.LinearVelocity = curSpeed;

            }

            base.Update();
        }

        private void StartCountdown(Player attacker)
        {
            this.attacker = attacker;
            this.state = States.Countdown;
            countdownStart = this.Stage.Timer.TotalTime;
        }

        /// <summary>
        /// Pops every ball whose edge lies within GhostExplodeRadius. Example: a ball centred 3
        /// units away with radius 1 is at distance 2. These hits score for the attacker; the ghost
        /// then awards its kill score, marks itself Dead so later Updates skip movement, and leaves
        /// the stage.
        /// </summary>
        private void Explode()
        {
            for (int i = 0; i < this.Stage.Balls.Count; i++)
            {
                var ball = this.Stage.Balls[i];
                float dist = Vector2.Distance(this.Position, ball.Position) - ball.Radius;
                if (dist < GameGlobals.GhostExplodeRadius)
                {
                    ball.Hit(attacker, true);
                }
            }
            this.Stage.GetScore(attacker, this.Position, GameGlobals.GhostKillScore);
            state = States.Dead;
            this.Stage.EnemyDie(this);
            this.Stage.RemoveEnemy(this);
            entityBody.LinearVelocity = Vector2.Zero;
        }

        /// <summary>
        /// The horizontal velocity is replaced by the ground tangent times GhostSpeed, keeping the
        /// vertical part. On a slope the tangent adds its own vertical component. Zero movement
        /// clears only X.
        /// </summary>
        private void CheckMovement(ref Vector2 movement, ref Vector2 velocity)
        {
            Vector2 tangent = this.GroundTangent;
            if (movement.X > 0)
            {
                velocity = new Vector2(0, velocity.Y) + tangent * GameGlobals.GhostSpeed;
            }
            else if (movement.X < 0)
            {
                velocity = new Vector2(0, velocity.Y) + -tangent * GameGlobals.GhostSpeed;
            }
            else
            {
                velocity.X = 0;
            }
        }
    }
}
