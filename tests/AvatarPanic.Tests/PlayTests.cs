/*
 * Plays the whole game headless from newline-separated input scripts through GameHelper.Play and
 * checks the text dumps of its screens. A few tests instead build a Stage with StageHelper and
 * attach a StageScene to it directly. Scripts are assembled from shared prefixes: Arcade or Panic
 * picks the mode, JoinAndStart puts pad 1 into play, and each test appends its own input.
 * GameHelper.Screens returns the dumps in capture order, so an index such as screens[4] depends on
 * every capture before it. Assertions find a section by its "== Name" header and read its "Text:",
 * "Layout:" and "Dialog:" lines.
 */
using System;
using System.Globalization;
using System.Linq;
using AvatarPanic.Items.Game;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Scenes;
using Xunit;

namespace AvatarPanic.Tests
{
    public class PlayTests
    {
        // Close the trial notice, then Arcade Game or Panic Game.
        const string Arcade = "WAIT 5\nA\nA\n";
        /// <summary>
        /// The same as Arcade with a DOWN before the second A, so it picks the entry below Arcade
        /// Game.
        /// </summary>
        const string Panic = "WAIT 5\nA\nDOWN\nA\n";

        // Pad 1 joins; the 5 s join countdown and the stage's start countdown run out.
        const string JoinAndStart = "A\nWAIT 370\n";

        // On level 1 (one size-2 ball) two steps left, then shooting every 6 frames clears it in
        // about 62 shots.
        static readonly string ClearLevel1 = JoinAndStart + "LEFT 8\n" + Repeat("X\nWAIT 4\n", 70);

        /// <summary>
        /// Concatenates count copies of lines. For example, Repeat("X\nWAIT 4\n", 70) gives 70
        /// shots and 140 script lines.
        /// </summary>
        static string Repeat(string lines, int count)
        {
            return string.Concat(Enumerable.Repeat(lines, count));
        }

        /// <summary>
        /// Returns the first dump whose header starts with the section name. Array.Find returns
        /// null when no dump matches.
        /// </summary>
        static string Screen(string[] screens, string header)
        {
            return Array.Find(screens, s => s.StartsWith("== " + header));
        }

        [Fact]
        public void PlayerSelectStartsTheGameWithTheJoinedPads()
        {
            // Pad 1 joins with A, pad 2 with START, pad 3 joins and leaves; once playing, pad 3's
            // START is ignored and pad 2's pauses.
            string[] screens = GameHelper.Screens(GameHelper.Play(Arcade
                + "A\n2:START\n3:A\n3:B\nSCREEN\nWAIT 200\nSCREEN\nWAIT 200\n3:START\nSCREEN\n2:START\nSCREEN\n"));

            // Pad 3 joined and then left with B, so only P1 and P2 show as joined, and the
            // countdown starts at 5.
            Assert.Contains("Players: P1 joined | P2 joined | P3 - | P4 -\n  Starts in: 5\n", screens[2]);
            // After WAIT 200 the join countdown text has dropped to 2.
            Assert.Contains("Text: GAME_STARTS_IN 2\n", screens[3]);
            Assert.StartsWith("== LoadingSection", screens[4]);
            Assert.StartsWith("== StageSection", screens[5]);
            // Pad 3 is not in the game, so its START opens no pause layout.
            Assert.DoesNotContain("PAUSE_TITLE", screens[6]);
            // Pad 2 joined, so its START pauses the game with RESUME selected.
            Assert.Contains("Layout: PAUSE_TITLE\n  > RESUME\n", screens[7]);
        }

        [Fact]
        public void BOnPlayerSelectLeavesThenGoesBackToMainMenu()
        {
            // The first B takes pad 1 back out. WAIT 400 shows that the screen stays on player
            // select with nobody joined. The second B, on the empty screen, returns to the main
            // menu.
            string[] screens = GameHelper.Screens(GameHelper.Play(Arcade + "A\nB\nWAIT 400\nSCREEN\nB\n"));

            Assert.StartsWith("== PlayerSelectSection", screens[2]);
            Assert.Contains("Players: P1 - | P2 - | P3 - | P4 -\n", screens[2]);
            Assert.StartsWith("== MainMenuSection", screens[3]);
        }

