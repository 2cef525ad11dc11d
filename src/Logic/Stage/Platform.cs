/*
 * Builds a static, non-rotating rectangle physics body for one platform from its level data.
 * Breaking a breakable platform removes it, awards the break score at its position and either
 * spawns its fixed drop or rolls a chance-based drop. Release turns the body off once, leaving the
 * platform object in place.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using AvatarPanic.Items.Game;

namespace AvatarPanic.Logic.Stage
{
	/// <summary>
	/// Represents a platform in the game
	/// </summary>
	internal class Platform
	{
		LevelDefinition.PlatformData platformData;

		Stage stage;
		Body entityBody;
		bool released;
		bool isBroken;

		public LevelDefinition.PlatformData Data { get { return platformData; } }
		/// <summary>
		/// Converts the data's 2D position through Stage.WorldPosition rather than reading the live
		/// body.
		/// </summary>
		public Vector3 WorldPosition { get { return Stage.WorldPosition(platformData.position); } }
		public bool CanBreak { get { return platformData.CanBreak; } }
		public bool Visible { get { return platformData.Visible; } }
		public bool Released { get { return released; } }
		public bool IsBroken { get { return isBroken; } }

		public Platform(Stage stage, LevelDefinition.PlatformData data)
		{
			this.stage = stage;
			platformData = data;
			InitPhysics(stage.World);
		}

		void InitPhysics(World world)
		{
			entityBody = BodyFactory.CreateBody(world, Vector2.Zero);
			entityBody.FixedRotation = true;
			entityBody.BodyType = BodyType.Static;
			// Sleeping is off and gravity is ignored, so the static body stays awake and where the
			// data places it.
			entityBody.SleepingAllowed = false;
			entityBody.LinearDamping = 0;
            entityBody.IgnoreGravity = true;
			// Density 1 with this platform as the fixture's user data.
			var fixture = FixtureFactory.CreatePolygon(CreateVertices(platformData), 1, entityBody, this);
            fixture.CollisionFilter.CollisionCategories = Category.Cat5;
            // The platform sits in category 5 and collides only with categories 1–4, 8 and 9.
            fixture.CollisionFilter.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat3 | Category.Cat4 | Category.Cat8 | Category.Cat9;
			entityBody.Position = platformData.position;
		}

		/// <summary>
		/// Returns a box centred on the origin with the corners in order top-left, bottom-left,
		/// bottom-right, top-right. Width 4 and height 2 give x = ±2 and y = ±1.
		/// </summary>
		static Vertices CreateVertices(LevelDefinition.PlatformData platformData)
		{
			Vertices vertices = new Vertices(4);
			float halfWidth = platformData.Width / 2;
			float halfHeight = platformData.Height / 2;
			vertices.Add(new Vector2(-halfWidth, halfHeight));
			vertices.Add(new Vector2(-halfWidth, -halfHeight));
			vertices.Add(new Vector2(halfWidth, -halfHeight));
			vertices.Add(new Vector2(halfWidth, halfHeight));
			return vertices;
		}

		/// <summary>
		/// Does nothing for unbreakable platforms. Otherwise it marks the platform broken and
		/// removes it, scores at the body position, then spawns either the set drop or a
		/// chance-based drop.
		/// </summary>
		public void Break(Player player)
		{
			if (CanBreak)
			{
				isBroken = true;
				stage.RemovePlatform(this);
				stage.GetScore(player, entityBody.Position, GameGlobals.PlatformBreakScore);
				if (platformData.HasDrop)
					stage.SpawnPowerUp(platformData.position, platformData.DropType);
				else
					stage.CheckSpawnPowerUp(platformData.position, GameGlobals.PlatformDropChanceFactor);
			}
		}

		/// <summary>
		/// Only the first call disables the body; later calls do nothing.
		/// </summary>
		public void Release()
		{
			if (!released)
			{
				entityBody.Enabled = false;
				released = true;
			}
		}
	}
}
