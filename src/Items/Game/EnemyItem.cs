/*
 * Renders one enemy of the stage logic as a 3D mesh and follows that enemy on every update. The
 * constructor picks mesh, shader, texture, material values and scale by enemy type, plus a child
 * particle system for ghosts and helicopters. DoUpdate copies the enemy's world position, turns
 * the mesh according to its horizontal speed, and swaps textures, jitter and particle emission
 * according to the ghost or helicopter state. The item hides itself whenever the owning stage is
 * not in a playable state.
 */
using System;
using Microsoft.Xna.Framework;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Logic.Stage.Enemies;
using Quasar;
using Quasar.Items;
using Quasar.Global;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Particles;

namespace AvatarPanic.Items.Game
{
    /// <summary>
    /// Einheit
    /// </summary>
    class EnemyItem : RenderItem
    {
        private Enemy enemy;
        private Enemy.EnemyTypes type;
        private ParticleSystem particles;
        /// <summary>
        /// Random start offset added to the clock in the texture blink tests, so that enemies of
        /// the same type do not blink in step.
        /// </summary>
        private float timeOffset;

        public EnemyItem(Enemy enemy, Enemy.EnemyTypes type)
        {
            this.enemy = enemy;
            this.type = type;
            this.timeOffset = GameMath.Random.NextFloat(.7f);
            switch (type)
            {
                case Enemy.EnemyTypes.Ghost:
                    //Hack, da nur 1 mesh pro Item
                    this.addMesh(MeshManager.Meshes["Enemies/WalkingEnemyMesh"]);

                    this.Mesh.Shader = ShaderManager.Shaders["WalkingEnemy"];
                    this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/WalkingEnemyTex");
                    this.Mesh.FirstMaterial.Specular = new Vector3(1f,1f,1f);
                    this.Mesh.FirstMaterial.Diffuse = new Vector3(0.75f,0.75f,0.75f);
                    this.Mesh.FirstMaterial.Ambient = new Vector3(0.5f, 0.5f, 0.5f);
                    this.Mesh.FirstMaterial.Shininess = 8f;

                    this.Transform.Scale = new Vector3(1.7f);

                    // Ghost and helicopter store their particle system in particles, and DoUpdate
                    // relies on it being set for these two types; the Ufo keeps it null.
                    particles = ParticleSystem.Load("GhostTense");
                    break;
                case Enemy.EnemyTypes.Helicopter:
                    this.addMesh(MeshManager.Meshes["Enemies/FlyingEnemyMesh"]);

                    this.Mesh.Shader = ShaderManager.Shaders["FlyingEnemy"];
                    this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemyTex");
                    this.Mesh.FirstMaterial.Specular = new Vector3(1f, 1f, 1f);
                    this.Mesh.FirstMaterial.Diffuse = new Vector3(0.75f, 0.75f, 0.75f);
                    this.Mesh.FirstMaterial.Ambient = new Vector3(0.5f, 0.5f, 0.5f);
                    this.Mesh.FirstMaterial.Shininess = 8f;

                    this.Transform.Scale = new Vector3(1.2f);

                    particles = ParticleSystem.Load("HelicopterHit");
                    // Moves the helicopter's hit particles half a unit up relative to the item.
                    particles.Transform.Translation = new Vector3(0f,0.5f,0f);
                    break;
                case Enemy.EnemyTypes.Ufo:
                    this.addMesh(MeshManager.Meshes["Enemies/UfoEnemyMesh"]);

                    this.Mesh.Shader = ShaderManager.Shaders["UfoEnemy"];
                    this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/UfoEnemyTex");
                    this.Mesh.FirstMaterial.Specular = new Vector3(1f, 1f, 1f);
                    this.Mesh.FirstMaterial.Diffuse = new Vector3(0.75f, 0.75f, 0.75f);
                    this.Mesh.FirstMaterial.Ambient = new Vector3(0.5f, 0.5f, 0.5f);
                    this.Mesh.FirstMaterial.Shininess = 8f;

                    this.Transform.Scale = new Vector3(1.5f);
                    break;
            }

            // Attaching the particles as a child makes them follow the item's transform.
            if (particles != null)
            {
                this.addChild(particles);
            }
        }

