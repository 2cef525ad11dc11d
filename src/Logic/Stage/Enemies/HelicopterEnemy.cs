/*
 * Drives a helicopter enemy as a small state machine: it waits (Staying), picks a random point and
 * seeks it (Flying), and when struck by a ball, a grapple or a player it either flees to a new
 * point and then rests, or dies on its last hit point. Update runs the movement states each frame
 * by setting the body's velocity directly. OnCollision, attached to the fixture in InitPhysics,
 * filters contacts by category and sends every accepted strike into Hit. Hit and Update share
 * state, target, speed and lastStateChange, and lastStateChange is restamped from Stage.Timer on
 * every transition so the Staying and Resting timeouts measure time since entering them. Strikes
 * are ignored while Fleeing or Dead.
 */
using System;
using System.Xml.Linq;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Quasar.Global;
using AvatarPanic.Logic.Stage.Weapons;

namespace AvatarPanic.Logic.Stage.Enemies
{
    class HelicopterEnemy : Enemy
    {
        public class HelicopterParameters : LevelDefinition.IEnemyParameters
        {
            /// <summary>
            /// Reads nothing from the element; the helicopter's tuning comes from GameGlobals.
            /// </summary>
            public void Parse(XElement element)
            {
            }
        }

        public enum States
        {
            Flying = 0,
            Staying = 1,
            Fleeing = 2,
            Resting = 3,
            Dead = 4,
        }

        public States State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Destination in level coordinates for Flying and Fleeing, chosen by CheckNextTarget.
        /// </summary>
        Vector2 target;
        /// <summary>
        /// Hit flees while more than one hit remains, so with HelicopterHitPoints = 3 the first two
        /// strikes cause flight and the third kills.
        /// </summary>
        int remainingHits = GameGlobals.HelicopterHitPoints;
        long lastStateChange;
        States state = States.Staying;
        /// <summary>
        /// Seek speed carried between frames so Damping can ease it; it is zeroed on entering
        /// Flying so each flight starts from rest.
        /// </summary>
        float speed;

        /// <summary>
        /// The base constructor runs this class's InitPhysics before this body, but after field
        /// initializers, so remainingHits and state are already set when the collision handler is
        /// attached.
        /// </summary>
        public HelicopterEnemy(Stage stage, LevelDefinition.EnemyData data)
            : base(stage, GameGlobals.HelicopterSize)
        {
            SetPosition(data.position);

            lastStateChange = Stage.Timer.TotalTime;
        }

        protected override void InitPhysics(World world, Vector2 size)
        {
            base.InitPhysics(world, size);

            entityFixture.OnCollision += OnCollision;
            // Replaces the mask Enemy.InitPhysics set, so only these three categories raise
            // OnCollision.
            entityFixture.CollisionFilter.CollidesWith = Category.Cat4 | Category.Cat3 | Category.Cat2; // Player | Balls | Player Grapple
        }

        bool OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            // Categories are compared for exact equality, so a fixture carrying several category
            // bits falls through to the final return. Every branch returns false, which in Farseer
            // cancels the contact, so whatever strikes the helicopter never pushes it physically.
            switch (f2.CollisionFilter.CollisionCategories)
            {
                case Category.Cat3: // Balls
                    {
                        if (state == States.Flying || state == States.Staying || state == States.Resting)
                        {
                            Ball ball = f2.UserData as Ball;
                            if (ball != null)
                            {
                                // The ball is consumed and the helicopter damaged together; balls
                                // already hit or still appearing pass straight through.
                                if (!ball.IsHit && !ball.IsAppearing)
                                {
                                    ball.Hit(null, false);
                                    Hit(null);
                                }
                            }
                        }
                    }
                    return false;

                case Category.Cat4: // Grapple
                    {
                        Grapple grapple = f2.UserData as Grapple;
                        // The Collided flag keeps a single grapple from striking more than once.
                        if (grapple != null && !grapple.Collided)
                        {
                            if (state == States.Flying || state == States.Staying || state == States.Resting)
                            {
                                grapple.Collide();
                                Hit(grapple.Weapon.Player);
                            }
                        }
                    }
                    return false;

                case Category.Cat2: // Player
                    {
                        Player player = f2.UserData as Player;
                        // Touching the helicopter costs a vulnerable, living player the ability to
                        // shoot, but still counts as that player's strike.
                        if (player != null && player.IsAlive && !player.IsInvulnerable)
                        {
                            if (state == States.Flying || state == States.Staying || state == States.Resting)
                            {
                                player.DisableShooting();
                                Hit(player);
                            }
                        }
                    }
                    return false;
            }

