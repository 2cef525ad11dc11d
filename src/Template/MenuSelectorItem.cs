/*
 * Extends the menu entry for a Selector. It plays the selector sound on both value changes and
 * presses, replacing the base interaction sound. Each update it rebuilds the label from the
 * selector's name and its current option between arrows.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Meshes.Text;

namespace AvatarPanic.Template
{
    public class MenuSelectorItem : MenuButtonItem
    {
        private Selector selector;

        public MenuSelectorItem(Selector selector)
            : base(selector)
        {
            selector.OnChange += OnChange;
            this.selector = selector;
        }

        private void OnChange(Selector selectorChanged, int selection, string value)
        {
            GameTemplate.SelectorAudio.Start();
        }

        protected override void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.SelectorAudio.Start();
        }

        protected override void DoUpdate()
        {
            // Runs after the base update, which only restyles by focus, and overwrites the label
            // the base constructor set. Example: name Music, value On, previous allowed and next
            // not, gives "Music: < On".
            base.DoUpdate();

            text.StringBuilder.Length = 0;
            text.StringBuilder.Append(selector.Text);
            text.StringBuilder.Append(": ");
            text.StringBuilder.Append(selector.CanSelectPrevious ? "< " : " ");
            text.StringBuilder.Append(selector.CurrentOptionValue);
            text.StringBuilder.Append(selector.CanSelectNext ? " >" : "");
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
