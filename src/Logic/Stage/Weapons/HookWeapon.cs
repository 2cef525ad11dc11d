/*
 * Presets SimpleWeapon with the Hook weapon type, the Hook grapple type and the value 1.
 */
namespace AvatarPanic.Logic.Stage.Weapons
{
    class HookWeapon : SimpleWeapon
    {
        public HookWeapon(Player player)
            : base(player, WeaponTypes.Hook, 1, Grapple.GrappleTypes.Hook)
        {
        }
    }
}
