/*
 * Wraps a menu Button in a group element that draws the button's label as a centred TextMesh child
 * and animates it on each update. While the button is focused, the label's colour oscillates, the
 * whole item pulses in scale and the text jitters; when focus is lost, colour and scale ease back
 * toward cream and 1. Button events play the interaction sound and detach the item from its parent
 * when the button is removed. Dispose unsubscribes both handlers.
 */
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Meshes.Text;
using Quasar;
using Quasar.Meshes;

namespace AvatarPanic.Template
{
	public class SettingsButtonItem : GroupControlElement
	{
		private Button button;
		protected TextMesh text;
		private RenderItem textItem;
		public SettingsButtonItem(Button button)
			: base(button)
		{
			text = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(1, Vector2.Zero, HorizontalAlignment.Center), 30, false);
			text.Offset = new Vector2(0, 5);
			// The label is copied once here; subclasses that need a changing label must overwrite
			// text.Text themselves.
			text.Text = button.Text;
			text.Scale = 1;
			
			textItem = new RenderItem(text);
			addChild(textItem);

			this.button = button;
			button.OnInteraction += OnInteraction;
			button.OnRemoved += OnRemoved;
		}

		void OnRemoved(Quasar.GUI.Control c)
		{
			if (Parent != null)
			{
				Parent.removeChild(this);
			}
		}

		protected virtual void OnInteraction(Button buttonPressed, Microsoft.Xna.Framework.PlayerIndex whoPressed)
		{
			GameTemplate.InteractionAudio.Start();
		}

		protected override void DoUpdate()
		{
			if (button.Focused)
			{
				// The lerp amount sin(4t)*0.5+1 runs from 0.5 to 1.5, so the red channel moves
				// between about 249/255 and 261/255 around the two oranges.
				text.FirstMaterial.Diffuse =
				    Vector3.Lerp(GameMath.RGBToVector(243, 83, 0), GameMath.RGBToVector(255, 83, 0),
				                 ((float) System.Math.Sin(4*Timer.DefaultTimer.TotalTimeSeconds)*0.5f) + 1);

				// Scale swings between 1.175 and 1.225.
				this.Transform.Scale = new Vector3(1.2f + 0.025f*(float)System.Math.Sin(3*Timer.DefaultTimer.TotalTimeSeconds));

				textItem.Transform.Translation = new Vector3(GameMath.RandomVector2(-1, 1), 0);
			}
			else
			{
				// Moving 15% of the remaining gap each update gives a gradual fade rather than a
				// snap when focus leaves.
				text.FirstMaterial.Diffuse = 
					Vector3.Lerp(text.FirstMaterial.Diffuse, GameMath.RGBToVector(255, 228, 167), 0.15f);

				this.Transform.Scale = Vector3.Lerp(this.Transform.Scale, Vector3.One, 0.15f);

				textItem.Transform.Translation = Vector3.Zero;
			}

			base.DoUpdate();
		}

		#region GUIMenuButtonInterface Members

		public Quasar.Element Element
		{
			get
			{
				return this;
			}
		}

		public float Height
		{
			get
			{
				// Fixed row height of 70, regardless of the label.
				return 70;
			}
		}

		#endregion


		public override void Dispose()
		{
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
