/*
 * Draws a soft blob shadow under each ball by casting a physics ray straight down from it and
 * placing a textured quad where the ray meets qualifying ground. On every second frame, DoUpdate
 * clears the quad list, calls CheckEntity for each ball, then uploads the new data. CheckEntity
 * relies on RayCastCallback writing the shared pos and distance fields during the RayCast call.
 * Those fields hold whatever the last reported hit wrote.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using Quasar;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Controls;
using AvatarPanic.Logic;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Config;

namespace AvatarPanic.Items.Game
{
    class ShadowsItem : RenderItem
    {
        RectangleListMesh shadowMesh;
        /// <summary>
        /// Held in a field so the same delegate is reused for every ray cast rather than built per
        /// ball.
        /// </summary>
        RayCastCallback callbackDelegate;

        /// <summary>
        /// Gap above the ball's pivot height over which the shadow fades from fully opaque to
        /// invisible.
        /// </summary>
        float maxHeight = 8f;
        Stage stage;

        Vector3 pos;
        float distance;

        public ShadowsItem(Stage stage)
        {
            this.stage = stage;
            shadowMesh = new RectangleListMesh(512, TextureManager.Textures["blobShadow"]);
            shadowMesh.Shader = ShaderManager.Shaders["Shadow"];
            shadowMesh.UseXZCoords = true;
            addMesh(shadowMesh);

            callbackDelegate = new RayCastCallback(RayCastCallback);
        }

        protected override void DoUpdate()
        {
            // Shadows are rebuilt on even frames only, halving the ray casts. On odd frames the
            // previous rectangles stay as they were.
            if (Engine.Instance.ElapsedFrames % 2 == 0)
            {
                shadowMesh.ClearRectangles();
                foreach (Ball b in stage.Balls)
                {
                    CheckEntity(b, GameGlobals.BallRadius(b.Size));
                }
                shadowMesh.UpdateData();
            }
            base.DoUpdate();
        }

        private float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            // Fixtures outside categories 1, 5 and 7 are ignored. Returning -1 tells the physics
            // world to skip this fixture and keep the ray going.
            if ((fixture.CollisionFilter.CollisionCategories & (FarseerPhysics.Dynamics.Category.Cat1 | 
                FarseerPhysics.Dynamics.Category.Cat5 | FarseerPhysics.Dynamics.Category.Cat7)) == 0)
            {
                return -1;
            }

            // The ray is 100 units long, so fraction times 100 is the distance from the ball to
            // the hit.
            distance = fraction * 100;
            pos = Stage.WorldPosition(point);
            // Returning the fraction clips the ray at this hit, so later reports can only be
            // closer and the stored values end up describing the nearest qualifying surface.
            return fraction;
        }

        void CheckEntity(Entity e, float pivotHeight)
        {
            stage.World.RayCast(callbackDelegate, e.Position, e.Position + new Vector2(0, -100));

            // Example: pivot height 2 and distance 6 give min(4, 8) / 8 = 0.5, so half opacity.
            // Distance 12 gives min(10, 8) / 8 = 1, so the shadow is invisible.
            float factor = 1f - Math.Min(distance - pivotHeight, maxHeight) / maxHeight;
            RectangleListMesh.RectangleData r = new RectangleListMesh.RectangleData();
            r.Diffuse = new Vector4(1f, 1f, 1f, factor);
            // Lifted slightly so the quad draws just above the surface it lies on.
            r.Position = pos + new Vector3(0f, .01f, 0f);
            // Square whose side is four times the pivot height, e.g. 1.5 gives a 6 by 6 quad.
            r.Size = new Vector2(pivotHeight * 4f);

            shadowMesh.AddRectangle(ref r);
        }
    }
}