        [Fact]
        public void LoadingHandsOnTheFirstCampaignStage()
        {
            string[] screens = GameHelper.Screens(GameHelper.Play(Arcade + JoinAndStart + "SCREEN\n"));

            Assert.Contains("Text: LOADING\n", Screen(screens, "LoadingSection"));
            // The stage opens with the READY_GO text.
            Assert.Contains("Text: READY_GO\n", screens[3]);
            // Level 1 of the campaign: 60 s on the clock, three lives, no score.
            Assert.Contains("Text: 0\nText: x3\nText: 1\nText: 01:00\n", screens[4]);
        }

        [Fact]
        public void StageShowsScorePopUpAndHUD()
        {
            // The third shot splits the ball.
            string screen = GameHelper.LastScreen(GameHelper.Play(Arcade + JoinAndStart + "LEFT 8\n" + Repeat("X\nWAIT 4\n", 6) + "SCREEN\n"));

            Assert.StartsWith("== StageSection", screen);
            // The +300 pop-up and the 300 total come from the splitting shot. Lives are still x3,
            // the level is 1, and the clock has moved from 01:00 to 00:59.
            Assert.Contains("Text: +300\nText: 300\nText: x3\nText: 1\nText: 00:59\n", screen);
        }

        [Fact]
        public void StageSceneKeepsEnemiesPresentFromTheStart()
        {
            // The ghost is spawned by LoadLevel, before the scene exists; a reset removes it and
            // spawns it again.
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><Enemies><Enemy type=\"Ghost\" position=\"2,0\"/></Enemies><PowerUps chance=\"0\"/>"));
            // The scene is created after LoadLevel has already spawned the ghost, so it has to
            // show enemies that exist at construction as well as later spawns.
            StageScene scene = new StageScene(stage);

            stage.ResetStage();

