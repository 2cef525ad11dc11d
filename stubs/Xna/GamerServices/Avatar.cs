// Stand-in for XNA's avatar types (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Built-in avatar animations.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        /// <summary>Standing idle.</summary>
        Stand1,
        /// <summary>Celebrate.</summary>
        Celebrate,
        /// <summary>Clap.</summary>
        Clap,
        /// <summary>Surprised (male).</summary>
        MaleSurprised,
        /// <summary>Yawn (male).</summary>
        MaleYawn,
        /// <summary>Laugh (female).</summary>
        FemaleLaugh,
        /// <summary>Angry (male).</summary>
        MaleAngry,
        /// <summary>Check nails (female).</summary>
        FemaleIdleCheckNails,
        /// <summary>Check hand (male).</summary>
        MaleIdleCheckHand,
        /// <summary>Stretch (male).</summary>
        MaleIdleStretch,
        /// <summary>Cry (male).</summary>
        MaleCry,
        /// <summary>Cry (female).</summary>
        FemaleCry,
        /// <summary>Wave.</summary>
        Wave
    }

    /// <summary>
    /// Eye shapes.
    /// </summary>
    public enum AvatarEye
    {
        /// <summary>Neutral.</summary>
        Neutral,
        /// <summary>Blink.</summary>
        Blink,
        /// <summary>Happy.</summary>
        Happy,
        /// <summary>Sad.</summary>
        Sad
    }

    /// <summary>
    /// Eyebrow shapes.
    /// </summary>
    public enum AvatarEyebrow
    {
        /// <summary>Neutral.</summary>
        Neutral,
        /// <summary>Sad.</summary>
        Sad,
        /// <summary>Angry.</summary>
        Angry
    }

    /// <summary>
    /// Mouth shapes.
    /// </summary>
    public enum AvatarMouth
    {
        /// <summary>Neutral.</summary>
        Neutral,
        /// <summary>Shocked.</summary>
        Shocked,
        /// <summary>Happy.</summary>
        Happy,
        /// <summary>Sad.</summary>
        Sad,
        /// <summary>Chuckle.</summary>
        Chuckle
    }

    /// <summary>
    /// Avatar skeleton bones (only the one the game reads).
    /// </summary>
    public enum AvatarBone
    {
        /// <summary>Root.</summary>
        Root,
        /// <summary>Left-hand attachment point.</summary>
        SpecialLeft
    }

    /// <summary>
    /// A facial expression.
    /// </summary>
    public struct AvatarExpression
    {
        /// <summary>Left eye.</summary>
        public AvatarEye LeftEye { get; set; }

        /// <summary>Right eye.</summary>
        public AvatarEye RightEye { get; set; }

        /// <summary>Left eyebrow.</summary>
        public AvatarEyebrow LeftEyebrow { get; set; }

        /// <summary>Right eyebrow.</summary>
        public AvatarEyebrow RightEyebrow { get; set; }

        /// <summary>Mouth.</summary>
        public AvatarMouth Mouth { get; set; }
    }

    /// <summary>
    /// A built-in avatar animation; keeps its preset and play position.
    /// </summary>
    public class AvatarAnimation
    {
        /// <summary>Creates the animation for a preset.</summary>
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Preset = preset;
        }

        /// <summary>The preset.</summary>
        public AvatarAnimationPreset Preset { get; }

        /// <summary>Play position.</summary>
        public TimeSpan CurrentPosition { get; private set; }

        /// <summary>Advances the play position.</summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
            CurrentPosition += elapsed;
        }
    }

    /// <summary>
    /// Avatar body description.
    /// </summary>
    public class AvatarDescription
    {
        /// <summary>Avatar height in metres.</summary>
        public float Height { get; set; } = 1.75f;
    }
}
