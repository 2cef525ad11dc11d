// Stand-in for the engine's game-mode framework (Quasar.GameUtils.Logic.Mode): setups, game data, persistent data, GameManager.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// A playable stage as the engine sees it.
    /// </summary>
    public interface IStage
    {
        /// <summary>Advances the stage by one tick.</summary>
        void Update();
    }

    /// <summary>
    /// Builds the stage for a round.
    /// </summary>
    public interface IStageLoader
    {
        /// <summary>Creates and loads a new stage.</summary>
        IStage LoadStage();
    }

    /// <summary>
    /// The choices made before a game starts (mode, players).
    /// </summary>
    public abstract class GameSetup
    {
        /// <summary>The pads taking part.</summary>
        public abstract List<PlayerIndex> PlayerIndices { get; }

        /// <summary>Creates the data that lives for the whole game (lives, score, level).</summary>
        public abstract PersistentGameData SetupPersistentData();

        /// <summary>The mode as a number (what <see cref="GameManager.GameMode"/> reports).</summary>
        public virtual int ModeId { get { return 0; } }
    }

    /// <summary>
    /// A setup for a mode given as an enum value.
    /// </summary>
    public abstract class BaseGameSetup<TMode> : GameSetup where TMode : struct, Enum
    {
        private readonly TMode mode;

        /// <summary>A setup for <paramref name="mode"/>.</summary>
        protected BaseGameSetup(TMode mode)
        {
            this.mode = mode;
        }

        /// <summary>The mode.</summary>
        public TMode Mode { get { return mode; } }

        /// <summary>(int)Mode.</summary>
        public override int ModeId { get { return Convert.ToInt32(mode); } }
    }

    /// <summary>
    /// Data that lives for a whole game, across rounds (stages).
    /// </summary>
    public abstract class PersistentGameData
    {
        /// <summary>Creates the game data of the next round.</summary>
        public GameData PrepareNextRound()
        {
            return DoPrepareNextRound();
        }

        /// <summary>Creates the game data of the next round (mode specific).</summary>
        protected abstract GameData DoPrepareNextRound();
    }

    /// <summary>
    /// Persistent data that keeps the setup it was made from.
    /// </summary>
    public abstract class SimplePersistentGameData<TSetup> : PersistentGameData where TSetup : GameSetup
    {
        private readonly TSetup setup;

        /// <summary>Persistent data for <paramref name="setup"/>.</summary>
        protected SimplePersistentGameData(TSetup setup)
        {
            this.setup = setup;
        }

        /// <summary>The setup this game was started with.</summary>
        public TSetup Setup { get { return setup; } }
    }

    /// <summary>
    /// The data of one round: it loads, updates, finishes and disposes the stage.
    /// </summary>
    public abstract class GameData
    {
        private IStage stage;

        /// <summary>Raised once by <see cref="FinishStage"/>.</summary>
        public event Action<GameData> OnStageFinished;

        /// <summary>The current stage (null before <see cref="LoadStage"/> and after <see cref="DisposeStage"/>).</summary>
        protected IStage CurrentStage { get { return stage; } }

        /// <summary>Fills in what the stage loader needs for the next stage.</summary>
        public abstract void PrepareNextStage();

        /// <summary>
        /// Loads the round's stage: calls <see cref="PrepareNextStage"/>, then <see cref="DoLoadStage"/>,
        /// and keeps the result. Returns the stage.
        /// </summary>
        public IStage LoadStage()
        {
            PrepareNextStage();
            stage = DoLoadStage();
            return stage;
        }

        /// <summary>Creates the stage (mode code hooks its events here).</summary>
        protected virtual IStage DoLoadStage()
        {
            return null;
        }

        /// <summary>Runs one tick of the stage.</summary>
        public virtual void Update()
        {
            if (stage != null)
            {
                stage.Update();
            }
        }

        /// <summary>Ends the round: raises <see cref="OnStageFinished"/>.</summary>
        public virtual void FinishStage()
        {
            if (OnStageFinished != null)
            {
                OnStageFinished(this);
            }
        }

        /// <summary>Disposes the stage (if disposable) and forgets it.</summary>
        public virtual void DisposeStage()
        {
            IDisposable disposable = stage as IDisposable;
            stage = null;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Game data whose stage is built by an <see cref="IStageLoader"/> and typed as <typeparamref name="TStage"/>.
    /// </summary>
    public abstract class BaseGameData<TStage> : GameData where TStage : class, IStage
    {
        private readonly PersistentGameData persistentGameData;
        private readonly IStageLoader loader;

        /// <summary>Game data of one round of the game held by <paramref name="persistentData"/>.</summary>
        protected BaseGameData(PersistentGameData persistentData, IStageLoader loader)
        {
            this.persistentGameData = persistentData;
            this.loader = loader;
        }

        /// <summary>The stage of this round.</summary>
        public TStage Stage { get { return CurrentStage as TStage; } }

        /// <summary>Asks the loader for a new stage.</summary>
        protected override IStage DoLoadStage()
        {
            return loader.LoadStage();
        }
    }

    /// <summary>
    /// A single running score.
    /// </summary>
    public class SingleScoreManager
    {
        private long score;

        /// <summary>The score.</summary>
        public long Score { get { return score; } }

        /// <summary>Adds to the score.</summary>
        public void AddScore(long amount)
        {
            score += amount;
        }

        /// <summary>Sets the score.</summary>
        public void SetScore(long value)
        {
            score = value;
        }
    }

    /// <summary>
    /// Keeps the current setup, the game's persistent data and the current round.
    /// </summary>
    public static class GameManager
    {
        private static GameSetup currentSetup;
        private static PersistentGameData persistentData;
        private static GameData currentGame;
        private static int gameMode;

        /// <summary>The chosen setup (null when none).</summary>
        public static GameSetup CurrentSetup { get { return currentSetup; } }

        /// <summary>The data of the running game (null before <see cref="StartGame"/>).</summary>
        public static PersistentGameData PersistentData { get { return persistentData; } }

        /// <summary>The current round (null until <see cref="PrepareNextRound"/>).</summary>
        public static GameData CurrentGame { get { return currentGame; } }

        /// <summary>The mode of the current setup as a number ((int) of its mode enum).</summary>
        public static int GameMode { get { return gameMode; } }

        /// <summary>Chooses the setup for the next game (forgets any running game).</summary>
        public static void SetSetup(GameSetup setup)
        {
            DropCurrentGame();
            persistentData = null;
            currentSetup = setup;
            gameMode = setup == null ? 0 : setup.ModeId;
        }

        /// <summary>Starts a game with the current setup: creates its persistent data; no round yet.</summary>
        public static void StartGame()
        {
            DropCurrentGame();
            persistentData = currentSetup.SetupPersistentData();
        }

        /// <summary>
        /// Moves to the next round: disposes the old round's stage and makes the new round's game data
        /// (call <see cref="GameData.LoadStage"/> on it next). Returns it.
        /// </summary>
        public static GameData PrepareNextRound()
        {
            DropCurrentGame();
            currentGame = persistentData.PrepareNextRound();
            return currentGame;
        }

        /// <summary>Forgets setup, persistent data and round (disposing the round's stage).</summary>
        public static void Clear()
        {
            DropCurrentGame();
            persistentData = null;
            currentSetup = null;
            gameMode = 0;
        }

        private static void DropCurrentGame()
        {
            GameData old = currentGame;
            currentGame = null;
            if (old != null)
            {
                old.DisposeStage();
            }
        }
    }
}
