/*
 * Final post-process pass over the scene texture with its own shader parameters. While a stage is
 * in a playable state with time stopped, the first float parameter is eased toward 0.6; otherwise
 * it eases back toward 0. Without a stage the value is never updated.
 */
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Items;
using Quasar.Scenes;
using Quasar.Shaders;

namespace AvatarPanic.Scenes
{
    internal class ANFinalScene : PostprocessScene
    {
        Stage stage;
        Camera gameCamera;
        Postprocess vignette;

        /// <summary>
        /// Write-only: sets the post-process material's colour and alpha in one vector.
        /// </summary>
        public Vector4 Color { set { PostProcess.Material.DiffuseWithAlpha = value; } }

        public ANFinalScene(Camera gameCamera, Texture2D texture, Stage stage)
            : base(texture, ShaderManager.Shaders["Final"])
        {
            this.stage = stage;
            this.gameCamera = gameCamera;

            // Adds parameter slots in order: one vector, then two floats. Update writes float slot
            // 0 by index, so this order must hold.
            PostProcess.Material.Vector4Parameters.Add(Vector4.Zero);
            PostProcess.Material.FloatParameters.Add(0.0f);
            PostProcess.Material.FloatParameters.Add(0.0f);

            vignette = new Postprocess(null, ShaderManager.Shaders["Vignette"]);
            vignette.Material.FloatParameters.Add(0.0f);
        }

        /// <summary>
        /// Builds the scene without a stage, so Update skips the easing.
        /// </summary>
        public ANFinalScene(Camera gameCamera, Texture2D texture)
            : this(gameCamera, texture, null)
        {}

        public override void Update()
        {
            if (stage != null)
            {
                float goalSlowing = 0.0f;

                if (stage.IsInPlayableState && stage.IsStopTime)
                {
                    goalSlowing = 0.6f;
                }
                // The previous value, the goal and 0.96 go to GameMath.Damping, and the result
                // replaces the parameter each update.
                PostProcess.Material.FloatParameters[0] =
                    GameMath.Damping(PostProcess.Material.FloatParameters[0], goalSlowing, 0.96f);
            }
            base.Update();
        }
    }
}
