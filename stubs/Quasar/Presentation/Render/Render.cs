// Stand-in for the engine's render passes and processes (Quasar.Render): keep sources and settings, render nothing.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render.Sorters;

namespace Quasar.Render
{
    /// <summary>
    /// A pass that draws scenes into a target; nothing is drawn here.
    /// </summary>
    public class RenderPass2D
    {
        private readonly List<Scene> sources = new List<Scene>();

        /// <summary>Creates a pass; <paramref name="ownTarget"/> gives it its own target.</summary>
        public RenderPass2D(bool ownTarget)
        {
            if (ownTarget)
            {
                RenderTarget = CreateRenderTarget();
            }
        }

        /// <summary>Creates a pass that draws into a target of a size.</summary>
        protected RenderPass2D(Vector2 size)
        {
            RenderTarget = CreateRenderTarget(size);
        }

        /// <summary>
        /// A render target that holds no device resources (safe to Dispose without a device).
        /// </summary>
        public static RenderTarget2D CreateRenderTarget()
        {
            return (RenderTarget2D)RuntimeHelpers.GetUninitializedObject(typeof(RenderTarget2D));
        }

        /// <summary>
        /// A render target of a size that holds no device resources (safe to Dispose without a device).
        /// </summary>
        public static RenderTarget2D CreateRenderTarget(Vector2 size)
        {
            return CreateRenderTarget();
        }

        /// <summary>The target drawn into (null: the back buffer).</summary>
        public RenderTarget2D RenderTarget { get; protected set; }

        /// <summary>Whether the colour buffer is cleared first.</summary>
        public bool MustClearColor { get; set; }

        /// <summary>Whether the depth buffer is cleared first.</summary>
        public bool MustClearDepth { get; set; }

        /// <summary>Clear colour.</summary>
        public Color BackgroundColor { get; set; }

        /// <summary>The scenes drawn by this pass.</summary>
        public List<Scene> Sources
        {
            get { return sources; }
        }

        /// <summary>Adds a scene to draw.</summary>
        public void addSource(Scene scene)
        {
            if (scene != null && !sources.Contains(scene))
            {
                sources.Add(scene);
            }
        }

        /// <summary>Adds a scene to draw with a sorter.</summary>
        public void addSource(Scene scene, SimpleSorter sorter)
        {
            addSource(scene);
        }

        /// <summary>Removes all scenes.</summary>
        public void Clear()
        {
            sources.Clear();
        }

        /// <summary>Draws the pass; a no-op here.</summary>
        public virtual void Render()
        {
        }
    }

    /// <summary>
    /// A chain of passes ending in a final pass; nothing is drawn here.
    /// </summary>
    public class RenderProcess
    {
        /// <summary>Creates a process whose final pass draws into a target.</summary>
        public RenderProcess(RenderTarget2D target)
        {
            FinalRenderPass = new RenderPass2D(false);
            RenderTarget = target;
        }

        /// <summary>Creates a process around an existing pass.</summary>
        public RenderProcess(RenderPass2D pass)
        {
            FinalRenderPass = pass ?? new RenderPass2D(false);
            RenderTarget = FinalRenderPass.RenderTarget;
        }

        /// <summary>Creates a process with its own final pass.</summary>
        protected RenderProcess()
        {
            FinalRenderPass = new RenderPass2D(false);
        }

        /// <summary>The last pass of the process.</summary>
        public RenderPass2D FinalRenderPass { get; }

        /// <summary>The target the process draws into.</summary>
        public RenderTarget2D RenderTarget { get; protected set; }

        /// <summary>Adds a scene to the final pass.</summary>
        public void addSource(Scene scene)
        {
            FinalRenderPass.addSource(scene);
        }

        /// <summary>Sets the target the process draws into.</summary>
        public void SetRenderTarget(RenderTarget2D target, bool owned)
        {
            RenderTarget = target;
        }

        /// <summary>Runs the process; a no-op here.</summary>
        public virtual void Render()
        {
        }
    }

    /// <summary>
    /// A depth-of-field blur over a source texture.
    /// </summary>
    public class FakeDOFRenderProcess : RenderProcess
    {
        /// <summary>Creates the blur over a source texture.</summary>
        public FakeDOFRenderProcess(Texture2D source)
        {
            Source = source;
        }

        /// <summary>The texture blurred.</summary>
        public Texture2D Source { get; }

        /// <summary>Blur deviation.</summary>
        public float Deviation { get; set; }

        /// <summary>Blur amount.</summary>
        public float BlurAmount { get; set; }

        /// <summary>Distance in focus.</summary>
        public Vector2 BaseDistance { get; set; }

        /// <summary>Aperture.</summary>
        public Vector2 Aperture { get; set; }
    }
}

namespace Quasar.Render.Passes
{
    /// <summary>
    /// A pass drawing into a multisampled target of a size.
    /// </summary>
    public class AntialiasRenderPass : RenderPass2D
    {
        /// <summary>Creates the pass with a size and sample count.</summary>
        public AntialiasRenderPass(Vector2 size, int samples)
            : base(size)
        {
            Samples = samples;
        }

        /// <summary>Sample count.</summary>
        public int Samples { get; }
    }
}

namespace Quasar.Render.Sorters
{
    /// <summary>
    /// Orders items of a pass (no ordering is needed here).
    /// </summary>
    public class SimpleSorter
    {
        /// <summary>The shared sorter.</summary>
        public static SimpleSorter Instance { get; } = new SimpleSorter();
    }
}
