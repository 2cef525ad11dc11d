/*
 * Sets up the game shell on top of BaseGame. LoadConfig tunes score handling, the extra sections,
 * the gamepad dead zone and the Farseer physics settings. GetSection builds the game's own menu
 * sections and passes any other id to the base class, and LoadSection adds or removes the shared
 * background section around each section switch. MainLoop keeps the peer-to-peer score manager
 * ticking outside the menu and loading screens, and Dispose saves it on shutdown. Two static
 * render resources, a half-size reflection target and an antialias pass, are created on first
 * access and then shared.
 */
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Microsoft.Xna.Framework;
using AvatarPanic;
using AvatarPanic.Scores;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Render;
using Quasar.Global;
using Quasar.Render.Passes;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.GameUtils.XBLIG.Avatar;
using Quasar.GUI;
using Quasar.Input;
using FarseerPhysics;

namespace AvatarPanic
{
    public class AvatarPanicGame : BaseGame
    {
        public const string ContainerName = "AvatarPanicSave";

        private static RenderTarget2D reflectionRT;
        private static RenderPass2D aaPass;

        public AvatarPanicGame()
            : base(AvatarPanicGame.ContainerName, true){
        }

        public override void LoadConfig()
        {
            SplashScreenSection.Shader = "SplashScreen2";

            AvatarPanic.Config.GameConfig.LoadConfig();
            
            // The score manager runs once here during configuration, before the debug section
            // check; after that MainLoop drives it.
            GameP2PScoreManager.Instance.Update();
            // The debug score section is attached only when its ReadyToUse flag is set; trial mode
            // adds the trial section in the same way.
            if (XBLIGDebugScoreSection<GameHighscore>.ReadyToUse)
            {
                this.AddExtraSection(new XBLIGDebugScoreSection<GameHighscore>(GameP2PScoreManager.Instance));
            }

            if (PlatformInterface.Instance.IsTrial)
            {
                this.AddExtraSection(TrialSection.Instance);
            }

            // Stick deflection below 0.65 counts as dead zone. The Farseer settings below are
            // global: bodies never sleep, polygons hold at most 12 vertices, and the contact
            // correction and bounding-box margin are set for every physics world.
            Gamepad.SetDeadZone(new Gamepad.DeadZoneSetting(0.65f));
            Settings.AllowSleep = false;
            Settings.MaxPolygonVertices = 12;
            Settings.ContactBaumgarte = 0.4f;
            Settings.AABBExtension = 0.025f;
        }

        public override void MainLoop()
        {
            base.MainLoop();

            // Score updates are skipped on the main menu and the loading screen; every other
            // state, including play, ticks the manager each frame.
            if (this.state != Sections.MainMenuSection.ID && this.state != Sections.LoadingSection.ID)
            {
                GameP2PScoreManager.Instance.Update();
            }
        }

        public override void InitGame()
        {
            base.InitGame();
        }

        protected override void LoadTemplate()
        {
            TemplateManager.Templates.AddTemplate(Template.ExtendedGameTemplate.Template, new Template.ExtendedGameTemplate());
        }

        /// <summary>
        /// BGSection handling is split around the base load: for sections outside the first list it
        /// is removed before loading, and for sections outside the second list it is added after.
        /// Traced: PlayerSelect keeps it (not removed, then added), Settings loses it (removed, not
        /// re-added), MainMenu leaves it untouched both times, and a section id named in neither
        /// list has it removed and added back.
        /// </summary>
        protected override void LoadSection(GameSection section, bool initSection)
        {
            switch (section.Id)
            {
                case Sections.MainMenuSection.ID:
                case Sections.HighscoresSelectSection.ID:
                case Sections.ExtrasSection.ID:
                case Sections.PlayerSelectSection.ID: break;

                default:
                    this.RemoveExtraSection(Sections.BGSection.Instance);
                    break;
            }

            base.LoadSection(section, initSection);

            switch (section.Id)
            {
                case Sections.MainMenuSection.ID:
                case Sections.SettingsSection.ID:
                case Sections.HighScoresSection.ID:
                case Sections.HowToPlaySection.ID: break;
                case Sections.StageSection.ID: break; //Game-States separat behandeln: Zoom-Effect, Ignoriere um BG in Menus zu verhindern
                case Sections.LoadingSection.ID: break; //Verhindert das Reset der internen States! So bleiben z.B. Animationen im Beginn erhalten
                case Sections.ExtrasSection.ID:
                case Sections.HighscoresSelectSection.ID:
                    break; //Behandeln wir bei MainMenuSection

                default:
                    this.AddExtraSection(Sections.BGSection.Instance);
                    break;
            }
        }

