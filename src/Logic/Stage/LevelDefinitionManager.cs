/*
 * Loads level definitions once, from XML content, into two static lists that the static
 * constructor fills through LoadLevels: fifty standard levels and five Panic levels. Each entry is
 * loaded as an XmlSource from a content key built from the levels directory and the level number,
 * parsed into an XDocument and turned into a LevelDefinition from its root element. GetDefinition
 * reads the standard list by zero-based index. In trial mode it first redirects some indices.
 * PanicLevels exposes the Panic list directly.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Microsoft.Xna.Framework.Storage;
using Quasar;
using Quasar.ContentPipeline;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace AvatarPanic.Logic.Stage
{
	static class LevelDefinitionManager
	{
		public const string LEVELS_DIR = "Levels/";
		public const string PANIC_LEVEL = "Panic";

		static List<LevelDefinition> levels;
		static List<LevelDefinition> panicLevels;

		static LevelDefinitionManager()
		{
			levels = new List<LevelDefinition>(50);
			panicLevels = new List<LevelDefinition>(5);

			LoadLevels();
		}

		/// <summary>
		/// Touching any static member runs the static constructor, so calling this empty method
		/// loads every level at a chosen moment instead of on the first GetDefinition.
		/// </summary>
		public static void DummyInit() { }

		public static LevelDefinition GetDefinition(int level)
		{
			// In trial mode only indices 4, 6 and 7 are redirected, to 30, 15 and 32; every other
			// index is used as given.
			if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
			{
				switch (level)
				{
					case 4:
						level = 30;
						break;
					case 6:
						level = 15;
						break;
					case 7:
						level = 32;
						break;
				}
			}

			// The index is zero-based into a list of at most fifty entries, so a value outside
			// 0..49 throws, and any index throws if nothing was loaded.
			return levels[level];
		}

		public static List<LevelDefinition> PanicLevels { get { return LevelDefinitionManager.panicLevels; } }

		static void LoadLevels()
		{
			var dir = DirectoryManager.GetDirectory(LEVELS_DIR);
			// When the directory lookup yields null, nothing is loaded and both lists stay empty.
			if (dir != null)
			{
				//Load 'standard' levels
				for (int i = 1; i <= 50; i++)
				{
					string strLevel = GameMath.IntToString(i);

					XmlSource source = Engine.ContentManager.Load<XmlSource>(LEVELS_DIR + strLevel);
					XDocument xml = XDocument.Parse(source.XmlCode);
					LevelDefinition level = LevelDefinition.FromXml(xml.Root);

					levels.Add(level);
				}

				//Load Panic! mode levels
				for (int i = 1; i <= 5; i++)
				{
					string strLevel = GameMath.IntToString(i);

					// Panic content keys put the Panic prefix between the directory and the
					// number.
					XmlSource source = Engine.ContentManager.Load<XmlSource>(LEVELS_DIR + PANIC_LEVEL + strLevel);
					XDocument xml = XDocument.Parse(source.XmlCode);
					LevelDefinition level = LevelDefinition.FromXml(xml.Root);

					panicLevels.Add(level);
				}
			}
		}
	}
}
