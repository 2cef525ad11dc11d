using System;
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

#if DEBUG_INFO
using Quasar.Graphics.Debug;
#endif

namespace AvatarPanic.Logic.Stage
{
	internal class Player : Entity
	{
		public enum PlayerStates
		{
			Alive,
			Dead
		}

		public enum AirStates
		{
			Ground,
			Falling,
			Stair,
		}

		private PlayerStates state = PlayerStates.Dead;
		private System.Action<Player> onPlayerShoot;
		private AirStates airState;
		private PlayerIndex owner;
		private DefaultXboxGamepadGroup inputGroup;
		
		private Weapon currentWeapon;
		private bool isShielded;
		private long lastShotTime;
		private bool isShooting;
		private bool isInvulnerable;
		private int invulnerabilityTimeLeft;
		private bool isShootingDisabled;
		private long shootingDisabledEnd;


		private bool isOnWalkableGround;
		private bool isOnGround;

		private Stair attachedStair;
		
		protected ContactEdge groundEdge;
		protected Vector2 groundNormal;
		
		private System.Collections.Generic.List<Grapple> aliveShots = new System.Collections.Generic.List<Grapple>(4);
		#region Properties

		public PlayerStates State
		{
			get { return state; }
		}

		public bool IsAlive
		{
			get { return state == PlayerStates.Alive; }
		}
		
		public event System.Action<Player> OnPlayerShoot
		{
			add
			{
				System.Action<Player> currentHandler, newHandler;
				do
				{
					currentHandler = onPlayerShoot;
					newHandler = (System.Action<Player>)System.Delegate.Combine(currentHandler, value);
				} while (System.Threading.Interlocked.CompareExchange<System.Action<Player>>(ref onPlayerShoot, 
				                                                                             newHandler, 
				                                                                             currentHandler) != currentHandler);
			}
			remove
			{
				System.Action<Player> currentHandler, newHandler;
				do
				{
					currentHandler = onPlayerShoot;
					newHandler = (System.Action<Player>)System.Delegate.Remove(currentHandler, value);
				} while (System.Threading.Interlocked.CompareExchange<System.Action<Player>>(ref onPlayerShoot, 
				                                                                             newHandler, 
				                                                                             currentHandler) != currentHandler);
			}
		}

		public AirStates AirState
		{
			get { return airState; }
		}

		public PlayerIndex Owner
		{
			get { return owner; }
		}

		public Weapon CurrentWeapon
		{
			get { return currentWeapon; }
		}

		public int AliveShots
		{
			get
			{
				return aliveShots.Count;
			}
		}

		public System.Collections.Generic.List<Grapple> AliveShotsList { get { return aliveShots; } }

		public void IncAliveShots(Grapple grapple)
		{
			aliveShots.Add(grapple);
		}
		
		public void DecAliveShots(Grapple grapple)
		{
			aliveShots.Remove(grapple);
		}
		
		public void ResetAliveShots()
		{
			aliveShots.Clear();
		}

		public bool IsShielded
		{
			get { return isShielded; }
		}

		public bool IsShooting
		{
			get { return isShooting; }
		}

		public bool IsInvulnerable
		{
			get { return isInvulnerable; }
		}

		public int InvulnerabilityTimeLeft
		{
			get { return invulnerabilityTimeLeft; }
		}

		public bool IsShootingDisabled
		{
			get
			{
				return isShootingDisabled;
			}
		}

		#endregion properties

		#region methods

		public Player(Stage stage, PlayerIndex playerIndex) : base(stage, GameGlobals.PlayerSize)
		{
			owner = playerIndex;
			inputGroup = InputManager.Instance.CreateXboxGamepadGroup(playerIndex);
			currentWeapon = new Weapons.GrappleWeapon(this);
		}

		public void SwitchWeapon(Weapon.WeaponTypes weaponType)
		{
			if (currentWeapon == null || weaponType != currentWeapon.WeaponType)
			{
				currentWeapon = Weapon.CreateWeapon(this, weaponType);
			}
		}
		
