// Stand-in for the engine's scene (Quasar): a list of elements updated each frame, with a camera.
using System.Collections.Generic;
using Quasar.Elements;

namespace Quasar
{
    /// <summary>
    /// A set of elements seen through a camera.
    /// </summary>
    public class Scene
    {
        /// <summary>Whether the scene is updated and shown.</summary>
        public bool Enabled { get; set; } = true;

        /// <summary>The camera of the scene.</summary>
        public Camera Camera { get; set; }

        /// <summary>The top-level elements.</summary>
        public List<Element> Elements { get; } = new List<Element>();

        /// <summary>The lights of the scene.</summary>
        public List<Light> Lights { get; } = new List<Light>();

        /// <summary>Adds an element (legal during Update).</summary>
        public void Add(Element element)
        {
            if (element != null && !Elements.Contains(element))
            {
                Elements.Add(element);
            }
        }

        /// <summary>Removes an element.</summary>
        public void Remove(Element element)
        {
            Elements.Remove(element);
        }

        /// <summary>Adds a light.</summary>
        public void addLight(Light light)
        {
            if (light != null)
            {
                Lights.Add(light);
            }
        }

        /// <summary>Updates the camera and each element (over a copy).</summary>
        public virtual void Update()
        {
            if (Camera != null && !Elements.Contains(Camera))
            {
                Camera.Update();
            }
            foreach (Element element in Elements.ToArray())
            {
                element.Update();
            }
        }

        /// <summary>Draws the scene; a no-op here.</summary>
        public virtual void Render()
        {
        }

        /// <summary>Releases the elements not yet released.</summary>
        public virtual void Dispose()
        {
            foreach (Element element in Elements.ToArray())
            {
                if (!element.IsDisposed)
                {
                    element.Dispose();
                }
            }
        }
    }
}
