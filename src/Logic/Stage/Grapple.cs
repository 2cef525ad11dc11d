using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarPanic.Logic;
using Quasar.Global;
using Quasar.Input;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;

#if DEBUG_INFO
using Quasar.Graphics.Debug;
#endif

namespace AvatarPanic.Logic.Stage
{
	internal class Grapple : ReusableEntity
	{
		public enum GrappleTypes
		{
			Grapple,
			Hook,
			Diagonal,
			MachinegunShot,
			ShotgunShot,
			Fast,
		}

		private Vector2 size;
		private GrappleTypes grappleType;
		
		private Body trailBody;
		private Fixture trailFixture;

		private bool hasTrail;
		private bool collided;

		private object parameters;
		private Weapon weapon;
		
		private bool isHooked;
		private Vector2 startingPoint;
		private long birthTime;

		#region Properties
		public Vector2 Size
		{
			get
			{
				return size;
			}
		}

		public GrappleTypes GrappleType
		{
			get
			{
				return grappleType;
			}
		}

		public bool Collided
		{
			get
			{
				return collided;
			}
		}

		public object Parameters
		{
			get { return parameters; }
		}

		public Weapon Weapon
		{
			get { return weapon; }
		}

		public bool IsHooked
		{
			get { return isHooked; }
		}
		#endregion
		
		#region Methods
		public Grapple(Stage stage) : base(stage, Microsoft.Xna.Framework.Vector2.One)
		{
			
		}

		protected override void InitPhysics(World world, Vector2 size)
		{
			base.InitPhysics(world, size);
			
			/* trail body */
			trailBody = BodyFactory.CreateBody(world, Microsoft.Xna.Framework.Vector2.Zero);
			trailBody.FixedRotation = true;
			trailBody.BodyType = BodyType.Dynamic;
			trailBody.SleepingAllowed = false;
			trailBody.LinearDamping = 0;
			trailBody.IgnoreGravity = true;
			trailBody.Enabled = false;
				
			Vertices vertices = new Vertices(4);
			vertices.Add(new Vector2(-size.X * 0.5f, size.Y));
			vertices.Add(new Vector2(-size.X * 0.5f, 0));
			vertices.Add(new Vector2(size.X * 0.5f, 0));
			vertices.Add(new Vector2(size.X * 0.5f, size.Y));

			trailFixture = FixtureFactory.CreatePolygon(vertices, 1f, trailBody);
			trailFixture.UserData = this;
			trailFixture.IsSensor = false;
			
			entityBody.IsBullet = true;
			
			/* grapple's fixture */
			
			entityFixture.CollisionFilter.CollisionCategories = Category.Cat4;
			entityFixture.CollisionFilter.CollidesWith = Category.Cat1 | Category.Cat3 | Category.Cat5 | Category.Cat7 | Category.Cat9;

			entityFixture.OnCollision += new OnCollisionEventHandler(OnTipCollision);

			/* grapple's trail */

			trailFixture.CollisionFilter.CollisionCategories = Category.Cat4;
			trailFixture.CollisionFilter.CollidesWith = Category.Cat3 | Category.Cat9;
			trailFixture.OnCollision += new OnCollisionEventHandler(OnTrailCollision);

			trailFixture.IsSensor = true;
			entityFixture.IsSensor = true;
		}

		private bool OnTipCollision(Fixture f1, Fixture f2, Contact contact)
		{
			if (collided)
			{
				return true;
			}
			
			switch (f2.CollisionFilter.CollisionCategories)
			{
				case Category.Cat1:
				case Category.Cat6 | Category.Cat7:
				{
					if (grappleType == GrappleTypes.Hook)
					{
						Stage.GrappleHooked(this);
						isHooked = true;
						entityBody.LinearVelocity = Microsoft.Xna.Framework.Vector2.Zero;
						
						if (hasTrail)
						{
							trailBody.LinearVelocity = Microsoft.Xna.Framework.Vector2.Zero;
						}
					}
					else
					{
						Collide();
					}

					return true;
				}
				
				case Category.Cat3:
				{
					Ball ball = f2.UserData as Ball;
					
					if (ball != null && !ball.IsHit && !ball.IsAppearing)
					{
						ball.Hit(weapon.Player, true);
						Collide();
						return true;
					}
				}; break;

				case Category.Cat5:
				{
					Platform platform = f2.UserData as Platform;
					if (platform != null)
					{
						if (grappleType == GrappleTypes.MachinegunShot || !platform.CanBreak)
						{
							goto case Category.Cat1;
						}

						if (!platform.IsBroken)
						{
							platform.Break(weapon.Player);
							Collide();
						}
						else
						{
							return false;
						}
					}
				}; break;
			}
			
			return false;
		}

		private bool OnTrailCollision(Fixture f1, Fixture f2, Contact contact)
		{
			if (collided)
			{
				return true;
			}
			switch (f2.CollisionFilter.CollisionCategories)
			{
				case Category.Cat3:
				{
					Ball ball = f2.UserData as Ball;

					if (ball != null && !ball.IsHit && !ball.IsAppearing)
					{
						ball.Hit(weapon.Player, true);
						Collide();
						return true;
					}
				}; break;
			}
			return false;
		}
		
		public void Collide()
		{
			if (!collided)
			{
				Stage.RemoveGrapple(this);
				weapon.GrappleRemoved(this);
				collided = true;
			}
		}

