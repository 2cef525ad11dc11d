/*
 * Shows the player-join screen: four side-by-side panels, one per controller slot, plus a centered
 * countdown text. Each panel renders a colored background and its player's PlayerSelectScene into
 * a private render target, then draws that texture as a rectangle. The panel is dimmed until its
 * player is ready and flashes white when the player becomes ready. The outer item advances
 * PlayerSelectScene.Animation once per frame, and plays the countdown sound each time the
 * displayed number changes.
 */
namespace AvatarPanic.Template
{
    #region Using Statements
    using System;
    using System.Linq;
    using System.Text;
    using Quasar.GameUtils.Sections;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Quasar;
    using Quasar.Global;
    using Quasar.GameUtils.Game;
    using Buffer = System.Buffer;
    #endregion

    class PlayerSelectItem : RenderItem
    {
        /// <summary>
        /// Panel size in pixels, also used for each panel's render target, camera and background.
        /// </summary>
        public const int ITEM_HEIGHT = 480;
        public const int ITEM_WIDTH = 256;

        private Quasar.GameUtils.Template.Controls.PlayerSelect playerSelect;

        Quasar.Audios.SimpleAudio countdownAudio;
        Quasar.Meshes.Text.TextMesh gameStartCountdown;

        /// <summary>
        /// Last number announced. Both -100 at start and -1 after a reset differ from any shown
        /// value, so the first number of each countdown plays the sound.
        /// </summary>
        int lastSeconds = -100;

        public PlayerSelectItem(Quasar.GameUtils.Template.Controls.PlayerSelect playerSelect)
        {
            countdownAudio = new Quasar.Audios.SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Countdown"]);

            this.playerSelect = playerSelect;

            for (int i = 0; i < 4; i++)
            {
                PlayerItem item = new PlayerItem(playerSelect, (PlayerIndex)i);

                // Panels are 256 wide with 32-pixel gaps, so slot 0 sits at x = -432 and slot 3 at
                // x = 432, each step moving 288.
                item.Transform.Translation = new Vector3(-PlayerSelectItem.ITEM_WIDTH - PlayerSelectItem.ITEM_WIDTH / 2 - 16 + i * ITEM_WIDTH + (i-1) * 32, -24, 0);

                this.addChild(item);
            }

            gameStartCountdown = new Quasar.Meshes.Text.TextMesh(Quasar.GameUtils.Template.GameTemplate.TitleFont,
                new Quasar.Meshes.Text.TextDrawProperties(new Vector2(0, 155), Quasar.Meshes.Text.HorizontalAlignment.Center), 64, true);

            RenderItem ri = new RenderItem(gameStartCountdown);
            this.addChild(ri);
        }

        protected override void DoUpdate()
        {
            int timeLeft = playerSelect.TimeLeft;

            // Rounds up to whole thousands: 2001 gives 3, 2000 gives 2, 1 gives 1, 0 gives 0.
            int seconds = (timeLeft + 999) / 1000;

            // The text shows only while the selection is valid and within the last 3000 units, so
            // the numbers shown are 3, 2 and 1.
            if (playerSelect.IsInValidState && timeLeft < 3000 && seconds > 0)
            {
                // The text is rebuilt in place each frame by clearing and refilling the
                // StringBuilder.
                gameStartCountdown.StringBuilder.Length = 0;
                gameStartCountdown.StringBuilder.Append(Quasar.Language.LanguageExtender.Translate("GAME_STARTS_IN"));

                gameStartCountdown.StringBuilder.Append(" ");
                gameStartCountdown.StringBuilder.AppendNumber(seconds);

                if (lastSeconds != seconds)
                {
                    lastSeconds = seconds;
                    countdownAudio.Start();
                }
            }
            else
            {
                // Resetting here lets a countdown that restarts after being cancelled announce its
                // first number again.
                lastSeconds = -1;
                gameStartCountdown.StringBuilder.Length = 0;
            }

            // The shared scene animation is advanced here, once per frame, by the last frame
            // interval.
            Scenes.PlayerSelectScene.Animation.Update(TimeSpan.FromSeconds(Quasar.Global.Timer.DefaultTimer.LastIntervalSeconds), true);
            base.DoUpdate();
        }

        public override void Dispose()
        {
            countdownAudio.Dispose();
            countdownAudio = null;
            base.Dispose();
        }

        /// <summary>
        /// One player's panel. It renders its own background and PlayerSelectScene offscreen, then
        /// shows the result with a ready flash and a blinking join prompt.
        /// </summary>
        private class PlayerItem : RenderItem
        {
            Quasar.GameUtils.Template.Controls.PlayerSelect playerSelect;

            PlayerIndex playerIndex;

            Quasar.Render.RenderProcess rp;
            RenderTarget2D target;

