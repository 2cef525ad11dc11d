using System.Xml.Linq;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AvatarPanic.Tests
{
    /// <summary>
    /// Builds a stage from level XML and runs it with pad 1 held as asked.
    /// </summary>
    static class StageHelper
    {
        /// <summary>
        /// A 23x12 level around the given children, with four spawn points on the floor.
        /// </summary>
        public static string Level(string children, string attributes = "")
        {
            return "<Level size=\"23,12\" time=\"90000\" bgScene=\"Snow\" " + attributes + ">"
                + "<SpawnPoint position=\"11.5,0\"/><SpawnPoint position=\"14,0\"/><SpawnPoint position=\"9,0\"/><SpawnPoint position=\"16,0\"/>"
                + children + "</Level>";
        }

        /// <summary>
        /// Loads the level (after an earlier one, if given), spawns pad 1's player and runs the
        /// countdown until play starts.
        /// </summary>
        public static Stage Start(string levelXml, int seed = 1, string earlierLevelXml = null)
        {
            GameMath.Random = new FastRandom(seed);
            Gamepad.ResetAll();
            Stage stage = new Stage();
            stage.AddPlayer(PlayerIndex.One);
            if (earlierLevelXml != null)
            {
                stage.LoadLevel(LevelDefinition.FromXml(XElement.Parse(earlierLevelXml)));
            }
            stage.LoadLevel(LevelDefinition.FromXml(XElement.Parse(levelXml)));
            stage.RespawnPlayer(PlayerIndex.One);
            stage.StartGame();
            while (stage.StageState != StageState.Playing)
            {
                stage.Update();
            }
            return stage;
        }

        /// <summary>
        /// Runs stage ticks with pad 1 holding the buttons.
        /// </summary>
        public static void Run(Stage stage, int ticks, PadButtons held = PadButtons.None)
        {
            for (int i = 0; i < ticks; i++)
            {
                Gamepad.BeginFrame(new[] { held, PadButtons.None, PadButtons.None, PadButtons.None });
                stage.Update();
            }
        }
    }
}
