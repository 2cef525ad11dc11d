/*
 * Models one bouncing ball as a pooled entity. Its physics body is a polygon approximating a
 * circle, and the ball moves it by hand each frame; when popped it splits into smaller balls. Init
 * must run on every reuse before Update, because it sets the size, hit count, speeds and position
 * and clears the per-life flags. Update applies gravity and the stage's time scale to the stored
 * speeds. OnCollision bounces those speeds off walls, floors and ceilings and lets players,
 * enemies and grapples pass through. Hit counts down the remaining hits, then either grants a
 * bonus effect or spawns two or four children one size smaller through the stage, and finally
 * removes the ball.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using Quasar;
using Quasar.Global;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;

namespace AvatarPanic.Logic.Stage
{
    /// <summary>
    /// Represents a single ball in the game
    /// </summary>
    class Ball : ReusableEntity
    {
        /// <summary>
        /// Passed by reference to Init. Direction true gives a positive (rightward) x speed.
        /// FourChildren makes the ball split into two pairs instead of one pair when popped.
        /// </summary>
        public struct BallSpawnParameters
        {
            public bool FourChildren;
            public bool Direction;
            public Vector2 Position;
            public int Size;
        }

        /// <summary>
        /// Named ball sizes: the smallest ball is size 1, the next one up size 2.
        /// </summary>
        public static class BallSizes
        {
            public const int Size_20 = 1;
            public const int Size_40 = 2;
        }
        
        /// <summary>
        /// A bonus ball steps through these in declaration order on each floor bounce. Count is the
        /// modulus for that cycle and is not an effect itself.
        /// </summary>
        public enum BonusEffects
        {
            StopTime,
            ClearStage,
            Count
        }
        /// <summary>
        /// Reset to StopTime in Init, advanced in OnCollision, and read by GrantBonus when the ball
        /// is popped.
        /// </summary>
        BonusEffects currentBonusEffect;

        public BonusEffects CurrentBonusEffect
        {
            get { return currentBonusEffect; }
        }

        /// <summary>
        /// Bit flags combined in BallData.ExtraFeatures. Bonus makes the ball grant an effect
        /// instead of splitting, and Hard gives it two hits instead of one.
        /// </summary>
        public enum ExtraFeatures
        {
            None = 0x00,
            Bonus = 0x01,
            Hard = 0x02
        }

        /// <summary>
        /// Standard and Evil fall under gravity in Update, and Evil also turns toward the nearest
        /// living player at each floor bounce. ZeroGravity keeps its vertical speed and reflects it
        /// on floor and ceiling.
        /// </summary>
        public enum MovementTypes
        {
            Standard,
            Evil,
            ZeroGravity
        }

        /// <summary>
        /// Init sets this to 2 for Hard balls and 1 otherwise. Hit subtracts from it and pops the
        /// ball once a hit would bring it to zero.
        /// </summary>
        int remainingHits = 1;
        public int RemainingHits { get { return remainingHits; } }

        /// <summary>
        /// Lets Hit pop a ball at most once per life and stops a popped ball from hurting players;
        /// cleared by Init.
        /// </summary>
        bool isHit;
        /// <summary>
        /// Whether the ball was hit
        /// </summary>
        public bool IsHit
        {
            get { return isHit; }
        }

        bool isAppearing;
        /// <summary>
        /// Whether the ball is still "appearing"
        /// </summary>
        public bool IsAppearing
        {
            get { return isAppearing; }
        }

        /// <summary>
        /// Counted down in Update by the timer's raw interval, not by seconds.
        /// </summary>
        int appearTimeLeft;
        /// <summary>
        /// The time left until the ball completely "appears"
        /// </summary>
        public int AppearTimeLeft
        {
            get { return appearTimeLeft; }
        }

        bool hasFourChildren;

        /// <summary>
        /// Whether this ball is a bonus ball
        /// </summary>
        public bool IsBonus
        {
            get
            {
                return (ballData.ExtraFeatures & ExtraFeatures.Bonus) != 0;
            }
        }

        public bool HasFourChildren
        {
            get
            {
                return hasFourChildren;
            }
        }

        LevelDefinition.BallData ballData;

        public Ball(Stage stage)
            : base(stage, Vector2.Zero)
        {
        }

        public LevelDefinition.BallData Data
        {
            get
            {
                return ballData;
            }
        }

        int size;
        public int Size
        {
            get { return size; }
        }
        /// <summary>
        /// Slot among the siblings spawned by one split (0 to 3). It is also passed to the speed
        /// formulas in Init.
        /// </summary>
        int childIndex;
        bool parentLeftMost;

        /// <summary>
        /// True only for the first child of a left-most parent, so the flag follows a single chain
        /// of splits. A popped size-1 ball with this flag can start a stop-time pause in Hit.
        /// </summary>
        public bool LeftMost
        {
            get
            {
                return childIndex == 0 && parentLeftMost;
            }
        }

        public bool IsParentLeftMost
        {
            get
            {
                return parentLeftMost;
            }
        }

        float radius;

        public float Radius
        {
            get { return radius; }
        }

        /// <summary>
        /// The body ignores engine gravity because Update integrates gravity itself, and rotation
        /// is fixed so the circle polygon never spins.
        /// </summary>
        protected override void InitPhysics(World world, Vector2 size)
        {
            this.entityBody = BodyFactory.CreateBody(world);
            this.entityBody.FixedRotation = true;
            this.entityBody.BodyType = BodyType.Dynamic;
            this.entityBody.SleepingAllowed = false;
            this.entityBody.LinearDamping = 0;
            this.entityBody.IgnoreGravity = true;
            // The list is filled with placeholder points so that SetCircleVertices can assign by
            // index. The unit radius is replaced with the real one in Init.
            Vertices vertices = new Vertices(GameGlobals.CIRCLE_POINTS);
            for (int i = 0; i < GameGlobals.CIRCLE_POINTS; i++)
            {
                vertices.Add(Vector2.Zero);
            }
            SetCircleVertices(vertices, 1);
            entityFixture = FixtureFactory.CreatePolygon(vertices, 1, entityBody);
            this.entityFixture.UserData = this;
            this.entityFixture.OnCollision += OnCollision;
            // Category 3 is the one GhostEnemy treats as a ball, and this mask includes Category
            // 9, the ghost's category.
            this.entityFixture.CollisionFilter.CollisionCategories = Category.Cat3;
            this.entityFixture.CollisionFilter.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat4 | Category.Cat5 | Category.Cat7 | Category.Cat9;
        }

        /// <summary>
        /// Returning false cancels the physical response for this contact, so players, enemies and
        /// grapples pass through. Returning true lets the engine resolve the contact as a solid
        /// bounce.
        /// </summary>
        private bool OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            Player player = f2.UserData as Player;
            if (player != null)
            {
                // A ball that is still appearing neither hurts nor blocks players.
                if (isAppearing)
                {
                    return false;
                }
                if (!isHit && Stage.BallsCanHitPlayers)
                {
                    // A shielded player who is not invulnerable pops the ball, without scoring.
                    // player.Hit is called in both cases.
                    if (!player.IsInvulnerable && player.IsShielded)
                    {
                        Hit(player, false);
                    }
                    player.Hit();
                }

                return false;
            }

            if (f2.UserData is Enemy)
            {
                return false;
            }

            var grapple = f2.UserData as Grapple;
            if(grapple != null)
            {
                return false;
            }

            // The world manifold normal points from fixture A to fixture B. Negating it when this
            // ball is A makes it always point from the obstacle toward the ball.
            Vector2 normal;
            FixedArray2<Vector2> points;
            contact.GetWorldManifold(out normal, out points);
            bool thisIsA = this.entityFixture == contact.FixtureA;

            if (thisIsA)
            {
                normal = -normal;
            }
            // The dominant axis separates walls from floors and ceilings. Example: normal (0.8,
            // 0.6) is a wall pushing right, so xSpeed -3 becomes 3. A ball already moving right
            // keeps its speed, so repeated callbacks for one contact do not flip it back.
            if (Math.Abs(normal.X) >= Math.Abs(normal.Y))
            {
                if (normal.X > 0 && xSpeed < 0)
                {
                    xSpeed *= -1;
                }
                if (normal.X < 0 && xSpeed > 0)
                {
                    xSpeed *= -1;
                }
            }
            else
            {
                // Floor bounce; Y points up, since Update subtracts gravity. Balls other than
                // ZeroGravity restart at full MaxSpeed upward whatever their impact speed, so
                // bounce height depends only on weight and size.
                if (normal.Y > 0 && ySpeed < 0)
                {
                    if (ballData.MovementType == MovementTypes.ZeroGravity)
                    {
                        ySpeed = -ySpeed;
                    }
                    else
                    {
                        ySpeed = GameGlobals.MaxSpeed(ballData.Weight, size);
                    }
                    if ((ballData.ExtraFeatures & ExtraFeatures.Bonus) != 0)
                    {
                        // With two effects the cycle runs StopTime, ClearStage, StopTime on
                        // successive bounces.
                        currentBonusEffect = (BonusEffects)(((int)currentBonusEffect + 1) % (int)BonusEffects.Count);
                    }
                    if (ballData.MovementType == MovementTypes.Evil)
                    {
                        // Only horizontal distance counts, ties keep the earlier player, and only
                        // the sign of xSpeed changes. If no player is alive, xSpeed is left as it
                        // was.
                        Player nearest = null;
                        float nearestDist = float.MaxValue;
                        foreach (var p in Stage.Players)
                        {
                            if (p.IsAlive)
                            {
                                float dist = Math.Abs(p.Position.X - Position.X);
                                if (dist < nearestDist)
                                {
                                    nearestDist = dist;
                                    nearest = p;
                                }
                            }
                        }
                        if (nearest != null)
                        {
                            if (nearest.Position.X > Position.X)
                            {
                                xSpeed = Math.Abs(xSpeed);
                            }
                            else
                            {
                                xSpeed = -Math.Abs(xSpeed);
                            }
                        }
                    }
                }
                if (normal.Y < 0 && ySpeed > 0)
                {
                    if (ballData.MovementType == MovementTypes.ZeroGravity)
                    {
                        ySpeed = -ySpeed;
                    }
                    else
                    { 
                        // On a ceiling hit, the upward speed is capped at MaxSpeed, scaled by the
                        // rebound factor and sent downward. Example: ySpeed 6, MaxSpeed 5 and
                        // factor 0.5 give -2.5.
                        ySpeed = -Math.Min(ySpeed, GameGlobals.MaxSpeed(ballData.Weight, size)) * GameGlobals.BallCeilingReboundFactor;
                    }
                }

            }

            return true;

        }

        /// <summary>
        /// Hits the ball with the specified number of hits
        /// </summary>
        public void Hit(Player player, int hits, bool score)
        {
            // Popped or still-appearing balls ignore hits, which keeps the spawning and removal
            // below from running twice for one ball.
            if (isHit)
            {
                return;
            }
            if (isAppearing)
            {
                return;
            }

            // Example: a Hard ball with 2 remaining hits struck once is left with 1; the stage is
            // told through BallHit and the ball stays. Its next hit pops it. If hits are equal to
            // or greater than the remaining count, the ball pops at once.
            if (remainingHits > hits)
            {
                remainingHits -= hits;
                Stage.BallHit(this);
                return;
            }
            remainingHits = 0;
            // The position is captured before RemoveBall so that the children and any power-up
            // appear where the ball was.
            Vector2 oldPosition = this.Position;
            isHit = true;
            // A bonus ball never splits and never triggers the power-up check or the left-most
            // pause.
            if (IsBonus)
            {
                GrantBonus();
            }
            else
            { 
                if (size > BallSizes.Size_20)
                {
                    // Example: a size-3 ball with four children spawns child slots 0 (left) and 1
                    // (right) when i is 0, then slots 2 and 3 at the same two positions when i is
                    // 1. Only slot 3 gets FourChildren, because its size 2 is above size 1.
                    // Without FourChildren only slots 0 and 1 are spawned.
                    for (int i = 0; i < ((hasFourChildren) ? 2 : 1); i++)
                    {
                        // Children start half a child radius to either side of the old centre, and
                        // the left child moves left.
                        Vector2 leftPosition = oldPosition + new Vector2(-0.5f * GameGlobals.BallRadius(size - 1), 0);
                        Vector2 rightPosition = oldPosition + new Vector2(0.5f * GameGlobals.BallRadius(size - 1), 0);
                        Ball.BallSpawnParameters param = new BallSpawnParameters();
                        param.FourChildren = false;
                        param.Position = leftPosition;
                        param.Direction = false;
                        param.Size = size - 1;
                        // This ball's own LeftMost value becomes each child's parent flag.
                        Stage.SpawnBall(ballData, param, i * 2, LeftMost, false);
                        param.Position = rightPosition;
                        param.Direction = true;
                        param.Size = size - 1;
                        param.FourChildren = (param.Size > BallSizes.Size_20) && (i == 1);
                        Stage.SpawnBall(ballData, param, i * 2 + 1, LeftMost, false);
                    }
                }
                // Runs for every non-bonus pop, including size-1 balls that spawn no children.
                Stage.CheckSpawnPowerUp(oldPosition, 1);
                // Pauses only when the stage allows it, the ball is the smallest size, it is
                // left-most and the hit scores. Ghost chomps pass score as false, so they never
                // start the pause.
                if (Stage.LeftMostChildCausesPause)
                {
                    if (Size == BallSizes.Size_20 && LeftMost)
                    {
                        if (score)
                        {
                            Stage.StartStopTime(GameGlobals.LeftMostBallStopTime, false);
                        }
                    }
                }
            }
            // Removal comes last on both the bonus and the splitting paths, after any children are
            // spawned.
            Stage.RemoveBall(this, player, score);
        }

        /// <summary>
        /// Hits the ball with a single hit
        /// </summary>
        public void Hit(Player player, bool score)
        {
            this.Hit(player, 1, score);
        }

        /// <summary>
        /// Writes the points evenly around a circle into the existing slots and records the radius
        /// returned by Radius. Example: with 4 points the angles are 0, π/2, π and 3π/2.
        /// </summary>
        private void SetCircleVertices(Vertices v, float radius)
        {
            this.radius = radius;
            for (int i = 0; i < GameGlobals.CIRCLE_POINTS; i++)
            {
                v[i] = GameMath.VectorFromAngle((float)i / GameGlobals.CIRCLE_POINTS * MathHelper.TwoPi, radius);
            }
        }

        /// <summary>
        /// Spawns the ball with the specified parameters
        /// </summary>
        public void Init(LevelDefinition.BallData data, ref BallSpawnParameters spawnParameters, int childIndex, bool isParentLeftMost, bool appear)
        {
            // These slot and left-most values feed LeftMost and the speed formulas below.
            this.childIndex = childIndex;
            this.parentLeftMost = isParentLeftMost;
            this.ballData = data;
            if (appear)
            {
                this.isAppearing = appear;
                this.appearTimeLeft = GameGlobals.BallAppearTime;
            }
            else
            {
                this.isAppearing = false;
            }
            this.hasFourChildren = spawnParameters.FourChildren;
            var shape = entityFixture.Shape as PolygonShape;
            if (shape == null)
            {
                return;
            }
            this.size = spawnParameters.Size;
            // Reshapes the existing fixture's vertices in place to this size's radius instead of
            // creating a new fixture.
            SetCircleVertices(shape.Vertices, GameGlobals.BallRadius(size));

            remainingHits = ((data.ExtraFeatures & ExtraFeatures.Hard) != 0) ? 2 : 1;

            // The magnitude comes from BallSpeed and the sign from Direction: false moves the ball
            // left.
            xSpeed = GameGlobals.BallSpeed(data.MovementType, size, spawnParameters.Direction, childIndex) * (spawnParameters.Direction ? 1 : -1);
            ySpeed = GameGlobals.BallSpawnYSpeed(data.MovementType, size, spawnParameters.Direction, childIndex);
            entityBody.LinearVelocity = new Vector2(xSpeed, ySpeed);
            // isHit and the bonus effect are cleared here because ball objects are reused.
            isHit = false;
            currentBonusEffect = BonusEffects.StopTime;
            // The base Init places the body at the spawn position after the velocity has been set.
            Init(spawnParameters.Position);
        }

        /// <summary>
        /// Unscaled velocity owned by the ball. Update rewrites the body's velocity from these
        /// values every frame, so they survive changes in time scale.
        /// </summary>
        float xSpeed;
        float ySpeed;

        public override void Update()
        {
            if (!isAppearing)
            {
                float elapsed = this.Stage.Timer.LastIntervalSeconds;
                float timeScale = Stage.BallTimescale;
                switch (ballData.MovementType)
                {
                    case MovementTypes.Standard:
                    case MovementTypes.Evil:
                        // Gravity is scaled by both elapsed seconds and time scale, then clamped.
                        // Example: with timeScale 0.5 the speed drops at half the rate it would at
                        // 1.
                        ySpeed = GameMath.Clamp(-GameGlobals.MaxSpeed(ballData.Weight, this.size), GameGlobals.MaxSpeed(ballData.Weight, this.size), ySpeed - elapsed * timeScale * GameGlobals.Gravity);
                        break;
                    case MovementTypes.ZeroGravity:
                        ySpeed = GameMath.Clamp(-GameGlobals.MaxSpeed(ballData.Weight, this.size), GameGlobals.MaxSpeed(ballData.Weight, this.size), ySpeed);
                        break;
                }
                // Scaling the velocity again means a time scale of 0 freezes the ball while
                // keeping its speeds for when time resumes.
                entityBody.LinearVelocity = new Vector2(xSpeed, ySpeed) * timeScale;
            }
            else
            {
                var elapsed = this.Stage.Timer.LastInterval;
                // While appearing the ball is held still. Appearing ends once the counter reaches
                // zero or goes below it.
                this.appearTimeLeft -= elapsed;
                if (appearTimeLeft <= 0)
                {
                    isAppearing = false;
                }
                entityBody.LinearVelocity = Vector2.Zero;
            }
            
            base.Update();
        }

        /// <summary>
        /// The default branch covers Count and grants nothing.
        /// </summary>
        private void GrantBonus()
        {
            switch (currentBonusEffect)
            {
                case BonusEffects.StopTime:
                    Stage.StartStopTime(GameGlobals.BallStopTimeBonus, false);
                    break;
                case BonusEffects.ClearStage:
                    Stage.StartClearStage();
                    break;
                default:
                    break;
            }
        }


    }
}
