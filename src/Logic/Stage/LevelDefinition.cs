/*
 * Turns one level's XML element into a LevelDefinition. The static FromXml reads the level-wide
 * attributes, each with a default, then the platforms, stairs, spawn points, balls, enemies and
 * power-ups, in that order. Enum-valued attributes go through small string switches that return a
 * fixed value for unmatched text. The power-up list also serves as a weighted table: FromXml sums
 * its weights into totalPowerUpWeight, and GetRandomPowerUp draws against that sum. The properties
 * hand out the live internal lists, so callers that edit the power-up list must recompute the
 * total.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace AvatarPanic.Logic.Stage
{
	/// <summary>
	/// Holds the parsed data for one level; instances are only filled in by FromXml, since every
	/// field is private and the properties are read-only.
	/// </summary>
	class LevelDefinition
	{
		/// <summary>
		/// The initial size and platform and ball colors.
		/// </summary>
		#region information

		private Weapon.WeaponTypes initialWeapon;
		private Vector3 ballColor, tintColor, diamondColor;
		private Vector2 levelSize;
		private string platformTex, breakablePlatformTex;
		private string bgScene;

		/// <summary>
		/// Set by ParseWeaponType, which returns Grapple for any text it does not recognise.
		/// </summary>
		public Weapon.WeaponTypes InitialWeapon => initialWeapon;
		public Vector3 BallColor => ballColor;
		public Vector3 TintColor => tintColor;
		public Vector3 DiamondColor => diamondColor;
		public Vector2 LevelSize => levelSize;
		public string PlatformTexture => platformTex;
		public string BreakablePlatformTexture => breakablePlatformTex;
		public string BackgroundScene => bgScene;

		#endregion

		/// <summary>
		/// The platforms defined in platform data
		/// </summary>
		#region platforms and stairs data

		public class PlatformData
		{
			public float Width, Height;
			/// <summary>
			/// HasDrop is true whenever a drop attribute is present, whatever its value; DropType
			/// is only assigned in that case and otherwise keeps the enum's default value.
			/// </summary>
			public bool CanBreak, Visible, HasDrop;
			public PowerUp.PowerUpTypes DropType;
			public Vector2 position;
		}

		public class StairData
		{
			public float Height;
			public Vector2 position;
			public bool solidTop;
		}

		private List<PlatformData> platformsData = new List<PlatformData>();
		private List<StairData> stairsData = new List<StairData>();

		public List<PlatformData> PlatformsData => platformsData;

		public List<StairData> StairsData => stairsData;

		#endregion

		/// <summary>
		/// The enemies, balls and power ups defined in data
		/// </summary>

		#region the game data

		public class BallData
		{
			/// <summary>
			/// The initializer value 1 only survives for BallData built outside FromXml, because
			/// FromXml always overwrites Weight from the weight attribute.
			/// </summary>
			public float Weight = 1;
			public Ball.MovementTypes MovementType;
			public Ball.ExtraFeatures ExtraFeatures;
		}

		public class EnemyData
		{
			public Enemy.EnemyTypes type;
			public Vector2 position;
			public int appearInterval;
			public int appearTime;

			/// <summary>
			/// Created by Enemy.CreateParameters for the enemy's type, then filled from the same
			/// Enemy element, so type-specific settings are extra attributes on that element.
			/// </summary>
			public IEnemyParameters creationParameters;
		}

		public interface IEnemyParameters
		{
			void Parse(XElement element);
		}

		/// <summary>
		/// The 4 is only an initial capacity; FromXml adds one entry per SpawnPoint element with no
		/// limit.
		/// </summary>
		private List<Vector2> spawnPoints = new List<Vector2>(4);
		private List<KeyValuePair<BallData, Ball.BallSpawnParameters>> balls =
			new List<KeyValuePair<BallData, Ball.BallSpawnParameters>>();
		private List<EnemyData> enemies = new List<EnemyData>();

		/// <summary>
		/// Pairs each power-up type with a relative weight; entry order sets which slice of the
		/// running sum each type owns in GetRandomPowerUp.
		/// </summary>
		private List<KeyValuePair<PowerUp.PowerUpTypes, float>> powerUpChances =
			new List<KeyValuePair<PowerUp.PowerUpTypes, float>>();

		public List<Vector2> SpawnPoints => spawnPoints;
		public List<KeyValuePair<BallData, Ball.BallSpawnParameters>> Balls => balls;
		public List<EnemyData> Enemies => enemies;
		public List<KeyValuePair<PowerUp.PowerUpTypes, float>> PowerUpChances => powerUpChances;
		public float PowerUpChance => powerUpChance;
		public int LevelTime => levelTime;

		#endregion

		/// <summary>
		/// Other misc stuff: power up chance information and the level time
		/// </summary>
		#region misc level data

		private float totalPowerUpWeight;
		/// <summary>
		/// Read from the PowerUps element's chance attribute and kept apart from the per-type
		/// weights in powerUpChances.
		/// </summary>
		private float powerUpChance;
		private int levelTime;

		/// <summary>
		/// Must run after any change to powerUpChances, or GetRandomPowerUp draws against a stale
		/// total; FromXml calls it once after parsing.
		/// </summary>
		public void CalculateTotalPowerUpWeight()
		{
			totalPowerUpWeight = 0;
			foreach (var kv in powerUpChances)
			{
				totalPowerUpWeight += kv.Value;
			}
		}

		/// <summary>
		/// Weighted pick: the draw from GameMath.Random is compared with a running sum of weights.
		/// With ExtraLife 1 and ScoreSmall 3 the total is 4; a draw of 2.5 fails against 1, then
		/// passes against 4, so ScoreSmall is returned.
		/// </summary>
		public PowerUp.PowerUpTypes GetRandomPowerUp()
		{
			// An empty list, or one whose weights add up to zero, gives Score_Small without
			// drawing.
			if (totalPowerUpWeight == 0) return PowerUp.PowerUpTypes.Score_Small;

			float rand = GameMath.Random.NextFloat(totalPowerUpWeight);
			float curLow = 0;

			foreach (var kv in powerUpChances)
			{
				curLow += kv.Value;
				if (rand < curLow)
					return kv.Key;
			}

			// Reached only when the draw is not below the sum after the last entry; the first
			// listed type is then returned.
			if (powerUpChances.Count > 0)
				return powerUpChances[0].Key;

			return PowerUp.PowerUpTypes.Score_Small;
		}

		#endregion

		#region parsing

		/// <summary>
		/// Platforms, Stairs, Balls and PowerUps elements are used without a null check, while
		/// Enemies may be absent. Spawn points are direct children of the level element. The weight
		/// total is computed last, after every power-up entry has been added.
		/// </summary>
		public static LevelDefinition FromXml(XElement xe)
		{
			LevelDefinition level = new LevelDefinition();

			// parse level attributes

			level.levelSize = xe.ParseVector2Attribute("size", new Vector2(23, 12));
			level.bgScene = xe.GetAttribute("bgScene", "Snow");
			level.breakablePlatformTex = xe.GetAttribute("breakPlatformTex", "BlockBreakableTex");
			level.platformTex = xe.GetAttribute("platformTex", "BlockTex");

			level.initialWeapon = ParseWeaponType(xe.GetAttribute("initialWeapon"));
			level.ballColor = xe.ParseColor3Attribute("ballColor", new Vector3(1, 0, 0));
			level.diamondColor = xe.ParseColor3Attribute("diamondColor", new Vector3(1, 0.5f, 0));
			level.tintColor = xe.ParseColor3Attribute("tintColor", new Vector3(1, 1, 1));
			// Defaults to 120000 when the time attribute is absent.
			level.levelTime = xe.ParseIntAttribute("time", 120000);

			// platforms

			XElement platformElement = xe.Element("Platforms");
			foreach (XElement pe in platformElement.Elements("Platform"))
			{
				PlatformData platform = new PlatformData();

				platform.Width = pe.ParseFloatAttribute("width");
				platform.Height = pe.ParseFloatAttribute("height");

				platform.position = pe.ParseVector2Attribute("position");

				platform.CanBreak = pe.ParseBoolAttribute("canBreak");
				platform.Visible = pe.ParseBoolAttribute("visible", true);
				platform.HasDrop = pe.HasAttribute("drop");
				if (platform.HasDrop)
				{
					platform.DropType = ParsePowerUpType(pe.GetAttribute("drop"));
				}

				level.platformsData.Add(platform);
			}

			// stairs

			XElement stairElement = xe.Element("Stairs");
			foreach (XElement se in stairElement.Elements("Stair"))
			{
				StairData stair = new StairData();
				stair.Height   = se.ParseFloatAttribute("height");
				stair.position = se.ParseVector2Attribute("position");
				stair.solidTop = se.ParseBoolAttribute("solidTop");

				level.stairsData.Add(stair);
			}

			// Spawn points

			foreach (XElement spawn in xe.Elements("SpawnPoint"))
			{
				// SpawnPoint elements are read straight from the level element, not from a wrapper
				// element like the other sections.
				level.spawnPoints.Add(spawn.ParseVector2Attribute("position"));
			}

			// Balls

			XElement ballElement = xe.Element("Balls");
			foreach (XElement be in ballElement.Elements("Ball"))
			{
				BallData ballData = new BallData();
				ballData.MovementType = ParseMovementType(be.GetAttribute("movementType"));
				ballData.ExtraFeatures = ParseExtraFeatures(be.GetAttribute("extraFeatures"));
				ballData.Weight = be.ParseFloatAttribute("weight");

				var spawnParameters = new Ball.BallSpawnParameters();
				spawnParameters.Position = be.ParseVector2Attribute("position");
				spawnParameters.FourChildren = be.ParseBoolAttribute("fourChildren", false);
				spawnParameters.Direction = be.ParseBoolAttribute("direction", false);
				spawnParameters.Size = be.ParseIntAttribute("size", 1);

				level.balls.Add(new KeyValuePair<BallData, Ball.BallSpawnParameters>(ballData, spawnParameters));
			}

			// enemies

			XElement enemyElement = xe.Element("Enemies");
			if (enemyElement != null)
			{
				foreach (XElement enemyInstance in enemyElement.Elements("Enemy"))
				{
					EnemyData enemyData = new EnemyData();

					enemyData.type = ParseEnemyType(enemyInstance.GetAttribute("type"));
					enemyData.position = enemyInstance.ParseVector2Attribute("position");
					enemyData.appearInterval = enemyInstance.ParseIntAttribute("appearInterval");
					enemyData.appearTime = enemyInstance.ParseIntAttribute("appearTime");

					// The factory call must come first, since Parse is called on the object it
					// returns.
					enemyData.creationParameters = Enemy.CreateParameters(enemyData.type);
					enemyData.creationParameters.Parse(enemyInstance);

					level.enemies.Add(enemyData);
				}
			}

			// power ups

			XElement powerUpElement = xe.Element("PowerUps");
			foreach (XElement pue in powerUpElement.Elements("PowerUp"))
			{
				var powerUpType = ParsePowerUpType(pue.GetAttribute("type"));
				var weight = pue.ParseFloatAttribute("weight");

				level.powerUpChances.Add(new KeyValuePair<PowerUp.PowerUpTypes, float>(powerUpType, weight));
			}

			// The chance lives on the PowerUps element itself and falls back to
			// GameGlobals.DefaultPowerUpChance.
			level.powerUpChance = powerUpElement.ParseFloatAttribute("chance", GameGlobals.DefaultPowerUpChance);

			// Required for GetRandomPowerUp; without it the total stays 0 and every draw returns
			// Score_Small.
			level.CalculateTotalPowerUpWeight();


			return level;
		}

		// parse enemy type
		private static Enemy.EnemyTypes ParseEnemyType(string text)
		{
			// Any text other than the three names, including null, gives Ghost.
			switch (text)
			{
				case "Ghost":
					return Enemy.EnemyTypes.Ghost;
				case "Helicopter":
					return Enemy.EnemyTypes.Helicopter;
				case "Ufo":
					return Enemy.EnemyTypes.Ufo;
			}
			return Enemy.EnemyTypes.Ghost;
		}

		// parse power up type
		private static PowerUp.PowerUpTypes ParsePowerUpType(string text)
		{
			// XML names differ from the enum names, for example ScoreSmall maps to Score_Small and
			// Hook to WeaponHook; unmatched text gives WeaponDoubleGrapple.
			switch (text)
			{
				case "ExtraLife":
					return PowerUp.PowerUpTypes.ExtraLife;
				case "ScoreSmall":
					return PowerUp.PowerUpTypes.Score_Small;
				case "ScoreMedium":
					return PowerUp.PowerUpTypes.Score_Medium;
				case "ScoreBig":
					return PowerUp.PowerUpTypes.Score_Big;
				case "Slowdown":
					return PowerUp.PowerUpTypes.Slowdown;
				case "StopTime":
					return PowerUp.PowerUpTypes.StopTime;
				case "DiagonalGrapple":
					return PowerUp.PowerUpTypes.WeaponDiagonalGrapple;
				case "DoubleGrapple":
					return PowerUp.PowerUpTypes.WeaponDoubleGrapple;
				case "DoubleHook":
					return PowerUp.PowerUpTypes.WeaponDoubleHook;
				case "Hook":
					return PowerUp.PowerUpTypes.WeaponHook;
				case "Shotgun":
					return PowerUp.PowerUpTypes.WeaponShotgun;
				case "Machinegun":
					return PowerUp.PowerUpTypes.WeaponMachinegun;
				case "FastGrapple":
					return PowerUp.PowerUpTypes.WeaponFastGrapple;
				case "Dynamite":
					return PowerUp.PowerUpTypes.Dynamite;
				case "Shield":
					return PowerUp.PowerUpTypes.Shield;
			}
			return PowerUp.PowerUpTypes.WeaponDoubleGrapple;
		}

		// parse weapon type/
		private static Weapon.WeaponTypes ParseWeaponType(string text)
		{
			// Grapple is both a listed name and the fallback for any other text.
			switch (text)
			{
				case "Grapple":
					return Weapon.WeaponTypes.Grapple;
				case "DiagonalGrapple":
					return Weapon.WeaponTypes.DiagonalGrapple;
				case "DoubleGrapple":
					return Weapon.WeaponTypes.DoubleGrapple;
				case "DoubleHook":
					return Weapon.WeaponTypes.DoubleHook;
				case "Hook":
					return Weapon.WeaponTypes.Hook;
				case "Shotgun":
					return Weapon.WeaponTypes.Shotgun;
				case "Machinegun":
					return Weapon.WeaponTypes.Machinegun;
				case "FastGrapple":
					return Weapon.WeaponTypes.FastGrapple;
			}
			return Weapon.WeaponTypes.Grapple;
		}

		// parse ball movement type.
		private static Ball.MovementTypes ParseMovementType(string text)
		{
			// Unknown or null text gives Standard.
			switch(text)
			{
				case "Standard":
					return Ball.MovementTypes.Standard;
				case "ZeroGravity":
					return Ball.MovementTypes.ZeroGravity;
				case "Evil":
					return Ball.MovementTypes.Evil;
			}
			return Ball.MovementTypes.Standard;
		}

		// parse ball extra features
		private static Ball.ExtraFeatures ParseExtraFeatures(string text)
		{
			// Only Bonus and Hard are recognised; anything else gives None, so a ball can carry
			// one feature at most.
			switch (text)
			{
				case "Bonus":
					return Ball.ExtraFeatures.Bonus;
				case "Hard":
					return Ball.ExtraFeatures.Hard;
			}
			return Ball.ExtraFeatures.None;
		}


		#endregion
	}
}
