/*
 * Holds the game's tuning constants and small formulas for ball launch speed, horizontal speed,
 * radius, speed cap and score. It also derives Panic and Campaign progression values such as ball
 * timescale and extra-life thresholds. Several constants are defined from others, so changing
 * Gravity also changes PlayerFallSpeed and the ball speed cap, and changing PlayerSpeed changes
 * PowerUpFallSpeed. The ball formulas expect sizes 1 to 5, and BallRadius and BallScore fall back
 * to fixed values for other sizes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using AvatarPanic.Logic.Stage;
using Quasar.GameUtils;

namespace AvatarPanic.Logic
{
    static class GameGlobals
    {
        public const int CIRCLE_POINTS = 8;
        public const int TRIAL_MAX_LEVEL = 8;
        public const int PANIC_TRIAL_MAX_LEVEL = 8;

        public const float Gravity = 12f;

        public const int ShotPauseTime = 150;
        public const int DynamiteInterval = 500;

        public const int CampaignInitialLives = 3;
        public const int CampaignInitialLevel = 0;
        public const int PanicInitialLives = 3;

        public const int BallAppearTime = 1000;

        public const float PlayerFallSpeed = Gravity;
        public const float PlayerSpeed = 6.0f;

        public const float StairWidth = 1f;
        public const float StairSpeed = 4f;
        public const float StairThreshold = 0.1f;

        public const float StairOutThreshold = 1f;

        /// <summary>
        /// Evaluates to 6 / 3 * 2 = 4.
        /// </summary>
        public const float PowerUpFallSpeed = PlayerSpeed / 3 * 2;

        public const int PlayerDiedDuration = 2500;
        /// <summary>
        /// Tied to PlayerDiedDuration, so a time-out lasts exactly as long as a death sequence.
        /// </summary>
        public const int TimeOutDuration = PlayerDiedDuration;
        public const int DisableShootingDuration = 1500;
        public const int SlowdownDuration = 8000;
        public const float SlowdownFactor = 0.5f;
        public const int InvulnerabilityDuration = 3000;
        public const int StopTimeDuration = 5000;
        public const int PlayerDiedStopTime = 2000;
        public const int PowerUpPickUpTime = 300;
        public const float GrappleStartingPoint = 1.5f;
        public const float DiagonalGrappleStartingPoint = 1.75f;
        public const float DiagonalShotDistance = 0.3f;
        public const int LeftMostBallStopTime = 2000;
        public const int BallStopTimeBonus = 6000;

        public const float DefaultPowerUpChance = 0.2f;

        public const float PlatformDropChanceFactor = 2.0f;
        public const float UFODropChanceFactor = 5.0f;
        public const float HelicopterDropChanceFactor = 1.5f;

        public const float GrappleTrailWidth = 0.25f;


        public const int PowerUpDisappearTime = 6000;

        public const int ShotgunShotInterval = 750;
        public const float ShotgunShotAperture = 0.55f;
        public const float ShotgunShotSpeed = 14f;
        public const float MachinegunShotSpeed = 24f;
        public const float GrappleSpeed = 6.5f;
        public const float FastGrappleSpeed = 16f;

        public const float DiagonalShotAperture = 0.4f;
        public const float MachinegunShotAperture = 0.3f;

        public static readonly Vector2 PlayerSize = new Vector2(0.5f, 1.5f); //<-- NO MOLESTAR
        public static readonly Vector2 PowerUpSize = new Vector2(0.3f, 1.0f); //<-- NO MOLESTAR

        public static readonly Vector2 GrappleSize = new Vector2(0.3f, 0.3f); //<-- NO MOLESTAR
        public static readonly Vector2 MachinegunShotSize = new Vector2(0.3f, 0.3f); //<-- NO MOLESTAR
        public static readonly Vector2 ShotgunShotSize = new Vector2(0.35f, 0.35f); //<-- NO MOLESTAR
        public const int Score_Small = 1500;
        public const int Score_Medium = 3000;
        public const int Score_Big = 5000;

        public const int Score_Shield = 750;
        public const int Score_ExtraLife = 1000;
        public const int Score_Dynamite = 2000;
        public const int Score_Slowdown = 750;
        public const int Score_StopTime = 750;
        public const int Score_PickWeapon = 500;

        public const float BallCeilingReboundFactor = 0.25f;

        public const float StairTopHeight = 0.5f;
        public const int ShotInterval = 50;
        public const int MaxGrappleDuration = 10000;

        

        /// <summary>
        /// Gives the vertical launch speed of a spawned ball. Standard and Evil depend on size and
        /// child index, while ZeroGravity depends only on child index and direction.
        /// </summary>
        public static float BallSpawnYSpeed(Ball.MovementTypes movement, int size, bool direction, int childIndex)
        {
            switch (movement)
            {
                // Children with index 2 or more start from 12 instead of 8, so size 1, child 2
                // gives 12.
                case Ball.MovementTypes.Standard:
                case Ball.MovementTypes.Evil:
                    // Each size step damps the launch by 0.2. Size 3, child 0 gives 8 / (1 + 2 *
                    // 0.2) = 5.71.
                    return (childIndex < 2 ? 8f : 12f) / (1f + (size - 1) * 0.2f);
                // ZeroGravity picks 3.5 or 4 from the direction, and children 2 and up swap the
                // pair; size plays no part.
                case Ball.MovementTypes.ZeroGravity:
                    if (childIndex >= 2)
                        return direction ? 4f : 3.5f;
                    else
                        return direction ? 3.5f : 4f;
            }
            // Any other movement type gets a launch speed of 1.
            return 1;
        }

        /// <summary>
        /// Gives the horizontal speed. Only ZeroGravity varies, and for it the result is always the
        /// other value of the pair 3.5 and 4 from what BallSpawnYSpeed returns for the same
        /// direction and child index.
        /// </summary>
        public static float BallSpeed(Ball.MovementTypes movement, int size, bool direction, int childIndex)
        {
            switch (movement)
            {
                case Ball.MovementTypes.Standard:
                    return 2.5f;
                case Ball.MovementTypes.Evil:
                    return 3f;
                case Ball.MovementTypes.ZeroGravity:
                    if (childIndex >= 2)
                        return direction ? 3.5f : 4f;
                    else
                        return direction ? 4f : 3.5f;
            }
            // Any other movement type moves at 1.
            return 1f;
        }

        /// <summary>
        /// Each size adds 0.1 to the base. Size 3 gives base 0.9, then 0.9 *
        /// 12 / weight. A zero weight gives infinity.
        /// </summary>
        public static float MaxSpeed(float ballWeight, int size)
        {
            float baseSpeed = 0.7f + (size - 1) * 0.1f;
            return baseSpeed * Gravity / ballWeight;
        }

        public const float GhostFallSpeed = 6f;
        public const float GhostSpeed = 2f;
        public const int GhostChompInterval = 1000;
        public const int GhostHitRecoverTime = 2000;
        public const int GhostMinHitInterval = 500;
        public const float GhostExplodeRadius = 4f;
        public const int GhostExplodeCountdown = 2000;

        public const int HelicopterStayTime = 1000;
        public const int HelicopterRestTime = 2000;
        public const float HelicopterSpeed = 3f;
        public const float HelicopterMinTravelDistance = 5f;
        public const int HelicopterHitPoints = 3;
        public const float HelicopterFleeSpeed = 6f;

        public const float UFOSpeed = 8f;
        public const int UFOHitTime = 350;
        public const int UFOHitInterval = 1500;

        public static readonly Vector2 HelicopterSize = new Vector2(1f, 1f);
        public static readonly Vector2 UFOSize = new Vector2(1f, 1f);
        public static readonly Vector2 GhostSize = new Vector2(0.7f, 1.5f);

        public const int RemainingTimeScore = 70;
        public const int GhostKillScore = 750;
        public const int UFOKillScore = 500;
        public const int HelicopterKillScore = 600;
        public const int PlatformBreakScore = 300;
        public const int ExtraLivesScore = 100000;

        /// <summary>
        /// Sizes outside 1 to 5 get radius 1, the same as size 4.
        /// </summary>
        public static float BallRadius(int size)
        {
            switch (size)
            {
                case 1:
                    return 0.15f;
                case 2:
                    return 0.35f;
                case 3:
                    return 0.65f;
                case 4:
                    return 1f;
                case 5:
                    return 1.5f;
                default:
                    return 1f;
            }
        }
        /// <summary>
        /// Scores a destroyed ball from a size base, then applies the Hard and Evil bonuses and a
        /// combo multiplier.
        /// </summary>
        public static int BallScore(Ball.ExtraFeatures extraFeatures, Ball.MovementTypes movementType, int size, int comboCount)
        {
            int score = 0;

            switch (size)
            {
                // Any size other than 2 to 5 scores as size 1.
                default:
                case 1:
                    score = 100;
                    break;
                case 2:
                    score = 150;
                    break;
                case 3:
                    score = 250;
                    break;
                case 4:
                    score = 400;
                    break;
                case 5:
                    score = 600;
                    break;
            }

            // Uses integer math, so each half bonus rounds down; 250 becomes 375.
            if ((extraFeatures & Ball.ExtraFeatures.Hard) != 0)
                score = score * 3 / 2;

            switch (movementType)
            {
                case Ball.MovementTypes.Evil:
                    // Stacks with Hard: a size 3 Hard Evil ball goes 250, then 375, then 562.
                    score = score * 3 / 2;
                    break;
                case Ball.MovementTypes.Standard:
                    break;
                case Ball.MovementTypes.ZeroGravity:
                    break;
            }

            // Combos above 4 count as 4, which caps the multiplier at 16.
            comboCount = Math.Min(4, comboCount);

            // Doubles per combo step, so 562 with combo 2 gives 562 * 4 = 2248.
            return score * (1 << comboCount);
        }

        public const float Campaign_BallTimescale = 0.9f;

        public const int Panic_BallsToBonus = 10;
        /// <summary>
        /// Cycles every Panic_BallsToBonus levels: level 1 gives 0.8, level 10 gives 1.25 and level
        /// 11 drops back to 0.8.
        /// </summary>
        public static float Panic_BallTimescale(int level)
        {
            return 0.8f + (level - 1) % Panic_BallsToBonus * 0.05f;
        }
        /// <summary>
        /// Two plus two per player, so one player gives 4.
        /// </summary>
        public static int MaxSimultaneousPowerUps(int playerNumber)
        {
            return 2 + 2 * playerNumber;
        }

        /// <summary>
        /// Returns 15 whatever the player count.
        /// </summary>
        public static int Panic_BallsToLevelUp(int players)
        {
            return 15;
        }

        /// <summary>
        /// The threshold grows with the extra lives already given: 0 gives 50000, 1 gives 100000, 2
        /// gives 75000 * 3 = 225000 and 3 gives 400000.
        /// </summary>
        public static int Panic_ExtraLifeScore(int extraLivesGiven)
        {
            return (50000 + Math.Max(0, extraLivesGiven - 1) * 25000) * (extraLivesGiven + 1);
        }

        /// <summary>
        /// The Campaign variant: 0 gives 100000, 1 gives 150000 * 2 = 300000 and 2 gives 200000 * 3
        /// = 600000.
        /// </summary>
        public static int Campaign_ExtraLifeScore(int extraLivesGiven)
        {
            return (ExtraLivesScore + extraLivesGiven * 50000) * (extraLivesGiven + 1);

        }
    }
}
