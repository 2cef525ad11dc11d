namespace AvatarPanic.Sections
{
    /// <summary>
    /// Section ids the screens request; the numbers are those of <see cref="ExtendedGameState"/>.
    /// Arcade and Panic share the player-select screen as their mode-select step.
    /// </summary>
    enum Sections
    {
        MainMenu = 0,
        Loading = ExtendedGameState.Loading,
        Settings = ExtendedGameState.Settings,
        Extras = ExtendedGameState.Extras,
        ModeSelect = ExtendedGameState.PlayerSelect,
        Highscores_List = ExtendedGameState.HighScores,
        Highscores = ExtendedGameState.HighScoresSelect
    }

    /// <summary>
    /// Extended section ids used by the high-score list and the test screen.
    /// </summary>
    static class GameSectionsE
    {
        public enum GameSectionsEx
        {
            MainMenu = 0,
            HighScoresGame = ExtendedGameState.HighScores,
            /// <summary>
            /// Not reached from any menu.
            /// </summary>
            TestGame = 19
        }
    }
}

namespace AvatarPanic.Sections
{
    /// <summary>
    /// The game's own rich-presence modes, passed to the engine as numbers.
    /// </summary>
    enum GamerPresenceMode
    {
        ParaPanique_MainMenu,
        ParaPanique_Loading,
        ParaPanique_HighscoresList
    }
}