		protected override void InitPhysics(World world, Vector2 size)
		{
			entityBody = BodyFactory.CreateBody(world, Microsoft.Xna.Framework.Vector2.Zero);
			entityBody.FixedRotation = true;
			entityBody.BodyType = BodyType.Dynamic;
			entityBody.SleepingAllowed = false;
			entityBody.LinearDamping = 0;
			entityBody.IsBullet = true;
			
			entityBody.IgnoreGravity = true;
			
			Vertices vertices = new Vertices(5);
			vertices.Add(new Vector2(-size.X * 0.5f, size.Y));
			vertices.Add(new Vector2(-size.X * 0.5f, 0.1f));
			vertices.Add(new Vector2(0, 0));
			vertices.Add(new Vector2(size.X * 0.5f, 0.1f));
			vertices.Add(new Vector2(size.X * 0.5f, size.Y));
			
			entityFixture = FixtureFactory.CreatePolygon(vertices, 1f, entityBody);
			entityFixture.UserData = this;
			entityFixture.IsSensor = false;
			entityFixture.Friction = 0;
			
			entityFixture.CollisionFilter.CollisionCategories = Category.Cat2;
			entityFixture.CollisionFilter.CollidesWith = Category.Cat1 | Category.Cat3 | Category.Cat5 | Category.Cat6 | Category.Cat8 | Category.Cat9;
		}

		private bool IsGroundFeature(byte type, byte index)
		{
			if (type == 1)
			{
				return index == 1 || index == 2;
			}
			else
			{
				return index == 1 || index == 2 || index == 3;
			}
		}

		public bool IsOnGround
		{
			get
			{
				return isOnGround;
			}
		}

		public bool IsOnWalkableGround
		{
			get
			{
				return isOnWalkableGround;
			}
		}

		public Vector2 GroundTangent
		{
			get
			{
				Vector2 tangent = Vector2.UnitX;
				if (IsOnWalkableGround && groundEdge != null)
				{
					tangent = GameMath.RotateVector(groundNormal, -MathHelper.PiOver2);
				}
				return tangent;
			}
		}

		protected void CheckIsGround()
		{
			groundEdge = null;

			ContactEdge edge = entityBody.ContactList;
			isOnWalkableGround = false;
			isOnGround = false;
			while (edge != null)
			{
				Contact contact = edge.Contact;

				if (contact.IsTouching())
				{
					bool first = (entityFixture == contact.FixtureA);
					bool isWalkableNormal = false;
					bool isValid;

					if (first && ((contact.FixtureB.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat6)) == 0) ||
						(!first && ((contact.FixtureA.CollisionFilter.CollisionCategories & (Category.Cat1 | Category.Cat2 | Category.Cat5 | Category.Cat6)) == 0)))
					{
						isValid = false;
					}
					else
					{
						if (first)
						{
							if (contact.Manifold.PointCount == 1)
							{
								isValid = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeA, contact.Manifold.Points[0].Id.Features.IndexA);
								isWalkableNormal = contact.Manifold.LocalNormal.Y > System.Math.Abs(contact.Manifold.LocalNormal.X);
							}
							else
							{
								isValid = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeA, contact.Manifold.Points[0].Id.Features.IndexA)
									&& IsGroundFeature(contact.Manifold.Points[1].Id.Features.TypeA, contact.Manifold.Points[1].Id.Features.IndexA);
								isWalkableNormal = contact.Manifold.LocalNormal.Y > System.Math.Abs(contact.Manifold.LocalNormal.X);
							}
						}
						else
						{
							if (contact.Manifold.PointCount == 1)
							{
								isValid = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeB, contact.Manifold.Points[0].Id.Features.IndexB);
								isWalkableNormal = (contact.Manifold.Type == ManifoldType.FaceB)
									|| (contact.Manifold.LocalNormal.Y > System.Math.Abs(contact.Manifold.LocalNormal.X));
							}
							else
							{
								isValid = IsGroundFeature(contact.Manifold.Points[0].Id.Features.TypeB, contact.Manifold.Points[0].Id.Features.IndexB)
									&& IsGroundFeature(contact.Manifold.Points[1].Id.Features.TypeB, contact.Manifold.Points[1].Id.Features.IndexB);
								isWalkableNormal = true;
							}
						}
					}

