// Stand-in for the engine's light and element loader (Quasar.Elements): keep values, load empty elements.
using Microsoft.Xna.Framework;

namespace Quasar.Elements
{
    /// <summary>
    /// A light element; keeps its colours.
    /// </summary>
    public class Light : Element
    {
        /// <summary>Creates a white light.</summary>
        public Light()
            : this(Vector3.One)
        {
        }

        /// <summary>Creates a light with a diffuse colour.</summary>
        public Light(Vector3 diffuse)
        {
            Diffuse = diffuse;
        }

        /// <summary>Ambient colour.</summary>
        public Vector3 Ambient { get; set; }

        /// <summary>Diffuse colour.</summary>
        public Vector3 Diffuse { get; set; }

        /// <summary>Specular colour.</summary>
        public Vector3 Specular { get; set; }

        /// <summary>Attenuation factors.</summary>
        public Vector3 Attenuation { get; set; }

        /// <summary>Points the light from its translation toward the origin.</summary>
        public void UpdateRotationFromTranslation()
        {
            Vector3 from = Transform.Translation;
            if (from.LengthSquared() > 0f)
            {
                Vector3 dir = Vector3.Normalize(-from);
                Vector3 axis = Vector3.Cross(Vector3.Forward, dir);
                float angle = (float)System.Math.Acos(MathHelper.Clamp(Vector3.Dot(Vector3.Forward, dir), -1f, 1f));
                if (axis.LengthSquared() > 1e-8f)
                {
                    Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), angle);
                }
            }
        }
    }

    /// <summary>
    /// Loads scene elements by name; here every name gives an empty element.
    /// </summary>
    public static class ElementLoader
    {
        /// <summary>Returns an empty element for the named scene file.</summary>
        public static Element Load(string name)
        {
            return new Element();
        }
    }
}
