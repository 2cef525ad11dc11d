/*
 * Shows the new-game player selection screen, with a timed PlayerSelect control and hints for the
 * Start and Down buttons. Accepting stores the valid players in the current CommonGameSetup,
 * starts the game and moves to the Loading section, while cancelling returns to the main menu.
 * Both handlers change screens by setting NextGameSectionId on the running game.
 */
using System.Collections.Generic;
using AvatarPanic.Logic.Mode;
using AvatarPanic.Template;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Global;
using Global = Quasar.Global;
using Quasar.Language;

namespace AvatarPanic.Sections
{
    class PlayerSelectSection : GUISection
    {
        public const int ID = ExtendedGameState.PlayerSelect;

        PlayerSelect playerSelect;

        public PlayerSelectSection()
            : base(ID, new Layout("PlayerSelect", LanguageExtender.Translate("NEW_GAME"), ExtendedGameTemplate.Template))
        {
            playerSelect = new PlayerSelect(Layout);
            playerSelect.PlayerLevel = PlayerLevel.Player;
            playerSelect.HasTimeout = true;
            playerSelect.OnAccept += playerSelect_OnAccept;
            playerSelect.OnCancel += playerSelect_OnCancel;
            Layout.AddControl(playerSelect);

            var buttonInstructions = new ButtonInstructions(Layout);
            buttonInstructions.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.Start, LanguageExtender.Translate("SIGN_IN")));
            buttonInstructions.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.Down, LanguageExtender.Translate("BACK")));
            Layout.AddControl(buttonInstructions);
        }

        private bool playerSelect_OnCancel(PlayerSelect playerSelect)
        {
            ((BaseGame)Global.Engine.Game).NextGameSectionId = (int)Sections.MainMenu;

            return true;
        }

        private bool playerSelect_OnAccept(PlayerSelect playerSelect)
        {
            CommonGameSetup setup = GameManager.CurrentSetup as CommonGameSetup;

            // Players are stored in the setup before StartGame runs, so the started game has the
            // chosen players.
            setup.SetPlayers(playerSelect.ValidPlayers);

            GameManager.StartGame();
            ((BaseGame)Global.Engine.Game).NextGameSectionId = (int)Sections.Loading;

            return true;
        }

    }
}