        protected override void DoUpdate()
        {
            // Divisor for the turn angle: a ghost reaches a 45° turn at horizontal speed 2, a
            // helicopter at 3 and a Ufo at 8; any other type uses 1.
            float speedFactor = 1f;
            switch (this.type)
            {
                case Enemy.EnemyTypes.Ghost:
                    speedFactor = 2f;
                    break;

                case Enemy.EnemyTypes.Helicopter:
                    speedFactor = 3f;
                    break;

                case Enemy.EnemyTypes.Ufo:
                    speedFactor = 8f;
                    break;
            }

            this.transform.Translation = this.enemy.WorldPosition;
            // Target yaw is Speed.X / speedFactor × π/4. For example, a helicopter moving at -1.5
            // gets -0.5 × π/4, about -22.5°. The angle is not clamped, so faster motion turns
            // further.
            Quaternion targetRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, (enemy.Speed.X / speedFactor) * MathHelper.PiOver4);

            // Effects
            switch (this.type)
            {
                case Enemy.EnemyTypes.Ghost:
                    {
                        // The cast assumes that every Ghost-typed enemy is a GhostEnemy; the
                        // constructor loaded particles for this type.
                        AvatarPanic.Logic.Stage.Enemies.GhostEnemy ghost = (AvatarPanic.Logic.Stage.Enemies.GhostEnemy)this.enemy;
                        this.particles.EnableEmitters = ghost.State == Logic.Stage.Enemies.GhostEnemy.States.Countdown;
                        // Outside the Hit state, the alternate texture shows while the
                        // whole-second part of clock plus offset is a multiple of 4, which is one
                        // second out of every four.
                        if (ghost.State != Logic.Stage.Enemies.GhostEnemy.States.Hit && ((int)(Timer.DefaultTimer.TotalTimeSeconds + this.timeOffset)) % 4 == 0)
                        {
                            this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/WalkingEnemy2Tex");
                        }
                        else
                        {
                            this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/WalkingEnemyTex");
                        }
                        
                        switch (ghost.State)
                        {
                            case Logic.Stage.Enemies.GhostEnemy.States.Countdown:
                                // A random offset of up to 0.07 in X and Y each frame makes the
                                // ghost shake during its countdown.
                                this.transform.Translation += new Vector3(GameMath.RandomVector2(-0.07f, 0.07f), 0f);
                                break;
                            case Logic.Stage.Enemies.GhostEnemy.States.Hit:
                                // The sine at 6 rad/s is clamped to ±0.1 and scaled by 10, so the
                                // hit wobble swings at most ±π/4 and holds at that limit while the
                                // sine lies outside the band. It replaces the speed-based
                                // rotation.
                                float rotVal = 10f * GameMath.Clamp(-.1f, .1f, (float)Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * 6f)) * MathHelper.PiOver4;
                                targetRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, rotVal);
                                break;
                        }
                        
                    }
                    break;

                case Enemy.EnemyTypes.Helicopter:
                    // Fleeing and Resting both show the second texture, and only Fleeing also
                    // shakes. Otherwise the third texture flashes when int((time + offset) × 5) is
                    // a multiple of 10, which is 0.2 s in every 2 s.
                    if (((Logic.Stage.Enemies.HelicopterEnemy)(this.enemy)).State == Logic.Stage.Enemies.HelicopterEnemy.States.Fleeing || ((Logic.Stage.Enemies.HelicopterEnemy)(this.enemy)).State == Logic.Stage.Enemies.HelicopterEnemy.States.Resting)
                    {
                        if (((Logic.Stage.Enemies.HelicopterEnemy)(this.enemy)).State == Logic.Stage.Enemies.HelicopterEnemy.States.Fleeing)
                        {
                            this.transform.Translation += new Vector3(GameMath.RandomVector2(-0.07f, 0.07f), 0f);
                        }
                        this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemy2Tex");
                    }
                    else if (((int)((Timer.DefaultTimer.TotalTimeSeconds + this.timeOffset) * 5)) % 10 == 0)
                    {
                        this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemy3Tex");
                    }
                    else
                    {
                        this.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingEnemyTex");
                    }

                    // Helicopter particles emit only while the helicopter is fleeing.
                    this.particles.EnableEmitters = ((Logic.Stage.Enemies.HelicopterEnemy)(this.enemy)).State == Logic.Stage.Enemies.HelicopterEnemy.States.Fleeing;
                    break;
            }

            // Ghosts stay at the enemy's Z; the other types are drawn one unit further along Z.
            if (this.type != Enemy.EnemyTypes.Ghost)
            {
                this.transform.Translation += new Vector3(0,0,1f);
            }
            
            // Moving 10% of the remaining way per update smooths both the speed turns and the hit
            // wobble instead of snapping to the target.
            this.transform.Rotation = Quaternion.Lerp(this.transform.Rotation, targetRotation, 0.1f);
            // Visibility follows the stage's playable state and is set again on every update.
            this.Visible = this.enemy.Stage.IsInPlayableState;
            
            base.DoUpdate();
        }
    }
}
