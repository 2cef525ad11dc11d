/*
 * Renders a GUI Button as a menu entry: a coloured bubble bar, a bordered background and the
 * button's label. All three are held by one child item so they scale together. The constructor
 * subscribes to the button's interaction and removal events; interaction plays a sound, and
 * removal detaches this item from its parent. Each update restyles the entry by focus, and Dispose
 * unsubscribes both handlers.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Items;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Shaders;
using Quasar.Textures;

namespace AvatarPanic.Template
{
    public class MenuButtonItem : GroupControlElement, IElement, IRenderable
    {
        private Button button;

        protected TextMesh text;
		private RenderItem textItem;
        private BorderedRectangle bgMesh;
		private Sized2DRectangleMesh dataBar;

        public MenuButtonItem(Button button)
            : base(button)
        {
            textItem = new RenderItem();
            // The meshes are added to this child rather than to the item itself, so the focus
            // scaling in DoUpdate applies to all of them at once.
            textItem.Transform.Translation = new Vector3(-button.Size.X*0.5f, button.Size.Y*0.5f, 0);
            addChild(textItem);

            dataBar = new Sized2DRectangleMesh(button.Size, TextureManager.Textures["HUD/BarBubbles"]);
            dataBar.Diffuse = GameMath.RGBToVector(000, 110, 255);
            dataBar.Alpha = 1.0f;
            dataBar.Offset = new Vector2(0.5f);
            dataBar.Shader = ShaderManager.Shaders["HUDBar"];
			// The HUDBar shader gets a second texture and a Vector4 parameter in addition to the
			// bar texture.
			dataBar.FirstMaterial.Textures.Add(Quasar.Textures.TextureManager.Textures["GUI/ButtonBG2"]);
			dataBar.FirstMaterial.Vector4Parameters.Add(new Vector4(-0.02f, 0.40f, 0.0f, 0.15f));
            textItem.addMesh(dataBar);

            bgMesh = new BorderedRectangle(TextureManager.Textures["GUI/ButtonBG"], new Vector2(button.Size.X, button.Size.Y), new float[] { 100, 16, 100, 16 });
            bgMesh.Offset = new Vector2(0.5f);
            textItem.addMesh(bgMesh);

            text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(2, Vector2.Zero, HorizontalAlignment.Center), 30, true);
            text.Offset = new Vector2(0, 6);
            text.Text = button.Text;
            text.Scale = 1.25f;
            textItem.addMesh(text);

            this.button = button;
            this.button.OnInteraction += OnInteraction;
            this.button.OnRemoved += OnRemoved;
        }

        void OnRemoved( Control c )
		{
			if (Parent != null)
			{
				Parent.removeChild (this);
			}
        }

        /// <summary>
        /// Virtual so subclasses can replace the sound; this base version only plays
        /// GameTemplate.InteractionAudio.
        /// </summary>
        protected virtual void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.InteractionAudio.Start();
        }

        protected override void DoUpdate()
        {
            if (button.Focused)
            {
				text.FirstMaterial.Diffuse = GameMath.RGBToVector(255, 255, 255);
				// Each focused update moves the colour 15% of the way toward an over-bright 2.0,
				// so the highlight builds over several frames. From the unfocused 0.8, the first
				// step gives 0.98.
				bgMesh.FirstMaterial.Diffuse = Vector3.Lerp( bgMesh.FirstMaterial.Diffuse, new Vector3(2.0f), 0.15f );
                textItem.Transform.Scale = new Vector3(1.2f + 0.0125f * (float)System.Math.Sin(3.0f * Timer.DefaultTimer.TotalTimeSeconds));
				dataBar.Diffuse = GameMath.RGBToVector( 255, 82, 0 );
            }
            else
            {
				// Unfocused values are set outright, so losing focus drops the highlight and the
				// scale at once.
				bgMesh.FirstMaterial.Diffuse = new Vector3(0.8f);
                text.FirstMaterial.Diffuse = new Vector3(0.8f);
                textItem.Transform.Scale = Vector3.One;
				dataBar.Diffuse = GameMath.RGBToVector( 000, 110, 255 );
            }

            base.DoUpdate();
        }

        public Element Element
        {
            get { return this; }
        }

        public override void Dispose()
        {
            // The null check and the cleared reference stop a second Dispose from touching the
            // button's events again.
            if (button != null)
            {
                button.OnInteraction -= OnInteraction;
                button.OnRemoved -= OnRemoved;
            }

            button = null;

            base.Dispose();
        }
    }
}
