/*
 * Builds a single test scene: an avatar for player two playing the CoolPose animation with a fixed
 * facial expression, a slow first-person camera, and one light.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils;
using Quasar.Global;
using Quasar.GameUtils.Sections;
using Quasar.ContentPipeline;
using Quasar.GameUtils.XBLIG.Avatar;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using Quasar.Meshes.Text;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarPanic.Sections
{
  class TestSection : GameSection
  {
    public TestSection()
      : base((int)GameSectionsE.GameSectionsEx.TestGame)
    {

    }

    protected override void initScenes()
    {
      Avatar avatar = new Avatar(PlayerIndex.Two, true);
      avatar.StartAnimation(Engine.ContentManager.Load<AvatarColladaAnimation>("Animations/CoolPose"), true);
      AvatarExpression expression = new AvatarExpression();
      expression.Mouth = AvatarMouth.Chuckle;
      // Both eyes and both eyebrows get the same value through chained assignment.
      expression.LeftEye = expression.RightEye = AvatarEye.Neutral;
      expression.LeftEyebrow = expression.RightEyebrow = AvatarEyebrow.Angry;
      avatar.Expression = expression;
      RenderItem avatarItem = new RenderItem(avatar);
      avatarItem.addBehavior(new AvatarBehavior(avatar));
      // A half turn (pi radians) about the up axis turns the avatar around.
      avatarItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi);

      Scene scene = new Scene();
      BasicFirstPersonCamera camera = new BasicFirstPersonCamera();
      camera.Speed = 0.25f;
      scene.Camera = camera;
      // The camera is assigned as Scene.Camera and also added to the scene's elements.
      scene.Add(camera);
      
      scene.Add(avatarItem);

      Light l = new Light(Vector3.One);
      l.Transform.Translation = new Vector3(0, 1, 10);
      // Orients the light from its position at (0, 1, 10); it is then both registered as a light
      // and added as a scene element.
      l.UpdateRotationFromTranslation();
      scene.addLight(l);
      scene.Add(l);
      
      this.AddScene(scene, true);
    }
  }
}
