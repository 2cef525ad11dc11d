// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices): the trial switch; the system guide never opens.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system guide and licence state.
    /// </summary>
    public static class Guide
    {
        /// <summary>The single trial switch (true: the game is a trial). Only tests change it.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>Whether the game runs as a trial.</summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>Whether the system guide is open (never, here).</summary>
        public static bool IsVisible
        {
            get { return false; }
        }
    }
}
