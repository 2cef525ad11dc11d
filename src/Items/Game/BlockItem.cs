/*
 * Builds the 3D block drawn for a stage platform, sized to the platform's width and height with a
 * fixed depth of 0.8 and placed at its world position. An invisible platform still gets this
 * transform but no mesh.
 */
using Quasar;
using AvatarPanic.Logic.Stage;
using Quasar.Meshes;
using Quasar.Shaders;
using Microsoft.Xna.Framework;
using Quasar.Textures;
using Quasar.Elements;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarPanic.Items.Game
{
    class BlockItem : RenderItem
    {
        private Platform platform;
        public BlockItem(Platform platform, string texture)
        {
            this.Transform.Scale = new Vector3(platform.Data.Width, platform.Data.Height, 0.8f);
            this.Transform.Translation = platform.WorldPosition;
            this.platform = platform;

            if (platform.Visible)
            {
                addMesh(new XMesh("Blocks/BlockMesh"));
                Mesh.Shader = ShaderManager.Shaders["Block"];
                Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Blocks/" + texture);
                Mesh.FirstMaterial.Specular = new Vector3(0.2f);
                Mesh.FirstMaterial.Diffuse = Vector3.One;
                Mesh.FirstMaterial.Ambient = new Vector3(0.3f);
                // Passes breakability to the Block shader as a float: 1 when the platform can
                // break and 0 otherwise.
                Mesh.FirstMaterial.FloatParameters.Add(platform.CanBreak ? 1 : 0);
            }
        }
    }
}
