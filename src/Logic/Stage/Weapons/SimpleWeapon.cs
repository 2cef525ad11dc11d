/*
 * Weapon that fires one grapple type with a rate limit and a cap on alive shots. When the player
 * is at the cap, the first hooked hook among the player's alive shots is removed and replaced with
 * a new shot. Shots it fires are tracked here and counted on the player, and GrappleRemoved and
 * Reset undo both.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using Quasar.Items;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using AvatarPanic.Items.Game;
using AvatarPanic.Logic.Stage;

namespace AvatarPanic.Logic.Stage.Weapons
{
	internal class SimpleWeapon : Weapon
	{
		int maxSimultaneousShots;
		Grapple.GrappleTypes grappleType;
		/// <summary>
		/// Stage timer time of the last shot. Zero at start and after Reset, so the first shot
		/// waits only until the timer passes the interval.
		/// </summary>
		long lastShot = 0;
		/// <summary>
		/// Holds shots fired by this weapon and is kept in step with the player's alive-shot count.
		/// </summary>
		List<Grapple> shotGrapples = new List<Grapple>(4);

		protected SimpleWeapon(Player player, WeaponTypes type, int simultaneousShots, Grapple.GrappleTypes grappleType)
			: base(player, type)
		{
			maxSimultaneousShots = simultaneousShots;
			this.grappleType = grappleType;
		}

		public override bool TryShoot()
		{			
			// Nothing fires until more than ShotInterval has passed since the last shot, even when
			// under the cap.
			if (Player.Stage.Timer.TimeSince(lastShot) > GameGlobals.ShotInterval)
			{				
				if (Player.AliveShots < maxSimultaneousShots)
				{
					Grapple grapple = Player.Stage.SpawnGrapple(Player.Position, grappleType, this, null);
					shotGrapples.Add(grapple);
					Player.IncAliveShots(grapple);
					lastShot = Player.Stage.Timer.TotalTime;

					return true;
				}

				// If player has max shots, searches the first hooked hook shot it finds and removes it
				Grapple hookedHookShot = null;

				// Searches the player's whole alive-shot list and stops at the first hooked hook.
				foreach (var grapple in Player.AliveShotsList)
				{
					if (grapple.GrappleType == Grapple.GrappleTypes.Hook && grapple.IsHooked)
					{
						hookedHookShot = grapple;
						break;
					}
				}

				if (hookedHookShot != null)
				{
					// Removing a grapple this list never held leaves the list unchanged.
					shotGrapples.Remove(hookedHookShot);
					Player.Stage.RemoveGrapple(hookedHookShot);
					Player.DecAliveShots(hookedHookShot);

					var newGrapple = Player.Stage.SpawnGrapple(Player.Position, grappleType, this, null);
					shotGrapples.Add(newGrapple);
					Player.IncAliveShots(newGrapple);
					lastShot = Player.Stage.Timer.TotalTime;

					return true;
				}
			}
			
			// Reached when the interval has not passed, or the cap is full with no hooked hook to
			// replace.
			return false;
		}

		public override void GrappleRemoved(Grapple grapple)
		{
			Player.DecAliveShots(grapple);
			shotGrapples.Remove(grapple);
		}

		/// <summary>
		/// Clears the player's count and this list, and lets the next shot fire once the timer
		/// passes the interval.
		/// </summary>
		public override void Reset()
		{
			Player.ResetAliveShots();
			shotGrapples.Clear();
			lastShot = 0;
		}
	}
}
