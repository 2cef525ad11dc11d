/*
 * Shows one controller's avatar in its own scene during player selection and animates it by ready
 * state. Each Update asks PlayerSelect whether this player index is ready. It compares the answer
 * with the previous frame to play a ready or back sound on a change. It then eases the camera,
 * light and facial expression toward the ready or not-ready look, and the background particles
 * emit only while ready.
 */
using Quasar;
using Quasar.GameUtils.Template.Controls;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.XBLIG.Avatar;
using Quasar.GameUtils.Player;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Elements.Cameras;
using Quasar.Audios;

namespace AvatarPanic.Scenes
{
    class PlayerSelectScene : Scene
    {
        /// <summary>
        /// One Stand1 animation shared by all instances, created on first use.
        /// </summary>
        static AvatarAnimation animation;

        public static AvatarAnimation Animation
        {
            get
            {
                if (animation == null)
                    animation = new AvatarAnimation(AvatarAnimationPreset.Stand1);
                return animation;
            }
        }

        private PlayerSelect playerSelect;
        private Microsoft.Xna.Framework.PlayerIndex playerIndex;

        private Avatar avatar;
        private ParticleSystem particleSystem;
        private SimpleAudio readySound;
        private SimpleAudio notReadySound;
        private bool wasReady;
        private Light light;
        private LookAtCamera camera;

        public PlayerSelectScene(PlayerSelect playerSelect, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            this.playerSelect = playerSelect;

            avatar = new Avatar(playerIndex, true);
            avatar.UpdateAnimation = false;
            avatar.StartAnimation(AvatarAnimationPreset.Stand1, Animation, true);
            avatar.Update();

            // Aims a little below the avatar's full height, both here and in Update.
            float avatarHeight = avatar.Description.Height - 0.25f;

            var avatarMesh = new RenderItem(avatar);
            avatarMesh.addBehavior(new AvatarBehavior(avatar));
            Add(avatarMesh);

            light = new Light(Vector3.One);
            light.Ambient = Player.GetPlayerColor(playerIndex) * 0.1f;
            light.Transform.Translation = new Vector3(-1.5f, 1.25f, -5);
            light.UpdateRotationFromTranslation();
            addLight(light);

            // Starts at the not-ready position, 0.5 to the side; Update moves it to x 0 once the
            // player is ready.
            camera = new LookAtCamera(new Vector3(0.5f, avatarHeight, -0.75f), new Vector3(0f, avatarHeight, 0f));
            camera.SetViewportSize(16.0f / 15f / 2);
            Camera = camera;
            Add(camera);

            particleSystem = ParticleSystem.Load("PlayerSelectBG");

            readySound = new SimpleAudio(SoundEffectManager.SoundEffects["MenuInteraction"]);
            notReadySound = new SimpleAudio(SoundEffectManager.SoundEffects["MenuBack"]);

            // Parented to the camera, so the background moves with it.
            camera.addChild(particleSystem);
        }

        public override void Update()
        {
            bool ready = playerSelect.Ready(playerIndex);

            // wasReady makes each sound fire only on the frame readiness changes, not every frame.
            if (ready && !wasReady)
            {
                readySound.Start();
                // Raises the pitch per controller: index 0 plays at 1.0 and index 3 at 1.42.
                readySound.Speed = 1 + 0.14f * (int)playerIndex;
            }
            else if (!ready && wasReady)
            {
                notReadySound.Start();
                notReadySound.Speed = 1 + 0.14f * (int)playerIndex;
            }

            float avatarHeight = avatar.Description.Height - 0.25f;

            particleSystem.EnableEmitters = ready;

            Vector3 target = ready ?
                new Vector3(0f, avatarHeight, -0.75f) :
                new Vector3(0.5f, avatarHeight, -0.75f);

            // Each update covers 5% of the remaining distance, which gives an easing move; the
            // target follows the avatar height every frame.
            camera.Target = Vector3.Lerp(camera.Target, new Vector3(0, avatarHeight, 0), 0.05f);
            Camera.Transform.Translation = Vector3.Lerp(Camera.Transform.Translation, target, 0.05f);

            AvatarExpression expression = new AvatarExpression();
            expression.LeftEye = expression.RightEye = ready ? AvatarEye.Happy : AvatarEye.Sad;
            expression.LeftEyebrow = expression.RightEyebrow = ready ? AvatarEyebrow.Neutral : AvatarEyebrow.Sad;
            expression.Mouth = ready ? AvatarMouth.Happy : AvatarMouth.Sad;
            avatar.Expression = expression;

            // Fades the diffuse toward white when ready and toward black when not; the
            // player-colored ambient stays.
            light.Diffuse = Vector3.Lerp(light.Diffuse, new Vector3(ready ? 1 : 0), 0.05f);
            wasReady = ready;

            base.Update();
        }

        public override void Dispose()
        {
            // Nulling the sounds makes a repeated Dispose skip them.
            if (notReadySound != null)
            {
                notReadySound.Dispose();
                notReadySound = null;
            }
            if (readySound != null)
            {
                readySound.Dispose();
                readySound = null;
            }

            base.Dispose();
        }
    }
}
