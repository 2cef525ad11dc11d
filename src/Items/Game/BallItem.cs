/*
 * Builds and animates the on-screen object for one Ball. The constructor picks a mesh from the
 * ball's movement type and size, then a shader, material and texture from the movement type or,
 * failing that, its extra feature. It adds child items where needed and scales the item by the
 * ball radius. DoUpdate runs each frame: it makes the ball blink during stop time or while it
 * appears, follows the ball's world position and writes per-frame values into the material's
 * FloatParameters. The constructor creates those parameter slots and DoUpdate writes to them by
 * index, so the constructor must add each slot first.
 */
using Quasar;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using AvatarPanic.Logic;
using Quasar.Global;
using Quasar.Shaders;
using Quasar.Textures;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarPanic.Items.Game
{
    internal class BallItem : RenderItem
    {
        private Ball ball;

        private RenderItem clockItem, starItem;

        public BallItem(Ball ball, Vector3 color)
        {
            this.ball = ball;

            // The name is a base plus a size suffix, and both branches below replace this initial
            // value; for example a normal ball of size 2 gives "BubbleMidMesh".
            string meshName = "BubbleHiMesh";
            if (ball.Data.MovementType == Ball.MovementTypes.ZeroGravity)
            {
                meshName = "Diamond";
            }
            else
            {
                meshName = "Bubble";
            }
            // Size 1 or below gets the low mesh, sizes 2 to 3 the mid mesh, and anything larger
            // the high mesh.
            if (ball.Size <= 1)
            {
                meshName += "LowMesh";
            }
            else if (ball.Size <= 3)
            {
                meshName += "MidMesh";
            }
            else
            {
                meshName += "HiMesh";
            }

            this.addMesh(new XMesh(meshName));

            this.Mesh.FirstMaterial.Specular = Vector3.One;
            this.Mesh.FirstMaterial.Ambient = Vector3.Zero;
            this.Mesh.FirstMaterial.Diffuse = color;
            this.Mesh.FirstMaterial.FloatParameters.Add(0);
            this.Mesh.FirstMaterial.FloatParameters.Add(0);

            this.Mesh.FirstMaterial.SetForcedAlpha(false);

            // Movement type is checked first, so ZeroGravity and Evil balls never get the Hard or
            // Bonus look.
            switch (ball.Data.MovementType)
            {
                case Ball.MovementTypes.ZeroGravity:
                    this.Mesh.Shader = ShaderManager.Shaders["Diamond"];
                    this.Mesh.FirstMaterial.Alpha = 1.0f;
                    // Slot 2 gets the scale once it is set at the end of the constructor.
                    this.Mesh.FirstMaterial.FloatParameters.Add(0);
                    break;
                case Ball.MovementTypes.Evil:
                    this.Mesh.Shader = ShaderManager.Shaders["Evil"];
                    // Evil and Hard balls replace the color passed in with white, so the texture
                    // sets their look.
                    this.Mesh.FirstMaterial.Diffuse = Vector3.One;
                    this.Mesh.FirstMaterial.Ambient = new Vector3(0.3f);
                    this.Mesh.Texture = TextureManager.Textures["FlamesTex"];
                    break;
                default:
                    switch (ball.Data.ExtraFeatures)
                    {
                        case Ball.ExtraFeatures.Hard:
                            this.Mesh.Shader = ShaderManager.Shaders["Heavy"];
                            this.Mesh.FirstMaterial.Diffuse = Vector3.One;
                            this.Mesh.FirstMaterial.Ambient = new Vector3(0.8f);
                            this.Mesh.FirstMaterial.Shininess = 16;
                            this.Mesh.Texture = TextureManager.LoadTexture("Models/Blocks/BlockBreakable4Tex");
                            break;
                        case Ball.ExtraFeatures.Bonus:
                            this.Mesh.Diffuse = Vector3.UnitY;
                            this.Mesh.FirstMaterial.SetForcedAlpha(true);
                            this.Mesh.Shader = ShaderManager.Shaders["Shield"];
                            // This third slot is the one Bonus balls add; DoUpdate does not write
                            // to it.
                            this.Mesh.FirstMaterial.FloatParameters.Add(0);

                            // The clock and star children start hidden and share the same offset
                            // below the ball. DoUpdate shows one of them depending on the ball's
                            // current bonus effect. These fields are set only in this Bonus
                            // branch.
                            clockItem = new RenderItem(new XMesh("Powerups/Clock"));
                            clockItem.Mesh.Shader = ShaderManager.Shaders["Powerup"];
                            clockItem.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupClockTex");
                            clockItem.Mesh.FirstMaterial.Diffuse = new Vector3(0.75f);
                            clockItem.Mesh.FirstMaterial.Ambient = new Vector3(0.5f);
                            clockItem.Mesh.FirstMaterial.Specular = new Vector3(1.0f, 0.5f, 0.25f);
                            clockItem.Mesh.FirstMaterial.Shininess = 10;
                            clockItem.Visible = false;
                            clockItem.Transform.Translation = new Vector3(0, -0.2f, 0);
                            this.addChild(clockItem);

                            starItem = new RenderItem(new XMesh("Powerups/Star"));
                            starItem.Mesh.Shader = ShaderManager.Shaders["Powerup"];
                            starItem.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupSandClockTex");
                            starItem.Mesh.FirstMaterial.Diffuse = new Vector3(0.75f);
                            starItem.Mesh.FirstMaterial.Ambient = new Vector3(0.5f);
                            starItem.Mesh.FirstMaterial.Specular = new Vector3(1.0f, 0.5f, 0.25f);
                            starItem.Mesh.FirstMaterial.Shininess = 10;
                            starItem.Transform.Translation = new Vector3(0, -0.2f, 0);
                            starItem.Visible = false;
                            this.addChild(starItem);

                            break;
                        default:
                            this.Mesh.FirstMaterial.SetForcedAlpha(true);
                            this.Mesh.Shader = ShaderManager.Shaders["Bubble"];
                            break;
                    }
                    break;
            }

            // Slot 0 becomes 1 for a ball with four children. On Bonus balls DoUpdate overwrites
            // slot 0 with the clock time each frame.
            if (ball.HasFourChildren)
            {
                this.Mesh.FirstMaterial.FloatParameters[0] = 1;
            }

            // This runs after the switch, so the flag's color is the complement of the final
            // diffuse: a color of (1, 0.2, 0) gives (0, 0.8, 1), while Evil and Hard balls, whose
            // diffuse is white, get black.
            if (ball.Stage.LeftMostChildCausesPause && ball.LeftMost && ball.Size == 1)
            {
                RenderItem flagItem = new RenderItem(new XMesh("RectBaseMesh"));
                flagItem.Mesh.FirstMaterial.Texture = TextureManager.Textures["Particles/Flower"];
                flagItem.Mesh.FirstMaterial.Diffuse = Vector3.One - this.Mesh.FirstMaterial.Diffuse;
                flagItem.Mesh.Shader = ShaderManager.Shaders["Simple"];
                flagItem.Mesh.FirstMaterial.AlphaTest = 0.3f;
                flagItem.Transform.Scale = new Vector3(4);
                this.addChild(flagItem);
            }

            // Size-1 balls are drawn 35% larger, so a radius r becomes 1.35r, applied evenly on
            // all three axes.
            float ballSize = GameGlobals.BallRadius(ball.Size);
            if (ball.Size == 1)
            {
                ballSize *= 1.35f;
            }
            this.transform.Scale = new Vector3(ballSize);
            if (ball.Data.MovementType == Ball.MovementTypes.ZeroGravity)
            {
                // Slot 2 can only take the scale after the scale is set just above.
                this.Mesh.FirstMaterial.FloatParameters[2] = this.transform.Scale.X;
            }
        }

        protected override void DoUpdate()
        {
            // Stop time is checked before the appear state, so it wins when both apply.
            if (this.ball.Stage.IsStopTime)
            {
                int timeLeft = this.ball.Stage.StopTimeLeft;
                // blinkTimes is 2 plus the remaining time rounded up to 500 ms steps. The ball is
                // hidden on each 50 ms step whose index divides evenly by blinkTimes, and above
                // 3000 ms it never blinks. At 2000 ms, blinkTimes = 6 and 2000/50 = 40, 40 % 6 =
                // 4, so it is visible. As the time drops, blinkTimes shrinks and the hidden steps
                // come more often. At 0 ms, 0 % 2 = 0, so it is hidden.
                int blinkTimes = 2 + (timeLeft + 499) / 500;
                this.Visible = (timeLeft > 3000) || ((timeLeft / 50) % blinkTimes > 0);
            }
            else if (this.ball.IsAppearing)
            {
                int timeLeft = this.ball.AppearTimeLeft;
                int blinkTimes = 2 + (timeLeft + 499) / 500;
                this.Visible = (timeLeft > 3000) || ((timeLeft / 50) % blinkTimes > 0);
            }
            else
            {
                this.Visible = true;
            }

            // While the item is hidden, its position and shader values are not updated.
            if (this.Visible)
            {
                this.transform.Translation = this.ball.WorldPosition;

                if (ball.Data.MovementType == Ball.MovementTypes.ZeroGravity)
                {
                    // Slot 1 is 2 only while the stage is playable and the ball time scale is not
                    // negative; otherwise it is 0.
                    if (ball.Stage.IsInPlayableState && ball.Stage.BallTimescale >= 0)
                    {
                        this.Mesh.FirstMaterial.FloatParameters[1] = 2;
                    }
                    else
                    {
                        this.Mesh.FirstMaterial.FloatParameters[1] = 0;
                    }
                }
                else
                {
                    switch (ball.Data.ExtraFeatures)
                    {
                        case Ball.ExtraFeatures.Hard:
                            {
                                // The Z rotation follows horizontal position at half a radian per
                                // unit: x = 3 gives -1.5 radians.
                                this.transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -this.transform.Translation.X / 2);
                                break;
                            }
                        case Ball.ExtraFeatures.Bonus:
                            {
                                this.Mesh.FirstMaterial.FloatParameters[0] = Timer.DefaultTimer.TotalTimeSeconds;

                                // ClearStage shows the star and StopTime shows the clock. Any
                                // other effect leaves both children as they were.
                                switch (ball.CurrentBonusEffect)
                                {
                                    case Ball.BonusEffects.ClearStage:
                                        starItem.Visible = true;
                                        clockItem.Visible = !starItem.Visible;
                                        break;
                                    case Ball.BonusEffects.StopTime:
                                        starItem.Visible = false;
                                        clockItem.Visible = !starItem.Visible;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                        default:
                            {
                                // Other balls pass their size in slot 1 every frame.
                                this.Mesh.FirstMaterial.FloatParameters[1] = ball.Size;
                                break;
                            }
                    }
                }
            }
            
            // The base update runs after the transform and visibility above are set.
            base.DoUpdate();
        }
    }
}
