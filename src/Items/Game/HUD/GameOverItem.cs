/*
 * Builds the end-of-game results panel: a title, a particle burst, a bordered background and rows
 * for the remaining-lives bonus, total score and daily world ranking, with button hints below. The
 * constructor lays everything out hidden and inactive and high above its resting place. Show fills
 * the texts from the current game's data and turns the panel on. DoUpdate then slides it down and,
 * once 5000 has passed on the default timer, turns Interact or Cancel input into Retry or Exit
 * through the OnConfirm event, so the action itself is left to the subscriber.
 */
using Quasar;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Particles;
using Quasar.Global;
using Quasar.Textures;
using Quasar.GameUtils;
using AvatarPanic.Scenes;
using Quasar.Input;
using System;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.GUI.Controls;
using Quasar.Shaders;
using Quasar.Audios;
using Quasar.GameUtils.Template;
using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Scores;
using AvatarPanic.Template;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Language;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Scores;
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Logic.Stage;

namespace AvatarPanic.Items.Game.HUD {
    class GameOverItem : RenderItem {
        TextMesh title;
        ParticleSystem stageClearParticles;
        /// <summary>
        /// Raised with the action the player picked; no input is read while it has no subscribers.
        /// </summary>
        public event Action<HUDScene.EFinishAction> OnConfirm;
        /// <summary>
        /// Default-timer time at which Show ran; the button hints and input wait 5000 after it.
        /// </summary>
        long startTime = 0;
        RenderItem buttons;
        TextMesh totalScoreTitle;
        TextMesh totalScore;
        TextMesh extraLivesScoreTitle;
        TextMesh extraLivesScore;
        TextMesh worldRankingTitle;
        TextMesh worldRanking;
        TextMesh buttonsText;
        SimpleAudio congratulationsSound;
        SimpleAudio gameOverSound;

        public GameOverItem() {
            stageClearParticles = ParticleSystem.Load("StageClear");
            stageClearParticles.Transform.Translation = new Vector3(0, 75, -1);
            addChild(stageClearParticles);
            title = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(HorizontalAlignment.Center), 64, false);
            title.Text = "GAME_OVER".Translate();
            title.Offset = new Vector2(0, 128);
            addChild(new RenderItem(title));
            addMesh(new BorderedRectangle(TextureManager.Textures["HUD/ResultsBG"], new Vector2((Camera2D.PseudoBackBufferWidth * 0.4f + 64), 256), new Vector2(0, -96),
                new float[] { 12,12,12,12 }));

