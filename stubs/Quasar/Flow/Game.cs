// Stand-in for the engine's game object and platform (Quasar.Global, Quasar.GameUtils.Game): start-up, frame loop, section switching.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.ContentPipeline;
using Quasar.Global;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.Input;

namespace Quasar.Global
{
    /// <summary>
    /// Engine-wide services.
    /// </summary>
    public class Engine
    {
        private static readonly List<Action> disposeHandlers = new List<Action>();

        /// <summary>The engine.</summary>
        public static Engine Instance { get; } = new Engine();

        /// <summary>Frames run so far.</summary>
        public int ElapsedFrames { get; internal set; }

        /// <summary>The running game.</summary>
        public static BaseGame Game
        {
            get { return BaseGame.Instance; }
        }

        /// <summary>Content loader over the app's Content/ folder.</summary>
        public static ContentManager ContentManager { get; } = new ContentManager();

        /// <summary>Size of the back buffer.</summary>
        public static Vector2 BackBufferSize { get; internal set; } = new Vector2(1920, 1080);

        /// <summary>Width over height of the back buffer.</summary>
        public static float AspectRatio
        {
            get { return BackBufferSize.X / BackBufferSize.Y; }
        }

        /// <summary>Registers an action run when the game is disposed.</summary>
        public static void RegisterDisposeHandler(Action handler)
        {
            disposeHandlers.Add(handler);
        }

        internal static void RunDisposeHandlers()
        {
            Action[] handlers = disposeHandlers.ToArray();
            disposeHandlers.Clear();
            foreach (Action handler in handlers)
            {
                handler();
            }
        }
    }

    /// <summary>
    /// The program host. Run starts the game and runs frames of 1/60 s, one scripted pad step at a
    /// time, printing the text screen on each section change and on SCREEN.
    /// </summary>
    public class XNAGame
    {
        /// <summary>Runs a game with the pads read from standard input and the screen on standard output.</summary>
        public void Run(BaseGame game)
        {
            Run(game, Console.In, Console.Out);
        }

        /// <summary>
        /// Runs a game with the pads read from <paramref name="input"/> (one step a line) and the text
        /// screen written to <paramref name="output"/>. Returns when the input ends or the game finishes;
        /// the game is disposed first.
        /// </summary>
        public void Run(BaseGame game, TextReader input, TextWriter output)
        {
            GameRunner runner = new GameRunner(game, input, output);
            runner.Run();
        }
    }

    /// <summary>
    /// The host used by the game's Program: keeps the back-buffer size.
    /// </summary>
    public class SimpleXNAGame : XNAGame
    {
        /// <summary>Creates the host with a back-buffer size and display flags (the flags are kept only).</summary>
        public SimpleXNAGame(int width, int height, bool flag1, bool flag2, bool flag3, bool flag4)
        {
            Engine.BackBufferSize = new Vector2(width, height);
        }
    }
}

namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// Rich-presence modes.
    /// </summary>
    public enum GamerPresenceMode
    {
        /// <summary>At the menus.</summary>
        AtMenus,
        /// <summary>In the settings menu.</summary>
        MenuSettings,
        /// <summary>Playing a level.</summary>
        InCampaignPlayingLevel
    }

    /// <summary>
    /// The store and licence of the platform. It answers as a trial (see Guide.SimulateTrialMode);
    /// TryBuy buys nothing.
    /// </summary>
    public class PlatformInterface
    {
        private static PlatformInterface instance;

        /// <summary>The platform interface in use.</summary>
        public static PlatformInterface Instance
        {
            get { return instance ?? (instance = new PlatformInterface()); }
            protected set { instance = value; }
        }

        /// <summary>Whether the game is a trial (Guide.IsTrialMode).</summary>
        public virtual bool IsTrial
        {
            get { return Guide.IsTrialMode; }
        }

        /// <summary>Offers the full game to a player; nothing is bought here.</summary>
        public virtual void TryBuy(PlayerIndex player, Layout layout)
        {
        }
    }

    /// <summary>
    /// The game: start-up hooks, the section switch, extra sections and the per-frame loop.
    /// </summary>
    public class BaseGame
    {
        private readonly List<GameSection> extraSections = new List<GameSection>();
        private int nextSectionId = -1;
        private GameSection nextSection;

        /// <summary>Id of the current section.</summary>
        protected int state = -1;

        /// <summary>Creates the game; its save data goes to the folder named containerName.</summary>
        public BaseGame(string containerName, bool useStorage)
        {
            Instance = this;
            ContainerName = containerName;
            StorageManager.Instance.ContainerName = containerName;
        }

        /// <summary>The running game.</summary>
        public static BaseGame Instance { get; private set; }

        /// <summary>The save container name.</summary>
        public string ContainerName { get; }

        /// <summary>The section on show.</summary>
        public GameSection CurrentGameSection { get; private set; }

        /// <summary>The extra sections run each frame beside the current one.</summary>
        public IList<GameSection> ExtraSections
        {
            get { return extraSections.AsReadOnly(); }
        }

        /// <summary>Section id to switch to at the next frame (-1: none).</summary>
        public int NextGameSectionId
        {
            get
            {
                return nextSectionId;
            }
            set
            {
                nextSectionId = value;
                nextSection = null;
            }
        }

        /// <summary>Built section to switch to at the next frame (null: none).</summary>
        public GameSection NextGameSection
        {
            get
            {
                return nextSection;
            }
            set
            {
                nextSection = value;
                nextSectionId = -1;
            }
        }

        /// <summary>Whether FinishGame was called.</summary>
        public bool IsFinished { get; private set; }

        /// <summary>Set when a section was loaded and the screen has not been printed since.</summary>
        internal bool SectionChanged { get; set; }

        /// <summary>Goes to the main menu (section 0) at the next frame.</summary>
        public void GoToMainMenu()
        {
            NextGameSectionId = 0;
        }

        /// <summary>Ends the game: the loop stops after this frame.</summary>
        public void FinishGame()
        {
            IsFinished = true;
        }

        /// <summary>Adds a section run every frame (nothing happens if it is already there).</summary>
        public void AddExtraSection(GameSection section)
        {
            if (section == null || extraSections.Contains(section))
            {
                return;
            }
            extraSections.Add(section);
            section.EnsureBuilt();
            section.InitSection();
        }

        /// <summary>Removes an extra section (it is not disposed and may be added again).</summary>
        public void RemoveExtraSection(GameSection section)
        {
            extraSections.Remove(section);
        }

        /// <summary>Loads the config; first of the start-up steps.</summary>
        public virtual void LoadConfig()
        {
        }

        /// <summary>
        /// One frame: applies a pending section switch (old section disposed first), then runs the
        /// extra sections and the current section (enabled scenes, then its MainLoop).
        /// </summary>
        public virtual void MainLoop()
        {
            ApplyPendingSwitch();
            foreach (GameSection section in extraSections.ToArray())
            {
                section.RunFrame();
            }
            if (CurrentGameSection != null)
            {
                CurrentGameSection.RunFrame();
            }
        }

        /// <summary>Last start-up step before the first section.</summary>
        public virtual void InitGame()
        {
        }

        /// <summary>Registers the menu templates.</summary>
        protected virtual void LoadTemplate()
        {
        }

        /// <summary>
        /// Makes the section current; with initSection its scenes and render passes are built once
        /// (unless the section built them itself) and InitSection runs.
        /// </summary>
        protected virtual void LoadSection(GameSection section, bool initSection)
        {
            CurrentGameSection = section;
            state = section.Id;
            if (initSection)
            {
                section.EnsureBuilt();
                section.InitSection();
            }
            SectionChanged = true;
        }

        /// <summary>Whether a sign-in change is safe in a state.</summary>
        protected virtual bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            return true;
        }

        /// <summary>Whether a state is a menu.</summary>
        protected virtual bool IsMenuState(int state)
        {
            return true;
        }

        /// <summary>Builds the section with an id (null here: unknown ids are ignored).</summary>
        public virtual GameSection GetSection(int sectionId)
        {
            return null;
        }

        /// <summary>Preloads assets.</summary>
        protected virtual void PreloadThings()
        {
        }

        /// <summary>Preloads an asset folder (nothing to do here).</summary>
        protected void preloadAssetDir(string dir, bool flag1, bool flag2)
        {
        }

        /// <summary>Disposes the current section, runs the engine dispose handlers and flushes saves.</summary>
        public virtual void Dispose()
        {
            if (CurrentGameSection != null)
            {
                CurrentGameSection.Dispose();
                CurrentGameSection = null;
            }
            Engine.RunDisposeHandlers();
            StorageManager.Instance.SaveEnabled = true;
        }

        /// <summary>Start-up: config, preload, templates, game, then section 0.</summary>
        internal void Start()
        {
            LoadConfig();
            PreloadThings();
            LoadTemplate();
            InitGame();
            GameSection first = GetSection(0);
            if (first != null)
            {
                LoadSection(first, true);
            }
        }

        private void ApplyPendingSwitch()
        {
            GameSection next = nextSection;
            int id = nextSectionId;
            nextSection = null;
            nextSectionId = -1;
            if (next == null && id >= 0)
            {
                next = GetSection(id);
            }
            if (next == null)
            {
                return;
            }
            if (CurrentGameSection != null && CurrentGameSection != next)
            {
                CurrentGameSection.Dispose();
            }
            LoadSection(next, true);
        }
    }
}

namespace Quasar.GameUtils.XBLIG.Game
{
    /// <summary>
    /// The platform interface of the console store (answers as a trial, buys nothing).
    /// </summary>
    public class XBLIGPlatformInterface : PlatformInterface
    {
        /// <summary>Installs this platform interface for a host.</summary>
        public static void Init(XNAGame game)
        {
            Instance = new XBLIGPlatformInterface();
        }
    }
}

namespace Quasar.GameUtils.XBLIG
{
    /// <summary>
    /// Console helpers.
    /// </summary>
    public static class XBLIGUtils
    {
        /// <summary>Whether the system guide is open (Guide.IsVisible).</summary>
        public static bool IsGuideVisible
        {
            get { return Guide.IsVisible; }
        }

        /// <summary>Sends a message to a player's friends (nothing is sent here).</summary>
        public static void SendToFriends(PlayerIndex player, string message)
        {
        }
    }
}
