/*
 * Builds the campaign HUD row: four icon-and-number pairs for time left, lives, level and score,
 * placed along one line at 0.4 of the pseudo back-buffer height. The constructor reads the current
 * CampaignGameData once to show the level and to seed the remembered lives and score. Each
 * DoUpdate rewrites the lives, score and clock text from the live game data. It compares lives and
 * score with the remembered values to trigger a brief enlarged, tinted pop, then relaxes that pop
 * back. The row hides while the stage is not in a playable state.
 */
using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Template;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using System;

namespace AvatarPanic.Items.Game.HUD.Campaign
{
    class CampaignHUDItem : RenderItem
    {
        private Sized2DRectangleMesh scoreIconMesh;
        private TextMesh scoreMesh;
        /// <summary>
        /// scoreValue and livesValue hold the last values seen and serve only to detect the changes
        /// that trigger the pop in DoUpdate.
        /// </summary>
        private long scoreValue;

        private Sized2DRectangleMesh livesIconMesh;
        private TextMesh livesMesh;
        private int livesValue;

        private Sized2DRectangleMesh levelIconMesh;
        private TextMesh levelMesh;

        private TextMesh text;
        private Sized2DRectangleMesh clockIconMesh;
        private int clockValue;

        public CampaignHUDItem()
            : base()
        {
            scoreIconMesh = new Sized2DRectangleMesh(new Vector2(40.0f, 40.0f), TextureManager.Textures["HUD/Coin"]);
            // Icons sit at fractions of the pseudo back-buffer width: with a width of 1280, the
            // clock, lives, level and score icons land at x = -256, -89.6, 64 and 192. Each number
            // starts 23 units right of its 40-unit icon's centre, just past the icon's right edge.
            scoreIconMesh.Offset = new Vector2(0.15f * Camera2D.PseudoBackBufferWidth, 0.4f * Camera2D.PseudoBackBufferHeight);
            addMesh(scoreIconMesh);
            scoreMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(scoreIconMesh.Offset.X + 23.0f, 0.4f * Camera2D.PseudoBackBufferHeight), HorizontalAlignment.Left), 20, true);
            addMesh(scoreMesh);

