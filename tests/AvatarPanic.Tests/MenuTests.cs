/*
 * Runs the whole program through GameHelper.Play with pad scripts and checks the text screens it
 * prints. Each script line is one pad step: a direction, A or B, WAIT with a count, or SCREEN to
 * print the current screen; a "2:" prefix sends the step from pad 2. GameHelper.Screens splits the
 * output, and screens[0] is always the main menu shown at start. Later indices follow sections
 * opening and SCREEN lines, as each test's indices show. The settings test runs the program twice
 * with one save folder.
 */
using System.Linq;
using Xunit;

namespace AvatarPanic.Tests
{
    public class MenuTests
    {
        // Pad lines that close the trial notice and reach a main-menu button, Extras' buttons.
        const string Start = "WAIT 5\nA\n";
        /// <summary>
        /// From ARCADE_GAME, two DOWN presses reach How to Play and three reach Extras; the A then
        /// opens it.
        /// </summary>
        const string HowToPlay = Start + "DOWN\nDOWN\nA\n";
        const string Extras = Start + "DOWN\nDOWN\nDOWN\nA\n";

        [Fact]
        public void StartShowsMainMenuWithTrialNotice()
        {
            // No A is sent, so the trial notice is still over the menu when the first screen
            // prints.
            string output = GameHelper.Play("WAIT 5\n");

            Assert.StartsWith("== MainMenuSection (id 0) ==", output);
            Assert.Contains("  > ARCADE_GAME", output);
            Assert.Contains("UNLOCK_FULL", output);
            Assert.Contains("Message: TRIAL_MODE_TITLE", output);
        }

        [Fact]
        public void UnlockBuysNothingAndTrialNoticeShowsOnce()
        {
            // Two UP presses from ARCADE_GAME reach UNLOCK_FULL. Pressing A there leaves the menu
            // in place, as screens[1] shows. Two more UP presses and A open How to Play, and B
            // returns.
            string[] screens = GameHelper.Screens(GameHelper.Play(Start + "UP\nUP\nA\nWAIT 30\nSCREEN\n" + "UP\nUP\nA\nB\n"));

            Assert.Contains("  > UNLOCK_FULL\n    EXIT\n", screens[1]);
            Assert.DoesNotContain("Message:", screens[1]);
            Assert.StartsWith("== HowToPlaySection", screens[2]);
            Assert.StartsWith("== MainMenuSection", screens[3]);
            // Back on the main menu the game is still a trial, yet the notice does not return.
            Assert.Contains("UNLOCK_FULL", screens[3]);
            Assert.DoesNotContain("TRIAL_MODE_TITLE", screens[3]);
        }

        [Fact]
        public void ExitAsksFirstNoStaysYesEnds()
        {
            // B on the main menu, then No; then the Exit button and Yes: the last SCREEN never runs.
            string[] screens = GameHelper.Screens(GameHelper.Play(Start + "B\nSCREEN\nRIGHT\nA\nSCREEN\nUP\nA\nA\nSCREEN\n"));

            Assert.Equal(3, screens.Length);
            // The dialog opens with YES selected, so RIGHT is needed to reach NO before A.
            Assert.Contains("Dialog: EXIT\n  EXIT_PROMPT\n  > YES\n    NO\n", screens[1]);
            Assert.StartsWith("== MainMenuSection", screens[2]);
            Assert.DoesNotContain("Dialog:", screens[2]);
        }

        [Fact]
        public void HowToPlayTurnsElevenPagesAndGoesBack()
        {
            // Eleven presses of RIGHT: the last one finds no page after 11.
            string right = string.Concat(Enumerable.Repeat("RIGHT\n", 11));
            // screens[1] is the section as it opens, screens[2] is after the eleven presses,
            // screens[3] is after LEFT and screens[4] is the menu after B.
            string[] screens = GameHelper.Screens(GameHelper.Play(HowToPlay + right + "SCREEN\nLEFT\nSCREEN\nB\n"));

            Assert.Contains("Layout: HOW_TO_PLAY\n  Page 1/11\n  HOW_TO_PLAY_0\n", screens[1]);
            Assert.Contains("  Page 11/11\n  HOW_TO_PLAY_10\n", screens[2]);
            Assert.Contains("  Page 10/11\n  HOW_TO_PLAY_9\n", screens[3]);
            Assert.StartsWith("== MainMenuSection", screens[4]);
        }

