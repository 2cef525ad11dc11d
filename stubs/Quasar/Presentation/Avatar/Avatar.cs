// Stand-in for the engine's avatar helpers (Quasar.GameUtils.XBLIG.Avatar): keeps animation state, draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.ContentPipeline;

namespace Quasar.GameUtils.XBLIG.Avatar
{
    /// <summary>
    /// A player's avatar; keeps its animation and expression.
    /// </summary>
    public class Avatar
    {
        /// <summary>Creates the avatar of a player.</summary>
        public Avatar(PlayerIndex playerIndex, bool loadDescription)
        {
            PlayerIndex = playerIndex;
        }

        /// <summary>The player whose avatar this is.</summary>
        public PlayerIndex PlayerIndex { get; }

        /// <summary>Body description.</summary>
        public AvatarDescription Description { get; } = new AvatarDescription();

        /// <summary>Animation speed factor.</summary>
        public float AnimationSpeed { get; set; } = 1f;

        /// <summary>Facial expression.</summary>
        public AvatarExpression Expression { get; set; }

        /// <summary>Whether Update advances the animation.</summary>
        public bool UpdateAnimation { get; set; } = true;

        /// <summary>Current custom animation, or null.</summary>
        public AvatarColladaAnimation CurrentAnimation { get; private set; }

        /// <summary>Current built-in animation, or null.</summary>
        public AvatarAnimation CurrentPresetAnimation { get; private set; }

        /// <summary>Whether the current animation loops.</summary>
        public bool Loop { get; private set; }

        /// <summary>Starts a custom animation.</summary>
        public void StartAnimation(AvatarColladaAnimation animation, bool loop)
        {
            StartAnimation(animation, loop, 0, false, true);
        }

        /// <summary>Starts a custom animation with blend and restart options.</summary>
        public void StartAnimation(AvatarColladaAnimation animation, bool loop, int blendTime, bool blend, bool restart)
        {
            CurrentAnimation = animation;
            CurrentPresetAnimation = null;
            Loop = loop;
        }

        /// <summary>Starts a built-in animation.</summary>
        public void StartAnimation(AvatarAnimationPreset preset, AvatarAnimation animation, bool loop)
        {
            StartAnimation(preset, animation, loop, 0, true);
        }

        /// <summary>Starts a built-in animation with blend and restart options.</summary>
        public void StartAnimation(AvatarAnimationPreset preset, AvatarAnimation animation, bool loop, int blendTime, bool restart)
        {
            CurrentAnimation = null;
            CurrentPresetAnimation = animation;
            Loop = loop;
        }

        /// <summary>Advances the avatar; nothing to do here.</summary>
        public void Update()
        {
        }

        /// <summary>World matrix of a bone (identity here).</summary>
        public Matrix GetBone(AvatarBone bone)
        {
            return Matrix.Identity;
        }
    }

    /// <summary>
    /// Element behaviour that keeps an avatar updated.
    /// </summary>
    public class AvatarBehavior
    {
        /// <summary>Creates the behaviour for an avatar.</summary>
        public AvatarBehavior(Avatar avatar)
        {
            Avatar = avatar;
        }

        /// <summary>The avatar.</summary>
        public Avatar Avatar { get; }

        /// <summary>Updates the avatar.</summary>
        public void Update()
        {
            if (Avatar != null)
            {
                Avatar.Update();
            }
        }
    }

    /// <summary>
    /// Avatar loading helpers.
    /// </summary>
    public static class AvatarUtils
    {
        /// <summary>Preloads avatar descriptions; nothing to load here.</summary>
        public static void PreloadAvatarDescriptions()
        {
        }
    }

    /// <summary>
    /// Generates random avatar descriptions.
    /// </summary>
    public static class AvatarDescriptionManager
    {
        /// <summary>Number of descriptions asked for.</summary>
        public static int PregeneratedCount { get; private set; }

        /// <summary>Pregenerates descriptions (none are made here).</summary>
        public static void PregenerateDescriptions(int count)
        {
            PregeneratedCount = count;
        }
    }
}