            // Rows sit at offsets 0, -64 and -128; titles are left-aligned at -0.2 of the pseudo
            // back-buffer width and values right-aligned at +0.2, so each row spans the middle of
            // the panel.
            extraLivesScoreTitle = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Left), 64, false);
            extraLivesScoreTitle.Text = "REMAINING_LIVES".Translate();
            extraLivesScoreTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.2f, 0);
            addMesh(extraLivesScoreTitle);
            totalScoreTitle = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Left), 64, false);
            totalScoreTitle.Text = "TOTAL_SCORE".Translate();
            totalScoreTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.2f, -64);
            addMesh(totalScoreTitle);
            worldRankingTitle = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Left), 64, false);
            worldRankingTitle.Text = "WORLD_RANKING".Translate();
            worldRankingTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.2f, -128);
            addMesh(worldRankingTitle);
            extraLivesScore = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Right), 64, true);
            extraLivesScore.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, 0);
            addMesh(extraLivesScore);
            totalScore = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Right), 64, true);
            totalScore.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -64);
            addMesh(totalScore);
            worldRanking = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Right), 64, true);
            worldRanking.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -128);
            addMesh(worldRanking);
            // Starts half the pseudo back-buffer width above centre; DoUpdate slides it down from
            // here.
            Transform.Translation = new Vector3(0, Camera2D.PseudoBackBufferWidth * 0.5f , 0);
            buttonsText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.8f, HorizontalAlignment.Center), 64, true);
            buttonsText.Offset = new Vector2(0, -180);
            buttons = new RenderItem(buttonsText);
            // Button hints stay hidden until the delay in DoUpdate has passed.
            buttons.Visible = false;
            addChild(buttons);
            Active = false;
            Visible = false;
            congratulationsSound = new SimpleAudio(SoundEffectManager.SoundEffects["Congratulations"]);
            gameOverSound = new SimpleAudio(SoundEffectManager.SoundEffects["GameOver"]);
        }

        public void Show() {
            CommonGameData cgd = GameManager.CurrentGame as CommonGameData;
            CampaignGameData cg = GameManager.CurrentGame as CampaignGameData;
            XACTJukebox.Instance.StartSonglist("GameOver");
            extraLivesScore.StringBuilder.Length = 0;
            // Title and sound are chosen only when the game has ended: no lives left, or a
            // campaign whose level has reached the stage count. Otherwise the title keeps its last
            // text (GAME_OVER from the constructor) and no sound plays.
            if (cgd.PersistentData.Lives <= 0 || cg != null && cg.CurrentLevel >= CampaignPersistentGameData.StageCount) {
                // Without a retry the ending counts as a finish and shows CONGRATULATIONS; with
                // one it shows GAME_OVER.
                if (!cgd.PersistentData.CanRetry) {
                    congratulationsSound.Start();
                    title.Text = "CONGRATULATIONS".Translate();
                }
                else {
                    gameOverSound.Start();
                    title.Text = "GAME_OVER".Translate();
                }
            }
            // The lives-bonus row appears only when the game can't be retried and the bonus is
            // positive; otherwise its title is blanked, its value stays empty, and the other two
            // rows move up by 32 (from -64 and -128 to -32 and -96) to close the gap.
            if (!cgd.PersistentData.CanRetry && cgd.PersistentData.LivesScore > 0) {
                extraLivesScore.StringBuilder.AppendNumber(cgd.PersistentData.LivesScore);
            }
            else {
                extraLivesScoreTitle.Text = "";
                totalScoreTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.2f, -32);
                worldRankingTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.2f, -96);
                totalScore.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -32);
                worldRanking.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -96);
            }
            totalScore.StringBuilder.Length = 0;
            totalScore.StringBuilder.AppendNumber(cgd.PersistentData.ScoreManager.Score);
            worldRanking.StringBuilder.Length = 0;
            // Any mode other than Panic is ranked in the Tour table.
            GameHighscore.Modes mode = GameManager.GameMode == (int)GameMode.Panic ? GameHighscore.Modes.Panic : GameHighscore.Modes.Tour;
            // The shown rank is the lookup result plus one, e.g. 0 becomes 1; the lookup uses the
            // daily period and the number of players in the current setup.
            int pos = GameP2PScoreManager.Instance.ScoreOrganizer.PositionForScore(mode, GameManager.CurrentSetup.PlayerIndices.Count, cgd.PersistentData.ScoreManager.Score, ScorePeriod.Daily) + 1;
            worldRanking.StringBuilder.AppendNumber(pos);
            // Appends the ordinal suffix right after the number.
            GameMath.OrdinalFor(pos, worldRanking.StringBuilder);
            // Hints match the input DoUpdate accepts: Interact retries and Cancel exits, or
            // Interact alone exits.
            if (cgd.PersistentData.CanRetry) {
                buttonsText.StringBuilder.Append(ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.Interact, true));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("RETRY".Translate());
                buttonsText.StringBuilder.Append("   ");
                buttonsText.StringBuilder.Append(ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.Cancel, true));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("EXIT".Translate());
            }
            else {
                buttonsText.StringBuilder.Append(ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.Interact, true));
                buttonsText.StringBuilder.Append(" ");
                buttonsText.StringBuilder.Append("EXIT".Translate());
            }
            // Restarts the delay before the hints and input appear.
            startTime = Timer.DefaultTimer.TotalTime;
            Visible = true;
            Active = true;
        }

        protected override void DoUpdate() {
            if (Visible) {
                // Eases Y toward 0.075 of the pseudo back-buffer width with a step that grows with
                // the current Y and the elapsed seconds, so the panel moves fastest at first; e.g.
                // Y at 640 with a 1/60 s frame gives a step limit of about 21.
                Transform.Translation = new Vector3(0, GameMath.Approximate(Transform.Translation.Y, Camera2D.PseudoBackBufferWidth * 0.075f, Timer.DefaultTimer.LastIntervalSeconds * Transform.Translation.Y *2), 0);
                // Nothing can be confirmed until 5000 has passed since Show.
                if (Timer.DefaultTimer.TimeSince(startTime) > 5000) {
                    buttons.Visible = true;
                    if (OnConfirm != null) {
                        CommonGameData cgd = GameManager.CurrentGame as CommonGameData;
                        // Same branching as the hints built in Show.
                        if (cgd.PersistentData.CanRetry) {
                            if (InputManager.MenuInteract()){
                                OnConfirm(HUDScene.EFinishAction.Retry);
                            } else if(InputManager.MenuCancel()) {
                                OnConfirm(HUDScene.EFinishAction.Exit);
                            }
                        } else {
                            if (InputManager.MenuInteract()){
                                OnConfirm(HUDScene.EFinishAction.Exit);
                            }
                        }
                    }
                }
            }
            base.DoUpdate();
        }
    }
}
