/*
 * Checks high-score handling at two levels: full headless games that share a save root across
 * GameHelper.Play runs, and direct calls into GameHighscore, GameScoreOrganizer and the score
 * managers. LoseGame drives GameManager without any menus. It seeds the random stream, adds two
 * pads, ticks until play, awards a score, drains the lives, kills both players, ticks until game
 * over and reads a game-over panel. GameP2PScoreManager.Instance, GameMath.Random and Gamepad are
 * static and no test here clears them. Because test parallelization is disabled for the assembly,
 * tests run one at a time, and the score assertions filter by mode, player count, local flag and
 * score.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AvatarPanic.Items.Game.HUD;
using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Scores;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.Global;
using Quasar.Input;
using Xunit;

namespace AvatarPanic.Tests
{
    public class ScoreTests
    {
        /// <summary>
        /// Plays a two-player game headless as the program does, scores, loses every life and
        /// returns the texts of the game-over panel.
        /// </summary>
        static string LoseGame(CommonGameSetup setup, long score)
        {
            // The fixed seed and cleared pads make each call start from the same random and input
            // state.
            GameMath.Random = new FastRandom(1);
            Gamepad.ResetAll();
            setup.AddPlayer(PlayerIndex.One);
            setup.AddPlayer(PlayerIndex.Two);
            GameManager.SetSetup(setup);
            GameManager.StartGame();
            GameManager.PrepareNextRound().LoadStage();
            CommonGameData game = (CommonGameData)GameManager.CurrentGame;
            Stage stage = game.Stage;
            // The loop is capped at 1000 updates, so a stage that never reaches Playing ends the
            // loop instead of hanging.
            for (int i = 0; i < 1000 && stage.StageState != StageState.Playing; i++)
            {
                game.Update();
            }
            // Awards the whole score to player 1 in one call. The int cast limits it to int range;
            // 7000000 fits.
            stage.GetScore(stage.Players[0], Vector2.Zero, (int)score);
            // Lives are drained before the deaths, and the loop after them waits for GameOver with
            // the same 1000-update cap.
            while (game.PersistentData.Lives > 0)
            {
                game.PersistentData.DecLives();
            }
            foreach (Player p in stage.Players)
            {
                p.Die();
            }
            for (int i = 0; i < 1000 && !game.PersistentData.GameOver; i++)
            {
                game.Update();
            }
            // The game-over panel is created after GameOver is set, so Show reads the finished
            // game.
            GameOverItem panel = new GameOverItem();
            panel.Show();
            return Texts(panel);
        }

        /// <summary>
        /// Works depth-first: an item's own mesh texts come first, then each RenderItem child's
        /// texts recursively, all joined with newlines.
        /// </summary>
        static string Texts(Quasar.RenderItem item)
        {
            return string.Join("\n", item.Meshes.Select(m => m.ScreenText)
                .Concat(item.Children.OfType<Quasar.RenderItem>().Select(Texts)));
        }

        /// <summary>
        /// Sets the mode and player-count filters on the organizer, where they stay after the call,
        /// then fills a new list for pad 1 over all time.
        /// </summary>
        static List<GameHighscore> Query(GameScoreOrganizer organizer, GameHighscore.Modes mode, int players, SearchMode search)
        {
            organizer.ModeFilter = mode;
            organizer.NumPlayersFilter = players;
            List<GameHighscore> list = new List<GameHighscore>();
            organizer.QueryHighscores(list, search, PlayerIndex.One, ScorePeriod.AllTime);
            return list;
        }

        [Theory]
        [InlineData(false, 7000000)]
        [InlineData(true, 7000000)]
        [InlineData(false, 0)]
        public void GameOverRecordsOneScorePerPlayerAndShowsItsRank(bool panic, long score)
        {
            GameHighscore.Modes mode = panic ? GameHighscore.Modes.Panic : GameHighscore.Modes.Tour;
            // A rival record with 8000000 in the same mode with 2 players outranks a 7000000 run,
            // so that run's rank is 2nd.
            GameP2PScoreManager.Instance.SetNewScore(new GameHighscore("Rival", DateTime.Now, mode, 9, 2, 8000000, false));

            string panel = LoseGame(panic ? new PanicGameSetup() : new CampaignGameSetup(), score);

            // Only local records with exactly this score are counted. With a score of 0, no names
            // are expected, so a scoreless game records nothing.
            List<GameHighscore> mine = Query(GameP2PScoreManager.Instance.ScoreOrganizer, mode, 2, SearchMode.Local)
                .Where(h => h.IsLocal && h.Score == score).ToList();
            Assert.Equal(score > 0 ? new[] { "Player 1", "Player 2" } : new string[0], mine.Select(h => h.Gamer).OrderBy(n => n));
            if (score > 0)
            {
                Assert.Contains("GAME_OVER", panel);
                // The leading newline makes "2nd" match as a text line of its own.
                Assert.Contains("\n2nd", panel);
            }
        }

        /// <summary>
        /// From the main menu (trial notice open) to Extras, High Scores.
        /// </summary>
        const string ToHighScores = "WAIT 5\nA\nDOWN\nDOWN\nDOWN\nA\nDOWN\nA\n";

        [Fact]
        public void ScoresSavedOnExitAreListedAfterRestart()
        {
            string root = GameHelper.NewSaveRoot();
            // Two pads join with START, 30 shots are fired, and WAIT 20000 lets the balls take
            // every life. The save root keeps what is saved for the second run.
            string game = GameHelper.Play("WAIT 5\nA\nA\nSTART\n2:START\nWAIT 300\n"
                + string.Concat(Enumerable.Repeat("X\nWAIT 20\n", 30)) + "WAIT 20000\nSCREEN\n", root);
            string[] panel = GameHelper.LastScreen(game).Split('\n');
            // Takes the score from the line after WORLD_RANKING and formats it with invariant
            // "#,0" (12345 becomes "12,345") to match the table text.
            string score = long.Parse(panel[Array.IndexOf(panel, "Text: WORLD_RANKING") + 1].Substring(6)).ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);

            // A separate Play on the same save root, so the table can only list what the first run
            // saved.
            string table = GameHelper.LastScreen(GameHelper.Play(ToHighScores + "DOWN\nRIGHT\nA\nA\nSCREEN\n", root));

            Assert.Contains("Text: GAME_OVER", panel);
            // Both players were saved with the same score and are listed as ranks 1 and 2.
            Assert.Contains("Text: 1.\nText: " + score + "\nText: Player 1\nText: 1\nText: 2.\nText: " + score + "\nText: Player 2\n", table);
        }

        [Fact]
        public void HighScoresWarnsOnFirstVisitOnlyAndBLeaves()
        {
            string root = GameHelper.NewSaveRoot();
            string first = GameHelper.Play(ToHighScores + "A\nA\nB\nDOWN\nDOWN\nDOWN\nA\nDOWN\nA\nA\n", root);
            string second = GameHelper.Play(ToHighScores + "A\n", root);

            // Splitting on the header gives the text before the first visit plus one part after
            // each visit, so 3 parts means two visits in the first run.
            string[] screens = first.Split("== HighScoresSection (id 17) ==");
            Assert.Equal(3, screens.Length);
            // The first visit shows the warning, and B from there reaches the main menu.
            Assert.Contains("Message: HIGH_SCORES\n  HIGH_SCORES_WARNING", screens[1]);
            Assert.Contains("== MainMenuSection (id 0) ==", screens[1]);
            // The second visit in the same run gets no warning.
            Assert.DoesNotContain("Message: HIGH_SCORES", screens[2]);
            Assert.Contains("== HighScoresSection (id 17) ==", second);
            // A later run on the same root gets no warning either, so the first visit is
            // remembered through the save root.
            Assert.DoesNotContain("Message: HIGH_SCORES", second);
        }

        [Fact]
        public void ChoiceWithNoScoresShowsEmptyTable()
        {
            string screen = GameHelper.LastScreen(GameHelper.Play(ToHighScores + "RIGHT\nDOWN\nRIGHT\nRIGHT\nA\nA\nSCREEN\n"));

            Assert.StartsWith("== HighScoresSection (id 17) ==", screen);
            Assert.Contains("Text: NAME", screen);
            // A choice with no records shows the NAME header but no "1." rank line.
            Assert.DoesNotContain("Text: 1.", screen);
        }

        /// <summary>
        /// A record from "mode players score level minutesAgo", mode T (Tour) or P (Panic).
        /// </summary>
        static GameHighscore Record(string gamer, string fields)
        {
            // The fields are, by index, 0 mode, 1 players, 2 score, 3 level, and 4 minutes before
            // a fixed base time. For example, "T 1 500 5 9" is a Tour record for one player with
            // 500 points at level 5, nine minutes earlier.
            string[] f = fields.Split(' ');
            return new GameHighscore(gamer, new DateTime(2024, 1, 1).AddMinutes(-int.Parse(f[4])), f[0] == "P" ? GameHighscore.Modes.Panic : GameHighscore.Modes.Tour,
                int.Parse(f[3]), int.Parse(f[1]), long.Parse(f[2]), true);
        }

        /// <summary>
        /// In each row a sorts before b on one key while all earlier keys tie. Panic comes before
        /// Tour whatever the player count, then more players, then higher score, then higher level,
        /// then the older record (9 minutes ago before 0). The last row shows that ReverseOrder
        /// puts 100 before 900.
        /// </summary>
        [Theory]
        [InlineData("P 1 100 1 0", "T 4 900 9 9", false)]
        [InlineData("T 3 100 1 0", "T 2 900 9 9", false)]
        [InlineData("T 1 900 1 0", "T 1 100 9 9", false)]
        [InlineData("T 1 500 5 0", "T 1 500 2 9", false)]
        [InlineData("T 1 500 5 9", "T 1 500 5 0", false)]
        [InlineData("T 1 100 1 0", "T 1 900 1 9", true)]
        public void HighscoresSortByModePlayersScoreLevelThenAge(string first, string second, bool reverse)
        {
            // ReverseOrder is static, so the finally block resets it to false even when an assert
            // throws.
            Quasar.GameUtils.Scores.Highscore.ReverseOrder = reverse;
            try
            {
                GameHighscore a = Record("A", first), b = Record("B", second);
                Assert.True(a.CompareTo(b) < 0);
                Assert.True(b.CompareTo(a) > 0);
            }
            finally
            {
                Quasar.GameUtils.Scores.Highscore.ReverseOrder = false;
            }
        }

        [Fact]
        public void AggregateListsKeepEachGamersBestPerGroupAndNoGuests()
        {
            List<GameHighscore> list = new List<GameHighscore>
            {
                Record("Ann", "T 1 900 1 0"), Record(Quasar.GameUtils.Player.Player.GuestName, "T 1 800 1 0"),
                Record("Ann", "T 1 700 1 0"), Record("Bob", "T 1 600 1 0"), Record("Ann", "T 2 500 1 0"),
            };

            // CheckPrune is called with true. Ann keeps 900 over her 700, the guest's 800 is
            // dropped, and Ann's two-player 500 is kept in its own group.
            new GameScoreOrganizer().CheckPrune(list, ScorePeriod.AllTime, true);

            Assert.Equal(new[] { "Ann 900", "Bob 600", "Ann 500" }, list.Select(h => h.Gamer + " " + h.Score));
        }

        [Theory]
        [InlineData(500, 1)]
        [InlineData(100, 3)]
        public void PositionForScoreRanksAheadOfEqualScoresWithinItsGroup(long score, int position)
        {
            GameScoreOrganizer organizer = new GameScoreOrganizer();
            // The manager is built with this organizer, whose PositionForScore then sees the
            // records passed to SetNewScore.
            XBLIGScoreManager<GameHighscore> manager = new XBLIGScoreManager<GameHighscore>(null, organizer);
            foreach (string gamer in new[] { "Ann 900", "Bob 500", "Cid 300" })
            {
                manager.SetNewScore(new GameHighscore(gamer.Substring(0, 3), DateTime.Now, GameHighscore.Modes.Tour, 1, 1, long.Parse(gamer.Substring(4)), true));
            }
            // A higher Panic score must not affect the Tour group.
            manager.SetNewScore(new GameHighscore("Dan", DateTime.Now, GameHighscore.Modes.Panic, 1, 1, 2000, true));

            // Positions count from 0. A score of 500 lands at 1, after Ann's 900 and ahead of
            // Bob's equal 500, while 100 lands at 3, after all three Tour records.
            Assert.Equal(position, organizer.PositionForScore(GameHighscore.Modes.Tour, 1, score, ScorePeriod.Daily));
        }

        [Fact]
        public void HighscoreSurvivesEncodeDecodeAndWriteRead()
        {
            GameHighscore h = new GameHighscore("Ann", new DateTime(2024, 5, 6, 7, 8, 9), GameHighscore.Modes.Panic, 12, 3, 123456, true);
            GameHighscore decoded = new GameHighscore();
            GameHighscore read = new GameHighscore();
            MemoryStream stream = new MemoryStream();
            h.Write(new BinaryWriter(stream));
            stream.Position = 0;

            // Encode/Decode and Write/Read must each rebuild a record equal to the original, with
            // the same mode and checksum.
            Assert.True(decoded.Decode(h.Encode()));
            Assert.True(read.Read(new BinaryReader(stream)));
            foreach (GameHighscore copy in new[] { decoded, read })
            {
                Assert.True(h.Equals(copy));
                Assert.Equal(GameHighscore.Modes.Panic, copy.Mode);
                Assert.Equal(h.CheckSum, copy.CheckSum);
            }
            // Keeping only the first five ";"-separated fields must make Decode return false.
            Assert.False(new GameHighscore().Decode(string.Join(";", h.Encode().Split(';').Take(5))));
        }
    }
}
