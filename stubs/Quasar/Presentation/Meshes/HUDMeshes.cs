// Stand-in for the engine's HUD panel meshes (Quasar.GameUtils.Meshes): keep their size and offset.
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Meshes
{
    /// <summary>
    /// A framed HUD panel.
    /// </summary>
    public class HUDRectangle : Quasar.Meshes.Mesh
    {
        /// <summary>Creates a panel of a size.</summary>
        public HUDRectangle(Vector2 size)
        {
            Size = size;
        }

        /// <summary>Panel size.</summary>
        public Vector2 Size { get; set; }
    }

    /// <summary>
    /// A detailed inner HUD panel.
    /// </summary>
    public class HUDDetailRectangle : Quasar.Meshes.Mesh
    {
        /// <summary>Creates a panel of a size.</summary>
        public HUDDetailRectangle(Vector2 size)
        {
            Size = size;
        }

        /// <summary>Panel size.</summary>
        public Vector2 Size { get; set; }
    }
}
