// Stand-in for the FarseerPhysics library: global settings and internal tuning constants.
namespace FarseerPhysics
{
    /// <summary>
    /// Global physics settings; the game sets them once before any world exists.
    /// </summary>
    public static class Settings
    {
        /// <summary>Whether bodies may sleep (kept; bodies never sleep here).</summary>
        public static bool AllowSleep = true;

        /// <summary>Largest vertex count a polygon may have (kept).</summary>
        public static int MaxPolygonVertices = 8;

        /// <summary>Share of the overlap removed per position-correction pass.</summary>
        public static float ContactBaumgarte = 0.2f;

        /// <summary>Margin added around each fixture's box when finding pairs.</summary>
        public static float AABBExtension = 0.1f;

        internal const float LinearSlop = 0.005f;
        internal const float PolygonRadius = 0.01f;
        internal const float TotalRadius = 2 * PolygonRadius;
        internal const float RestGap = 0.01f;
        internal const float MaxLinearCorrection = 0.2f;
        internal const float MaxSubMove = 0.05f;
        internal const int VelocityIterations = 8;
        internal const int PositionIterations = 3;
    }
}
