/*
 * Builds and drives the on-screen model for one dropped powerup. The constructor picks a mesh,
 * texture and material values by the powerup's type, adds three float shader parameters, then adds
 * an additive glow mesh and scales the whole item by 1.25. Each update reads the powerup's
 * remaining time to make the item blink as it runs out, rewrites the three float parameters, and
 * places the item half a unit above the powerup's world position on Z. Its only own field is the
 * powerup it reads.
 */
using Microsoft.Xna.Framework;
using Quasar;
using AvatarPanic.Logic.Stage;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Shaders;

namespace AvatarPanic.Items.Game
{
    class PowerupItem : RenderItem
    {
        /// <summary>
        /// Game-logic powerup this item mirrors; it is read on every update for TimeLeft and
        /// WorldPosition and never written by this class.
        /// </summary>
        private PowerUp powerup;

        public PowerupItem(PowerUp powerup)
        {
            this.powerup = powerup;
            // Each case adds one type-specific mesh with the Powerup shader and sets its first
            // material; a type matched by no case adds no mesh here, so only the glow mesh below
            // is added.
            switch (powerup.PowerUpType)
            { 
                case PowerUp.PowerUpTypes.ExtraLife:
                    addMesh(MeshManager.Meshes["Powerups/PowerupExtraLifeMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    // Chained assignment: Diffuse and Specular both become white (1, 1, 1).
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.8f);
                    Mesh.FirstMaterial.Shininess = 8;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupExtraLifeTex");
                    break;
                case PowerUp.PowerUpTypes.Dynamite:
                    addMesh(MeshManager.Meshes["Powerups/PowerupDynamiteMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 8;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupDynamiteTex");
                    break;
                case PowerUp.PowerUpTypes.Slowdown:
                    addMesh(MeshManager.Meshes["Powerups/PowerupSandClockMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = new Vector3(0.75f);
                    Mesh.FirstMaterial.Ambient = new Vector3(0.5f);
                    Mesh.FirstMaterial.Specular = new Vector3(1, 0.5f, 0.25f);
                    Mesh.FirstMaterial.Shininess = 10;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupSandClockTex");
                    break;
                case PowerUp.PowerUpTypes.StopTime:
                    addMesh(MeshManager.Meshes["Powerups/PowerupClockMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = new Vector3(0.75f);
                    Mesh.FirstMaterial.Ambient = new Vector3(0.5f);
                    Mesh.FirstMaterial.Specular = new Vector3(1, 0.5f, 0.25f);
                    Mesh.FirstMaterial.Shininess = 10;
                    // StopTime alone adds an extra float parameter here, before the three added
                    // after the switch, so it ends up with one more entry added than the other
                    // types.
                    Mesh.FirstMaterial.FloatParameters.Add(2);
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupClockTex");
                    break;
                // The three score sizes use different meshes but share PowerupScoreTex; they
                // differ by mesh and by diffuse and ambient colour: gold for big, white for
                // medium, orange for small.
                case PowerUp.PowerUpTypes.Score_Big:
                    addMesh(MeshManager.Meshes["Powerups/PowerupScoreMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = new Vector3(1, 0.8f, 0);
                    Mesh.FirstMaterial.Ambient = new Vector3(1, 0.8f, 0);
                    Mesh.FirstMaterial.Specular = new Vector3(1, 1, 1);
                    Mesh.FirstMaterial.Shininess = 3;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupScoreTex");
                    break;
                case PowerUp.PowerUpTypes.Score_Medium:
                    addMesh(MeshManager.Meshes["Powerups/PowerupScoreMidMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Specular = new Vector3(1, 1, 1);
                    Mesh.FirstMaterial.Shininess = 3;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupScoreTex");
                    Mesh.FirstMaterial.Diffuse = new Vector3(1f);
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    break;
                case PowerUp.PowerUpTypes.Score_Small:
                    addMesh(MeshManager.Meshes["Powerups/PowerupScoreSmallMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Specular = new Vector3(1, 1, 1);
                    Mesh.FirstMaterial.Shininess = 3;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupScoreTex");
                    Mesh.FirstMaterial.Diffuse = new Vector3(1f, 0.5f, 0);
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f, 0.3f, 0);
                    break;
                case PowerUp.PowerUpTypes.Shield:
                    addMesh(MeshManager.Meshes["Powerups/PowerupShieldMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Specular = new Vector3(1, 1, 1);
                    Mesh.FirstMaterial.Shininess = 1;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupShieldTex");
                    Mesh.FirstMaterial.Diffuse = new Vector3(1f);
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    break;
                // Hook and double hook share PowerupHookTex and differ only by mesh.
                case PowerUp.PowerUpTypes.WeaponHook:
                    addMesh(MeshManager.Meshes["Powerups/PowerupHookMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 8;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHookTex");
                    break;
                case PowerUp.PowerUpTypes.WeaponDoubleHook:
                    addMesh(MeshManager.Meshes["Powerups/PowerupDoubleHookMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 8;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHookTex");
                    break;
                case PowerUp.PowerUpTypes.WeaponMachinegun:
                    addMesh(MeshManager.Meshes["Powerups/PowerupMachinegunMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 12;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupMachinegunTex");
                    break;
                case PowerUp.PowerUpTypes.WeaponShotgun:
                    addMesh(MeshManager.Meshes["Powerups/PowerupShotgunMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 12;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupShotgunTex");
                    break;
                // Double and diagonal grapple share PowerupHarpoonTex and differ by mesh; fast
                // grapple below reuses the double-harpoon mesh with its own texture.
                case PowerUp.PowerUpTypes.WeaponDoubleGrapple:
                    addMesh(MeshManager.Meshes["Powerups/PowerupDoubleHarpoonMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 12;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHarpoonTex");
                    break;
                case PowerUp.PowerUpTypes.WeaponDiagonalGrapple:
                    addMesh(MeshManager.Meshes["Powerups/PowerupDiagonalHarpoonMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 12;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHarpoonTex");
                    break;
                // Same mesh and material values as WeaponDoubleGrapple; only the texture differs.
                case PowerUp.PowerUpTypes.WeaponFastGrapple:
                    addMesh(MeshManager.Meshes["Powerups/PowerupDoubleHarpoonMesh"]);
                    Mesh.Shader = ShaderManager.Shaders["Powerup"];
                    Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
                    Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
                    Mesh.FirstMaterial.Shininess = 12;
                    Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHarpoonFastTex");
                    break;
            }

            // Adds the float shader parameters 2.0, 0.2 and 2.0 that DoUpdate later writes by
            // index; the null check skips this when no mesh is present.
            if (Mesh != null)
            {
                Mesh.FirstMaterial.FloatParameters.Add(2.0f);
                Mesh.FirstMaterial.FloatParameters.Add(0.2f);
                Mesh.FirstMaterial.FloatParameters.Add(2.0f);
            }
            
            // The glow mesh is added after the type mesh for every type, including one matched by
            // no case, with the SimpleAdd shader and GlowTex.
            Mesh mesh = MeshManager.Meshes["Powerups/PowerupGlowMesh"];
            mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/GlowTex");
            mesh.Shader = ShaderManager.Shaders["SimpleAdd"];
            addMesh(mesh);
            
            // Uniform scale of 1.25 on all three axes for the whole item.
            Transform.Scale = new Vector3(1.25f);
        }

        /// <summary>
        /// Per-frame update: sets blinking visibility from the powerup's remaining time, refreshes
        /// the shader parameters, then follows the powerup's position.
        /// </summary>
        protected override void DoUpdate()
        {
            // Blinking starts once TimeLeft drops below 2000; at or above it the item is always
            // visible.
            if (powerup.TimeLeft < 2000)
            {
                int time = powerup.TimeLeft;
                // mod is 2 plus TimeLeft divided by 500 rounded up, so it shrinks as time runs out
                // and hidden slots come closer together; for example 1800 gives 2 + 2299 / 500 =
                // 6, 400 gives 3 and 0 gives 2.
                int mod = 2 + (time + 499) / 500;
                // Time is cut into slots of 50 and the item is hidden on each slot whose index is
                // a multiple of mod: at 1800 the index is 36 and 36 % 6 is 0, so it is hidden; at
                // 1850 the index is 37, 37 % 6 is 1, so it shows.
                Visible = time > 3000 || (time / 50 % mod > 0);
            }
            else
                Visible = true;

            if (Mesh != null)
            {
                // Written by index, so this relies on the constructor having added at least three
                // entries; the values are restored every frame, so any other change to them lasts
                // only until the next update.
                Mesh.FirstMaterial.FloatParameters[0] = 2.0f;
                Mesh.FirstMaterial.FloatParameters[1] = 0.2f;
                Mesh.FirstMaterial.FloatParameters[2] = 2.0f;
            }
          
            // Follows the powerup's current world position each frame, lifted 0.5 on the Z axis.
            transform.Translation = powerup.WorldPosition + new Vector3(0, 0, 0.5f);
            // The base update runs last, after this frame's visibility and translation are set.
            base.DoUpdate();
        }

    }
}