            livesIconMesh = new Sized2DRectangleMesh(new Vector2(40.0f, 40.0f), TextureManager.Textures["HUD/Heart"]);
            livesIconMesh.Offset = new Vector2(-0.07f * Camera2D.PseudoBackBufferWidth, 0.4f * Camera2D.PseudoBackBufferHeight - 5.0f);
            addMesh(livesIconMesh);
            livesMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(livesIconMesh.Offset.X + 23.0f, 0.4f * Camera2D.PseudoBackBufferHeight), HorizontalAlignment.Left), 5, true);
            addMesh(livesMesh);

            levelIconMesh = new Sized2DRectangleMesh(new Vector2(40.0f, 40.0f), TextureManager.Textures["HUD/Level"]);
            levelIconMesh.Offset = new Vector2((int)(0.05f * Camera2D.PseudoBackBufferWidth), (int)(0.4f * Camera2D.PseudoBackBufferHeight));
            addMesh(levelIconMesh);
            levelMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(levelIconMesh.Offset.X + 23.0f, 0.4f * Camera2D.PseudoBackBufferHeight), HorizontalAlignment.Left), 4, true);
            addMesh(levelMesh);

            clockIconMesh = new Sized2DRectangleMesh(new Vector2(40.0f, 40.0f), TextureManager.Textures["HUD/Clock"]);
            clockIconMesh.Offset = new Vector2(-0.2f * Camera2D.PseudoBackBufferWidth, Camera2D.PseudoBackBufferHeight * 0.4f - 3.0f);
            addMesh(clockIconMesh);
            text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(clockIconMesh.Offset.X + 23.0f, Camera2D.PseudoBackBufferHeight * 0.4f), HorizontalAlignment.Left), 16, true);
            addMesh(text);

            // The cast requires the current game to be a CampaignGameData and throws otherwise.
            // The level is written only here, as CurrentLevel + 1 (level 0 shows as 1), and
            // DoUpdate never refreshes it.
            CampaignGameData gameData = (CampaignGameData)GameManager.CurrentGame;
            levelMesh.StringBuilder.AppendNumber(gameData.CurrentLevel + 1);
            livesValue = gameData.PersistentData.Lives;
            scoreValue = gameData.PersistentData.ScoreManager.Score;
            clockValue = gameData.Stage.TimeLeft;
        }

        protected override void DoUpdate()
        {
            var gameData = GameManager.CurrentGame as CommonGameData;

            Visible = gameData.Stage.IsInPlayableState;

            // The text is rebuilt in place each update by clearing the StringBuilder rather than
            // assigning a new string.
            livesMesh.StringBuilder.Length = 0;
            livesMesh.StringBuilder.Append ("x");
            livesMesh.StringBuilder.AppendNumber(gameData.PersistentData.Lives);

            // Any change in lives, up or down, pops the counter to 1.5x. Storing the new value
            // makes the pop fire once per change.
            if (gameData.PersistentData.Lives != livesValue)
            {
                livesMesh.Scale = 1.5f;
                livesValue = gameData.PersistentData.Lives;
            }

            scoreMesh.StringBuilder.Length = 0;
            scoreMesh.StringBuilder.AppendNumber(gameData.PersistentData.ScoreManager.Score, AppendNumberOptions.HasThousandSeparator);

            if (gameData.PersistentData.ScoreManager.Score != scoreValue)
            {
                scoreMesh.Scale = 1.5f;
                scoreValue = gameData.PersistentData.ScoreManager.Score;
            }

            text.StringBuilder.Length = 0;
            int timeLeft = gameData.Stage.TimeLeft;

            // Under 25 seconds (timeLeft is in milliseconds, per the conversion below) the clock
            // pulses. Green and blue follow sin(8t), so the text flashes toward red, and its scale
            // swings between 0.95 and 1.05.
            if (timeLeft < 25000)
            {
                var sin = (float)Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * 8.0f);
                text.Diffuse = new Vector3(1.0f, sin, sin);
                text.Scale = 1.0f + sin * 0.05f;
            }
            else
            {
                text.Diffuse = Vector3.One;
            }

            const int millisecondsInSecond = 1000;
            const int millisecondsInMinute = 60000;

            // Adding 999 rounds up to whole seconds, so the clock reads 00:01 until time fully
            // runs out. Example: 61500 ms becomes 62499, giving 1 minute and 2499 / 1000 = 2
            // seconds, shown as 01:02.
            int minutes = (timeLeft + millisecondsInSecond-1)/ millisecondsInMinute;
            int seconds = (timeLeft + millisecondsInSecond-1) % millisecondsInMinute / millisecondsInSecond;

            text.StringBuilder.AppendNumber(minutes, 2, AppendNumberOptions.LeadingZero);
            text.StringBuilder.Append(":");
            text.StringBuilder.AppendNumber(seconds, 2, AppendNumberOptions.LeadingZero);

            // The blue channel is (2 - scale)^2. At scale 1.5 it is 0.25, so a fresh score change
            // tints yellow; at scale 1 it is 1, which is white.
            scoreMesh.Scale = GameMath.Interpolate(scoreMesh.Scale, 1.0f, 0.2f);
            float grey = (2.0f - scoreMesh.Scale) * (2.0f - scoreMesh.Scale);
            scoreMesh.Diffuse = new Vector3(1.0f, 1.0f, grey);

            livesMesh.Scale = GameMath.Interpolate(livesMesh.Scale, 1.0f, 0.2f);
            // Lives use the same curve on green and blue, so a change tints the counter red.
            grey = (2.0f - livesMesh.Scale) * (2.0f - livesMesh.Scale);
            livesMesh.Diffuse = new Vector3(1.0f, grey, grey);

            base.DoUpdate();
        }
    }
}