					if (isValid)
					{
						groundEdge = edge;
						if (contact.Manifold.Type == ManifoldType.FaceA)
						{
							groundNormal = contact.Manifold.LocalNormal;
						}
						else
						{
							groundNormal = Vector2.UnitY;
						}

						isOnGround = true;
						isOnWalkableGround = isWalkableNormal;

						if (isOnWalkableGround)
						{
							break;
						}
					}
				}

				edge = edge.Next;
			}
		}

		public void GetExtraLife()
		{
			Stage.GotExtraLife(this);
		}

		public override void Update()
		{
			if (state != PlayerStates.Dead)
			{
				Vector2 movement = Vector2.Clamp(inputGroup.Movement() + inputGroup.Aim(),
				                                 new Vector2(-1, -1), new Vector2(1, 1));

				CheckIsGround();
				
				Vector2 velocity = Vector2.Zero;
				
				if (isShooting && Stage.Timer.TimeSince(lastShotTime) >= GameGlobals.ShotPauseTime)
				{
					isShooting = false;
				}
				
				if (isShooting)
				{
					movement.X = 0;
				}
				
				switch (airState)
				{
					case AirStates.Falling:
					{
						if (isOnGround)
						{
							airState = AirStates.Ground;
							goto case AirStates.Ground;
						}
						
						velocity.Y = -GameGlobals.PlayerFallSpeed;
						
						if (CheckStairs(ref movement))
						{
							goto case AirStates.Stair;
						}

						CheckMovement(ref movement, ref velocity);
					}; break;
					
					case AirStates.Ground:
					{
						if (!isOnGround)
						{
							airState = AirStates.Falling;
							goto case AirStates.Falling;
						}

						if (CheckStairs(ref movement))
						{
							goto case AirStates.Stair;
						}

						CheckMovement(ref movement, ref velocity);
					}; break;

					case AirStates.Stair:
					{
						bool isGround;
						if (CheckStairsOut(ref movement, out isGround))
						{
							attachedStair.Detach(this);
							attachedStair = null;
							airState = isGround ? AirStates.Ground : AirStates.Falling;
						}
						else
						{
							if (movement.Y != 0)
							{
								velocity.Y = GameGlobals.StairSpeed * movement.Y;
							}
							else
							{
								if (movement.X != 0)
								{
									if (Position.Y > attachedStair.HighestHeight - GameGlobals.StairOutThreshold)
									{
										SetPosition(new Microsoft.Xna.Framework.Vector2(Position.X, attachedStair.HighestHeight + GameGlobals.StairThreshold));
										airState = AirStates.Ground;
									}
									else
									{
										airState = AirStates.Falling;
									}

									attachedStair.Detach(this);
									attachedStair = null;
								}
							}
						}
					}; break;
				}

				entityBody.LinearVelocity = velocity;

				if (isShootingDisabled && Stage.Timer.TotalTime >= shootingDisabledEnd)
				{
					isShootingDisabled = false;
				}

				if (isInvulnerable)
				{
					invulnerabilityTimeLeft -= Stage.Timer.LastInterval;
					if (invulnerabilityTimeLeft < 0)
					{
						isInvulnerable = false;
						invulnerabilityTimeLeft = 0;
					}
				}

				if (inputGroup.ButtonA() || inputGroup.ButtonB() || inputGroup.ButtonX() || inputGroup.ButtonY() || inputGroup.RightTrigger() || inputGroup.LeftTrigger())
				{
					if (onPlayerShoot != null)
					{
						onPlayerShoot(this);
					}
					
					if (!isShootingDisabled && currentWeapon.TryShoot())
					{
						Stage.WeaponShot(this, currentWeapon.WeaponType);
						
						lastShotTime = Stage.Timer.TotalTime;
						isShooting = true;

						Gamepad.Instance(owner).vibrateFor(0.2f, 0.0f, 200);
					}
				}
			}
			else
			{
				CheckIsGround();

				Vector2 velocity = Vector2.Zero;

				switch (airState)
				{
					case AirStates.Falling:
					{
						if (isOnGround)
						{
							airState = AirStates.Ground;
							goto case AirStates.Ground;
						}

						velocity.Y = -GameGlobals.PlayerFallSpeed;
					}; break;

					case AirStates.Ground:
					{
						if (!isOnGround)
						{
							airState = AirStates.Falling;
							goto case AirStates.Falling;
						}
					}; break;

					case AirStates.Stair:
						break;
				}

				entityBody.LinearVelocity = velocity;
			}
			
			base.Update();
		}

		private bool CheckStairsOut(ref Vector2 movement, out bool isGround)
		{
			isGround = false;
			Vector2 position = this.Position;

			if (movement.Y > 0 && position.Y > attachedStair.HighestHeight)
			{
				isGround = true;
				return true;
			}

			if (movement.Y < 0 && position.Y < attachedStair.LowestHeight + GameGlobals.StairThreshold)
			{
				return true;
			}

			if (position.Y > attachedStair.HighestHeight + GameGlobals.StairThreshold)
			{
				return true;
			}

			if (position.Y < attachedStair.LowestHeight)
			{
				return true;
			}
			return false;
		}

		public void SetShield()
		{
			isShielded = true;
		}

		public void Respawn(Microsoft.Xna.Framework.Vector2 position)
		{
			state = PlayerStates.Alive;
			SetPosition(position);
			SwitchWeapon(this.Stage.LevelDefinition.InitialWeapon);
			CurrentWeapon.Reset();
			airState = AirStates.Falling;
			isShooting = false;
			isShootingDisabled = false;
		}

		public void Hit()
		{
			if (isInvulnerable)
			{
				return;
			}

			if (isShielded)
			{
				ShieldHit();
				return;
			}
			Die();
		}

		private void ShieldHit()
		{
			isShielded = false;
			SetInvulnerable();
			Gamepad.Instance(owner).vibrateFor(0.5f, 0.75f, 250);
		}

		public void Die()
		{
			if (state != PlayerStates.Dead)
			{
				if (attachedStair != null)
				{
					attachedStair.Detach(this);
					attachedStair = null;
				}

				airState = AirStates.Falling;
				
				state = PlayerStates.Dead;
				
				this.Stage.PlayerDied(this);
				
				entityBody.LinearVelocity = Vector2.Zero;
				
				Gamepad.Instance(owner).vibrateFor(0.5f, 0.75f, 500);
			}
		}

		private void SetInvulnerable()
		{
			isInvulnerable = true;
			invulnerabilityTimeLeft = GameGlobals.InvulnerabilityDuration;
		}

		public void DisableShooting()
		{
			if (IsInvulnerable)
			{
				return;
			}

			if (isShielded)
			{
				ShieldHit();
				return;
			}

			isShootingDisabled = true;
			shootingDisabledEnd = Stage.Timer.TotalTime + GameGlobals.DisableShootingDuration;
			Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
		}

		private void CheckMovement(ref Vector2 movement, ref Vector2 velocity)
		{
			Vector2 tangent = GroundTangent;

			if (movement.X != 0)
			{
				velocity = new Vector2(0.0f, velocity.Y) + movement.X * tangent * GameGlobals.PlayerSpeed;
			}
			else
			{
				velocity.X = 0;
			}
		}

		private bool CheckStairs(ref Vector2 movement)
		{
			Vector2 position = this.Position;
			Stair overStair = null;

			foreach (Stair stair in Stage.Stairs)
			{
				Vector2 stairPosition = stair.Position;
				Vector2 stairSize = stair.ThresholdSize;

				if (GameMath.InsideBox(stairPosition, stairSize, position))
				{
					overStair = stair;
					break;
				}
			}

			if (overStair != null)
			{
				if (movement.Y < 0 && overStair.LowestHeight < this.Position.Y - GameGlobals.StairThreshold)
				{
					airState = AirStates.Stair;
					entityBody.Position = new Microsoft.Xna.Framework.Vector2(overStair.Position.X, entityBody.Position.Y);
					attachedStair = overStair;
					attachedStair.Attach(this);
					return true;
				}
				else
				{
					if (movement.Y > 0 && overStair.HighestHeight > this.Position.Y + 0.8f)
					{
						airState = AirStates.Stair;
						entityBody.Position = new Microsoft.Xna.Framework.Vector2(overStair.Position.X, entityBody.Position.Y);
						attachedStair = overStair;
						attachedStair.Attach(this);
						return true;
					}
				}
			}
			return false;
		}

		#region Dispose
		public override void Dispose()
		{
			if (inputGroup != null)
			{
				InputManager.Instance.RemoveGroup(inputGroup);
				inputGroup = null;
			}
			
			base.Dispose();
		}
		#endregion
		#endregion
	}
}
