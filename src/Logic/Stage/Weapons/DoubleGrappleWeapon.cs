/*
 * Sets up a DoubleGrapple weapon by passing 2 and the plain Grapple type to SimpleWeapon.
 */
using AvatarPanic.Logic.Stage.Weapons;

namespace AvatarPanic.Logic.Stage.Weapons
{
    internal class DoubleGrappleWeapon : SimpleWeapon
    {
        public DoubleGrappleWeapon(Player player) : base(player, Weapon.WeaponTypes.DoubleGrapple, 2, Grapple.GrappleTypes.Grapple) { }
    }
}