        /// <summary>
        /// During a stage, a sign-in change is safe only for a controller that is not playing in
        /// the current setup; with no setup at all it is unsafe. Every state other than the stage
        /// allows it.
        /// </summary>
        protected override bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            if (state == Sections.StageSection.ID)
            {
                Quasar.GameUtils.Logic.Mode.GameSetup setup = Quasar.GameUtils.Logic.Mode.GameManager.CurrentSetup;

                return setup != null && !setup.PlayerIndices.Contains(playerIndex);
            }

            return true;
        }

        /// <summary>
        /// Only player select and the stage count as non-menu states; every other id, including ids
        /// not named here, is reported as a menu.
        /// </summary>
        protected override bool IsMenuState(int state)
        {
            switch (state)
            {
                case Sections.PlayerSelectSection.ID:
                case Sections.StageSection.ID:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a new section instance on each call, so section state does not carry over
        /// between visits; ids not listed fall through to BaseGame.
        /// </summary>
        public override GameSection GetSection(int sectionId)
        {
            switch (sectionId)
            {
                case Sections.MainMenuSection.ID:
                    return new Sections.MainMenuSection();

                case Sections.LoadingSection.ID:
                    return new Sections.LoadingSection();

                case Sections.SettingsSection.ID:
                    return new Sections.SettingsSection();

                case Sections.ExtrasSection.ID:
                    return new Sections.ExtrasSection();

                case Sections.PlayerSelectSection.ID:
                    return new Sections.PlayerSelectSection();

                case Sections.HighScoresSection.ID:
                    return new Sections.HighScoresSection();

                case Sections.HighscoresSelectSection.ID:
                    return new Sections.HighscoresSelectSection();

                default:
                    return base.GetSection(sectionId);
            }
        }

        /// <summary>
        /// Directories are preloaded in a fixed order: shaders first, then GUI textures, general
        /// textures and fonts, then avatar descriptions with four pregenerated, then HUD, sounds,
        /// the model subfolders, the remaining content folders and finally the content root, before
        /// the base preload runs.
        /// </summary>
        protected override void PreloadThings()
        {
            preloadAssetDir("Shaders/", true, false);
            preloadAssetDir("Textures/GUI/", false, false);
            preloadAssetDir("Textures/", false, false);
            preloadAssetDir("Fonts/", false, false);

            AvatarUtils.PreloadAvatarDescriptions();
            AvatarDescriptionManager.PregenerateDescriptions(4);

            preloadAssetDir("Textures/HUD/", false, false);
            preloadAssetDir("Sounds/", false, false);
            preloadAssetDir("Models/BGs/", true, false);
            preloadAssetDir("Models/PlayerWeapon/", true, false);
            preloadAssetDir("Models/Powerups/", true, false);
            preloadAssetDir("Models/Blocks/", true, false);
            preloadAssetDir("Models/Enemies/", true, false);
            preloadAssetDir("Models/", false, false);
            preloadAssetDir("Particles/", false, false);
            preloadAssetDir("Levels/", false, false);
            preloadAssetDir("Textures/Particles/", false, false);
            preloadAssetDir("Textures/Shots/", false, false);
            preloadAssetDir("Animations/", false, false);
            preloadAssetDir("/", false, false);

            base.PreloadThings();
        }

        /// <summary>
        /// Creates one render target at half the back buffer size on the first read and returns
        /// that same target afterwards, so a later change of back buffer size is not reflected.
        /// </summary>
        public static RenderTarget2D ReflectionRT
        {
            get
            {
                if (reflectionRT == null)
                {
                    reflectionRT = RenderPass2D.CreateRenderTarget(Engine.BackBufferSize * 0.5f);
                }

                return reflectionRT;
            }
        }

        /// <summary>
        /// Built once on first access from the back buffer size and the value 4, then reused by
        /// every caller.
        /// </summary>
        public static RenderPass2D AntialiasPass
        {
            get
            {
                if (aaPass == null)
                {
                    aaPass = new AntialiasRenderPass(Engine.BackBufferSize, 4);
                }

                return aaPass;
            }
        }

        public override void Dispose()
        {
            // Scores are saved first, ahead of the base teardown.
            GameP2PScoreManager.Instance.Save();
            base.Dispose();
        }
    }
}
