// Stand-in for the engine's drawable scene node (Quasar): keeps meshes, visibility and alpha.
using System.Collections.Generic;
using Quasar.GameUtils.XBLIG.Avatar;
using Quasar.Meshes;

namespace Quasar
{
    /// <summary>
    /// An element that carries meshes; drawing is a no-op here.
    /// </summary>
    public class RenderItem : Element, IRenderable
    {
        /// <summary>The same object as Transform.</summary>
        protected Transform transform;

        /// <summary>Creates an item with no mesh.</summary>
        public RenderItem()
        {
            transform = Transform;
        }

        /// <summary>Creates an item with one mesh.</summary>
        public RenderItem(Mesh mesh)
            : this()
        {
            addMesh(mesh);
        }

        /// <summary>Creates an item that shows an avatar.</summary>
        public RenderItem(Avatar avatar)
            : this()
        {
            Avatar = avatar;
        }

        /// <summary>The avatar shown, or null.</summary>
        public Avatar Avatar { get; private set; }

        /// <summary>Whether the item (and its subtree) is shown.</summary>
        public bool Visible { get; set; } = true;

        /// <summary>Item alpha.</summary>
        public float Alpha { get; set; } = 1f;

        /// <summary>The meshes of this item.</summary>
        public List<Mesh> Meshes { get; } = new List<Mesh>();

        /// <summary>The first mesh added, or null.</summary>
        public Mesh Mesh
        {
            get { return Meshes.Count > 0 ? Meshes[0] : null; }
        }

        /// <summary>Adds a mesh.</summary>
        public void addMesh(Mesh mesh)
        {
            if (mesh != null)
            {
                Meshes.Add(mesh);
            }
        }

        /// <summary>Draws the item (nothing is drawn here).</summary>
        public void Render()
        {
            if (Visible)
            {
                DoRender();
            }
        }

        /// <summary>Draws the meshes; a no-op here.</summary>
        protected virtual void DoRender()
        {
        }
    }
}
