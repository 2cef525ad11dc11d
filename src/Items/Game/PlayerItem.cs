/*
 * Builds the in-stage visual for one player and keeps it in step with that player's game logic
 * every frame. PlayerItem owns an avatar, a shield shell, a blob shadow, a colored id marker, a
 * real and a fake weapon, a particle system and a squeak sound, all added as children. Its
 * DoUpdate reads the Player's stage, life, stair and speed state to pick an animation state. It
 * restarts the avatar clip and sets a target facing only when that state changes, then eases the
 * rotation every frame and sets child visibility. ShieldItem advances its shader's time faster
 * when the player's speed changes sharply. The squeak plays when shooting first becomes disabled,
 * and again on each shot fired while it stays disabled.
 */
namespace AvatarPanic.Items.Game
{
    using System;

    using Quasar;
    using Microsoft.Xna.Framework;
    using AvatarPanic.Logic;
    using AvatarPanic.Logic.Stage;

    using Microsoft.Xna.Framework.Input;
    using Quasar.Particles;
    using Quasar.Meshes;
    using Quasar.Shaders;
    using Quasar.Textures;
    using Quasar.GameUtils.XBLIG.Avatar;

    /// <summary>
    /// Translucent shell drawn around a player. Its shader time parameter is advanced each frame,
    /// using the speed of the Player's physics body.
    /// </summary>
    class ShieldItem : RenderItem
    {
        AvatarPanic.Logic.Stage.Player player;
        /// <summary>
        /// Speed magnitude from the previous update, used to measure how much the speed changed
        /// between frames.
        /// </summary>
        float lastVelocity;
        /// <summary>
        /// Current wobble amount. It jumps up at once on a sharp speed change and eases off
        /// otherwise.
        /// </summary>
        float wobble;
        /// <summary>
        /// Accumulated shader time written to float parameter 0; it starts at the default zero.
        /// </summary>
        float time;

        public ShieldItem(Vector3 color, AvatarPanic.Logic.Stage.Player player) : base()
        {
            this.player = player;

            addMesh(new Quasar.Meshes.XMesh("ShieldMesh"));

            Mesh.Shader = ShaderManager.Shaders["Shield"];

            Mesh.FirstMaterial.Ambient = Vector3.Zero;
            // Specular is the player color with 0.4 subtracted from each channel, e.g. (1, 0.8,
            // 0.6) gives (0.6, 0.4, 0.2).
            Mesh.FirstMaterial.Specular = color - new Vector3(0.4f);
            Mesh.FirstMaterial.Diffuse = color;
            Mesh.FirstMaterial.Shininess = 3;

            Mesh.FirstMaterial.SetForcedAlpha(true);
            // Creates float parameter slot 0. DoUpdate writes index 0 every frame, so this slot
            // must exist before the first update.
            Mesh.FirstMaterial.FloatParameters.Add(0);

            float scale = GameGlobals.PlayerSize.X * 1.3f;

            // Width and depth are 1.3 times the player width, and height is 1.3 times the player
            // height divided by 2.5, e.g. a height of 5 gives 2.6.
            Transform.Scale = new Vector3(scale, 1.3f * GameGlobals.PlayerSize.Y / 2.5f, scale);

            lastVelocity = wobble = 0;
        }

        protected override void DoUpdate()
        {
            // Only the magnitude of the body's linear velocity is used, so turning at constant
            // speed causes no wobble.
            float newVelocity = player.Body.LinearVelocity.Length();

            //Take average of velocity change, which represents how large the wobble should be.
            //We want delayed response anyway.

            float newWobble = Math.Abs(newVelocity - lastVelocity) / 100;

            // A bigger change takes effect at once, e.g. speed going from 5 to 15 gives 0.1. A
            // smaller one goes through Interpolate with weight 0.02, so wobble does not simply
            // drop to the new value.
            if (newWobble > wobble)
                wobble = newWobble;
            else
                wobble = Quasar.Global.GameMath.Interpolate(wobble, newWobble, 0.02f);

            // Wobble is added on top of the elapsed seconds, so the shader's time runs faster
            // while speed is changing. With wobble 0.1 and a 0.016 s frame, time advances by
            // 0.116.
            time += Quasar.Global.Timer.DefaultTimer.LastIntervalSeconds + wobble;

            Mesh.FirstMaterial.FloatParameters[0] = time;

            // Stored after use so the next frame compares against this frame's speed.
            lastVelocity = newVelocity;
            base.DoUpdate();
        }
    }

