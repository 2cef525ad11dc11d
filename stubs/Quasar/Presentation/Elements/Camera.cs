// Stand-in for the engine's camera element (Quasar.Elements): stores its matrices, projects points.
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;

namespace Quasar.Elements
{
    /// <summary>
    /// A camera element with a projection and a view transform; nothing is drawn.
    /// </summary>
    public class Camera : Element
    {
        /// <summary>Projection matrix (set by subclasses).</summary>
        protected Matrix projection;

        /// <summary>View transform; its Matrix is the view matrix.</summary>
        protected Transform cameraTransform = new Transform();

        /// <summary>Creates a camera.</summary>
        public Camera()
        {
        }

        /// <summary>The projection matrix.</summary>
        public Matrix Projection
        {
            get { return projection; }
        }

        /// <summary>The view matrix.</summary>
        public virtual Matrix View
        {
            get { return cameraTransform.Matrix; }
        }

        /// <summary>
        /// Projects a world point seen by <paramref name="src"/> into the space of <paramref name="dst"/>.
        /// Returns false when either camera is missing or the point is not in front of src's view.
        /// </summary>
        public static bool TransformProjections(Camera src, Camera dst, Vector3 worldPos, out Vector3 dstPos)
        {
            dstPos = Vector3.Zero;
            if (src == null || dst == null)
            {
                return false;
            }
            Vector4 clip = Vector4.Transform(new Vector4(worldPos, 1f), src.View * src.Projection);
            if (clip.W <= 0f || float.IsNaN(clip.W))
            {
                return false;
            }
            Vector3 ndc = new Vector3(clip.X / clip.W, clip.Y / clip.W, clip.Z / clip.W);
            if (ndc.X < -1f || ndc.X > 1f || ndc.Y < -1f || ndc.Y > 1f)
            {
                return false;
            }
            if (dst is Camera2D)
            {
                dstPos = new Vector3(ndc.X * Camera2D.PseudoBackBufferWidth * 0.5f,
                    ndc.Y * Camera2D.PseudoBackBufferHeight * 0.5f, 0f);
                return true;
            }
            Matrix inverse = Matrix.Invert(dst.View * dst.Projection);
            Vector4 back = Vector4.Transform(new Vector4(ndc, 1f), inverse);
            if (back.W == 0f || float.IsNaN(back.W))
            {
                return false;
            }
            dstPos = new Vector3(back.X / back.W, back.Y / back.W, back.Z / back.W);
            return true;
        }
    }
}
