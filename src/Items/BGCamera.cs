/*
 * Drives a background camera through repeating ten-second shots. Each DoUpdate advances a FadeIn,
 * Travelling, FadeOut cycle timed from lastTime, drifts the eye toward a fixed center, changes the
 * field of view across the shot and steers an optional helicopter child. When a FadeOut ends, the
 * shot is reset in one step: new start position, new field of view bounds and a new random
 * helicopter pass. A black quad parented to the camera hides each cut. In trial mode every shot
 * shows the helicopter, it always pauses mid-shot, and it carries a banner.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Player;
using Quasar;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Shaders;

namespace AvatarPanic.Items
{
    // Implements a camera that moves around the level
    class BGCamera : Camera
    {
        /// <summary>
        /// Length of one shot in seconds, counted from lastTime; the FadeOut cuts to a new shot
        /// once this has passed.
        /// </summary>
        private const float TRAVELLING_TIME = 10f;
        /// <summary>
        /// Each shot has 1 s of fade-in, about 8 s in the clear and 1 s of fade-out.
        /// </summary>
        private const float FADE_TIME = 1f;
        /// <summary>
        /// Bounds for the random per-shot FOV. These are view-plane widths passed to
        /// Matrix.CreatePerspective at the 0.1 near plane, not angles, so small values give a
        /// strongly zoomed view.
        /// </summary>
        private const float MIN_FOV = 0.015f;
        private const float MAX_FOV = 0.0320f;

        // Travelling state
        private enum TravellingState { FadeIn, Travelling, FadeOut }

        // Travell data
        private TravellingState state = TravellingState.FadeOut;
        private RenderItem fader;
        private Vector3 from;
        private Vector3 to;
        private Vector3 direction;
        private Vector3 center;
        private float lastTime;

        // Fov
        private float minFov = MIN_FOV;
        private float maxFov = MAX_FOV;
        
        // Helicopter
        private RenderItem helicopter;
        private Mesh helicopterMesh;
        private RenderItem banner;
        private Vector3 helicopterSpeed;
        private float helicopterAngle;
        private Vector3 currentHelicopterSpeed;
        private float currentHelicopterAngle;
        private float helicoHeight;
        private bool showHelicopter;
        private bool stop;
        public BGCamera()
            : base()
        {
            // Projection with FOV
            projection = Matrix.CreatePerspective(MAX_FOV, MAX_FOV / Quasar.Global.Engine.AspectRatio, 0.1f, 10000.0f);

            // Init the fader
            fader = new RenderItem(new Quasar.Meshes.XMesh("RectBaseMesh"));
            fader.Mesh.Shader = ShaderManager.Shaders["BaseNoTexture"];
            fader.Mesh.FirstMaterial.Ambient = fader.Mesh.FirstMaterial.Diffuse = Vector3.Zero;
            fader.Mesh.FirstMaterial.SetForcedAlpha(true);
            fader.Mesh.FirstMaterial.RenderPriority = Quasar.Material.Priority.Longest;
            fader.Mesh.FirstMaterial.Alpha = 0;
            fader.Transform.Translation = new Vector3(0, 0, -1);
            fader.Transform.Scale = new Vector3(3);
            addChild(fader);

            // Travelling states
            from = new Vector3(center.X + 11.5f, center.Y + 6.5f, center.Z + 50.0f);
            to = new Vector3(center.X + 11.5f, center.Y + 6.5f, center.Z);
            center = new Vector3(11.5f, 6, 50);
            // Backdating the start by TRAVELLING_TIME + FADE_TIME makes the first DoUpdate see 11
            // s elapsed in FadeOut, so it cuts at once and picks a random first shot.
            lastTime = Timer.DefaultTimer.TotalTimeSeconds - TRAVELLING_TIME - FADE_TIME;

            // Init an helicopter
            helicopter = new RenderItem();
            helicopterMesh = Quasar.Meshes.MeshManager.Meshes["Enemies/FlyingEnemyMesh"];
            helicopter.addMesh(helicopterMesh);
            helicopter.Mesh.Shader = ShaderManager.Shaders["FlyingEnemy"];
            helicopter.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemyTex");
            helicopter.Mesh.FirstMaterial.Specular = Vector3.One;
            helicopter.Mesh.FirstMaterial.Diffuse = new Vector3(0.75f);
            helicopter.Mesh.FirstMaterial.Ambient = new Vector3(0.5f);
            helicopter.Mesh.FirstMaterial.Shininess = 8;

            // The banner is only built if trial mode is active at construction; DoUpdate then
            // shows or hides it as the trial status changes.
            if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                banner = new RenderItem(new XMesh("Enemies/BannerMesh"));
                banner.Mesh.Shader = ShaderManager.Shaders["SimpleVertexColor"];
                banner.Mesh.FirstMaterial.Ambient = banner.Mesh.FirstMaterial.Diffuse = Vector3.One;
                banner.Mesh.Texture = TextureManager.LoadTexture("Models/Enemies/BannerTex");
                banner.Transform.Translation = new Vector3(0, 0.35f, 0);

                helicopter.addChild(banner);
            }

            addChild(helicopter);
        }
        
        // Update
        protected override void DoUpdate()
        {
            if (banner != null)
            {
                banner.Visible = Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial;
            }

            float actualTime = Timer.DefaultTimer.TotalTimeSeconds - lastTime;

            switch (state)
            {
                case TravellingState.FadeIn:
                    // Fades from black, with the factor actualTime / FADE_TIME running from 0 at
                    // the cut to 1 one second later.
                    fader.Mesh.FirstMaterial.Alpha = GameMath.Interpolate(1f, 0, actualTime / FADE_TIME);
                    if(actualTime > FADE_TIME)
                    {
                        state = TravellingState.Travelling;
                    }
                    break;
                case TravellingState.FadeOut:
                    // The factor is (actualTime - 9) / 1, going from 0 when Travelling hands over
                    // at 9 s to 1 at 10 s, so the fader is at its end value exactly at the cut.
                    fader.Mesh.FirstMaterial.Alpha = GameMath.Interpolate(0f, 1, (actualTime - TRAVELLING_TIME + FADE_TIME) / FADE_TIME);
                    if (actualTime > TRAVELLING_TIME)
                    {
                        // Restarting the clock here also restarts the FOV sweep and the
                        // helicopter's pause timing.
                        lastTime = Timer.DefaultTimer.TotalTimeSeconds;
                        state = TravellingState.FadeIn;
                        
                        // Set new pos
                        from.X = center.X + GameMath.Random.NextFloat(-8, 8);
                        from.Y = center.Y + GameMath.Random.NextFloat(-4, 4);
                        // Both bounds are drawn independently, so a shot may zoom in, zoom out, or
                        // barely change if they land close together.
                        minFov = GameMath.Random.NextFloat(MIN_FOV, MAX_FOV);
                        maxFov = GameMath.Random.NextFloat(MIN_FOV, MAX_FOV);

                        direction = center - from;

                        // New enemy
                        showHelicopter = GameMath.Random.RollDice(0.7f);
                        if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
                        {
                            showHelicopter = true;
                        }

                        if (showHelicopter)
                        {
                            stop = GameMath.Random.RollDice(0.6f);
                            if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
                            {
                                stop = true;
                            }

                            bool left = GameMath.Random.NextBool();
                            float rand = GameMath.Random.NextFloat();

                            // One random value links height, depth and speed. For example, rand 0
                            // gives height -0.45, depth -10 and speed 1.5, while rand 1 gives
                            // -2.5, -65 and 2.5.
                            helicoHeight = GameMath.Interpolate(-0.45f, -2.5f, rand);
                            // When left is true it starts at X = 6 and moves toward negative X,
                            // and the reverse otherwise; its yaw of ±π/4 takes its sign from the
                            // same flag.
                            helicopter.Transform.Translation = new Vector3((left? 1 : -1) * 6, helicoHeight, GameMath.Interpolate(-10, -65, rand));
                            currentHelicopterSpeed = helicopterSpeed = new Vector3((left ? -1 : 1) * GameMath.Interpolate(1.5f, 2.5f, rand), 0, 0);
                            currentHelicopterAngle = helicopterAngle = MathHelper.PiOver4 * (left? -1 : 1);
                            helicopter.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, helicopterAngle);
                            
                            helicopter.Visible = true;
                        }
                        else
                        {
                            helicopter.Visible = false;
                        }
                    }
                    break;
                case TravellingState.Travelling:
                    // Handing over at 9 s makes the fade-out finish exactly at TRAVELLING_TIME.
                    if (actualTime > TRAVELLING_TIME - FADE_TIME)
                    {
                        state = TravellingState.FadeOut;
                    }
                    break;
            }

            // Actual travelling
            Vector3 speed = direction * TRAVELLING_TIME / 120 * Timer.DefaultTimer.LastIntervalSeconds;

            if (showHelicopter)
            {
                // Relative actual time (to the time before the fade out)
                float relActualTime = actualTime / (TRAVELLING_TIME - FADE_TIME);

                // The pause window is 0.45 to 0.65 of the 9 s before fade-out, about 4.05 s to
                // 5.85 s into the shot. Outside it, or when stop is false, the helicopter cruises.
                if (!stop || relActualTime < 0.45f || relActualTime > 0.65f)
                {
                    // (int)(t * 5) counts 0.2 s steps, so the alternate texture shows for one step
                    // in every 30, which is 0.2 s out of every 6 s.
                    if ((int)(Timer.DefaultTimer.TotalTimeSeconds * 5) % 30 == 0)
                        helicopterMesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemy3Tex");
                    else helicopterMesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemy2Tex");

                    // Each frame it moves 7% toward the target speed and damps toward the target
                    // angle, so entering and leaving the hover is gradual; the rate depends on the
                    // frame rate.
                    currentHelicopterSpeed = Vector3.Lerp(currentHelicopterSpeed, helicopterSpeed, 0.07f);
                    currentHelicopterAngle = GameMath.Damping(currentHelicopterAngle, helicopterAngle, 0.93f);
                }
                else
                {
                    helicopterMesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemyTex");
                    currentHelicopterSpeed = Vector3.Lerp(currentHelicopterSpeed, Vector3.Zero, 0.07f);
                    currentHelicopterAngle = GameMath.Damping(currentHelicopterAngle, 0, 0.93f);
                }

                // X integrates the eased speed, Y bobs ±0.1 around helicoHeight, and Z stays at
                // the depth chosen for the shot.
                helicopter.Transform.Translation = new Vector3(
                    helicopter.Transform.Translation.X + currentHelicopterSpeed.X * Timer.DefaultTimer.LastIntervalSeconds,
                    helicoHeight + 0.1f * (float)Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * 2.5f),
                    helicopter.Transform.Translation.Z
                );
                helicopter.Transform.Rotation =
                    Quaternion.CreateFromAxisAngle(Vector3.Up, currentHelicopterAngle) *
                    Quaternion.CreateFromAxisAngle(Vector3.UnitZ, 0.2f * (float)Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * 3));
            }

            from += speed;
            speed.Normalize();
            // After the move, to takes the eye's X and Y, so the camera always looks straight
            // along Z. Because the speed is direction * 10 / 120 per second, the eye covers about
            // 0.83 of direction over a 10 s shot; for example, an X offset of 8 from center
            // shrinks to about 1.3.
            to.X = from.X;
            to.Y = from.Y;

            // New FOV
            float fov = GameMath.Interpolate(minFov, maxFov, actualTime / TRAVELLING_TIME);
            projection = Matrix.CreatePerspective(fov, fov / Quasar.Global.Engine.AspectRatio, 0.1f, 10000.0f);

            // Lookat
            cameraTransform.Matrix = Matrix.CreateLookAt(from, to, Vector3.Up);

            base.DoUpdate();
        }
    }
}
