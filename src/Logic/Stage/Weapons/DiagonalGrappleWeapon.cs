using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Global;
using Quasar.Elements;
using Quasar.GameUtils.Logic;
using Quasar.Meshes;

using Microsoft.Xna.Framework.Graphics;

namespace AvatarPanic.Logic.Stage.Weapons
{
    // Implements a weapon that shoots two diagonal grapples, one to each side
    internal class DiagonalGrappleWeapon : Weapon
    {
        // Implementation of a parameters class to store all the creation parameters needed by this weapon
        public class DiagonalGrappleParameters
        {
            public bool side;
        }

        // Sides already used
        private bool leftUsed;
        private bool rightUsed;

        // Time since the last shoot
        private long lastShot;

        #region CONSTRUCTOR
        /// <summary>
        /// At most two parameter objects are in use at once, one for each side.
        /// </summary>
        public DiagonalGrappleWeapon(Player player)
            : base(player, Weapon.WeaponTypes.DiagonalGrapple)
        {
            // Configure the pool
            Quasar.GameUtils.Logic.Pool<DiagonalGrappleParameters>.SetCapacity(2);
        }
        #endregion

        // Free the side of a removed grapple
        public override void GrappleRemoved(Grapple grapple)
        {
            // Cast the parameters
            DiagonalGrappleParameters param = grapple.Parameters as DiagonalGrappleParameters;

            // Unset
            if (param != null)
            {
                // side true means the right grapple and false means the left; this must match
                // TryShoot.
                if (param.side) rightUsed = false;
                else leftUsed = false;

                // Push back
                Quasar.GameUtils.Logic.Pool<DiagonalGrappleParameters>.Insert(param);
            }
        }

        // Try to shoot
        public override bool TryShoot()
        {
            // Prevent spamming
            if (Player.Stage.Timer.TimeSince(lastShot) <= GameGlobals.ShotInterval)
                return false;

            // Shoot
            bool anyShot = false;
            // Each free side fires independently, so after one grapple is removed only that side
            // refires.
            if (!leftUsed)
            {
                anyShot = true;
                leftUsed = true;
                DiagonalGrappleParameters param = Quasar.GameUtils.Logic.Pool<DiagonalGrappleParameters>.Fetch();
                param.side = false;
                Player.Stage.SpawnGrapple(Player.Position, Grapple.GrappleTypes.Diagonal, this, param);
            }
            if (!rightUsed)
            {
                anyShot = true;
                rightUsed = true;
                DiagonalGrappleParameters param = Quasar.GameUtils.Logic.Pool<DiagonalGrappleParameters>.Fetch();
                param.side = true;
                Player.Stage.SpawnGrapple(Player.Position, Grapple.GrappleTypes.Diagonal, this, param);
            }

            // Check everything was fine
            if (anyShot)
            {
                // The cooldown restarts only when at least one grapple actually spawned.
                lastShot = Player.Stage.Timer.TotalTime;
                return true;
            }
            return false;
        }

        // Reset the weapon
        public override void Reset()
        {
            // Clears the cooldown and both sides; parameter objects still held by live grapples
            // are not reclaimed here.
            lastShot = 0;
            leftUsed = false;
            rightUsed = false;
        }
    }
}
