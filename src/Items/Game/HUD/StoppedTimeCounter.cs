/*
 * Shows a centered HUD caption and countdown while a stage's stopped-time effect runs. Each update
 * reads the remaining stop time, rewrites the counter text and tints both meshes. The item hides
 * when the stage is not playable, when time is not stopped, or when the shown value would drop
 * below 0.1.
 */
using System.Text;
using Quasar;
using Quasar.Elements;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Template;
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using Quasar.Language;
using Quasar.Global;
using Quasar.Elements.Cameras;

namespace AvatarPanic.Items.Game.HUD
{
    class StoppedTimeCounter : RenderItem
    {
        private Stage stage;
        private TextMesh timeCounter;
        private TextMesh timeText;

        public StoppedTimeCounter(Stage stage)
        {
            this.stage = stage;

            timeText = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(1.5f, new Vector2(0, 0.25f * Camera2D.PseudoBackBufferHeight + 24), HorizontalAlignment.Center), 20, false);
            timeText.Text = "STOP_TIME".Translate();
            addMesh(timeText);

            timeCounter = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(1.5f, new Vector2(0, 0.25f * Camera2D.PseudoBackBufferHeight - 24), HorizontalAlignment.Center), 20, true);
            addMesh(timeCounter);
        }

        protected override void DoUpdate()
        {
            if (stage.IsInPlayableState && stage.IsStopTime)
            {
                // Clears the builder so the number is rewritten each update rather than appended.
                timeCounter.StringBuilder.Length = 0;

                // Adds 99 before dividing by 1000. So 1201 left gives 1.3 and 1 left gives 0.1,
                // while 0 gives 0.099 and hides the item.
                float time = (stage.StopTimeLeft + 99) / 1000f;

                if (time >= .1f)
                {
                    // Under 0.6 both texts turn red, since UnitX is full red; otherwise they are
                    // white.
                    if (time < .6f)
                        timeText.Diffuse = timeCounter.Diffuse = Vector3.UnitX;
                    else
                        timeText.Diffuse = timeCounter.Diffuse = Vector3.One;

                    timeCounter.StringBuilder.AppendNumber(time, 1);

                    Visible = true;
                }
                else
                {
                    Visible = false;
                }
            }
            else
            {
                Visible = false;
            }
            base.DoUpdate();
        }
    }
}