            Scenes.PlayerSelectScene scene;
            Quasar.Scene scene2D;

            Quasar.Meshes.Sized2DRectangleMesh rectangle, blinkRectangle;
            Quasar.Meshes.BorderedRectangle border;

            RenderItem pressToJoin;

            bool wasReady;

            public PlayerItem(Quasar.GameUtils.Template.Controls.PlayerSelect playerSelect, PlayerIndex playerIndex) : base()
            {
                this.playerIndex = playerIndex;

                this.playerSelect = playerSelect;

                target = Quasar.Render.RenderPass2D.CreateRenderTarget(new Vector2(ITEM_WIDTH, ITEM_HEIGHT));
                rp = new Quasar.Render.RenderProcess(target);
                // The target is cleared to black, with depth, before drawing.
                rp.FinalRenderPass.MustClearColor = true;
                rp.FinalRenderPass.BackgroundColor = Color.Black;
                rp.FinalRenderPass.MustClearDepth = true;

                /*--2D Scene--*/
                scene2D = new Quasar.Scene();
                /*Camera*/
                Quasar.Elements.Cameras.Camera2D cam = new Quasar.Elements.Cameras.StaticCamera2D(new Vector2(ITEM_WIDTH, ITEM_HEIGHT));
                scene2D.Camera = cam;
                scene2D.Add(cam);
                /*Background*/
                Quasar.Items._2D.Rectangle bg = new Quasar.Items._2D.Rectangle(new Vector2(ITEM_WIDTH, ITEM_HEIGHT), Quasar.GameUtils.Player.Player.GetPlayerColor(playerIndex));
                bg.Mesh.Shader = Quasar.Shaders.ShaderManager.Shaders["PlayerSelectBG"];
                scene2D.Add(bg);

                // The 2D background source is added before the player's scene.
                rp.addSource(scene2D);

                scene = new Scenes.PlayerSelectScene(playerSelect, playerIndex);
                rp.addSource(scene);
                Quasar.GameUtils.Game.BaseGame.Instance.CurrentGameSection.AddExtraRenderProcess(rp);
                Quasar.GameUtils.Game.BaseGame.Instance.CurrentGameSection.AddScene(scene, false);

                rectangle = new Quasar.Meshes.Sized2DRectangleMesh(new Vector2(ITEM_WIDTH, ITEM_HEIGHT), target);
                rectangle.Shader = Quasar.Shaders.ShaderManager.Shaders["PlayerSelectFG"];
                this.addMesh(rectangle);

                blinkRectangle = new Quasar.Meshes.Sized2DRectangleMesh(new Vector2(ITEM_WIDTH, ITEM_HEIGHT), Vector3.One);
                blinkRectangle.Alpha = 0;
                this.addMesh(blinkRectangle);

                // The border is 4 pixels larger than the panel, 2 on each side.
                border = new Quasar.Meshes.BorderedRectangle(Quasar.Textures.TextureManager.Textures["GUI/PlayerSelectBorder"], new Vector2(ITEM_WIDTH + 4, ITEM_HEIGHT + 4), new float[] { 12, 12, 12, 12 });
                this.addMesh(border);

                Quasar.Meshes.Text.TextBoxMesh press = new Quasar.Meshes.Text.TextBoxMesh(Quasar.GameUtils.Template.GameTemplate.StandardFont, 
                    new Quasar.Meshes.Text.TextBoxDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Center, new Vector2(ITEM_WIDTH, ITEM_HEIGHT), 1, Quasar.Meshes.Text.VerticalAlignment.Center, Vector2.Zero), 64, false);
                press.Text = Quasar.Language.LanguageExtender.Translate("PRESS_A_TO_JOIN");
                pressToJoin = new RenderItem(press);

                this.addChild(pressToJoin);
            }

            protected override void DoUpdate()
            {
                bool ready = playerSelect.Ready(playerIndex);

                // The rising edge of ready sets the white overlay to full alpha. Damping toward 0
                // with 0.92 then fades it over the following frames.
                if (ready && !wasReady)
                    blinkRectangle.Alpha = 1;

                blinkRectangle.Alpha = Quasar.Global.GameMath.Damping(blinkRectangle.Alpha, 0, 0.92f);

                // Panels of players who are not ready draw at half brightness.
                rectangle.Diffuse =  ready ? Vector3.One : new Vector3(0.5f);

                if (ready)
                    pressToJoin.Visible = false;
                else
                    pressToJoin.Visible = (Quasar.Global.Timer.DefaultTimer.TotalTime / 250 % 4) != 0; 

                wasReady = ready;
                base.DoUpdate();
            }

            public override void Dispose()
            {
                // Releases the panel's own render target before the base disposal.
                target.Dispose();
                base.Dispose();
            }
        }

    }

}
