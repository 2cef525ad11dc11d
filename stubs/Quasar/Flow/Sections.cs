// Stand-in for the engine's sections (Quasar.GameUtils.Sections): screens with scenes, menu screens, page screens, plain extras.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using Quasar.Render;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// One screen of the game: its scenes (updated each frame while enabled), render passes and loop.
    /// </summary>
    public class GameSection
    {
        /// <summary>The pass that draws the section to the screen.</summary>
        protected RenderPass2D mainRenderPass;

        private readonly List<Scene> mainPassScenes = new List<Scene>();
        private bool built;

        /// <summary>Creates a section with its id.</summary>
        public GameSection(int id)
        {
            Id = id;
        }

        /// <summary>The section id.</summary>
        public int Id { get; }

        /// <summary>The scenes, in add order.</summary>
        public List<Scene> Scenes { get; } = new List<Scene>();

        /// <summary>Extra render processes run before the main pass.</summary>
        public List<RenderProcess> ExtraRenderProcesses { get; } = new List<RenderProcess>();

        /// <summary>The pass that draws the section to the screen.</summary>
        public RenderPass2D MainRenderPass
        {
            get { return mainRenderPass; }
        }

        /// <summary>Adds a scene (updated, not added to the main pass).</summary>
        public void AddScene(Scene scene)
        {
            AddScene(scene, false);
        }

        /// <summary>Adds a scene; with addToMainPass it is also drawn by the main pass.</summary>
        public void AddScene(Scene scene, bool addToMainPass)
        {
            if (!Scenes.Contains(scene))
            {
                Scenes.Add(scene);
            }
            if (addToMainPass)
            {
                if (mainRenderPass != null)
                {
                    mainRenderPass.addSource(scene);
                }
                else
                {
                    mainPassScenes.Add(scene);
                }
            }
        }

        /// <summary>Adds a render process run before the main pass.</summary>
        public void AddExtraRenderProcess(RenderProcess process)
        {
            ExtraRenderProcesses.Add(process);
        }

        /// <summary>Called each time the section is loaded, after its scenes are built.</summary>
        public virtual void InitSection()
        {
        }

        /// <summary>Called once per frame after the section's scenes were updated.</summary>
        public virtual void MainLoop()
        {
        }

        /// <summary>Releases the section.</summary>
        public virtual void Dispose()
        {
        }

        /// <summary>Builds the scenes (once).</summary>
        protected virtual void initScenes()
        {
        }

        /// <summary>Builds the render passes (once): the main pass draws the scenes added for it.</summary>
        protected virtual void initRenderProcesses()
        {
            if (mainRenderPass == null)
            {
                mainRenderPass = new RenderPass2D(false);
            }
            foreach (Scene scene in mainPassScenes)
            {
                mainRenderPass.addSource(scene);
            }
            mainPassScenes.Clear();
        }

        /// <summary>Builds scenes and render passes unless done already (also by the section itself).</summary>
        internal void EnsureBuilt()
        {
            if (built)
            {
                return;
            }
            built = true;
            if (mainRenderPass == null)
            {
                initScenes();
                initRenderProcesses();
            }
        }

        /// <summary>One frame: the enabled scenes, then MainLoop.</summary>
        internal void RunFrame()
        {
            foreach (Scene scene in Scenes.ToArray())
            {
                if (scene.Enabled)
                {
                    scene.Update();
                }
            }
            MainLoop();
        }
    }

    /// <summary>
    /// A menu section: its layout is built into a scene and handles the menu input each frame.
    /// </summary>
    public class GUISection : GameSection
    {
        private LayoutScene layoutScene;

        /// <summary>Creates a menu section with its layout.</summary>
        public GUISection(int id, Layout layout)
            : base(id)
        {
            Layout = layout;
        }

        /// <summary>The layout of the section.</summary>
        public Layout Layout { get; }

        /// <summary>Adds a button to a group.</summary>
        protected Button AddButton(Group group, string id, string text, Action<Button, PlayerIndex> onInteraction)
        {
            Button button = new Button(Layout, group);
            button.SetId(id);
            button.Text = text;
            if (onInteraction != null)
            {
                button.OnInteraction += onInteraction;
            }
            group.addControl(button);
            return button;
        }

        /// <summary>Adds a selector to a group; with loop its options wrap.</summary>
        protected Selector AddSelector(Group group, string id, string text, bool loop)
        {
            Selector selector = new Selector(Layout, group, loop);
            selector.SetId(id);
            selector.Text = text;
            group.addControl(selector);
            return selector;
        }

        /// <summary>Initialises the section.</summary>
        public override void InitSection()
        {
            base.InitSection();
        }

        /// <summary>Handles the menu input, then the base loop.</summary>
        public override void MainLoop()
        {
            Layout.Update();
            base.MainLoop();
        }

        /// <summary>Releases the layout's elements.</summary>
        public override void Dispose()
        {
            if (layoutScene != null)
            {
                layoutScene.Dispose();
                layoutScene = null;
            }
            base.Dispose();
        }

        /// <summary>Builds the layout's elements into a scene drawn by the main pass.</summary>
        protected override void initScenes()
        {
            base.initScenes();
            layoutScene = new LayoutScene(Layout);
            AddScene(layoutScene, true);
        }

        /// <summary>Builds the render passes.</summary>
        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();
        }
    }

    /// <summary>
    /// A control showing one page at a time: left/right (or A) turn pages, B goes back to the
    /// section the screen was opened from.
    /// </summary>
    public class PageList : Control
    {
        private readonly int previousSectionId;
        private readonly Action onChange;

        /// <summary>Creates the page control of a layout.</summary>
        public PageList(Layout layout, int previousSectionId, Action onChange)
            : base(layout)
        {
            this.previousSectionId = previousSectionId;
            this.onChange = onChange;
        }

        /// <summary>"Pages".</summary>
        public override string ControlType
        {
            get { return "Pages"; }
        }

        /// <summary>The pages, each a list of text lines.</summary>
        public List<List<string>> Pages { get; } = new List<List<string>>();

        /// <summary>Index of the page shown.</summary>
        public int CurrentPage { get; private set; }

        /// <summary>Adds a page.</summary>
        protected void AddPage(params string[] lines)
        {
            Pages.Add(new List<string>(lines));
        }

        /// <summary>Turns pages and goes back.</summary>
        public override void Update()
        {
            PlayerIndex who;
            if (InputManager.MenuPressed(PadButtons.Left, out who) && CurrentPage > 0)
            {
                CurrentPage--;
                onChange();
            }
            if (InputManager.MenuPressed(PadButtons.Right | PadButtons.A, out who) && CurrentPage < Pages.Count - 1)
            {
                CurrentPage++;
                onChange();
            }
            if (InputManager.MenuPressed(PadButtons.B | PadButtons.Back, out who))
            {
                BaseGame.Instance.NextGameSectionId = previousSectionId;
            }
        }

        internal override void AppendScreen(List<string> lines)
        {
            if (Pages.Count == 0)
            {
                return;
            }
            lines.Add("Page " + (CurrentPage + 1) + "/" + Pages.Count);
            foreach (string line in Pages[CurrentPage])
            {
                foreach (string part in (line ?? string.Empty).Split('\n'))
                {
                    lines.Add(part.TrimEnd('\r'));
                }
            }
        }
    }

    /// <summary>
    /// The pages of a how-to-play screen.
    /// </summary>
    public class HowToPlayList : PageList
    {
        /// <summary>Creates the page list.</summary>
        public HowToPlayList(Layout layout, int previousSectionId, Action onChange)
            : base(layout, previousSectionId, onChange)
        {
        }

        /// <summary>Adds a page with its text and image key.</summary>
        public void AddItem(string text, string key)
        {
            AddPage(text, "Image: " + key);
        }
    }

    /// <summary>
    /// Roles of a person in the credits.
    /// </summary>
    [Flags]
    public enum CreditsFunctions
    {
        /// <summary>No role.</summary>
        None = 0,
        /// <summary>Programming.</summary>
        Programming = 1,
        /// <summary>Game design.</summary>
        Design = 2,
        /// <summary>Graphics.</summary>
        Graphics = 4,
        /// <summary>Music.</summary>
        Music = 8,
        /// <summary>3-D modelling.</summary>
        Modelling = 16,
        /// <summary>Testing.</summary>
        Testing = 32,
        /// <summary>Production.</summary>
        Production = 64
    }

    /// <summary>
    /// The entries of a credits screen, one per page.
    /// </summary>
    public class CreditsList : PageList
    {
        /// <summary>Creates the credits list.</summary>
        public CreditsList(Layout layout, int previousSectionId, Action onChange)
            : base(layout, previousSectionId, onChange)
        {
        }

        /// <summary>Adds an entry with a free text.</summary>
        public void AddItem(string name, Texture2D picture, string text)
        {
            AddPage(name, text);
        }

        /// <summary>Adds a person with a nickname and roles.</summary>
        public void AddItem(string name, string nick, Texture2D picture, CreditsFunctions functions)
        {
            AddPage(string.IsNullOrEmpty(nick) ? name : name + " (" + nick + ")", functions.ToString());
        }
    }

    /// <summary>
    /// A how-to-play screen: one page per item; B goes back to the previous section.
    /// </summary>
    public class HowToPlaySection : GUISection
    {
        /// <summary>Section id of how-to-play screens.</summary>
        public const int ID = 100;

        /// <summary>The pages.</summary>
        protected HowToPlayList howToPlay;

        /// <summary>Creates the screen; B returns to previousSectionId.</summary>
        public HowToPlaySection(int previousSectionId, string template)
            : base(ID, new Layout("HowToPlay", "HOW_TO_PLAY".Translate(), template))
        {
            howToPlay = new HowToPlayList(Layout, previousSectionId, OnChange);
            Layout.AddControl(howToPlay);
        }

        /// <summary>Called when the page shown changes.</summary>
        protected virtual void OnChange()
        {
        }
    }

    /// <summary>
    /// A credits screen: one page per entry; B goes back to the previous section.
    /// </summary>
    public class CreditsSection : GUISection
    {
        /// <summary>Section id of credits screens.</summary>
        public const int ID = 101;

        /// <summary>The entries.</summary>
        protected CreditsList credits;

        /// <summary>Creates the screen; B returns to previousSectionId.</summary>
        public CreditsSection(int previousSectionId, string template)
            : base(ID, new Layout("Credits", "CREDITS".Translate(), template))
        {
            credits = new CreditsList(Layout, previousSectionId, OnChange);
            Layout.AddControl(credits);
        }

        /// <summary>Called when the page shown changes.</summary>
        protected virtual void OnChange()
        {
        }
    }

    /// <summary>
    /// Splash screen settings (no splash is shown here).
    /// </summary>
    public class SplashScreenSection : GameSection
    {
        /// <summary>Creates a splash section.</summary>
        public SplashScreenSection()
            : base(-1)
        {
        }

        /// <summary>Name of the splash shader.</summary>
        public static string Shader { get; set; }
    }

    /// <summary>
    /// The extra section shown in trial games (does nothing here).
    /// </summary>
    public class TrialSection : GameSection
    {
        private TrialSection()
            : base(-2)
        {
        }

        /// <summary>The trial section.</summary>
        public static TrialSection Instance { get; } = new TrialSection();
    }
}

