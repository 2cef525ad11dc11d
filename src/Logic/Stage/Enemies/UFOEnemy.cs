/*
 * Runs a flying enemy that steers from point to point along a path taken from the level
 * definition, and is removed once it passes the last point. Collisions never push it. A ball or
 * player contact stuns it, freezing it in Hit for UFOHitTime before it resumes the path, with at
 * least UFOHitInterval between stuns. A grapple that has not yet collided kills it whether it is
 * flying or stunned. Death gives score to the grapple's player, may spawn a power-up and removes
 * the enemy at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Global;
using Quasar.Elements;
using Quasar.Meshes;


using System.Xml.Linq;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using Quasar.Textures;

using Fixture = FarseerPhysics.Dynamics.Fixture;

namespace AvatarPanic.Logic.Stage.Enemies
{
    // This enemy flies along a path
    internal class UFOEnemy : Enemy
    {
        #region ENUMS
        // Different states of the enemy
        public enum States
        {
            FollowingPath,
            Hit,
            Dead
        }
        #endregion

        #region PARAMETER CLASS
        /// <summary>
        /// The path is followed in list order from index 0, so the enemy first flies from its spawn
        /// position to points[0].
        /// </summary>
        public class UFOParameters : LevelDefinition.IEnemyParameters
        {
            // All the points of the path
            public List<Vector2> points = new List<Vector2>();
            
            // Enemy drops items
            public bool dropItems;

            // Implementation of the manual parser
            public void Parse(XElement element)
            {
                Quasar.Global.XDocHelper.ParseVector2ListAttribute(element, "path", points, true);
                // dropItems decides whether Die makes a power-up roll at all.
                dropItems = Quasar.Global.XDocHelper.ParseBoolAttribute(element, "dropItems");
            }
        }
        #endregion

        #region PROPERTIES
        // Current state of the enemy
        public States State { get { return state; } }
        #endregion

        // Initial data
        private int nextPathId;
        private UFOParameters parameters;

        // Current state
        private States state;
        /// <summary>
        /// Stage timer time of the last stun, used both to end the stun and to space stuns apart.
        /// </summary>
        private long hitTime;

        #region CONSTRUCTOR
        // Create the enemy
        public UFOEnemy(Stage stage, LevelDefinition.EnemyData data)
            : base(stage, GameGlobals.UFOSize)
        {
            // Store creation data
            SetPosition(data.position);
            parameters = (UFOParameters)data.creationParameters;
        }
        #endregion

        #region PHYSICS
        // Init the body
        protected override void InitPhysics(World world, Vector2 size)
        {
            // General data
            base.InitPhysics(world, size);

            // Collision
            entityFixture.OnCollision += OnCollision;
            // Limits the contacts reaching OnCollision to the player, ball and grapple categories.
            entityFixture.CollisionFilter.CollidesWith = Category.Cat2 | Category.Cat3 | Category.Cat4;
        }

        // Collision filter
        private bool OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            switch (f2.CollisionFilter.CollisionCategories)
            {
                case Category.Cat3: // Ball
                    Ball ball = f2.UserData as Ball;
                    // A ball only stuns a UFO that is following its path, and only once
                    // UFOHitInterval has passed since the last stun. Balls that are already hit or
                    // still appearing are ignored.
                    if (state == States.FollowingPath && !ball.IsHit &&
                        !ball.IsAppearing && Stage.Timer.TimeSince(hitTime) > GameGlobals.UFOHitInterval)
                    {
                        Hit();
                    }
                    return false; // No physical reaction
                case Category.Cat4: // Grapple
                    Grapple grapple = f2.UserData as Grapple;
                    if (grapple == null || grapple.Collided) break;
                    if (state == States.FollowingPath || state == States.Hit)
                    {
                        // Both flying and stunned UFOs die to a grapple, which is used up; the
                        // shot's owner gets the score.
                        grapple.Collide();
                        Die(grapple.Weapon.Player);
                    }
                    return false; // No physical reaction
                case Category.Cat2: // Player
                    Player player = f2.UserData as Player;
                    // A living, vulnerable player who touches the UFO loses shooting even when the
                    // UFO is already stunned; the stun itself is only renewed after
                    // UFOHitInterval.
                    if (player != null && player.IsAlive && !player.IsInvulnerable)
                    {
                        if (state == States.FollowingPath || state == States.Hit)
                        {
                            player.DisableShooting();
                            if (Stage.Timer.TimeSince(hitTime) > GameGlobals.UFOHitInterval)
                            {
                                Hit();
                            }
                        }
                    }
                    return false; // No physical reaction
            }

            return false;
        }

        // Hit
        private void Hit()
        {
            // The body is stopped here and again every frame in the Hit branch of Update, so a
            // stunned UFO stays in place.
            entityBody.LinearVelocity = Vector2.Zero;
            state = States.Hit;
            hitTime = Stage.Timer.TotalTime;
        }

        // Die
        private void Die(Player player)
        {
            // Hit
            Stage.GetScore(player, Position, GameGlobals.UFOKillScore);

            // Change state
            state = States.Dead;
            // Update has no branch for Dead, so any later update of a dead UFO only runs the base
            // update.
            entityBody.LinearVelocity = Vector2.Zero;

            // Spawn a power up
            if (parameters.dropItems)
            {
                Stage.CheckSpawnPowerUp(Position, GameGlobals.UFODropChanceFactor);
            }

            // Event
            Stage.EnemyDie(this);

            // Remove now
            Stage.RemoveEnemy(this);
        }
        #endregion

        // Update
        public override void Update()
        {
            switch (state)
            {
                case States.FollowingPath:
                    
                    // Reached the end of the path? Then remove it
                    if (nextPathId >= parameters.points.Count)
                    {
                        // This also covers an empty path, which is removed on its first update.
                        Stage.RemoveEnemy(this);
                        break;
                    }
                
                    // Steer to the next point
                    Vector2 target = parameters.points[nextPathId];
                    float distance = Vector2.Distance(Position, target);
                    float distanceMoved = Stage.Timer.LastIntervalSeconds * entityBody.LinearVelocity.Length();
                    // A point counts as reached when last frame's distance at the current speed
                    // would cover it. For example, at speed 3 and a 1/60 s frame, any target
                    // within 0.05 is reached.
                    if (distanceMoved >= distance)
                    {
                        nextPathId++;

                        if (nextPathId >= parameters.points.Count)
                        {
                            // The enemy is removed on the same frame it reaches the last point.
                            Stage.RemoveEnemy(this);
                        }
                        else
                        {
                            target = parameters.points[nextPathId];
                        }
                    }
                    // Velocity is reset every frame to UFOSpeed toward the current target, which
                    // also restarts movement after a stun.
                    entityBody.LinearVelocity = GameMath.VectorSetLength(target - Position, GameGlobals.UFOSpeed);
                    break;
                case States.Hit:
                    // The stun lasts UFOHitTime from hitTime, then path following resumes at the
                    // same nextPathId.
                    if (Stage.Timer.TimeSince(hitTime) > GameGlobals.UFOHitTime)
                    {
                        state = States.FollowingPath;
                    }
                    entityBody.LinearVelocity = Vector2.Zero;
                    break;
            }

            // General update
            base.Update();
        }
    }
}
