/*
 * Implements a falling, reusable pickup that a living player can collect to change weapon, trigger
 * a stage-wide effect, gain a life or shield, or just score points. Init resets it for reuse and
 * records the spawn time. Update forces a constant fall speed and counts down the pickup's
 * lifetime, asking the stage to remove it at zero. OnCollision is the pickup path: once the
 * pick-up delay has passed, it marks the item as taken, applies the effect through PickUpPowerUp,
 * then asks the stage to remove it. The pickedUp flag stops any later contact from applying the
 * effect again.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Quasar;
using AvatarPanic.Items.Game;


namespace AvatarPanic.Logic.Stage
{
    /// <summary>
    /// Clase de ayuda al juego. Diferentes efectos sobre los jugadores
    /// </summary>
    class PowerUp : ReusableEntity
    {
        /// <summary>
        /// LevelLogger saves these values as numbers, so their order must stay as it is; the switch
        /// matches them by name.
        /// </summary>
        public enum PowerUpTypes
        {
            WeaponDoubleGrapple,
            WeaponDoubleHook,
            WeaponHook,
            WeaponDiagonalGrapple,
            WeaponMachinegun,
            WeaponShotgun,
            WeaponFastGrapple,
            Slowdown,
            StopTime,
            ExtraLife,
            Score_Small,
            Score_Medium,
            Score_Big,
            Dynamite,
            Shield,
        }

        PowerUpTypes powerUpType;
        bool pickedUp;
        /// <summary>
        /// Stage timer reading taken in Init. Pickup is refused until GameGlobals.PowerUpPickUpTime
        /// has passed since this moment.
        /// </summary>
        long startTime;

        public PowerUpTypes PowerUpType 
        { 
            get { return powerUpType; } 
        }

        public bool PickedUp 
        {
            get { return pickedUp; } 
        }

        public int TimeLeft
        {
            get { return timeLeft; }
        }

        /// <summary>
        /// Starts at the full disappear time and is refilled in Init. Update subtracts each
        /// interval until it reaches zero.
        /// </summary>
        int timeLeft = GameGlobals.PowerUpDisappearTime;
        
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="stage">Escenario de juego</param>
        public PowerUp(Stage stage)
            : base(stage, GameGlobals.PowerUpSize)
        {
        }

        /// <summary>
        /// Puts the pickup in category 8 and lets it collide only with categories 1, 2, 5 and 7,
        /// then hooks OnCollision so contacts reach the pickup logic.
        /// </summary>
        protected override void InitPhysics(World world, Vector2 size)
        {
            base.InitPhysics(world, size);
            entityFixture.CollisionFilter.CollisionCategories = Category.Cat8;
            entityFixture.CollisionFilter.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat7;
            entityFixture.OnCollision += OnCollision;
        }

        /// <summary>
        /// Se ha chocado con algo
        /// </summary>
        /// <param name="f1">Fixture de este powerup</param>
        /// <param name="f2">Fixture con quien se ha chocado</param>
        /// <param name="contact">Contacto</param>
        private bool OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            // Once picked up, every further contact skips this block and returns true without
            // applying anything.
            if (!pickedUp)
            {
                // con un jugador?
                Player p = f2.UserData as Player;
                // Fixtures that are not players skip this block and keep normal collision by
                // returning true.
                if (p != null)
                {
                    // Example: with a pick-up time of 500 and a spawn at 1000, a touch at 1300 is
                    // refused and a touch at 1500 is accepted.
                    if (p.IsAlive && Stage.Timer.TimeSince(startTime) >= GameGlobals.PowerUpPickUpTime)
                    {
                        // Set before the effect and removal, so any further contact this pickup
                        // receives is ignored.
                        pickedUp = true;
                        PickUpPowerUp(p, powerUpType);
                        Stage.RemovePowerUp(this);
                    }
                    else
                    {
                        // Returning false disables this contact, so a dead player or an early
                        // touch passes through instead of bumping the pickup.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Efectos de powerups
        /// </summary>
        /// <param name="p">Jugador</param>
        /// <param name="pType">Tipo de powerup</param>
        private void PickUpPowerUp(Player p, PowerUpTypes pType)
        {
            // Weapon kinds switch the weapon and award Score_PickWeapon. Slowdown, StopTime,
            // Shield, ExtraLife and Dynamite apply their effect and their own score. The three
            // Score_ kinds only add score.
            switch (pType)
            {
                case PowerUpTypes.WeaponDiagonalGrapple:
                    p.SwitchWeapon(Weapon.WeaponTypes.DiagonalGrapple);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.WeaponDoubleGrapple:
                    p.SwitchWeapon(Weapon.WeaponTypes.DoubleGrapple);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.WeaponDoubleHook:
                    p.SwitchWeapon(Weapon.WeaponTypes.DoubleHook);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.WeaponFastGrapple:
                    p.SwitchWeapon(Weapon.WeaponTypes.FastGrapple);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.WeaponHook:
                    p.SwitchWeapon(Weapon.WeaponTypes.Hook);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.WeaponMachinegun:
                    p.SwitchWeapon(Weapon.WeaponTypes.Machinegun);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.WeaponShotgun:
                    p.SwitchWeapon(Weapon.WeaponTypes.Shotgun);
                    Stage.GetScore(p, Position, GameGlobals.Score_PickWeapon);
                    break;

                case PowerUpTypes.Slowdown:
                    Stage.StartSlowdown();
                    Stage.GetScore(p, Position, GameGlobals.Score_Slowdown);
                    break;

                case PowerUpTypes.StopTime:
                    Stage.StartStopTime(true);
                    Stage.GetScore(p, Position, GameGlobals.Score_StopTime);
                    break;

                case PowerUpTypes.Shield:
                    p.SetShield();
                    Stage.GetScore(p, Position, GameGlobals.Score_Shield);
                    break;

                case PowerUpTypes.ExtraLife:
                    p.GetExtraLife();
                    Stage.GetScore(p, Position, GameGlobals.Score_ExtraLife);
                    break;

                case PowerUpTypes.Dynamite:
                    Stage.Dynamite();
                    Stage.GetScore(p, Position, GameGlobals.Score_Dynamite);
                    break;

                case PowerUpTypes.Score_Small:
                    Stage.GetScore(p, Position, GameGlobals.Score_Small);
                    break;

                case PowerUpTypes.Score_Medium:
                    Stage.GetScore(p, Position, GameGlobals.Score_Medium);
                    break;

                case PowerUpTypes.Score_Big:
                    Stage.GetScore(p, Position, GameGlobals.Score_Big);
                    break;
            }

            // Reached after every case, so the stage is told of each pickup whatever its type.
            Stage.PowerUpPickedUp(p, this);
        }

        /// <summary>
        /// Reiniciar
        /// </summary>
        public void Init(Vector2 position, PowerUpTypes pType)
        {
            // Every field the pickup logic reads is reset here because the object is reused.
            // Leaving pickedUp set would make a recycled pickup impossible to collect.
            pickedUp = false;
            powerUpType = pType;
            entityBody.LinearVelocity = new Vector2(0, -GameGlobals.PowerUpFallSpeed);
            timeLeft = GameGlobals.PowerUpDisappearTime;
            // The pick-up delay is measured from this moment.
            startTime = Stage.Timer.TotalTime;
            Init(position);
        }

        public override void Update()
        {
            // Velocity is reapplied on every update, so the pickup falls at a constant speed
            // whatever collisions did to it.
            entityBody.LinearVelocity = new Vector2(0, -GameGlobals.PowerUpFallSpeed);

            // Example: 3000 left minus an interval of 16 leaves 2984.
            timeLeft -= Stage.Timer.LastInterval;
            // Clamped to zero so TimeLeft never reports a negative value after the removal
            // request.
            if (timeLeft <= 0)
            {
                timeLeft = 0;
                Stage.RemovePowerUp(this);
            }

            base.Update();
        }
    }
}
