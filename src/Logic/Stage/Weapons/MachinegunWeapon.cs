/*
 * Fires volleys of three machine-gun grapples and tracks each volley until all its grapples are
 * gone. TryShoot spawns a volley when the shot interval has passed and fewer than three volleys
 * are alive. It gives every grapple a pooled parameter object that records its slot.
 * GrappleRemoved uses that slot to clear the grapple from its volley, drops the volley once all
 * three are gone, and returns the parameter to the pool.
 */
using System.Collections.Generic;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using Quasar;
using GameUtils = Quasar.GameUtils;

namespace AvatarPanic.Logic.Stage.Weapons
{
    class MachinegunWeapon : Weapon
    {
        public class MachinegunGrappleParameters
        {
            public int index;
        }

        private struct GrappleShotData
        {
            public FixedArray3<Grapple> grapples;
            public int aliveShots;
        }

        /// <summary>
        /// Holds at most three live volleys. aliveShots counts the grapples in a volley still
        /// present.
        /// </summary>
        List<GrappleShotData> shotsData = new List<GrappleShotData>(4);
        private long lastShot;

        public MachinegunWeapon(Player player)
            : base(player, WeaponTypes.Machinegun)
        {
            // The pool is sized for three volleys of three grapples each.
            GameUtils.Logic.Pool<MachinegunGrappleParameters>.SetCapacity(3 * 3);
        }

        public override bool TryShoot()
        {
            if (this.Player.Stage.Timer.TimeSince(lastShot) > GameGlobals.ShotInterval && shotsData.Count < 3)
            {
                GrappleShotData shotData = new GrappleShotData();
                FixedArray3<Grapple> grapples = new FixedArray3<Grapple>();
                for (int i = 0; i < 3; i++)
                {
                    // The slot index stored here lets GrappleRemoved find the grapple without
                    // searching all three slots.
                    MachinegunGrappleParameters param = GameUtils.Logic.Pool<MachinegunGrappleParameters>.Fetch();
                    param.index = i;
                    grapples[i] = Player.Stage.SpawnGrapple(Player.Position, Grapple.GrappleTypes.MachinegunShot, this, param);
                }
                shotData.grapples = grapples;
                shotData.aliveShots = 3;
                shotsData.Add(shotData);
                lastShot = Player.Stage.Timer.TotalTime;
                return true;
            }
            return false;
        }

        public override void GrappleRemoved(Grapple grapple)
        {
            MachinegunGrappleParameters param = grapple.Parameters as MachinegunGrappleParameters;
            if (param == null) return;

            for (int i = 0; i < shotsData.Count; i++)
            {
                // GrappleShotData and FixedArray3 are structs, so shotData is a copy. It must be
                // written back when the volley survives.
                var shotData = shotsData[i];
                if (ReferenceEquals(shotData.grapples[param.index], grapple))
                {
                    shotData.grapples[param.index] = null;
                    shotData.aliveShots--;
                    if (shotData.aliveShots <= 0)
                    {
                        shotsData.RemoveAt(i--);
                    }
                    else
                    {
                        shotsData[i] = shotData;
                    }
                    break;
                }
            }
            // The parameter goes back to the pool even when no volley held the grapple.
            GameUtils.Logic.Pool<MachinegunGrappleParameters>.Insert(param);
        }

        public override void Reset()
        {
            lastShot = 0;
            shotsData.Clear();
        }
    }
}
