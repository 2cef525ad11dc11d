/*
 * Implements the shotgun: one shot spawns eight grapples at the player's position, each tagged
 * with a pooled parameter object holding its slot index. The weapon tracks the grapples of its
 * live shot. It fires again only after the shot interval has passed and all grapples of the
 * previous shot have been removed through GrappleRemoved.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using FarseerPhysics.Common;
using Quasar.GameUtils.Logic;

namespace AvatarPanic.Logic.Stage.Weapons
{
    class ShotgunWeapon : Weapon
    {
        public class ShotgunGrappleParameters
        {
            public int index;
        }
        
        private struct GrappleShotData
        {
            /// <summary>
            /// GrappleShotData is a struct, so changes made to a copy taken from shotsData must be
            /// written back into the list.
            /// </summary>
            public FixedArray8<Grapple> grapples;
            public int aliveShots;
        }

        private List<GrappleShotData> shotsData = new List<GrappleShotData>(4);
        
        private long lastShot = 0;
        
        public ShotgunWeapon(Player player)
            : base(player, Weapon.WeaponTypes.Shotgun)
        {
            // Nine parameter objects are enough for one shot of eight grapples.
            Pool<ShotgunGrappleParameters>.SetCapacity(9); //Wir reservieren mal genug Platz für 1 Schuss
        }

        public override bool TryShoot()
        {
            // Count < 1 means a new shot also waits until every grapple of the previous one is
            // gone, on top of the time interval.
            if (this.Player.Stage.Timer.TimeSince(this.lastShot) > GameGlobals.ShotgunShotInterval && this.shotsData.Count < 1)
            {
                GrappleShotData data = new GrappleShotData();
                FixedArray8<Grapple> grapples = new FixedArray8<Grapple>(); //As we cannot do field initalization and constructor invocation for the grapple we have to use another array first

                for (int i = 0; i < 8; ++i)
                {
                    ShotgunGrappleParameters parameters = Pool<ShotgunGrappleParameters>.Fetch();

                    parameters.index = i;

                    grapples[i] = this.Player.Stage.SpawnGrapple(this.Player.Position, Grapple.GrappleTypes.ShotgunShot, this, parameters);
                }

                data.grapples = grapples;
                data.aliveShots = 8;

                this.shotsData.Add(data);

                this.lastShot = this.Player.Stage.Timer.TotalTime;

                return true;
            }

            return false;
        }

        public override void GrappleRemoved(Grapple grapple)
        {
            ShotgunGrappleParameters parameters = grapple.Parameters as ShotgunGrappleParameters;

            if (parameters != null)
            {
                for (int i = 0; i < this.shotsData.Count; ++i)
                {
                    GrappleShotData data = shotsData[i];

                    // The stored index finds the grapple's slot directly, and comparing the
                    // grapple itself skips shots that do not own it.
                    if (data.grapples[parameters.index] == grapple)
                    {
                        data.grapples[parameters.index] = null;
                        --data.aliveShots;

                        if (data.aliveShots <= 0)
                        {
                            // Once the last grapple is gone, the shot entry is dropped, which lets
                            // TryShoot fire again; otherwise the modified copy is stored back.
                            this.shotsData.RemoveAt(i--);
                        }
                        else
                        {
                            this.shotsData[i] = data;
                        }

                        break;
                    }
                }

                // The parameter object goes back to the pool whenever the grapple carried one.
                Pool<ShotgunGrappleParameters>.Insert(parameters);
            }    
        }

        public override void Reset()
        {
            // With lastShot at zero, the interval is measured from the timer's start, and the
            // cleared list lifts the one-shot limit.
            this.lastShot = 0;
            this.shotsData.Clear();
        }
    }
}
