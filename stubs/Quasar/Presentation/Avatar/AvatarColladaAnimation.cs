// Stand-in for the engine's loaded avatar animation (Quasar.ContentPipeline): an empty keyframe set.
namespace Quasar.ContentPipeline
{
    /// <summary>
    /// A custom avatar animation loaded from content; holds no keyframes here.
    /// </summary>
    public class AvatarColladaAnimation
    {
        /// <summary>Creates an empty animation (used by the content loader).</summary>
        public AvatarColladaAnimation()
        {
        }

        /// <summary>Creates a copy of another animation (null gives an empty one).</summary>
        public AvatarColladaAnimation(AvatarColladaAnimation source)
        {
            if (source != null)
            {
                Name = source.Name;
            }
        }

        /// <summary>Animation name.</summary>
        public string Name { get; set; }
    }
}