    /// <summary>
    /// Visual for one stage Player. It follows the player's world position, drives the avatar's
    /// clips and facing, and shows or hides its child items from the player's state.
    /// </summary>
    class PlayerItem : RenderItem
    {
        AvatarPanic.Logic.Stage.Player player;

        Avatar avatar;
        ShieldItem shield;

        /// <summary>
        /// States chosen each frame in DoUpdate. The avatar clip is changed only when the chosen
        /// state differs from animState.
        /// </summary>
        enum AnimState
        {
            Standing,
            Die,
            RunningLeft,
            RunningRight,
            StairDown,
            StairUp,
            StairStand,
            Celebrate
        }

        /// <summary>
        /// State applied at the last change. It starts as Standing, matching the stand clip started
        /// in the constructor.
        /// </summary>
        AnimState animState;

        /// <summary>
        /// Target facing set on each state change; DoUpdate eases Transform.Rotation toward it
        /// every frame.
        /// </summary>
        Quaternion desiredRotation;

        RenderItem shadow;
        RenderItem playerId;

        Quasar.ContentPipeline.AvatarColladaAnimation runAnimation, dieAnimation,
            standAnimation, ladderAnimation, ladderDownAnimation;
        /// <summary>
        /// Preset picked at random once per item in the constructor and played in the Celebrate
        /// state.
        /// </summary>
        Microsoft.Xna.Framework.GamerServices.AvatarAnimation celebrateAnimation;

        /// <summary>
        /// Both weapon items follow the same avatar bone, and DoUpdate keeps exactly one of them
        /// visible depending on whether shooting is disabled.
        /// </summary>
        RenderItem weaponItem, weaponFakeItem;

        RenderItem avatarItem;

        ParticleSystem shootDisabledParticles;

        /// <summary>
        /// IsShootingDisabled from the previous frame, so DoUpdate can detect the frame on which it
        /// turns true.
        /// </summary>
        bool wasShootingDisabled;

        Quasar.Audios.SimpleAudio squeakSound;

        /// <summary>
        /// Releases the squeak sound when one was created.
        /// </summary>
        public override void Dispose()
        {
            if (squeakSound != null)
                squeakSound.Dispose();
        }

        public PlayerItem(AvatarPanic.Logic.Stage.Player player) : base()
        {
            Transform.Scale = new Vector3(1.4f);

            // Starts half a turn about Y, the same rotation DoUpdate targets for Standing.
            Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi);

            this.player = player;

            // Each clip is wrapped in a new AvatarColladaAnimation built from the loaded asset, so
            // this item holds its own animation objects.
            runAnimation = new Quasar.ContentPipeline.AvatarColladaAnimation(Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.AvatarColladaAnimation>("Animations/Run2"));
            dieAnimation = new Quasar.ContentPipeline.AvatarColladaAnimation(Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.AvatarColladaAnimation>("Animations/Die"));
            standAnimation = new Quasar.ContentPipeline.AvatarColladaAnimation(Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.AvatarColladaAnimation>("Animations/Shoot"));
            ladderAnimation = new Quasar.ContentPipeline.AvatarColladaAnimation(Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.AvatarColladaAnimation>("Animations/Ladder"));
            ladderDownAnimation = new Quasar.ContentPipeline.AvatarColladaAnimation(Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.AvatarColladaAnimation>("Animations/LadderDown"));

            Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Celebrate;

            // Next(12) yields 0 to 11 and every value has a case, so the Celebrate value set above
            // is replaced on every path.
            switch (Quasar.Global.GameMath.Random.Next(12))
            {
                case 0: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Celebrate; break;
                case 1: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Clap; break;
                case 2: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.MaleSurprised; break;
                case 3: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.MaleYawn; break;
                case 4: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.FemaleLaugh; break;
                case 5: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.MaleAngry; break;
                case 6: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.FemaleIdleCheckNails; break;
                case 7: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.MaleIdleCheckHand; break;
                case 8: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.MaleIdleStretch; break;
                case 9: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.MaleCry; break;
                case 10: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.FemaleCry; break;
                case 11: celebratePreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Wave; break;
            }

            celebrateAnimation = new Microsoft.Xna.Framework.GamerServices.AvatarAnimation(celebratePreset);

            avatar = new Avatar(player.Owner, false);

