/*
 * Manages a pooled entity's lifecycle: it starts disabled and released, Init places and enables it
 * and calls RenewID for each reuse, and Release disables it again; Dispose releases a still-active
 * entity before base cleanup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using AvatarPanic.Logic;

namespace AvatarPanic.Logic.Stage
{
	internal class ReusableEntity : Entity, Quasar.GameUtils.Logic.IReusableEntity
	{
		private bool released;

		public bool Released
		{
			get { return released; }
		}

		public ReusableEntity(Stage stage, Microsoft.Xna.Framework.Vector2 size) : base(stage, size)
		{
			released = true;
			SetEnabled(false);
		}
		
		protected void Init(Microsoft.Xna.Framework.Vector2 position)
		{
			SetPosition(position);
			SetEnabled(true);
			released = false;
			RenewID();
		}

		public virtual void Release()
		{
			SetEnabled(false);
			released = true;
		}
		
		#region Dispose
		public override void Dispose()
		{
			// Only an entity still in use is released, so Release overrides run before base
			// disposal.
			if (!Released)
			{
				Release();
			}
			base.Dispose();
		}
		#endregion
	}
}
