using Quasar.Global;

namespace AvatarPanic
{
    /// <summary>
    /// Collection of additional scene names.
    /// </summary>
    static class ExtendedGameState
    {
        /// <summary>
        /// A user starts or resumes a previous game, the game/level begins.
        /// </summary>
        public const int Playing = 10;

        /// <summary>
        /// The game is loading.
        /// </summary>
        public const int Loading = 11;

        /// <summary>
        /// The game settings.
        /// </summary>
        public const int Settings = 12;

        /// <summary>
        /// Additional features/extras.
        /// </summary>
        public const int Extras = 13;

        /// <summary>
        /// A player selection menu, where the players scroll his Avatar.
        /// </summary>
        public const int PlayerSelect = 14;

        /// <summary>
        /// The user resumes a previously started game/level.
        /// </summary>
        public const int ResumeGame = 15;

        /// <summary>
        /// A user starts a new game.
        /// </summary>
        public const int NewGame = 16;

        /// <summary>
        /// The sum of all results.
        /// </summary>
        public const int HighScores = 17;

        /// <summary>
        /// Selection to view a specific level's high score.
        /// </summary>
        public const int HighScoresSelect = 18;
    }
}
