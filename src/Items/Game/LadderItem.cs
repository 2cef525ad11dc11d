/*
 * Renders a stair as an alpha-tested ladder quad, scaled to the stair's size and placed at its
 * world position, and, if the stair has a solid top, adds a thin block cap whose texture the
 * caller names.
 */
using AvatarPanic.Logic.Stage;
using Quasar;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;

namespace AvatarPanic.Items.Game {
    class LadderItem : RenderItem {
        public LadderItem(Stair stair, string texture) {
            addMesh(new XMesh("RectBaseMesh"));
            this.Mesh.Shader = ShaderManager.Shaders["Stair"];
            this.Mesh.FirstMaterial.Texture = TextureManager.Textures["LadderTex"];
            // Texels with alpha under 0.85 are discarded, so only the opaque parts of the ladder
            // texture draw.
            this.Mesh.FirstMaterial.AlphaTest = 0.85f;

            // The unit quad is stretched to the stair size; the cap child inherits this scale.
            Transform.Scale =  new Microsoft.Xna.Framework.Vector3(stair.Size.X, stair.Size.Y, 1);
            Mesh.FirstMaterial.Ambient = Mesh.FirstMaterial.Diffuse = new Microsoft.Xna.Framework.Vector3(0.8f, 0.3f, 0.3f);
            Transform.Translation = stair.WorldPosition;
            if (stair.HasSolidTop) {
                RenderItem ri = new RenderItem(new XMesh("Blocks/BlockMesh"));
                ri.Mesh.Shader = ShaderManager.Shaders["Block"];
                // The child is scaled by the ladder's scale: X already gives it the stair's width,
                // and m undoes Y, so the top cap stays 0.5 world units tall whatever the height.
                float m = 1f / Transform.Scale.Y;
                ri.Transform.Scale = new Microsoft.Xna.Framework.Vector3(1, m * 0.5f, 1);
                // With the cap 0.5 world units tall, this puts its centre 0.25 world units below
                // local y 0.5; for a stair 4 tall, m is 0.25, so Y is 0.4375 local, or 1.75 world.
                ri.Transform.Translation = new Microsoft.Xna.Framework.Vector3(0, 0.5f - m * 0.25f, -0.52f);
                // Only the cap uses the caller's texture name, loaded from the Models/Blocks
                // folder.
                ri.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Blocks/" + texture);
                ri.Mesh.FirstMaterial.Specular = new Microsoft.Xna.Framework.Vector3(0.2f);
                ri.Mesh.FirstMaterial.Diffuse = Microsoft.Xna.Framework.Vector3.One;
                ri.Mesh.FirstMaterial.Ambient = new Microsoft.Xna.Framework.Vector3(0.3f);
                ri.Mesh.FirstMaterial.FloatParameters.Add(0f);
                addChild(ri);
            }
        }
    }
}
