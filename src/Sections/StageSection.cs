/*
 * Runs one stage as a game section. The constructor builds the pause menu, hooks stage and game
 * events, and turns saving off until Dispose turns it back on. InitScenes must run before
 * InitRenderProcesses, because the render passes read the stage, HUD and layout scenes. Each
 * MainLoop sets gamer presence, updates the game and decides pausing from disconnected
 * controllers, Start presses, the system guide and the trial limit. Two flags record why the stage
 * paused, so a guide pause ends by itself and a trial pause cannot be resumed while in trial mode.
 * Finish picks the next section: the main menu or loading.
 */
using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Scenes;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Game;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using Quasar.Render;
using Quasar.Render.Sorters;
using Quasar.Scenes;
using System;
using System.Collections.Generic;
using AvatarPanic.Template;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.XBLIG;

namespace AvatarPanic.Sections
{
    class StageSection : GameSection
    {
        public const int ID = ExtendedGameState.Playing;

        private StageScene stageScene;
        private HUDScene HUDScene;
        private Quasar.Scene layoutScene;

        private Stage stage;
        private Layout pauseLayout;
        private Layout messageLayout;

        private ANFinalScene finalPP;

        private Group pauseGroup;

        private RenderPass2D sceneRenderPass;

        /// <summary>
        /// Set when the trial limit paused the stage. Resume stays blocked while this is set and
        /// the game is still in trial mode.
        /// </summary>
        private bool trialCausedPause;
        /// <summary>
        /// Set when the stage paused because the guide opened, so that closing the guide resumes
        /// play without the menu.
        /// </summary>
        private bool guideCausedPause;