		public void Init(GrappleTypes type, Microsoft.Xna.Framework.Vector2 position, Weapon weapon, object parameters)
		{
			this.weapon = weapon;
			grappleType = type;
			this.parameters = parameters;

			collided = false;
			birthTime = Stage.Timer.TotalTime;
			
			float direction = 0.0f;
			
			switch (type)
			{
				case GrappleTypes.Hook:
				case GrappleTypes.Fast:
				case GrappleTypes.Grapple:
				{
					Resize(GameGlobals.GrappleSize, false);
					direction = MathHelper.PiOver2;
					
					if (type == GrappleTypes.Fast)
					{
						entityBody.LinearVelocity = GameMath.VectorFromAngle(direction, GameGlobals.FastGrappleSpeed);
					}
					else
					{
						entityBody.LinearVelocity = GameMath.VectorFromAngle(direction, GameGlobals.GrappleSpeed);
					}
					
					entityBody.Rotation = direction;
					trailBody.Rotation = direction;
					hasTrail = true;
				}; break;

				case GrappleTypes.Diagonal:
				{
					Weapons.DiagonalGrappleWeapon.DiagonalGrappleParameters diagonalParameters = parameters as Weapons.DiagonalGrappleWeapon.DiagonalGrappleParameters;
					if (diagonalParameters != null)
					{
						Resize(GameGlobals.GrappleSize, false);
						direction = MathHelper.PiOver2;
						direction += ((diagonalParameters.side ? 1 : -1) * GameGlobals.DiagonalShotAperture);
						entityBody.LinearVelocity = GameMath.VectorFromAngle(direction, GameGlobals.GrappleSpeed);

						entityBody.Rotation = direction;
						trailBody.Rotation = direction;

						position.X += (diagonalParameters.side ? 1 : -1) * GameGlobals.DiagonalShotDistance;
						hasTrail = true;
					}
				}; break;
				
				case GrappleTypes.MachinegunShot:
				{
					Weapons.MachinegunWeapon.MachinegunGrappleParameters machinegunParameters = parameters as Weapons.MachinegunWeapon.MachinegunGrappleParameters;
					if (machinegunParameters != null)
					{
						Resize(GameGlobals.MachinegunShotSize, true);
						direction = 0;
						
						switch (machinegunParameters.index)
						{
							case 0:
							{
								direction = MathHelper.PiOver2;
							}; break;
							
							case 1:
							{
								direction = MathHelper.PiOver2 + (0.6f);
							}; break;
							
							case 2:
							{
								direction = MathHelper.PiOver2 - (0.6f);
							}; break;
						}
						
						entityBody.LinearVelocity = GameMath.VectorFromAngle(direction, GameGlobals.MachinegunShotSpeed);
						
						entityBody.Rotation = direction;
						trailBody.Rotation = direction;
						hasTrail = false;
					}
				}; break;
				
				case GrappleTypes.ShotgunShot:
				{
					Weapons.ShotgunWeapon.ShotgunGrappleParameters shotgunParameters = parameters as Weapons.ShotgunWeapon.ShotgunGrappleParameters;
					if (shotgunParameters != null)
					{
						Resize(GameGlobals.ShotgunShotSize, true);
						direction = 0;
						direction = MathHelper.PiOver2 - GameGlobals.ShotgunShotAperture + (shotgunParameters.index * (2.2f / 14f));
						
						entityBody.LinearVelocity = GameMath.VectorFromAngle(direction, GameGlobals.ShotgunShotSpeed);

						entityBody.Rotation = direction;
						trailBody.Rotation = direction;
						hasTrail = false;
					}
				}; break;
			}
			
			trailBody.LinearVelocity = Vector2.Zero;
			trailBody.Enabled = hasTrail;
			startingPoint = position;
			isHooked = false;
			
			Init(position);

			float offset = GameGlobals.GrappleStartingPoint;
			
			if (type == GrappleTypes.Diagonal)
			{
				offset = GameGlobals.DiagonalGrappleStartingPoint;
			}

			entityBody.Position = position + offset * GameMath.VectorSetLength(entityBody.LinearVelocity, 1f);
		}

		public override void Release()
		{
			trailBody.Enabled = false;
			base.Release();
		}

		public override void Dispose()
		{
			base.Dispose();

			// The trail body, with its fixture, leaves the world with the grapple's own body.
			if (trailBody != null)
			{
				trailBody.Dispose();
			}
			trailBody = null;
		}

		private void Resize(Microsoft.Xna.Framework.Vector2 size, bool centered)
		{
			this.size = size;
			
			Vertices vertices = ((PolygonShape)entityFixture.Shape).Vertices;
			
			vertices[0] = new Vector2(-size.X * 0.5f, size.Y * 0.5f);
			vertices[1] = new Vector2(-size.X * 0.5f, -size.Y * 0.5f);
			vertices[2] = new Vector2(size.X * 0.5f, -size.Y * 0.5f);
			vertices[3] = new Vector2(size.X * 0.5f, size.Y * 0.5f);
		}

		private float trailLength;
		public float TrailLength
		{
			get
			{
				return trailLength;
			}
		}

		private void ResizeTrail()
		{
			Vector2 travel = Position - startingPoint;
			trailLength = travel.Length();

			Vertices vertices = ((PolygonShape)trailFixture.Shape).Vertices;
			
			vertices[0] = new Vector2(trailLength * 0.5f, -0.125f);
			vertices[1] = new Vector2(-trailLength * 0.5f, -0.125f);
			vertices[2] = new Vector2(-trailLength * 0.5f, 0.125f);
			vertices[3] = new Vector2(trailLength * 0.5f, 0.125f);
			trailBody.Position = startingPoint + travel * 0.5f;
		}

		public override void Update()
		{
			if (hasTrail)
			{
				ResizeTrail();
			}
			
			if (!collided && Stage.Timer.TimeSince(birthTime) > GameGlobals.MaxGrappleDuration)
			{
				Collide();
			}
			
			base.Update();
		}
		#endregion
	}
}
