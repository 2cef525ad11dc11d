/*
 * Shows the stage-clear results panel: a title, particles, a sound, and rows for level score, time
 * score and total score. The constructor builds everything hidden and inactive, parked above at
 * half the pseudo back-buffer width. Show plays the sound, stamps the start time, reveals and
 * activates the panel, and fills the three numbers from the current CampaignGameData. DoUpdate
 * slides the panel down. After enough time, if OnConfirm has a subscriber, it raises the event and
 * hides the panel again.
 */
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Template;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Audios;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Items._2D;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Particles;
using Quasar.Shaders;
using Quasar.Textures;
using System;

namespace AvatarPanic.Items.Game.HUD.Campaign
{
    class LevelPassedItem : RenderItem
    {
        /// <summary>
        /// Raised from DoUpdate once the panel has been up long enough. With no subscriber, the
        /// panel never closes by itself.
        /// </summary>
        public event Action OnConfirm;

        private TextMesh levelPassed;
        private ParticleSystem stageClearParticles;

        private long startTime;

        private TextMesh levelScore, timeScore, totalScore;

        private SimpleAudio stageClearSound;


        public LevelPassedItem() : base()
        {
            stageClearParticles = ParticleSystem.Load("StageClear");
            stageClearParticles.Transform.Translation = new Vector3(0, 75, -1);
            addChild(stageClearParticles);

            levelPassed = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(HorizontalAlignment.Center), 64, false);
            levelPassed.Text = "STAGE_CLEAR".Translate();
            levelPassed.Offset = new Vector2(0, 128);

            addChild(new RenderItem(levelPassed));

            // The background is 0.4 of the width plus 64 wide, covering the label column at -0.2w
            // and the value column at +0.2w with 32 units to spare on each side. It is 256 tall
            // and centred at y = -96, the middle of the -32, -96 and -160 rows.
            addMesh(new BorderedRectangle(TextureManager.Textures["HUD/ResultsBG"], new Vector2(Camera2D.PseudoBackBufferWidth*0.4f + 64,256), new Vector2(0.0f, -96), new float[] {12, 12, 12, 12}));

            TextMesh text;

            text = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Left), 64, false);
            text.Text = "LEVEL_SCORE".Translate();
            text.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth*0.2f, -32);
            addMesh(text);

            text = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Left), 64, false);
            text.Text = "TIME_SCORE".Translate();
            text.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth*0.2f, -96);
            addMesh(text);

            text = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Left), 64, false);
            text.Text = "TOTAL_SCORE".Translate();

            // Only the total label gets the PointGUI shader, which sets it apart from the other
            // rows.
            text.Shader = ShaderManager.Shaders["PointGUI"];

            text.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.2f, -160);
            addMesh(text);

            // Values are right-aligned at +0.2w, so numbers of any length end on the same edge
            // opposite the left-aligned labels.
            levelScore = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Right), 64, true);
            levelScore.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -32);
            addMesh(levelScore);

            timeScore = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Right), 64, true);
            timeScore.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -96);
            addMesh(timeScore);

            totalScore = new TextMesh(ExtendedGameTemplate.NoBorderHUDFont, new TextDrawProperties(HorizontalAlignment.Right), 64, true);
            totalScore.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.2f, -160);
            addMesh(totalScore);

            stageClearSound = new SimpleAudio(SoundEffectManager.SoundEffects["StageClear"]);

            Transform.Translation = new Vector3(0, Camera2D.PseudoBackBufferWidth * 0.5f, 0);
            Visible = false;
            Active = false;
        }

        /// <summary>
        /// Show can be called again after the panel hides; it restarts the sound and the timer. It
        /// expects CurrentGame to be a CampaignGameData; any other type leaves gameData null, and
        /// the reads below then throw.
        /// </summary>
        public void Show()
        {
            stageClearSound.Start();
            startTime = Timer.DefaultTimer.TotalTime;
            Visible = true;
            Active = true;

            var gameData = GameManager.CurrentGame as CampaignGameData;

            levelScore.StringBuilder.Length = 0;
            levelScore.StringBuilder.AppendNumber(gameData.LevelScore, AppendNumberOptions.HasThousandSeparator);
            timeScore.StringBuilder.Length = 0;
            timeScore.StringBuilder.AppendNumber(gameData.TimeScore, AppendNumberOptions.HasThousandSeparator);
            totalScore.StringBuilder.Length = 0;
            totalScore.StringBuilder.AppendNumber(gameData.PersistentData.ScoreManager.Score, AppendNumberOptions.HasThousandSeparator);
        }

        protected override void DoUpdate()
        {
            if (Visible)
            {
                // The step passed to GameMath.Approximate is the frame time times twice the
                // current Y, so it shrinks as the panel nears its resting height of 0.075 of the
                // width. At Y = 640 and a 1/60 s frame, the step is about 21 units.
                Transform.Translation = new Vector3(0, GameMath.Approximate(Transform.Translation.Y, Camera2D.PseudoBackBufferWidth * 0.075f, Timer.DefaultTimer.LastIntervalSeconds * Transform.Translation.Y * 2.0f), 0);

                // Timing counts from Show's start stamp. Deactivating and hiding right after the
                // callback keeps it from firing again until the next Show.
                if (Timer.DefaultTimer.TimeSince(startTime) > 6000 && OnConfirm != null)
                {
                    OnConfirm();
                    Active = false;
                    Visible = false;
                }
            }

            base.DoUpdate();
        }

        public override void Dispose()
        {
            // The sound is owned by this item, so it is released before the base disposal.
            stageClearSound.Dispose();
            base.Dispose();
        }
    }
}
