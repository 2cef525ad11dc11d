// Stand-in for the engine's player helpers (Quasar.GameUtils.Player): names, colours and presence of local pads.
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Player
{
    /// <summary>
    /// Static helpers about the local players.
    /// </summary>
    public static class Player
    {
        private static readonly Vector3[] colors =
        {
            new Vector3(0.9f, 0.15f, 0.15f),
            new Vector3(0.15f, 0.35f, 0.9f),
            new Vector3(0.15f, 0.8f, 0.2f),
            new Vector3(0.95f, 0.8f, 0.1f)
        };

        /// <summary>The name used for guests.</summary>
        public static string GuestName { get; } = "Guest";

        /// <summary>The name of a local player: "Player N".</summary>
        public static string GetPlayerName(PlayerIndex index)
        {
            return "Player " + ((int)index + 1);
        }

        /// <summary>The colour of a player.</summary>
        public static Vector3 GetPlayerColor(PlayerIndex index)
        {
            return colors[(int)index];
        }

        /// <summary>Sets the rich presence (nothing happens here).</summary>
        public static void SetPresence(int mode)
        {
        }

        /// <summary>Sets the rich presence (nothing happens here).</summary>
        public static void SetPresence(GamerPresenceMode mode)
        {
        }

        /// <summary>Sets the rich presence with a value (nothing happens here).</summary>
        public static void SetPresence(GamerPresenceMode mode, int value)
        {
        }
    }
}
