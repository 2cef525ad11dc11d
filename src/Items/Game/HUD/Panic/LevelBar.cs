using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Shaders;

namespace AvatarPanic.Items.Game.HUD.Panic
{
    // Implements the bar that shows the level progress
    class LevelBar : RenderItem
    {
        // The rectangles that form the bar
        private BorderedRectangle bar;
        /// <summary>
        /// Three layers drawn back to front: background, fill, and frame.
        /// </summary>
        private BorderedRectangle bgBar;
        private BorderedRectangle fgBar;
        private float currentValue;

        public LevelBar()
            : base()
        {
            // Initialize rectangles
            bgBar = new BorderedRectangle(TextureManager.Textures["HUD/BarBG"], new Vector2(196, 28), new float[] { 16,16,16,16 });
            bgBar.Offset = new Vector2(0, -4);
            addMesh(bgBar);

            bar = new BorderedRectangle(TextureManager.Textures["HUD/LevelBar"], new Vector2(196, 28), new float[] { 16, 16, 16, 16 });
            bar.Offset = new Vector2(0, -4);
            addMesh(bar);

            fgBar = new BorderedRectangle(TextureManager.Textures["HUD/BarFG"], new Vector2(196, 28), new float[] { 16, 16, 16, 16 });
            fgBar.Offset = new Vector2(0, -4);
            addMesh(fgBar);
        }

        // Set the parameters to a percentage
        protected void SetValue(float percent)
        {
            // Control size
            float len = 180 * percent;
            // Any non-zero fill gets 16 extra for the rounded caps, so it is never thinner than
            // its borders; e.g. 0.5 gives 90+16=106.
            if (len > 0) len += 16;
            
            // Scale the bar
            bar.Size = new Vector2(len, 28);
            // Keeps the left edge fixed at -98, half the 196 width; e.g. len 106 puts the center
            // at -45.
            bar.Offset = new Vector2(-98 + len * 0.5f, -4);
        }

        // Do the general update, absolute positions, etc.
        protected override void DoUpdate()
        {
            // Get the panic game data
            Logic.Mode.Panic.PanicGameData game = (Logic.Mode.Panic.PanicGameData)Quasar.GameUtils.Logic.Mode.GameManager.CurrentGame;

            // Scale
            float newValue = game.LevelProgress;
            // Falls at once when progress drops, but rises smoothly with damping factor 0.97.
            if (currentValue > newValue)
            {
                currentValue = newValue; // Drop instantly when the level goes down
            }
            else
            {
                currentValue = GameMath.Damping(currentValue, newValue, 0.97f);
            }
            SetValue(currentValue);

            // Update
            base.DoUpdate();
        }
    }
}
