/*
 * Draws a blob shadow under an entity. Each frame it casts a physics ray 100 units straight down
 * from the entity, places a flat quad at the nearest hit on collision categories 1, 5 or 7, and
 * fades the quad as the height above that hit grows. Init must be called with the entity and stage
 * first; until then DoUpdate does nothing.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using AvatarPanic.Logic.Stage;
using Quasar;
using Quasar.Meshes;
using Quasar.Shaders;
using System;
using Quasar.Textures;

namespace AvatarPanic.Items.Game {
    class ShadowItem : RenderItem {
        Stage stage;
        Entity entity;
        Vector3 pos;
        float distance;
        float pivotHeight;
        float maxHeight = 8f;
        RayCastCallback callbackDelegate;

        public float MaxHeight {
            get { return maxHeight; }
            set { maxHeight = value; }
        }
            
        public ShadowItem() {
            addMesh(new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["blobShadow"]));
            Mesh.Shader = ShaderManager.Shaders["SimpleMultiply"];
            // Rotated -90 degrees about X so the quad lies flat.
            this.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2);
            // The delegate is created once and reused for every ray cast, so no new one is made
            // per frame.
            callbackDelegate = RayCastCallback;
        }

        public void Init(float size, Entity entity, float pivotHeight, Stage stage) {
            this.stage = stage;
            this.entity = entity;
            this.pivotHeight = pivotHeight;
            Transform.Scale = new Vector3(size);
        }

        float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction) {
            // Returning -1 makes Farseer skip fixtures outside categories 1, 5 and 7 and keep
            // going.
            if ((fixture.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat5 | Category.Cat7)) == 0) {
                return -1;
            }

            // The ray is 100 long, so fraction times 100 is the drop to the hit, less the pivot
            // height. Returning fraction clips the ray, so later reports can only be closer and
            // the values left at the end belong to the nearest hit.
            distance = fraction * 100 - this.pivotHeight;
            pos = Stage.WorldPosition(point);
            return fraction;
        }

        protected override void DoUpdate() {
            if(entity != null) {
                stage.World.RayCast(callbackDelegate, entity.Position, entity.Position + new Vector2(0, -100));
                Transform.Translation = pos + new Vector3(0,0.01f,0);
                // E.g. distance 2 with maxHeight 8 gives alpha 0.75; at 8 or more the shadow is
                // invisible. With no hit, pos and distance keep last frame's values.
                Alpha = 1 - Math.Min(distance, maxHeight) / maxHeight;
                base.DoUpdate();
            }
        }
        
    }
}
