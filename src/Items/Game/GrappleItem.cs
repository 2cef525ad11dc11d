/*
 * Renders one grapple or shot on screen. The constructor picks a mesh, material and optional trail
 * child from the grapple's type. Each update moves the item to the grapple's world position, spins
 * it about Y when allowed, and stretches the trail to the grapple's current trail length. Each
 * render copies that stretch into the trail shader's first float parameter.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Items;
using Quasar.Meshes;
using Quasar.Shaders;
using AvatarPanic.Logic.Stage;

using Grapple = AvatarPanic.Logic.Stage.Grapple;
using Quasar.Textures;

namespace AvatarPanic.Items.Game
{
	internal class GrappleItem : RenderItem
	{
		/// <summary>
		/// Source of the position, body rotation, size and trail length that drive this item every
		/// frame.
		/// </summary>
		Grapple grapple;
		/// <summary>
		/// Stays null for machinegun and shotgun shots, which is why DoUpdate and DoRender test it
		/// before use.
		/// </summary>
		RenderItem trail;
		Vector3 trailColor;

		/// <summary>
		/// Cleared for hooks and gun shots, so only grapple, diagonal and fast types spin.
		/// </summary>
		bool rotate = true;
		/// <summary>
		/// The trail is moved down by this amount and its length is cut by the same amount. A trail
		/// length of 5 gives a Y scale of 4.4 starting at -0.6.
		/// </summary>
		float offset = 0.6f;

		public GrappleItem(Grapple grapple)
		{
			this.grapple = grapple;
			// Adds 0.3 to each channel of the owner's colour to brighten it. The trail's diffuse
			// uses it, and so does the flat shot mesh.
			trailColor = Quasar.GameUtils.Player.Player.GetPlayerColor(grapple.Weapon.Player.Owner) +
				new Vector3(0.3f);

			switch (grapple.GrappleType)
			{
				case Grapple.GrappleTypes.Grapple:
				case Grapple.GrappleTypes.Diagonal:
				case Grapple.GrappleTypes.Fast:
					addMesh(new XMesh("HarpoonTopMesh"));
                    Mesh.Shader = ShaderManager.Shaders["Base"];
					Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
					Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
					Mesh.FirstMaterial.Shininess = 8;
					Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHarpoonTex");

					// Añadimos la proyección del raycast que dibuja el trail del arpón
					trail = new RenderItem(new XMesh("WeaponTrailMesh"));
					// Y scale starts at zero, so the trail has no length until the first DoUpdate
					// sets it from the grapple.
					trail.Transform.Scale = new Vector3(0.3f, 0, 0.3f);

                    trail.Transform.Translation = new Vector3(0, -offset, 0);
					trail.Mesh.Shader = ShaderManager.Shaders["WeaponTrail"];
					// This first float slot is overwritten by the trail's Y scale on every render,
					// so 1.5 only holds before the first frame.
					trail.Mesh.FirstMaterial.FloatParameters.Add(1.5f);//scaleFactor
					trail.Mesh.FirstMaterial.FloatParameters.Add(2.0f);//fadeFactor
					trail.Mesh.FirstMaterial.Texture = TextureManager.Textures["Shots/StandardShotTex"];
					trail.Mesh.FirstMaterial.AlphaTest = 0.8f;
					trail.Mesh.FirstMaterial.Diffuse = trailColor;
					trail.Mesh.FirstMaterial.SetForcedAlpha(false);
					addChild(trail);
					// Aligns the mesh with the body's angle minus a quarter turn. DoUpdate then
					// multiplies the Y spin onto this rotation.
					Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, grapple.Body.Rotation - MathHelper.PiOver2);
					break;

				case Grapple.GrappleTypes.Hook:
					rotate = false;
					addMesh(new XMesh("HookTopMesh"));
                    Mesh.Shader = ShaderManager.Shaders["Base"];
					Mesh.FirstMaterial.Diffuse = Mesh.FirstMaterial.Specular = Vector3.One;
					Mesh.FirstMaterial.Ambient = new Vector3(0.6f);
					Mesh.FirstMaterial.Shininess = 8;
					Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Powerups/PowerupHookTex", true);

					// Añadimos la proyección del raycast que dibuja el trail del enganche
					trail = new RenderItem(new XMesh("WeaponTrailPlaneMesh"));
					trail.Transform.Scale = new Vector3(0.5f, 0, 0.5f);
                    trail.Transform.Translation = new Vector3(0, -offset, 0);
					trail.Mesh.Shader = ShaderManager.Shaders["WeaponTrail"];
					trail.Mesh.FirstMaterial.FloatParameters.Add(1.5f);//scaleFactor
					// The hook trail gets a fade factor of zero where the other grapple trails get
					// 2.
					trail.Mesh.FirstMaterial.FloatParameters.Add(0.0f);//fadeFactor
					trail.Mesh.FirstMaterial.Texture = TextureManager.Textures["Shots/HookShotTex"];
					trail.Mesh.FirstMaterial.AlphaTest = 0.8f;
					trail.Mesh.FirstMaterial.Diffuse = trailColor;
					trail.Mesh.FirstMaterial.SetForcedAlpha(false);

					addChild(trail);
					break;

				case Grapple.GrappleTypes.MachinegunShot:
				case Grapple.GrappleTypes.ShotgunShot:
					rotate = false;

					addMesh(new XMesh("RectBaseMesh"));
                    Mesh.Shader = ShaderManager.Shaders["Simple"];
					Mesh.FirstMaterial.Diffuse = trailColor;
					Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Textures/Shots/TommyShotTex", true);

					Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, grapple.Body.Rotation - MathHelper.PiOver2);
					// Stretches the flat shot from the grapple size. A size of (0.2, 0.4) gives a
					// scale of (0.3, 1.2, 1).
					Transform.Scale = new Vector3(grapple.Size.X * 1.5f, grapple.Size.Y * 3, 1);
					break;
			}
		}

		protected override void DoUpdate()
		{
			Transform.Translation = grapple.WorldPosition;
			if (rotate)
				Transform.Rotation *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.TwoPi / 50);
			if (trail!=null)
				trail.Transform.Scale = new Vector3(trail.Transform.Scale.X, grapple.TrailLength-offset, trail.Transform.Scale.Z);

			base.DoUpdate();
		}

		protected override void DoRender()
		{
			// Runs before base rendering so the shader sees this frame's trail length.
			if (trail!=null)
				trail.Mesh.FirstMaterial.FloatParameters[0] = trail.Transform.Scale.Y;

			base.DoRender();
		}
	}
}
