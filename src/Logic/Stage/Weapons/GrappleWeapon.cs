/*
 * The basic grapple weapon: one shot alive at a time, firing Grapple-type projectiles.
 */
using AvatarPanic.Logic.Stage;

namespace AvatarPanic.Logic.Stage.Weapons
{
	internal class GrappleWeapon : SimpleWeapon
	{
		public GrappleWeapon(Player player)
			: base(player, WeaponTypes.Grapple, 1, Grapple.GrappleTypes.Grapple)
		{}
	}
}
