/*
 * Draws the Panic-mode HUD: coin, heart and level icons, each with a text counter, plus a level
 * bar, all placed at fractions of the pseudo back buffer. The constructor caches the current
 * score, lives and level. Each update rewrites the three texts from the game data. When a value
 * differs from its cached copy, that text's scale jumps to 1.5 and the cache is updated. The scale
 * then eases back toward 1, and a tint derived from it makes each counter flash its own colour
 * until it settles. The whole item is shown only while the stage reports a playable state.
 */
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Template;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar;
using Quasar.GameUtils.Logic.Mode;

namespace AvatarPanic.Items.Game.HUD.Panic
{
    class PanicHUDItem : RenderItem
    {
        private Sized2DRectangleMesh scoreIconMesh;
        private TextMesh scoreMesh;
        /// <summary>
        /// Score last seen; update compares it with the live score to detect a change and start the
        /// pulse.
        /// </summary>
        private long scoreValue;
        private Sized2DRectangleMesh livesIconMesh;
        private TextMesh livesMesh;
        private int livesValue;
        private Sized2DRectangleMesh levelIconMesh;
        private TextMesh levelMesh;
        private int levelValue;

        public PanicHUDItem()
            : base()
        {
            this.scoreIconMesh = new Sized2DRectangleMesh(new Vector2(40, 40), TextureManager.Textures["HUD/Coin"]);
            this.scoreIconMesh.Offset = new Vector2(0.15f * Camera2D.PseudoBackBufferWidth, 0.4f * Camera2D.PseudoBackBufferHeight);
            addMesh(this.scoreIconMesh);

            // Each counter's text starts 23 units right of its icon's offset, at the same height
            // fraction.
            this.scoreMesh = new TextMesh(ExtendedGameTemplate.HUDFont,
                new TextDrawProperties(new Vector2(this.scoreIconMesh.Offset.X + 23, 0.4f * Camera2D.PseudoBackBufferHeight), HorizontalAlignment.Left), 20);
            this.addMesh(this.scoreMesh);

            this.livesIconMesh = new Sized2DRectangleMesh(new Vector2(40, 40), TextureManager.Textures["HUD/Heart"]);
            this.livesIconMesh.Offset = new Vector2(-0.2f * Camera2D.PseudoBackBufferWidth, 0.4f * Camera2D.PseudoBackBufferHeight - 5);
            addMesh(this.livesIconMesh);

            this.livesMesh = new TextMesh(ExtendedGameTemplate.HUDFont,
                new TextDrawProperties(new Vector2(this.livesIconMesh.Offset.X + 23, 0.4f * Camera2D.PseudoBackBufferHeight), HorizontalAlignment.Left), 5);
            this.addMesh(this.livesMesh);

            this.levelIconMesh = new Sized2DRectangleMesh(new Vector2(40, 40), TextureManager.Textures["HUD/Level"]);
            // The int casts drop any fraction from the level icon's position.
            this.levelIconMesh.Offset = new Vector2((int)(-0.1f * Camera2D.PseudoBackBufferWidth - 20), (int)(0.4f * Camera2D.PseudoBackBufferHeight));
            addMesh(this.levelIconMesh);

            this.levelMesh = new TextMesh(ExtendedGameTemplate.HUDFont,
                new TextDrawProperties(new Vector2(this.levelIconMesh.Offset.X + 23, 0.4f * Camera2D.PseudoBackBufferHeight), HorizontalAlignment.Left), 4);
            addMesh(this.levelMesh);

            var levelBar = new LevelBar();
            levelBar.Transform.Translation = new Vector3(0.025f * Camera2D.PseudoBackBufferWidth, 0.4f * Camera2D.PseudoBackBufferHeight, 0);
            addChild(levelBar);

            var pdata = (PanicGameData)GameManager.CurrentGame;

            // Filled once here so the level shows before the first update rewrites it.
            this.levelMesh.StringBuilder.AppendNumber(pdata.CurrentLevel);

            // Seeding the caches with the current values keeps the counters from pulsing on the
            // first frame.
            this.livesValue = pdata.PersistentData.Lives;
            this.scoreValue = pdata.PersistentData.ScoreManager.Score;
            this.levelValue = pdata.CurrentLevel;
        }

        protected override void DoUpdate()
        {
            var pdata = (PanicGameData)GameManager.CurrentGame;
            this.Visible = pdata.Stage.IsInPlayableState;

            // Setting Length to 0 empties the builder so it can be refilled in place each frame.
            this.livesMesh.StringBuilder.Length = 0;
            this.livesMesh.StringBuilder.Append("x");
            this.livesMesh.StringBuilder.AppendNumber(pdata.PersistentData.Lives);
            if (pdata.PersistentData.Lives != this.livesValue)
            {
                this.livesMesh.Scale = 1.5f;
                this.livesValue = pdata.PersistentData.Lives;
            }

            this.scoreMesh.StringBuilder.Length = 0;
            // The score is written with thousand separators.
            this.scoreMesh.StringBuilder.AppendNumber(pdata.PersistentData.ScoreManager.Score, AppendNumberOptions.HasThousandSeparator);
            if (pdata.PersistentData.ScoreManager.Score != this.scoreValue)
            {
                this.scoreMesh.Scale = 1.5f;
                this.scoreValue = pdata.PersistentData.ScoreManager.Score;
            }

            this.levelMesh.StringBuilder.Length = 0;
            this.levelMesh.StringBuilder.AppendNumber(pdata.CurrentLevel);
            if (pdata.CurrentLevel != this.levelValue)
            {
                this.levelMesh.Scale = 1.5f;
                this.levelValue = pdata.CurrentLevel;
            }

            // The scale is interpolated back toward 1.0 each frame with a factor of 0.2, so a
            // pulse fades over several frames.
            this.scoreMesh.Scale = GameMath.Interpolate(scoreMesh.Scale, 1.0f, 0.2f);
            // The tint channel is (2 − scale)². At a scale of 1.5 this gives 0.25, so the score
            // shows (1, 1, 0.25), a yellow. At a scale of 1 it gives 1, which is white.
            float blue = (2.0f - this.scoreMesh.Scale) * (2.0f - this.scoreMesh.Scale);
            this.scoreMesh.Diffuse = new Vector3(1, 1, blue);

            this.livesMesh.Scale = GameMath.Interpolate(this.livesMesh.Scale, 1.0f, 0.2f);
            // The same formula on green and blue flashes the lives counter red.
            float gb = (2.0f - this.livesMesh.Scale) * (2.0f - this.livesMesh.Scale);
            this.livesMesh.Diffuse = new Vector3(1, gb, gb);

            this.levelMesh.Scale = GameMath.Interpolate(this.levelMesh.Scale, 1.0f, 0.2f);
            // Applied to red, it flashes the level counter cyan.
            float red = (2.0f - this.levelMesh.Scale) * (2.0f - this.levelMesh.Scale);
            this.levelMesh.Diffuse = new Vector3(red, 1, 1);


            base.DoUpdate();
        }
    }
}
