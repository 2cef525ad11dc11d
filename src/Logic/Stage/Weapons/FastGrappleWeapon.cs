/*
 * A simple weapon of the FastGrapple type using fast grapples, passing 2 to the base.
 */
namespace AvatarPanic.Logic.Stage.Weapons
{
    class FastGrappleWeapon : SimpleWeapon
    {
        public FastGrappleWeapon(Logic.Stage.Player player) :
            base(player, WeaponTypes.FastGrapple, 2, Grapple.GrappleTypes.Fast)
        {

        }

    }
}