            // Exactly one item means the removed ghost's item left the scene when the respawned
            // one was added.
            Assert.Single(scene.Elements.OfType<EnemyItem>());
        }

        [Fact]
        public void ZeroGravityAndBonusBallItemsAddOneShaderSlot()
        {
            Stage stage = StageHelper.Start(StageHelper.Level("<Platforms/><Stairs/><Balls>"
                + "<Ball position=\"5,5\" size=\"2\" movementType=\"ZeroGravity\" weight=\"1\"/>"
                + "<Ball position=\"15,5\" size=\"2\" extraFeatures=\"Bonus\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            BallItem[] items = new StageScene(stage).Elements.OfType<BallItem>().ToArray();

            Assert.Equal(2, items.Length);
            // Each ball item's first material ends up with 3 float parameters, both for a
            // ZeroGravity ball and for a Bonus ball.
            Assert.All(items, item => Assert.Equal(3, item.Mesh.FirstMaterial.FloatParameters.Count));
        }

        [Fact]
        public void DisposedStageSceneIgnoresLaterStageEvents()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms><Platform position=\"5,5\" width=\"3\" height=\"0.5\" canBreak=\"true\"/></Platforms><Stairs/>"
                + "<Balls><Ball position=\"15,5\" size=\"1\" extraFeatures=\"Hard\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            // The scene is disposed at once, so the events raised below reach no live scene.
            new StageScene(stage).Dispose();

            // Two hits on the Hard size-1 ball and then the platform break raise stage events the
            // disposed scene had subscribed to. The test fails if handling any of them throws.
            stage.Balls[0].Hit(stage.Players[0], true);
            stage.Balls[0].Hit(stage.Players[0], true);
            stage.Platforms[0].Break(stage.Players[0]);
            StageHelper.Run(stage, 1);

            // After one tick the broken platform is gone from the stage.
            Assert.Empty(stage.Platforms);
        }

        [Fact]
        public void ClearedLevelShowsStageClearThenLoadsTheNextLevel()
        {
            // ClearLevel1 empties level 1. WAIT 400 and WAIT 80 then carry the run through the
            // clear panel and the loading screen into level 2.
            string[] screens = GameHelper.Screens(GameHelper.Play(Arcade + ClearLevel1 + "SCREEN\nWAIT 400\nWAIT 80\nSCREEN\n"));

            string panel = screens[4];
            Assert.Contains("Text: STAGE_CLEAR\n", panel);
            // Keeps the "Text:" lines whose seventh character is a digit and parses them without
            // thousands commas; for example, "Text: 1,540" becomes 1540.
            long[] rows = panel.Split('\n').Where(l => l.StartsWith("Text: ") && char.IsDigit(l[6]))
                .Select(l => long.Parse(l.Substring(6).Replace(",", ""))).ToArray();
            // Level score, time score (70 a second left), total.
            Assert.Equal(3, rows.Length);
            // The time score must be positive and a whole multiple of 70.
            Assert.True(rows[1] > 0 && rows[1] % 70 == 0);
            Assert.Equal(rows[0] + rows[1], rows[2]);
            Assert.StartsWith("== LoadingSection", screens[5]);
            // Level 2's HUD starts from the carried total, formatted as N0 in the invariant
            // culture (12345 becomes "12,345"), with lives still x3 and level 2.
            Assert.Contains("Text: " + rows[2].ToString("N0", CultureInfo.InvariantCulture) + "\nText: x3\nText: 2\n", screens[7]);
        }

        [Theory]
        [InlineData(Arcade, "A", "LoadingSection")]
        [InlineData(Panic, "B", "MainMenuSection")]
        public void GameOverShowsScoreAndRankingThenRetryOrExit(string mode, string button, string next)
        {
            // Standing still, the balls take every life.
            string[] screens = GameHelper.Screens(GameHelper.Play(mode + JoinAndStart + "WAIT 6000\nSCREEN\n" + button + "\n"));

            // Even a score of 0 shows the full panel with the rank 1st and the retry/exit prompt.
            Assert.Contains("Text: TOTAL_SCORE\nText: WORLD_RANKING\nText: 0\nText: 1st\nText: GAME_OVER\nText: [A] RETRY   [B] EXIT\n", screens[4]);
            // Per row: A in Arcade retries through loading, and B in Panic exits to the main menu.
            Assert.StartsWith("== " + next, screens[5]);
        }

        [Fact]
        public void StartPausesBResumesExitYesLeaves()
        {
            // START pauses and B resumes, and WAIT 30 lets the layout close. START, DOWN and A
            // then open the exit dialog, and the final A confirms YES.
            string[] screens = GameHelper.Screens(GameHelper.Play(Arcade + JoinAndStart
                + "START\nSCREEN\nB\nWAIT 30\nSCREEN\nSTART\nDOWN\nA\nSCREEN\nA\n"));

            Assert.Contains("Layout: PAUSE_TITLE\n  > RESUME\n    EXIT\n", screens[4]);
            // The HUD's lives text is hidden while the pause layout is open.
            Assert.DoesNotContain("Text: x3", screens[4]);
            Assert.DoesNotContain("PAUSE_TITLE", screens[5]);
            Assert.Contains("Text: x3\n", screens[5]);
            // Choosing EXIT opens a confirmation dialog with YES preselected.
            Assert.Contains("  > EXIT\n  [A] OK  [B] BACK\nDialog: EXIT\n  EXIT_STAGE_PROMPT\n  > YES\n    NO\n", screens[6]);
            Assert.StartsWith("== MainMenuSection", screens[7]);
        }

        [Fact]
        public void TrialEndsPanicAtLevel8YesBuysNothingNoLeaves()
        {
            // Four pads spread out and shoot until Panic reaches level 8 (105 balls destroyed).
            // No start or setting reaches level 8 sooner, and the ball spawns draw from a randomly
            // seeded stream, so a run may lose its lives first: up to three runs.
            string script = Panic + "A\n2:A\n3:A\n4:A\nWAIT 420\nLEFT+2:RIGHT+3:LEFT+4:RIGHT 9\n3:LEFT+4:RIGHT 17\n"
                + Repeat("X+2:X+3:X+4:X\nWAIT 3\n", 1500) + "SCREEN\nA\nWAIT 40\nSCREEN\nRIGHT\nA\n";
            string[] screens = null;
            // Runs the script again while the third-to-last dump lacks the trial dialog, for at
            // most three runs. screens[^3] is the dump taken before the final A, WAIT 40 and
            // SCREEN.
            for (int run = 0; run < 3 && (screens == null || !screens[^3].Contains("TRIAL_ENDED_TITLE")); run++)
            {
                screens = GameHelper.Screens(GameHelper.Play(script));
            }

            string dialog = "Dialog: TRIAL_ENDED_TITLE\n  TRIAL_ENDED\n  > YES\n    NO\n";
            // The trial dialog appears on top of the pause layout.
            Assert.Contains("Layout: PAUSE_TITLE\n", screens[^3]);
            Assert.Contains(dialog, screens[^3]);
            // After A on YES, the same dialog is still showing, so nothing has changed.
            Assert.Contains(dialog, screens[^2]);
            // RIGHT moves to NO, and A leaves for the main menu.
            Assert.StartsWith("== MainMenuSection", screens[^1]);
        }
    }
}
