/*
 * Setup for GameMode.Panic, whose persistent data is a PanicPersistentGameData built from this
 * setup.
 */
using Quasar.GameUtils.Logic.Mode;

namespace AvatarPanic.Logic.Mode.Panic
{
  class PanicGameSetup : CommonGameSetup
  {
    public override PersistentGameData SetupPersistentData()
    {
      return new PanicPersistentGameData(this);
    }
    public PanicGameSetup()
      : base(GameMode.Panic)
    {
    }
  }
}
