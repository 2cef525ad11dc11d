/*
 * Shows a menu with two selectors, game mode and player count from 1 to 4, which set the score
 * organizer's filters and then open the high score list. Both selectors start from the organizer's
 * current filters, so returning here shows the last choice. Interacting with either selector
 * writes both values back and switches to the list section. Cancelling from the group or the
 * layout, or the back button handler, returns to the extras screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Input;
using Quasar.Language;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Player;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using AvatarPanic.Config;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using AvatarPanic.Template;
using AvatarPanic.Scores;


namespace AvatarPanic.Sections
{
    /// <summary>
    /// Pantalla de elección de high scores
    /// </summary>
    internal class HighscoresSelectSection : GUISection
    {
        public const int ID = (int)Sections.Highscores;

        /// <summary>
        /// Kept as fields so OnInteraction can read both current options whichever selector fired.
        /// </summary>
        Selector modeSelector, numPlayersSelector;

        public HighscoresSelectSection()
            : base((int)Sections.Highscores, new Layout("", LanguageManager.Texts["HIGH_SCORES"], ExtendedGameTemplate.Template))
        {
            Group g = new Group(Layout);
            g.SetId("MainMenuGroup");

            modeSelector = AddSelector(g, "Mode", LanguageExtender.Translate("MODE"), true);
            // Option values are the GameHighscore.Modes numbers, so OnInteraction can cast
            // CurrentOption straight back to a mode.
            modeSelector.addOption((int)GameHighscore.Modes.Panic, LanguageExtender.Translate("PANIC"));
            modeSelector.addOption((int)GameHighscore.Modes.Tour, LanguageExtender.Translate("ARCADE"));
            // Preselects the stored filter so the screen reopens on the last choice.
            modeSelector.CurrentOption = (int)GameP2PScoreManager.Instance.ScoreOrganizer.ModeFilter;
            modeSelector.OnInteraction += OnInteraction;

            numPlayersSelector = AddSelector(g, "NumPlayers", LanguageExtender.Translate("PLAYERS"), true);
            // Each option's value equals its player count, so CurrentOption is the count itself,
            // e.g. the third option stores 3.
            for (int i = 1; i <= 4; i++)
            {
                numPlayersSelector.addOption(i, GameMath.IntToString(i));
            }
            // The stored count must be one of 1 to 4, the only values offered above.
            numPlayersSelector.CurrentOption = GameP2PScoreManager.Instance.ScoreOrganizer.NumPlayersFilter;
            numPlayersSelector.OnInteraction += OnInteraction;
            
            g.OnCancel += GroupCancel;

            Layout.AddControl(g);

            ButtonInstructions bis = new ButtonInstructions(Layout);
            bis.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(TemplateButtons.OK, LanguageExtender.Translate("OK")));
            bis.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(TemplateButtons.Cancel, LanguageExtender.Translate("BACK")));
            Layout.AddControl(bis);

            Layout.OnCancel += LayoutCancel;
        }

        /// <summary>
        /// Ignores which control and player fired. It reads both selectors so the two filters are
        /// always written together.
        /// </summary>
        void OnInteraction(Button arg1, PlayerIndex arg2)
        {
            GameHighscore.Modes mode = (GameHighscore.Modes)modeSelector.CurrentOption;
            int numPlayers = numPlayersSelector.CurrentOption;

            // Filters are stored before the section switch so the list shown next is built with
            // them.
            GameP2PScoreManager.Instance.ScoreOrganizer.ModeFilter = mode;
            GameP2PScoreManager.Instance.ScoreOrganizer.NumPlayersFilter = numPlayers;

            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.Highscores_List;
        }

        /// <summary>
        /// Salir
        /// </summary>
        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        /// <summary>
        /// Salir
        /// </summary>
        public bool GroupCancel(Group group, PlayerIndex whoPressed)
        {
            // Both cancel paths and the back button lead to Back, which targets the extras section
            // rather than the main menu.
            Back();
            return true;
        }

        /// <summary>
        /// Volver
        /// </summary>
        public void BackButtonClick(Button button, PlayerIndex whoPressed)
        {
            Back();
        }

        /// <summary>
        /// Volver atrás en el selector de secciónes
        /// </summary>
        void Back()
        {
            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.Extras;
        }

        public override void MainLoop()
        {
            // Presence is set on every pass of the loop while this screen is active.
            Player.SetPresence((int)GamerPresenceMode.ParaPanique_HighscoresList);
            base.MainLoop();
        }

    }
}
