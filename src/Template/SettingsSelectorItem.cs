/*
 * Extends the settings button item so that a Selector shows its current option. The label is
 * rebuilt on every update as "name: < value >", with each arrow shown only when the selector can
 * move that way. Both value changes and presses play the selector sound instead of the interaction
 * sound.
 */
using AvatarPanic.Template;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Template;

namespace AvatarPanic.Template
{
	public class SettingsSelectorItem : SettingsButtonItem
	{
		private Selector selector;

		public SettingsSelectorItem(Selector selector)
			: base(selector)
		{
			selector.OnChange += OnChange;
			this.selector = selector;
		}

		void OnChange(Selector selectorChanged, int selection, string value)
		{
			GameTemplate.SelectorAudio.Start();
		}

		/// <summary>
		/// Overrides the base handler without calling it, so a press plays only SelectorAudio.
		/// </summary>
		protected override void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
		{
			GameTemplate.SelectorAudio.Start();
		}

		protected override void DoUpdate()
		{
			base.DoUpdate();

			// Runs after base.DoUpdate and replaces the label each frame; a Volume selector at 5
			// that can only go back reads "Volume: < 5 ".
			text.Text = selector.Text + ": " + (selector.CanSelectPrevious ? "< " : " ") + selector.CurrentOptionValue + (selector.CanSelectNext ? " >" : " ");
		}

		public override void Dispose()
		{
			if (selector != null)
			{
				selector.OnChange -= OnChange;
			}
			selector = null;
			base.Dispose();
		}
	}
}
