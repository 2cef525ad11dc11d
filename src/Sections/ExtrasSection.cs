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


namespace AvatarPanic.Sections
{
    /// <summary>
    /// Pantalla de extras
    /// </summary>
    internal class ExtrasSection : GUISection
    {
        public const int ID = (int)Sections.Extras;

        /// <summary>
        /// Sub-menu linking to settings, high scores, credits and other games; cancel returns to
        /// the main menu.
        /// </summary>
        public ExtrasSection()
            : base((int)Sections.Extras, new Layout("", LanguageManager.Texts["EXTRAS_TITLE"], ExtendedGameTemplate.Template))
        {
            Group g = new Group(Layout);
            g.SetId("MainMenuGroup");

            AddButton(g, "Settings", LanguageExtender.Translate("SETTINGS"), SettingsButtonClick);
            AddButton(g, "HighScores", LanguageExtender.Translate("HIGH_SCORES"), HighScoresButtonClick);
            AddButton(g, "Credits", LanguageExtender.Translate("CREDITS"), CreditsButtonClick);
            AddButton(g, "OtherGames", LanguageExtender.Translate("OTHER_GAMES"), OtherGamesButtonClick);
            // Cancel is hooked on both the group and the layout, so the back button leaves the
            // screen whichever one handles it.
            g.OnCancel += GroupCancel;

            Layout.AddControl(g);

            ButtonInstructions bis = new ButtonInstructions(Layout);
            bis.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(TemplateButtons.OK, LanguageExtender.Translate("OK")));
            bis.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(TemplateButtons.Cancel, LanguageExtender.Translate("BACK")));
            Layout.AddControl(bis);

            Layout.OnCancel += LayoutCancel;
        }

        /// <summary>
        /// Salir
        /// </summary>
        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            // Returning true marks the cancel as handled.
            return true;
        }

        /// <summary>
        /// Salir
        /// </summary>
        public bool GroupCancel(Group group, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        /// <summary>
        /// Volver
        /// </summary>
        public void BackButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Nothing in this class wires this handler to a button.
            Back();
        }

        /// <summary>
        /// Volver atrás en el selector de secciónes
        /// </summary>
        void Back()
        {
            ((BaseGame)Engine.Game).GoToMainMenu();
        }

        /// <summary>
        /// Hacer click en el botón para ir a la configuración
        /// </summary>
        void SettingsButtonClick(Button button, PlayerIndex whoPressed)
        {
            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.Settings;
        }

        /// <summary>
        /// Hacer click en el botón para ir a los high scores
        /// </summary>
        void HighScoresButtonClick(Button button, PlayerIndex whoPressed)
        {
            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.Highscores;
        }

        /// <summary>
        /// Hacer click en el botón para ir a los otros juegos
        /// </summary>
        public void OtherGamesButtonClick(Button button, PlayerIndex whoPressed)
        {
            ((BaseGame)Engine.Game).NextGameSection = new OtherGamesSection(Id);
        }

        /// <summary>
        /// Hacer click en el botón para ir a los créditos
        /// </summary>
        public void CreditsButtonClick(Button button, PlayerIndex whoPressed)
        {
            ((BaseGame)Engine.Game).NextGameSection = new CreditsSection(Id);
        }

        /// <summary>
        /// Presence is set every frame and reports the main-menu mode even on this screen.
        /// </summary>
        public override void MainLoop()
        {
            Player.SetPresence((int)GamerPresenceMode.ParaPanique_MainMenu);
            base.MainLoop();
        }

    }
}
