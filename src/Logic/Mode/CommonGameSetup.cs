/*
 * Holds the ordered player indices for a mode's setup: AddPlayer appends and keeps duplicates,
 * while SetPlayers replaces the whole contents.
 */
using System.Collections.Generic;
using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarPanic.Logic.Mode
{
  abstract class CommonGameSetup : BaseGameSetup<GameMode>
  {
    public override List<PlayerIndex> PlayerIndices
    {
      get { return indices; }
    }

    List<PlayerIndex> indices = new List<PlayerIndex>();

    protected CommonGameSetup(GameMode mode)
      : base(mode)
    {
    }

    public void AddPlayer(PlayerIndex index)
    {
      this.indices.Add(index);
    }
    public void SetPlayers(List<PlayerIndex> indices)
    {
      // Clears and refills the same list, so PlayerIndices keeps returning one instance; passing
      // that same list in empties it before the copy.
      this.indices.Clear();
      foreach (var idx in indices)
      {
        this.indices.Add(idx);
      }
    }
  }
}