            avatar.StartAnimation(standAnimation, true, 0, false, true);

            avatarItem = new RenderItem(avatar);
            animState = AnimState.Standing;

            this.addChild(avatarItem);

            shield = new ShieldItem(Quasar.GameUtils.Player.Player.GetPlayerColor(player.Owner), player);
            this.addChild(shield);

            // Hidden until DoUpdate shows it from player.IsShielded.
            shield.Visible = false;

            shadow = new RenderItem(new Quasar.Meshes.XMesh("RectBaseMesh"));
            // A quarter turn about X lays the rectangle flat under the player; the id marker below
            // uses the same rotation.
            shadow.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2);
            shadow.Mesh.Shader = ShaderManager.Shaders["SimpleMultiply"];
            shadow.Mesh.FirstMaterial.Texture = TextureManager.Textures["blobShadow"];

            this.addChild(shadow);

            playerId = new RenderItem(new Quasar.Meshes.XMesh("RectBaseMesh"));
            playerId.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2);
            playerId.Mesh.Shader = ShaderManager.Shaders["Simple"];
            // Tinted with the same player color as the shield. AlphaTest 0.2 discards nearly
            // transparent texels of the marker texture.
            playerId.Mesh.FirstMaterial.Ambient = playerId.Mesh.FirstMaterial.Diffuse = Quasar.GameUtils.Player.Player.GetPlayerColor(player.Owner);
            playerId.Mesh.FirstMaterial.Texture = TextureManager.Textures["PlayerId"];
            playerId.Mesh.FirstMaterial.AlphaTest = 0.2f;

            playerId.Transform.Scale = new Vector3(1.2f);

            this.addChild(playerId);

            weaponItem = new RenderItem();
            weaponItem.addMesh(Quasar.Meshes.MeshManager.Meshes["PlayerWeapon/WeaponMesh"]);
            // The base texture is added first and the glow texture second, for the PlayerWeapon
            // shader.
            weaponItem.Mesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture("Models/PlayerWeapon/WeaponTex"));
            weaponItem.Mesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture("Models/PlayerWeapon/WeaponGlow"));
            weaponItem.Mesh.Shader = ShaderManager.Shaders["PlayerWeapon"];

            weaponItem.Mesh.FirstMaterial.Diffuse = weaponItem.Mesh.FirstMaterial.Specular = Vector3.One;
            weaponItem.Mesh.FirstMaterial.Ambient = new Vector3(0.5f);
            weaponItem.Mesh.FirstMaterial.Shininess = 16;

            this.addChild(weaponItem);

            weaponFakeItem = new RenderItem();
            weaponFakeItem.addMesh(Quasar.Meshes.MeshManager.Meshes["PlayerWeapon/WeaponFakeMesh"]);
            weaponFakeItem.Mesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture("Models/PlayerWeapon/WeaponFakeTex"));
            weaponFakeItem.Mesh.Shader = ShaderManager.Shaders["Base"];

            weaponFakeItem.Mesh.FirstMaterial.Diffuse = weaponFakeItem.Mesh.FirstMaterial.Specular = Vector3.One;
            weaponFakeItem.Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
            weaponFakeItem.Mesh.FirstMaterial.Shininess = 16;

            this.addChild(weaponFakeItem);
            // Starts hidden; DoUpdate shows it in place of weaponItem while shooting is disabled.
            weaponFakeItem.Visible = false;

            shootDisabledParticles = ParticleSystem.Load("ShootDisabled");
            // Raised to half the player height. Its emitters stay off until DoUpdate enables them.
            shootDisabledParticles.Transform.Translation = new Vector3(0, GameGlobals.PlayerSize.Y / 2, 0);
            this.addChild(shootDisabledParticles);
            shootDisabledParticles.EnableEmitters = false;

            squeakSound = new Quasar.Audios.SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Squeak"]);

            // Shots fired while disabled squeak through this handler, besides the squeak DoUpdate
            // plays when shooting first becomes disabled.
            player.OnPlayerShoot += new Action<AvatarPanic.Logic.Stage.Player>(player_OnPlayerShoot);
        }

        /// <summary>
        /// Reads this item's player field, not the argument. It plays the squeak only while
        /// shooting is disabled, with a random speed factor between 0.8 and 1.2.
        /// </summary>
        void player_OnPlayerShoot(AvatarPanic.Logic.Stage.Player obj)
        {
            if (player.IsShootingDisabled)
            {
                squeakSound.Speed = 1 + Quasar.Global.GameMath.Random.NextFloat(-0.2f, 0.2f);
                squeakSound.Start();
            }
        }

        protected override void DoUpdate()
        {
            // Emitters run only while the player is alive and unable to shoot.
            shootDisabledParticles.EnableEmitters = player.IsShootingDisabled && player.IsAlive;

            // Priority order: a finished stage wins (Celebrate if alive, else Die), then death,
            // then stair movement, then horizontal running, else Standing.
            AnimState newAnimState = AnimState.Standing;
            if (player.Stage.IsFinished)
            {
                if (player.IsAlive)
                    newAnimState = AnimState.Celebrate;
                else
                    newAnimState = AnimState.Die;
            }
            else if (!player.IsAlive)
            {
                newAnimState = AnimState.Die;
            }
            else if (player.AirState == Player.AirStates.Stair)
            {
                // A dead zone of 0.05 on vertical speed separates moving on the stair from
                // standing still on it; positive Y means StairUp.
                if (Math.Abs(player.Speed.Y) > .05f)
                {
                    newAnimState = (player.Speed.Y > 0) ? AnimState.StairUp : AnimState.StairDown;
                }
                else
                {
                    newAnimState = AnimState.StairStand;
                }
            }
            else if (Math.Abs(player.Speed.X) > .05f)
            {
                // The same 0.05 dead zone applies to horizontal speed; positive X runs right.
                newAnimState = (player.Speed.X > 0) ? AnimState.RunningRight
                                                : AnimState.RunningLeft;
            }
            else
            {
                newAnimState = AnimState.Standing;
            }

            // Follows the logic position every frame, offset 0.3 along Z.
            Transform.Translation = player.WorldPosition + new Vector3(0, 0, 0.3f);

            // This block runs once per state change, not every frame.
            if (newAnimState != animState)
            {
                // Speed and expression are reset to defaults here; only some cases below override
                // them.
                avatar.AnimationSpeed = 1;

                Microsoft.Xna.Framework.GamerServices.AvatarExpression exp = new Microsoft.Xna.Framework.GamerServices.AvatarExpression();
                exp.RightEye = exp.LeftEye = Microsoft.Xna.Framework.GamerServices.AvatarEye.Neutral;
                exp.RightEyebrow = exp.LeftEyebrow = Microsoft.Xna.Framework.GamerServices.AvatarEyebrow.Neutral;
                exp.Mouth = Microsoft.Xna.Framework.GamerServices.AvatarMouth.Neutral;
                
                bool start;

                // start ends up false exactly when one of the old and new states is StairUp or
                // StairDown and the other is not. StairUp to StairDown keeps true, Running to
                // StairUp and StairUp to StairStand give false, and Standing to Running keeps
                // true.
                start = true;
                if (animState == AnimState.StairDown || animState == AnimState.StairUp)
                {
                    if (newAnimState == AnimState.StairUp || newAnimState == AnimState.StairDown)
                        start = true;
                    else
                        start = false;
                }

                if (newAnimState== AnimState.StairUp||newAnimState== AnimState.StairDown)
                {
                    if (animState == AnimState.StairUp || animState == AnimState.StairDown)
                        start = true;
                    else
                        start = false;
                }

                // start is passed as the last StartAnimation argument, and below it also decides
                // whether the facing snaps.
                switch (newAnimState)
                {
                    case AnimState.StairDown: 
                        avatar.StartAnimation(ladderDownAnimation, true, 0, false, start); 
                        // Ladder clips play at double speed.
                        avatar.AnimationSpeed = 2; 
                        break;
                    case AnimState.StairUp: 
                        avatar.StartAnimation(ladderAnimation, true, 0, false, start);
                        avatar.AnimationSpeed = 2; 
                        break;
                    case AnimState.RunningLeft: avatar.StartAnimation(runAnimation, true, 0, false, start); break;
                    case AnimState.RunningRight: avatar.StartAnimation(runAnimation, true, 0, false, start); break;
                    // StairStand starts no clip. It freezes whatever was playing, normally a
                    // ladder clip, by setting the speed to zero.
                    case AnimState.StairStand: avatar.AnimationSpeed = 0; break;
                    case AnimState.Standing: avatar.StartAnimation(standAnimation, true, 0, false, start); break;
                    case AnimState.Die:
                        // Die is the only clip here started with false as its second argument; the
                        // others pass true.
                        avatar.StartAnimation(dieAnimation, false, 0, false, start);
                        exp.Mouth = Microsoft.Xna.Framework.GamerServices.AvatarMouth.Shocked;
                        exp.RightEye = exp.LeftEye = Microsoft.Xna.Framework.GamerServices.AvatarEye.Blink;
                        exp.RightEyebrow = exp.LeftEyebrow = Microsoft.Xna.Framework.GamerServices.AvatarEyebrow.Neutral;
                        break;
                    case AnimState.Celebrate: 
                        // Uses the preset overload with celebrateAnimation, the clip chosen at
                        // construction.
                        avatar.StartAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Celebrate, celebrateAnimation, true, 0, start);
                        exp.LeftEyebrow = exp.RightEyebrow = Microsoft.Xna.Framework.GamerServices.AvatarEyebrow.Neutral;
                        exp.RightEye = exp.LeftEye = Microsoft.Xna.Framework.GamerServices.AvatarEye.Happy;
                        exp.Mouth = Microsoft.Xna.Framework.GamerServices.AvatarMouth.Happy;
                        break;
                }

                animState = newAnimState;

                // Applied after the switch so each state's face overrides the neutral defaults.
                avatar.Expression = exp;

                switch (animState)
                {
                    case AnimState.StairDown:
                    case AnimState.StairUp:
                    case AnimState.StairStand:
                        // Stair states turn to just under a full turn about Y, roughly half a turn
                        // away from the Pi used for Standing.
                        desiredRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.TwoPi * 0.999f);
                        break;
                    case AnimState.Standing:
                    case AnimState.Celebrate:
                    default:
                        desiredRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi);
                        break;
                    case AnimState.RunningLeft:
                        // Running turns 0.6π one way or the other, which is 0.4π to either side of
                        // the Standing angle.
                        desiredRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, -MathHelper.Pi * 0.6f);
                        break;
                    case AnimState.RunningRight:
                        desiredRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi * 0.6f);
                        break;
                }

                // When start is false, the facing jumps straight to the target instead of easing.
                if (!start)
                    Transform.Rotation = desiredRotation;
            }

            // Quaternion.Lerp with amount 0.9 weights the current rotation at 90% and the target
            // at 10%, so each frame closes about a tenth of the remaining gap.
            Transform.Rotation = Quaternion.Lerp(desiredRotation, Transform.Rotation, 0.9f);

            // Runs before GetBone below, which the weapons read.
            avatar.Update();

            shield.Visible = player.IsShielded;
            // The shadow shows on the ground, or during the Starting stage state wherever the
            // player is. The id marker also needs the Alive player state.
            shadow.Visible = (player.IsOnGround || player.Stage.StageState == AvatarPanic.Logic.Stage.StageState.Starting);
            playerId.Visible = shadow.Visible && player.State == Player.PlayerStates.Alive;

            // Both weapons take the full matrix of the SpecialLeft bone each frame, replacing any
            // transform set on them.
            weaponFakeItem.Transform.Matrix = weaponItem.Transform.Matrix = avatar.GetBone(Microsoft.Xna.Framework.GamerServices.AvatarBone.SpecialLeft);

            weaponItem.Visible = !player.IsShootingDisabled;
            weaponFakeItem.Visible = !weaponItem.Visible;

            // Above 3000 the avatar stays visible. Below that, it hides for one 50-unit slot out
            // of every limit slots, and limit = 2 + ceil(leftover / 500) shrinks, so the blinking
            // speeds up. E.g. 2400 gives limit 7, 400 gives 3, and 0 gives 2, which hides the
            // avatar.
            if (player.IsInvulnerable && player.Stage.IsInPlayableState)
            {
                int leftover = player.InvulnerabilityTimeLeft;
                int limit = 2 + (leftover + 499) / 500;

                avatarItem.Visible = ((leftover > 3000) || ((leftover / 50 % limit) > 0));
            }
            else
                avatarItem.Visible = true;

            // Edge check, so the squeak plays only on the frame shooting becomes disabled.
            if (player.IsShootingDisabled && !wasShootingDisabled)
                squeakSound.Start();

            wasShootingDisabled = player.IsShootingDisabled;

            // Called last, after this frame's transforms and visibility are set.
            base.DoUpdate();
        }
    }
}
