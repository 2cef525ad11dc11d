/*
 * A SimpleWeapon of type DoubleHook that passes 2 and the Hook grapple type to its base.
 */
using AvatarPanic.Logic.Stage;

namespace AvatarPanic.Logic.Stage.Weapons
{
    class DoubleHookWeapon : SimpleWeapon
    {
        public DoubleHookWeapon(Player player)
            : base(player, WeaponTypes.DoubleHook, 2, Grapple.GrappleTypes.Hook)
        {
            
        }
    }
}
