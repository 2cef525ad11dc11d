/*
 * Abstract base for a player's weapon, holding the owner and the weapon type. CreateWeapon maps
 * each WeaponTypes value to its concrete weapon class.
 */
using AvatarPanic.Logic.Stage.Weapons;
namespace AvatarPanic.Logic.Stage
{
	internal abstract class Weapon
	{
		Player player;

		WeaponTypes weaponType;

		public abstract bool TryShoot();
		public abstract void GrappleRemoved(Grapple grapple);
		public abstract void Reset();

		public Player Player { get { return player; } }
		public WeaponTypes WeaponType { get { return weaponType; } }

		protected Weapon(Player player, WeaponTypes weaponType)
		{			
			this.player = player;
			this.weaponType = weaponType;
		}

		/// <summary>
		/// Returns null for a value not listed, such as an integer cast outside the enum.
		/// </summary>
		public static Weapon CreateWeapon(Player player, WeaponTypes type)
		{
			switch (type)
			{
				case WeaponTypes.DiagonalGrapple:
					return new DiagonalGrappleWeapon(player);
				case WeaponTypes.DoubleGrapple:
					return new DoubleGrappleWeapon(player);
				case WeaponTypes.DoubleHook:
					return new DoubleHookWeapon(player);
				case WeaponTypes.Grapple:
					return new GrappleWeapon(player);
				case WeaponTypes.Hook:
					return new HookWeapon(player);
				case WeaponTypes.Machinegun:
					return new MachinegunWeapon(player);
				case WeaponTypes.Shotgun:
					return new ShotgunWeapon(player);
                case WeaponTypes.FastGrapple:
                    return new FastGrappleWeapon(player);
			}

			return null;
		}

		public enum WeaponTypes
		{
			Grapple,
			DoubleGrapple,
			Hook,
			DoubleHook,
			DiagonalGrapple,
			Machinegun,
			Shotgun,
			FastGrapple
		}
	}
}
