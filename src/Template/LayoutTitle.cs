/*
 * Draws the current layout's title, centred on a background bar at 0.4 of the pseudo back-buffer
 * height. The text is a child item styled once in the constructor. Each update copies layout.Title
 * into it again, so title changes appear without rebuilding the item. The whole item, bar
 * included, hides while the title is empty.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.Items;
using Quasar.Items._2D;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;

namespace AvatarPanic.Template
{
    class LayoutTitle : RenderItem
    {
        private Layout layout;
        private BasicText text;
        private Sized2DRectangleMesh bgMesh;

        public LayoutTitle(Layout layout)
            : base()
        {
            bgMesh = new Sized2DRectangleMesh(new Vector2(612, 153), TextureManager.Textures["HUD/Menu_SelectedItem"]);
            bgMesh.Offset = new Vector2(5, -10);
            addMesh(bgMesh);

            text = new BasicText(GameTemplate.TitleFont, new TextDrawProperties(1, Vector2.Zero, HorizontalAlignment.Center), 40);
            // The text uses the same (5, -10) offset as the background, so it stays centred on the
            // bar.
            text.Transform.Translation = new Vector3(5, -10, 0);
            
            Transform.Translation = new Vector3(0.5f, Camera2D.PseudoBackBufferHeight*0.4f+0.5f, 0);

            this.layout = layout;

            text.Text = layout.Title;
            text.TextMesh.FirstMaterial.RenderPriority = Quasar.Material.Priority.HUD;
            text.TextMesh.FirstMaterial.SetForcedAlpha(true);
            text.Diffuse = GameTemplate.TitleColor;
            text.Transform.Matrix = new Matrix(
                1, 0, 0, 0,
                0, 1, 0, 0.0005f,
                0, 0, 1, 0,
                0, 0, 0, 1);

            addChild(text);
        }

        protected override void DoUpdate()
        {
            Visible = layout.Title.Length > 0;
            text.Text = layout.Title;

            base.DoUpdate();
        }
    }
}
