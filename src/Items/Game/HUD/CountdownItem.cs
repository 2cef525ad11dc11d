/*
 * Shows the large centred captions of a stage (READY, GO, TIME_OUT, HURRY_UP, EXTRA_LIFE and
 * LEVEL_UP), each with its own sound. READY and TIME_OUT are triggered on the frame the stage's
 * state changes, GO by the stage's OnStageStart event, and the rest by comparing the game data
 * each frame with values remembered from the frame before. Each caption sets a start scale and
 * alpha plus targets; DoUpdate eases toward the targets and hides the item once it has faded out.
 * Dispose detaches the event handler from the stage.
 */
using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Logic.Stage;
using Quasar;
using Quasar.Audios;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.Particles;
using System;
namespace AvatarPanic.Items.Game.HUD {
    class CountdownItem : RenderItem {
        Stage stage;
        TextMesh text;
        ParticleSystem goParticles;
        float targetScale = 1.0f;
        SimpleAudio goSound;
        SimpleAudio readySound;
        SimpleAudio hurrySound;
        SimpleAudio timeOutSound;
        SimpleAudio levelUpSound;
        SimpleAudio extraLifeSound;
        /// <summary>
        /// State seen on the previous update; starting at Created makes the first update count as a
        /// change if the stage is already in another state.
        /// </summary>
        StageState lastState;
        /// <summary>
        /// Keeps HURRY_UP to once per stage; OnStageStart clears it.
        /// </summary>
        bool wasHurry;
        float targetAlpha;
        CommonGameData cgd;
        /// <summary>
        /// Lives and level seen on the previous update, compared with the current values to spot a
        /// gain.
        /// </summary>
        int livesValue;
        int levelValue;
        /** Campaign or panic */
        bool isCampaign = true;

        public CountdownItem(Stage stage) {
            goParticles = ParticleSystem.Load("Go");
            addChild(goParticles);
            this.stage = stage;
            text = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(1f, Microsoft.Xna.Framework.Vector2.Zero, HorizontalAlignment.Center), 30, false);
            text.Diffuse = GameTemplate.TitleColor;
            text.Offset = new Microsoft.Xna.Framework.Vector2(0, 0);
            text.Text = "READY_GO".Translate();
            addMesh(text);
            goSound = new SimpleAudio(SoundEffectManager.SoundEffects["Go"]);
            readySound = new SimpleAudio(SoundEffectManager.SoundEffects["Ready"]);
            hurrySound = new SimpleAudio(SoundEffectManager.SoundEffects["HurryUp"]);
            timeOutSound = new SimpleAudio(SoundEffectManager.SoundEffects["TimeOver"]);
            levelUpSound = new SimpleAudio(SoundEffectManager.SoundEffects["LevelUp"]);
            extraLifeSound = new SimpleAudio(SoundEffectManager.SoundEffects["ExtraLife"]);
            this.stage.OnStageStart += OnStageStart;
            lastState = StageState.Created;
            // The level is read through one of two casts, so the current game has to be campaign
            // or panic data.
            isCampaign = GameManager.CurrentGame is CampaignGameData;
            cgd = GameManager.CurrentGame as CommonGameData;
            livesValue = cgd.PersistentData.Lives;
            if (isCampaign) {
                levelValue = (cgd as CampaignGameData).CurrentLevel;
            } else {
                levelValue = (cgd as PanicGameData).CurrentLevel;
            }
        }

        void OnStageStart(Stage stage) {
            text.Text = "GO".Translate();
            goParticles.Burst();
            goSound.Start();
            wasHurry = false;
            // The caption starts partly faded by how far the stage timer has run, e.g. TotalTime
            // 200 gives alpha 0.8 and scale 1.2 (scale is always 2 minus alpha), and from there it
            // grows to 2 and fades to 0.
            text.Alpha = 1 - stage.Timer.TotalTime / 1000f;
            text.Scale = 1f + (1f - text.Alpha);
            targetScale = 2f;
            targetAlpha = 0;
            Visible = true;
        }

        protected override void DoUpdate() {
            // These branches run only on the frame the state changes, so TIME_OUT shows once, when
            // a campaign stage changes state with no time left.
            if(lastState != stage.StageState) {
                if (stage.StageState == StageState.Starting) {
                    readySound.Start();
                    text.Text = "READY".Translate();
                    Visible = true;
                    // READY zooms in: it starts large and invisible and eases to normal size and
                    // full opacity.
                    text.Scale = 2;
                    text.Alpha = 0;
                    targetScale = 1;
                    targetAlpha = 1;
                } else if (isCampaign && stage.TimeLeft <= 0) {
                    timeOutSound.Start();
                    text.Text = "TIME_OUT".Translate();
                    Visible = true;
                    text.Scale = 1;
                    text.Alpha = 1;
                    targetScale = 2;
                    targetAlpha = 0;
                }
            } else {
                // Lives above last frame's count mean a life was gained; losing a life shows
                // nothing.
                if (cgd.PersistentData.Lives > livesValue) {
                    text.Text = "EXTRA_LIFE".Translate();
                    Visible = true;
                    text.Scale = 1;
                    text.Alpha = 1;
                    targetScale = 2;
                    targetAlpha = 0;
                    extraLifeSound.Start();
                }
                // In panic mode LEVEL_UP takes the place of the hurry warning; a life and a level
                // gained on the same frame play both sounds, and LEVEL_UP's text wins.
                if (!isCampaign) {
                    int tempL = (cgd as PanicGameData).CurrentLevel;
                    if(tempL > levelValue) {
                        text.Text = "LEVEL_UP".Translate();
                        Visible = true;
                        text.Scale = 1;
                        text.Alpha = 1;
                        targetScale = 2;
                        targetAlpha = 0;
                        levelUpSound.Start();
                        // Playback speed is set to a random value between 0.8 and 1.2.
                        levelUpSound.Speed = 1 + GameMath.Random.NextFloat(-0.2f, 0.2f);
                    }
                    // Stored every frame so each level gain triggers only once.
                    levelValue = tempL;
                } else if (!wasHurry && stage.TimeLeft <= 25000) {
                    wasHurry = true;
                    hurrySound.Start();
                    text.Text = "HURRY_UP".Translate();
                    Visible = true;
                    text.Scale = 1;
                    text.Alpha = 1;
                    targetScale = 2;
                    targetAlpha = 0;
                }
            }
            if (Visible) {
                // Easing runs before the fade-out test, so READY, which starts at alpha 0, takes
                // one step toward 1 before it is compared with 0.01.
                text.Scale = GameMath.Interpolate(text.Scale, targetScale, 0.04f);
                text.Alpha = GameMath.Interpolate(text.Alpha, targetAlpha, 0.04f);
                if (text.Alpha <= 0.01) {
                    Visible = false;
                }
            }
            // Snapshots are taken last so the next update compares against this frame.
            livesValue = cgd.PersistentData.Lives;
            lastState = stage.StageState;
            base.DoUpdate();
        }

        public override void Dispose() {
            // Unsubscribing drops the stage's reference to this item; nulling stage makes a second
            // Dispose skip this step.
            if (stage != null) {
                stage.OnStageStart -= OnStageStart;
                stage = null;
            }
            if (goSound != null)
                goSound.Dispose();
            if (readySound != null)
                readySound.Dispose();
            if (hurrySound != null)
                hurrySound.Dispose();
            if (timeOutSound != null)
                timeOutSound.Dispose();
            if (levelUpSound != null)
                levelUpSound.Dispose();
            if (extraLifeSound != null)
                extraLifeSound.Dispose();
            base.Dispose();
        }
    }
}
