/*
 * Shows floating score popups on the HUD when the stage reports points. The constructor subscribes
 * to the stage's OnGetScore event and builds a fixed pool of nine hidden text items. Each event
 * takes the next pooled entry in round-robin order, sets its text and tint, and projects the world
 * hit position from the stage camera into the HUD camera. DoUpdate then animates each visible
 * entry by its age and hides it once the age passes 1500. StageCamera and HUDCamera feed that
 * projection, so they should be set before a score arrives.
 */
using System.Text;
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using AvatarPanic.Logic.Stage;
using Quasar.Elements;
using Quasar.Global;

namespace AvatarPanic.Items.Game.HUD
{
    class ScoreNotifyItem : RenderItem
    {
        private class TextData
        {
            public TextMesh text;
            public RenderItem item;

            /// <summary>
            /// Timer total time when the popup was shown; DoUpdate measures the popup's age from
            /// it.
            /// </summary>
            public long showTime = 0;

            public Vector2 startPoint;
        }

        private TextData[] texts;

        private Camera stageCamera;

        public Camera StageCamera
        {
            set { stageCamera = value; }
        }

        private Camera hudCamera;

        public Camera HUDCamera
        {
            set { hudCamera = value; }
        }

        /// <summary>
        /// Pool slot the next score event overwrites. With nine slots, a tenth popup reuses the
        /// oldest slot even if that popup is still visible.
        /// </summary>
        private int nextText = 0;

        public ScoreNotifyItem(Stage stage)
        {
            stage.OnGetScore += stage_OnGetScore;

            texts = new TextData[9];

            for (int i = 0; i < 9; i++)
            {
                texts[i] = new TextData();
                texts[i].text = new TextMesh(AvatarPanic.Template.ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.65f, HorizontalAlignment.Center), 50, true);
                texts[i].item = new RenderItem(texts[i].text);
                texts[i].item.Visible = false;

                texts[i].showTime = 0;
               
                this.addChild(texts[i].item);

            }
        }

        void stage_OnGetScore(Stage arg1, Player player, Vector2 arg2, int arg3)
        {
            TextData textData = texts[nextText];
            TextMesh text = textData.text;

            // Advances and wraps, for example from 8 back to 0.
            nextText = (nextText + 1) % texts.Length;


            text.StringBuilder.Length = 0;
            // A zero amount leaves the cleared text empty, so that popup shows nothing.
            if (arg3 != 0)
                text.StringBuilder.AppendNumber(arg3, AppendNumberOptions.ForceSign);

            if (player != null)
            {
                // Tint moves 35% of the way from the owner's colour toward white, giving a lighter
                // shade of the player colour.
                text.Diffuse = Vector3.Lerp(Quasar.GameUtils.Player.Player.GetPlayerColor(player.Owner), Vector3.One, 0.35f);
            }
            else
            {
                text.Diffuse = Vector3.One;
            }

            // Starts enlarged and fully transparent; DoUpdate shrinks it toward 0.7 and fades it
            // in.
            text.Scale = 1.8f;

            text.Alpha = 0;

            Vector3 result;

            // If the projection fails, the slot keeps its old state and stays hidden if it was
            // hidden, but nextText has already moved on.
            if (Camera.TransformProjections(stageCamera, hudCamera, Stage.WorldPosition(arg2), out result))
            {
                textData.startPoint = result.ToVector2();
                textData.showTime = Timer.DefaultTimer.TotalTime;
                textData.item.Visible = true;
            }           

        }

        protected override void DoUpdate()
        {
            for (int t = 0; t < texts.Length; t++)
            {
                if (!texts[t].item.Visible)
                    continue;

                // Age of the popup. For example, an age of 900 is past 750, so the popup is fading
                // out.
                int passed = (int)(Timer.DefaultTimer.TotalTime - texts[t].showTime);

                if (passed > 1500)
                {
                    texts[t].item.Visible = false;
                }
                else
                {                    

                    texts[t].text.Scale = GameMath.Damping(texts[t].text.Scale, 0.7f, 0.9f);

                    if (passed < 750)
                    {
                        texts[t].text.Alpha = GameMath.Damping(texts[t].text.Alpha, 1f, 0.94f);
                    }
                    else
                    {
                        texts[t].text.Alpha = GameMath.Damping(texts[t].text.Alpha, 0, 0.92f);
                    }
                    // Moves along +Y by 75 units per 1000 of age from the start point, for example
                    // 60 units at age 800.
                    texts[t].item.Transform.Translation = new Vector3(texts[t].startPoint, 0) + new Vector3(0, passed * 0.001f * 75, 0);
                }
            }

            base.DoUpdate();
        }
    }
}
