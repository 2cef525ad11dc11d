/*
 * Each update moves a perspective camera to follow the stage's players by easing toward a goal,
 * not jumping to it. During play the goal eye sits at depth 40 near the level centre, pushed 15%
 * away from the players' average position. The look-at point is pulled 15% toward that average.
 * Once the stage reports a dead player, both the eye and the look-at point ease toward that
 * player. The result is written to the camera transform as a look-at matrix before the base update
 * runs.
 */
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using Quasar.Global;

namespace AvatarPanic.Items.Game
{
    class GameCamera : Camera
    {
        private AvatarPanic.Logic.Stage.Stage stage;

        private Vector3 cameraPos;
        private Vector3 targetPos;

        public GameCamera(AvatarPanic.Logic.Stage.Stage stage)
        {
            this.stage = stage;

            // The view height is the width divided by the engine aspect ratio, with near and far
            // planes at 0.1 and 10000.
            this.projection = Matrix.CreatePerspective(0.06375f, 0.06375f / Engine.AspectRatio, 0.1f, 10000f);
        }

        protected override void DoUpdate()
        {
            if (this.stage.StageState != AvatarPanic.Logic.Stage.StageState.PlayerDied)
            {
                Vector3 average = Vector3.Zero;
                foreach (Player p in this.stage.Players)
                {
                    average += p.WorldPosition;
                }
                average /= stage.Players.Count;

                // The goal moves opposite the players around the level centre. For example, with a
                // level width of 20 and an average X of 14, cameraX is 10 + (10 − 14) × 0.15 =
                // 9.4.
                float cameraX = this.stage.LevelDefinition.LevelSize.X * 0.5f + (this.stage.LevelDefinition.LevelSize.X * 0.5f - average.X) * 0.15f;
                float cameraY = this.stage.LevelDefinition.LevelSize.Y * 0.5f + (this.stage.LevelDefinition.LevelSize.Y * 0.5f - average.Y) * 0.15f + 1.5f;

                // A zero vector marks a camera that has not been placed yet, so the first frame
                // snaps to the goal instead of sweeping in from the origin.
                if (this.cameraPos == Vector3.Zero)
                {
                    this.cameraPos.X = cameraX;
                    this.cameraPos.Y = cameraY;
                    this.cameraPos.Z = 40;
                }
                else
                {
                    // Each update keeps 96.5% of the previous position and moves 3.5% of the way
                    // to the goal.
                    this.cameraPos = Vector3.Lerp(new Vector3(cameraX, cameraY, 40), this.cameraPos, 0.965f);
                }

                // The look-at point moves 15% from the camera goal toward the players. The 1.5 lift is
                // removed from its Y.
                float targetX = cameraX + (average.X - cameraX) * 0.15f;
                float targetY = cameraY - 1.5f + (average.Y - (cameraY - 1.5f)) * 0.15f;

                if (this.targetPos == Vector3.Zero)
                {
                    this.targetPos.X = targetX;
                    this.targetPos.Y = targetY;
                    this.targetPos.Z = 0;
                }
                else
                {
                    this.targetPos = Vector3.Lerp(new Vector3(targetX, targetY, 0), this.targetPos, 0.965f);
                }
            }
            else
            {
                var player = this.stage.DeadPlayer;
                // The dead-player branch has no snap: it eases the look-at point to 1.2 above the
                // player and the eye to an offset of (2.5, 4.8, 14).
                this.targetPos = Vector3.Lerp(player.WorldPosition + new Vector3(0, 1.2f, 0), this.targetPos, 0.965f);
                this.cameraPos = Vector3.Lerp(player.WorldPosition + new Vector3(2.5f, 4.8f, 14), this.cameraPos, 0.965f);
            }

            this.cameraTransform.Matrix = Matrix.CreateLookAt(this.cameraPos, this.targetPos, Vector3.Up);

            base.DoUpdate();
        }
    }
}
