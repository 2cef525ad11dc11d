// Stand-in for the engine's scene graph (Quasar): elements with children, behaviours and transforms.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.XBLIG.Avatar;

namespace Quasar
{
    /// <summary>
    /// Something that exposes a scene-graph element.
    /// </summary>
    public interface IElement
    {
        /// <summary>The element.</summary>
        Element Element { get; }
    }

    /// <summary>
    /// Something that can be drawn.
    /// </summary>
    public interface IRenderable
    {
    }

    /// <summary>
    /// Position, rotation and scale of an element; plain stored values.
    /// </summary>
    public class Transform
    {
        /// <summary>Translation.</summary>
        public Vector3 Translation { get; set; }

        /// <summary>Rotation (Identity by default).</summary>
        public Quaternion Rotation { get; set; } = Quaternion.Identity;

        /// <summary>Scale (One by default).</summary>
        public Vector3 Scale { get; set; } = Vector3.One;

        /// <summary>A matrix set directly on the transform.</summary>
        public Matrix Matrix { get; set; } = Matrix.Identity;
    }

    /// <summary>
    /// A scene-graph node: updates itself (when Active), its behaviours and its children.
    /// </summary>
    public class Element
    {
        private readonly List<AvatarBehavior> behaviors = new List<AvatarBehavior>();

        /// <summary>The transform of this element.</summary>
        public Transform Transform { get; } = new Transform();

        /// <summary>The parent element, or null.</summary>
        public Element Parent { get; private set; }

        /// <summary>The child elements.</summary>
        public List<Element> Children { get; } = new List<Element>();

        /// <summary>Whether Update runs DoUpdate.</summary>
        public bool Active { get; set; } = true;

        /// <summary>Adds a child element.</summary>
        public void addChild(Element child)
        {
            if (child == null)
            {
                return;
            }
            if (child.Parent != null && child.Parent != this)
            {
                child.Parent.removeChild(child);
            }
            if (!Children.Contains(child))
            {
                Children.Add(child);
            }
            child.Parent = this;
        }

        /// <summary>Removes a child element.</summary>
        public void removeChild(Element child)
        {
            if (child == null)
            {
                return;
            }
            if (Children.Remove(child))
            {
                child.Parent = null;
            }
        }

        /// <summary>Adds a behaviour updated with this element.</summary>
        public void addBehavior(AvatarBehavior behavior)
        {
            if (behavior != null)
            {
                behaviors.Add(behavior);
            }
        }

        /// <summary>Runs DoUpdate when Active.</summary>
        public void Update()
        {
            if (Active)
            {
                DoUpdate();
            }
        }

        /// <summary>Updates the behaviours and children (over a copy, so they may change meanwhile).</summary>
        protected virtual void DoUpdate()
        {
            foreach (AvatarBehavior behavior in behaviors.ToArray())
            {
                behavior.Update();
            }
            foreach (Element child in Children.ToArray())
            {
                child.Update();
            }
        }

        /// <summary>Whether the base Dispose has run.</summary>
        public bool IsDisposed { get; private set; }

        /// <summary>Releases the element and its children not yet released.</summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            foreach (Element child in Children.ToArray())
            {
                if (!child.IsDisposed)
                {
                    child.Dispose();
                }
            }
        }
    }
}