namespace Quasar.GameUtils.XBLIG.Scores
{
    using Quasar.GameUtils.Sections;

    /// <summary>
    /// A debug view of the score manager (never ready here).
    /// </summary>
    public class XBLIGDebugScoreSection<T> : GameSection where T : XBLIGHighscore, new()
    {
        /// <summary>Creates the debug section of a score manager.</summary>
        public XBLIGDebugScoreSection(XBLIGScoreManager<T> manager)
            : base(-3)
        {
            Manager = manager;
        }

        /// <summary>The score manager shown.</summary>
        public XBLIGScoreManager<T> Manager { get; }

        /// <summary>Whether the debug section may be used (never).</summary>
        public static bool ReadyToUse
        {
            get { return false; }
        }
    }
}

namespace Quasar.GameUtils.OtherGames
{
    using Quasar.GameUtils.Sections;

    /// <summary>
    /// The entries of an other-games screen, one per page.
    /// </summary>
    public class OtherGamesList : PageList
    {
        /// <summary>Creates the list.</summary>
        public OtherGamesList(Layout layout, int previousSectionId, Action onChange)
            : base(layout, previousSectionId, onChange)
        {
        }

        /// <summary>Adds a game: title, description, release month and year, price, box art and shot keys.</summary>
        public void AddItem(string title, string description, int month, int year, int points, string boxKey, List<string> shotKeys)
        {
            AddPage(title, description, month + "/" + year, points + " points");
        }
    }

    /// <summary>
    /// An other-games screen: one page per game; B goes back to the previous section.
    /// </summary>
    public class OtherGamesSection : GUISection
    {
        /// <summary>Section id of other-games screens.</summary>
        public const int ID = 102;

        /// <summary>The games.</summary>
        protected OtherGamesList otherGames;

        /// <summary>Creates the screen; B returns to previousSectionId.</summary>
        public OtherGamesSection(int previousSectionId, RenderPass2D renderPass)
            : base(ID, new Layout("OtherGames", "OTHER_GAMES".Translate(), null))
        {
            RenderPass = renderPass;
            otherGames = new OtherGamesList(Layout, previousSectionId, OnChange);
            Layout.AddControl(otherGames);
        }

        /// <summary>The render pass given.</summary>
        public RenderPass2D RenderPass { get; }

        /// <summary>Called when the page shown changes.</summary>
        protected virtual void OnChange()
        {
        }
    }
}
