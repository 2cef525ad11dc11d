// Stand-in for the engine's camera kinds (Quasar.Elements.Cameras): store their settings.
using Microsoft.Xna.Framework;

namespace Quasar.Elements.Cameras
{
    /// <summary>
    /// A 2-D camera over a pseudo back buffer (origin at the centre, y up).
    /// </summary>
    public class Camera2D : Camera
    {
        /// <summary>Width of the pseudo back buffer.</summary>
        public static float PseudoBackBufferWidth { get; set; } = 1280f;

        /// <summary>Height of the pseudo back buffer.</summary>
        public static float PseudoBackBufferHeight { get; set; } = 720f;

        /// <summary>Creates a camera over the pseudo back buffer.</summary>
        public Camera2D()
            : this(new Vector2(PseudoBackBufferWidth, PseudoBackBufferHeight))
        {
        }

        /// <summary>Creates a camera over an area of the given size.</summary>
        public Camera2D(Vector2 size)
        {
            Size = size;
            projection = Matrix.CreateOrthographic(size.X, size.Y, -1000f, 1000f);
        }

        /// <summary>Visible area size.</summary>
        public Vector2 Size { get; set; }
    }

    /// <summary>
    /// A fixed 2-D camera of a given size.
    /// </summary>
    public class StaticCamera2D : Camera2D
    {
        /// <summary>Creates the camera.</summary>
        public StaticCamera2D(Vector2 size)
            : base(size)
        {
        }
    }

    /// <summary>
    /// A camera that looks from a position at a target.
    /// </summary>
    public class LookAtCamera : Camera
    {
        private Vector3 target;

        /// <summary>Creates the camera.</summary>
        public LookAtCamera(Vector3 position, Vector3 target)
        {
            Transform.Translation = position;
            this.target = target;
            projection = Matrix.CreatePerspective(1f, 1f, 0.1f, 10000f);
        }

        /// <summary>The point looked at.</summary>
        public Vector3 Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>The view matrix.</summary>
        public override Matrix View
        {
            get { return Matrix.CreateLookAt(Transform.Translation, target, Vector3.Up); }
        }

        /// <summary>Sets the near-plane width.</summary>
        public void SetViewportSize(float width)
        {
            ViewportSize = width;
        }

        /// <summary>The near-plane width set.</summary>
        public float ViewportSize { get; private set; }
    }

    /// <summary>
    /// A free-flying camera (no input is read here).
    /// </summary>
    public class BasicFirstPersonCamera : Camera
    {
        /// <summary>Creates the camera.</summary>
        public BasicFirstPersonCamera()
        {
        }

        /// <summary>Movement speed.</summary>
        public float Speed { get; set; }
    }
}
