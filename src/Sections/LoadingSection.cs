/*
 * Shows a black-backed loading scene while a StageLoader builds the next game section, then hands
 * that section to the game. The loader is set not to need user confirmation. When the loader
 * raises OnInteraction, the loaded section is marked accepted and queued as the next section. A
 * load error sends the player back to the main menu instead. Dispose frees the loaded section only
 * when it was never accepted, so a section handed to the game is not disposed here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar;
using Quasar.Textures;
using Quasar.Global;
using Quasar.Scenes;
using Quasar.Input;
using Quasar.Language;
using Quasar.Shaders;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Template.Controls;
using AvatarPanic.Config;
using AvatarPanic.Items;
using AvatarPanic.Template;
using AvatarPanic.Template.Controls;
using Quasar.GameUtils.Logic.Mode;


namespace AvatarPanic.Sections
{
    /// <summary>
    /// Pantalla para la nuevas instancias de juego
    /// </summary>
    class LoadingSection : GUISection
    {
        public const int ID = (int)Sections.Loading;

        StageLoader loader;
        Scene loadingScene;
        LoadingItem loadingItem;
        /// <summary>
        /// Set once the loaded section is handed off. Dispose uses it to decide whether this
        /// section must free the loaded one.
        /// </summary>
        bool accepted = false;

        public LoadingSection()
            : base((int)Sections.Loading, new Layout("", "", ExtendedGameTemplate.Template))
        {
            loader = new StageLoader(Layout);
            // With confirmation off, the vibration branch in OnFinishLoad is skipped unless
            // something turns it back on.
            loader.NeedsUserConfirm = false;
            loader.LoadFinished += OnFinishLoad;
            loader.OnInteraction += OnInteraction;
            loader.LoadError += OnLoadError;
            Layout.AddControl(loader);
        }
        
        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();
            mainRenderPass.addSource(loadingScene);
            mainRenderPass.BackgroundColor = Color.Black;
            mainRenderPass.MustClearColor = true;
        }

        private void OnInteraction()
        {
            accepted = true;
            ((BaseGame)Engine.Game).NextGameSection = loader.LoadedSection;
        }

        private void OnLoadError()
        {
            ((BaseGame)Engine.Game).GoToMainMenu();
        }

        private void OnFinishLoad() 
        {
            // Only a load that needs confirmation buzzes each active player's pad, and only when
            // vibration is enabled in the config.
            if (loader.NeedsUserConfirm)
            {
                if (GameConfig.VibrationEnabled)
                {
                    foreach (PlayerIndex index in GameManager.CurrentSetup.PlayerIndices)
                    {
                        Gamepad.Instance(index).vibrateFor(.4f, .4f, 333);
                    }
                }
            }
        }

        protected override void initScenes()
        {
            // Loading starts as the section's scenes are created, before the loading item and
            // scene exist.
            loader.startLoading();
            loadingItem = new LoadingItem();
            loadingScene = new Scene2D();
            loadingScene.Add(loadingItem);
            AddScene(loadingScene, true);
            base.initScenes();
        }

        public override void MainLoop()
        {
            Player.SetPresence((int)GamerPresenceMode.ParaPanique_Loading);
            base.MainLoop();
        }

        public override void Dispose()
        {
            if (!accepted)
            {
                // Any exception while disposing the unused section is swallowed so that
                // base.Dispose still runs.
                try
                {
                    if (loader.LoadedSection != null)
                    {
                        loader.LoadedSection.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }

            base.Dispose();
        }
    }
}