            return false;
        }

        private void Hit(Player player)
        {
            if (remainingHits > 1)
            {
                Stage.EnemyHit(this);
                target = CheckNextTarget();
                state = States.Fleeing;
                // Velocity jumps at once to full flee speed; Update then keeps steering toward the
                // new target.
                entityBody.LinearVelocity = GameMath.VectorSetLength((target - Position), GameGlobals.HelicopterFleeSpeed);
                lastStateChange = Stage.Timer.TotalTime;
                remainingHits--;
            }
            else
            {
                Die(player);
            }
        }

        private void Die(Player player)
        {
            state = States.Dead;
            entityBody.LinearVelocity = Vector2.Zero;

            Stage.EnemyDie(this);
            Stage.RemoveEnemy(this);
            Stage.CheckSpawnPowerUp(Position, GameGlobals.HelicopterDropChanceFactor);
            // player is null when a ball delivered the final strike.
            Stage.GetScore(player, Position, GameGlobals.HelicopterKillScore);
        }

        public override void Update()
        {
            switch (state)
            {
                case States.Fleeing:
                    {
                        float dist = Vector2.Distance(Position, target);
                        // Anything within 0.1 units counts as arrival: the body stops and the
                        // Resting timer starts.
                        if (dist < 0.1f)
                        {
                            state = States.Resting;
                            lastStateChange = Stage.Timer.TotalTime;
                            entityBody.LinearVelocity = Vector2.Zero;
                        }
                        else
                        {
                            // Steering behaviour (seek)
                            if (dist > 2f)
                            {
                                speed = GameGlobals.HelicopterFleeSpeed;
                            }
                            else
                            {
                                // Within 2 units the goal passed to Damping is 3 * dist, for
                                // example 1.5 at dist 0.5, so the approach slows as the gap
                                // closes.
                                speed = GameMath.Damping(speed, 3f * dist, 0.92f);
                            }
                            Vector2 move = GameMath.VectorSetLength(target - Position, speed);

                            entityBody.LinearVelocity = move;
                        }
                    }
                    break;

                case States.Flying:
                    {
                        float dist = Vector2.Distance(Position, target);
                        if (dist < 0.1f)
                        {
                            state = States.Staying;
                            lastStateChange = Stage.Timer.TotalTime;
                            entityBody.LinearVelocity = Vector2.Zero;
                        }
                        else
                        {
                            // Steering behaviour (seek)
                            if (dist > 4f)
                            {
                                // Beyond 4 units speed eases toward HelicopterSpeed; closer in,
                                // the goal becomes 0.75 * dist, for example 3 at dist 4.
                                speed = GameMath.Damping(speed, GameGlobals.HelicopterSpeed, 0.92f);
                            }
                            else
                            {
                                speed = GameMath.Damping(speed, 0.75f * dist, 0.92f);
                            }
                            Vector2 move = GameMath.VectorSetLength(target - Position, speed);
                            entityBody.LinearVelocity = move;
                        }
                    }
                    break;

                case States.Staying:
                case States.Resting:
                    // Resting, entered after fleeing, waits HelicopterRestTime; Staying, entered
                    // after flying, waits HelicopterStayTime. Either way a new flight then begins.
                    if (Stage.Timer.TimeSince(lastStateChange) > (state == States.Resting ? GameGlobals.HelicopterRestTime : GameGlobals.HelicopterStayTime))
                    {
                        state = States.Flying;
                        target = CheckNextTarget();
                        lastStateChange = Stage.Timer.TotalTime;
                        speed = 0;
                    }
                    break;
            }

            base.Update();
        }

        /// <summary>
        /// Picks a random point in the middle 80% of the level on each axis, for example X between
        /// 2 and 18 for a width of 20. It retries while the point is closer than
        /// HelicopterMinTravelDistance, and after 5 tries it returns the last point even if that
        /// one is too close.
        /// </summary>
        private Vector2 CheckNextTarget()
        {
            Vector2 target = Vector2.Zero;
            Vector2 size = Stage.LevelDefinition.LevelSize;

            int i = 0;
            do
            {
                target = new Vector2(GameMath.Random.NextFloat(size.X * 0.1f, size.X * 0.9f), GameMath.Random.NextFloat(size.Y * 0.1f, size.Y * 0.9f));
                i++;
            }
            while (Vector2.Distance(Position, target) < GameGlobals.HelicopterMinTravelDistance && i < 5);

            return target;
        }
    }
}