        [Fact]
        public void ExtrasListsItsMenusAndBGoesBack()
        {
            string[] screens = GameHelper.Screens(GameHelper.Play(Extras + "B\n"));

            // SETTINGS is selected first, so the following A in other tests opens Settings, and
            // DOWN presses move to the entries below it.
            Assert.Contains("Layout: EXTRAS_TITLE\n  > SETTINGS\n    HIGH_SCORES\n    CREDITS\n    OTHER_GAMES\n  [A] OK  [B] BACK\n", screens[1]);
            Assert.StartsWith("== MainMenuSection", screens[2]);
        }

        [Fact]
        public void SettingsAreSavedAndShownAtNextStart()
        {
            string save = GameHelper.NewSaveRoot();
            // Sound is at 100% and cannot go higher; music one step down; vibration and sharing wrap to OFF.
            string[] screens = GameHelper.Screens(GameHelper.Play(Extras + "A\nRIGHT\nDOWN\nLEFT\nDOWN\nRIGHT\nDOWN\nLEFT\nSCREEN\nB\n", save));

            // screens[2] is Settings as it opens. screens[3] comes from the SCREEN line, with the
            // cursor on the fourth row after three DOWN presses. 100% to 90% is a single LEFT.
            Assert.Contains("    AUDIO_VOLUME: < 100% >\n    MUSIC_VOLUME: < 90% >\n    VIBRATION: < OFF >\n  > P2P_SCORES: < OFF >\n", screens[3]);
            Assert.StartsWith("== ExtrasSection", screens[4]);

            // The same save folder is passed again, so this second process must read the values
            // written by the first.
            string next = GameHelper.LastScreen(GameHelper.Play(Extras + "A\n", save));

            Assert.Contains("VIBRATION: < OFF >\n    P2P_SCORES: < OFF >\n", next);
        }

        [Theory]
        [InlineData("DOWN\nDOWN\n", "CreditsSection", "Page 1/7\n  Lorrevia Studios\n", "Page 2/7\n  Aaron Sample (CodeFox)\n")]
        [InlineData("DOWN\nDOWN\nDOWN\n", "OtherGamesSection", "Page 1/11\n  Little Racers\n", "Page 2/11\n  Wool\n")]
        public void ExtrasPagesShowEntriesAndGoBack(string moves, string section, string first, string second)
        {
            // screens[2] is the page section as it opens, screens[3] is its second page after
            // RIGHT and screens[4] is Extras after B.
            string[] screens = GameHelper.Screens(GameHelper.Play(Extras + moves + "A\nRIGHT\nSCREEN\nB\n"));

            Assert.StartsWith("== " + section, screens[2]);
            Assert.Contains(first, screens[2]);
            Assert.Contains(second, screens[3]);
            Assert.StartsWith("== ExtrasSection", screens[4]);
        }

        [Fact]
        public void OnlyThePadThatOpenedAMenuDrivesIt()
        {
            // Pad 2 opens How to Play; pad 1's RIGHT and B are ignored there, pad 2's B goes back.
            string[] screens = GameHelper.Screens(GameHelper.Play("WAIT 5\n2:A\n2:DOWN\n2:DOWN\n2:A\nRIGHT\nB\nSCREEN\n2:B\n"));

            // screens[1] is How to Play opening; screens[2], taken after pad 1's RIGHT and B,
            // still shows its first page.
            Assert.Contains("Page 1/11", screens[2]);
            Assert.StartsWith("== HowToPlaySection", screens[2]);
            Assert.StartsWith("== MainMenuSection", screens[3]);
        }
    }
}