        public StageSection(Stage stage)
            : base(ID)
        {
            // Saving stays off for the whole stage. Dispose switches it back on.
            StorageManager.Instance.SaveEnabled = false;

            // Dispose removes this handler again, but only if a current game still exists then.
            GameManager.CurrentGame.OnStageFinished += OnStageFinished;

            this.stage = stage;

            this.messageLayout = new Layout("Message", "", ExtendedGameTemplate.Template);

            this.pauseLayout = new Layout("Pause", LanguageExtender.Translate("PAUSE_TITLE"), ExtendedGameTemplate.Template);

            this.pauseGroup = new Group(this.pauseLayout);
            this.pauseGroup.SetId("MainMenuGroup");
            // Cancel on the group and on the layout both resume. The three OnResume overloads
            // exist to match each event's signature.
            this.pauseGroup.OnCancel += this.OnResume;

            var resumeButton = new Button(this.pauseLayout, this.pauseGroup);
            resumeButton.SetId("Resume");
            resumeButton.Text = LanguageExtender.Translate("RESUME");
            resumeButton.OnInteraction += OnResume;
            this.pauseGroup.addControl(resumeButton);

            var exitButton = new Button(this.pauseLayout, this.pauseGroup);
            exitButton.SetId("Exit");
            exitButton.Text = LanguageExtender.Translate("EXIT");
            exitButton.OnInteraction += OnExit;
            this.pauseGroup.addControl(exitButton);

            this.pauseLayout.AddControl(this.pauseGroup);
            // Resume has focus when the menu opens.
            this.pauseGroup.ActiveControl = resumeButton;

            var instructions = new ButtonInstructions(this.pauseLayout);
            instructions.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.Accept, LanguageExtender.Translate("OK")));
            instructions.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.Cancel, LanguageExtender.Translate("BACK")));
            this.pauseLayout.AddControl(instructions);

            this.pauseLayout.OnCancel += this.OnResume;

            stage.OnGameFinished += stage_OnGameFinished;
            stage.OnBallDestroyed += stage_OnBallDestroyed;
        }

        /// <summary>
        /// In trial mode, from level 8 on, each destroyed ball pauses the stage and marks the pause
        /// as trial-caused. Campaign compares its persistent Level, and Panic compares
        /// CurrentLevel. For example, Panic level 7 plays on, while level 8 pauses. Any other game
        /// mode never triggers this. The dialog opens here only if neither the guide nor another
        /// dialog is showing. Otherwise MainLoop opens it later.
        /// </summary>
        void stage_OnBallDestroyed(Stage arg1, Ball arg2)
        {
            if (PlatformInterface.Instance.IsTrial)
            {
                bool activated = false;

                switch ((GameMode)GameManager.GameMode)
                {
                    case GameMode.Campaign:
                        if (((CampaignPersistentGameData) GameManager.PersistentData).Level >= 8)
                        {
                            activated = true;
                        }
                        break;
                    case GameMode.Panic:
                        if (((AvatarPanic.Logic.Mode.Panic.PanicGameData) GameManager.CurrentGame).CurrentLevel >= 8)
                        {
                            activated = true;
                        }
                        break;
                }

                if (activated)
                {
                    this.trialCausedPause = true;
                    if (!XBLIGUtils.IsGuideVisible && !this.pauseLayout.IsDialogShown)
                    {
                        this.ShowTrialDialog();
                    }

                    this.stage.Pause();
                }
            }
        }

        void stage_OnGameFinished(Stage obj)
        {
            XACTJukebox.Instance.Stop();
        }

        private void ShowTrialDialog()
        {
            this.pauseLayout.ShowDialog(LanguageManager.Texts["TRIAL_ENDED_TITLE"], LanguageManager.Texts["TRIAL_ENDED"], DialogOptions.YesNo, 500, OnTrialModeDialog);
        }

        private void OnTrialModeDialog(DialogResult result, PlayerIndex whoPressed)
        {
            // Yes starts a purchase and leaves the stage paused. Any other answer ends the stage
            // and returns to the main menu.
            if (result == DialogResult.Yes)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, this.pauseLayout);
            }
            else
            {
                this.ForceExit();
            }
        }

        private bool OnResume(Group group, PlayerIndex whoPressed)
        {
            this.Resume();
            return true;
        }

        private void Resume()
        {
            // While a trial pause is pending, resuming is refused until Guide.IsTrialMode turns
            // false, for example after a purchase.
            if (this.trialCausedPause && Guide.IsTrialMode) return;

            this.trialCausedPause = false;
            // Releases the menu input that a Start press in MainLoop bound to one player.
            InputManager.ClearForcedPlayerIndex();
            this.stage.Resume();
        }

        private bool OnResume(Layout layout, PlayerIndex whoPressed)
        {
            this.Resume();
            return true;
        }

        private void OnResume(Button buttonPressed, PlayerIndex whoPressed)
        {
            this.Resume();
        }

        public override void InitSection()
        {
            base.InitSection();
        } 

        /// <summary>
        /// The HUD scene receives the stage scene's camera. The layout scene carries the pause
        /// menu, which MainLoop enables only while paused.
        /// </summary>
        public void InitScenes()
        {
            this.stageScene = new StageScene(this.stage);
            this.AddScene(this.stageScene, true);

            this.HUDScene = new HUDScene(this.stage) {StageCamera = this.stageScene.GameCamera};
            this.HUDScene.OnFinishConfirm += OnFinishConfirm;
            this.AddScene(this.HUDScene);

            this.AddScene(this.layoutScene = new LayoutScene(this.pauseLayout));
        }

        /// <summary>
        /// Public entry point to the protected render setup. It must run after InitScenes, which
        /// creates the scenes it reads.
        /// </summary>
        public void InitRenderProcesses()
        {
            this.initRenderProcesses();
        }

        /// <summary>
        /// Left empty. The scenes are built through InitScenes instead.
        /// </summary>
        protected override void initScenes()
        {

        }

        /// <summary>
        /// Chain: the stage scene renders into the shared antialias pass, cleared to gray. The fake
        /// depth-of-field process reads that target and writes to a new render target. The final
        /// post-process scene samples that target. The main 2D pass then takes the final scene, HUD
        /// and pause layout as sources, in that order.
        /// </summary>
        protected override void initRenderProcesses()
        {
            this.sceneRenderPass = AvatarPanicGame.AntialiasPass;
            // The antialias pass comes from AvatarPanicGame and is not owned here, so it is
            // emptied before this stage's scene is added. Dispose empties it again.
            this.sceneRenderPass.Clear();
            this.sceneRenderPass.MustClearColor = true;
            this.sceneRenderPass.BackgroundColor = Color.Gray;
            this.sceneRenderPass.MustClearDepth = true;
            this.sceneRenderPass.addSource(this.stageScene);
            this.AddExtraRenderProcess(new RenderProcess(this.sceneRenderPass));

            var d = new FakeDOFRenderProcess(this.sceneRenderPass.RenderTarget);
            d.Deviation = 3;
            d.BlurAmount = 1.5f;
            d.BaseDistance = new Vector2(0.42f, 0.42f);
            d.Aperture = new Vector2(6, 6);
            d.SetRenderTarget(RenderPass2D.CreateRenderTarget(), true);
            this.AddExtraRenderProcess(d);

            this.finalPP = new ANFinalScene(this.stageScene.Camera, d.RenderTarget, this.stage);
            this.AddScene(this.finalPP);

            this.mainRenderPass = new RenderPass2D(false);
            this.MainRenderPass.addSource(this.finalPP, SimpleSorter.Instance);
            this.MainRenderPass.addSource(this.HUDScene, SimpleSorter.Instance);
            this.MainRenderPass.addSource(this.layoutScene, SimpleSorter.Instance);
        }        

        private void OnExit(Button buttonPressed, PlayerIndex whoPressed)
        {
            // Only a Yes answer leaves. Any other answer closes the dialog and keeps the pause
            // menu open.
            this.pauseLayout.ShowDialog(LanguageExtender.Translate("EXIT"), LanguageExtender.Translate("EXIT_STAGE_PROMPT"), DialogOptions.YesNo, this.OnExitConfirm);
        }

        private void OnExitConfirm(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
            {
                this.ForceExit();
            }
        }

        /// <summary>
        /// Clears forced input, tells the game the stage is finished, then routes to the main menu.
        /// </summary>
        private void ForceExit()
        {
            InputManager.ClearForcedPlayerIndex();
            GameManager.CurrentGame.FinishStage();
            this.Finish(HUDScene.EFinishAction.Exit);
        }

        private void OnFinishConfirm(HUDScene.EFinishAction action)
        {
            this.Finish(action);
        }

        /// <summary>
        /// Music stops only when game data is passed, but the results are shown in every case.
        /// </summary>
        private void OnStageFinished(GameData data)
        {
            if (data != null)
            {
                XACTJukebox.Instance.Stop();
            }
            this.HUDScene.ShowResults();
        }

        /// <summary>
        /// Retry and NextLevel both go to the loading section. They differ only in that Retry first
        /// calls Retry on the persistent data.
        /// </summary>
        private void Finish(HUDScene.EFinishAction action)
        {
            switch (action)
            {
                case HUDScene.EFinishAction.Exit:
                    Engine.Game.NextGameSectionId = (int)Sections.MainMenu;
                    break;
                case HUDScene.EFinishAction.Retry:
                    var pdata = GameManager.PersistentData as CommonPersistentGameData;
                    pdata.Retry();
                    Engine.Game.NextGameSectionId = (int)Sections.Loading;
                    break;
                case HUDScene.EFinishAction.NextLevel:
                    Engine.Game.NextGameSectionId = (int)Sections.Loading;
                    break;
            }
        }

        public override void MainLoop()
        {
            // Panic reports CurrentLevel as is. Campaign reports its zero-based Level plus 1, so a
            // Level of 8 shows as 9.
            switch ((GameMode)GameManager.GameMode)
            {
                case GameMode.Panic:
                    Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.InCampaignPlayingLevel,
                                       ((AvatarPanic.Logic.Mode.Panic.PanicGameData) GameManager.CurrentGame).
                                           CurrentLevel);
                    break;
                case GameMode.Campaign:
                    Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.InCampaignPlayingLevel, ((CampaignPersistentGameData) GameManager.PersistentData).Level + 1);
                    break;
            }

            // Only a default branch exists, so the game data updates every frame in every stage
            // state, paused included.
            switch (this.stage.StageState)
            {
                default:
                    GameManager.CurrentGame.Update();
                    break;
            }

            this.HUDScene.Enabled = !this.stage.IsPaused;
            switch (this.stage.StageState)
            {
                case StageState.Paused:
                    // Music plays at half volume while paused and returns to full volume in the
                    // default branch.
                    XACTJukebox.Instance.Volume = 0.5f;
                    // A controller lost while the guide is open clears the guide flag too.
                    foreach (AvatarPanic.Logic.Stage.Player player in this.stage.Players)
                    {
                        if (player != null && !Gamepad.Instance(player.Owner).Connected)
                            this.guideCausedPause = false;
                    }

                    // A guide-caused pause resumes by itself once the guide closes. On that frame
                    // the pause menu gets no update.
                    if (this.guideCausedPause && !Guide.IsVisible)
                    {
                        this.guideCausedPause = false;
                        this.Resume();
                    }
                    else
                    {
                        this.pauseLayout.Update();
                    }

                    // Reopens the trial dialog whenever it is not showing. This covers a dialog
                    // that could not open at ball destruction because the guide was visible, and
                    // one that was dismissed without a purchase.
                    if (this.trialCausedPause && Guide.IsTrialMode && !this.pauseLayout.IsDialogShown)
                    {
                        this.ShowTrialDialog();
                    }
                    break;
                default:
                    XACTJukebox.Instance.Volume = 1.0f;
                    foreach (AvatarPanic.Logic.Stage.Player player in this.stage.Players)
                    {
                        if (player == null)
                            continue;

                        // A disconnected controller pauses the stage without binding the menu to
                        // any player.
                        if (!Gamepad.Instance(player.Owner).Connected)
                        {
                            this.guideCausedPause = false;
                            this.stage.Pause();
                        }

                        // A Start press pauses and binds menu input to that player until Resume or
                        // ForceExit clears it.
                        if (InputManager.MenuStart(player.Owner))
                        {
                            this.guideCausedPause = false;
                            InputManager.SetForcedPlayerIndex(player.Owner);
                            this.stage.Pause();
                        }
                    }

                    // A pause already made above this frame (lost controller or Start) stays
                    // unmarked.
                    if (Guide.IsVisible && !this.stage.IsPaused)
                    {
                        this.guideCausedPause = true;
                        this.stage.Pause();
                    }
                    break;
            }

            // The pause menu is enabled only while the stage is paused.
            this.layoutScene.Enabled = this.stage.IsPaused;
        }

        public override void Dispose()
        {
            // Restores the saving, volume and music settings that the stage changed.
            StorageManager.Instance.SaveEnabled = true;
            XACTJukebox.Instance.Volume = 1.0f;
            XACTJukebox.Instance.Stop();


            if (GameManager.CurrentGame != null)
            {
                GameManager.CurrentGame.OnStageFinished -= this.OnStageFinished;
            }
            if (this.stageScene != null)
            {
                this.stageScene.Dispose();
            }
            this.stageScene = null;

            if (this.HUDScene != null)
            {
                this.HUDScene.Dispose();
            }

            // Removes this stage's scene from the shared antialias pass so the pass does not keep
            // it alive.
            AvatarPanicGame.AntialiasPass.Clear();
            this.HUDScene = null;
            this.stage = null;
            base.Dispose();

            // The second collection reclaims objects whose finalizers ran during the wait between
            // the two collections.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
