/*
 * Runs the main menu. Its buttons start an arcade or panic setup and go to mode selection, open
 * how-to-play or extras, start a purchase in trial mode, or prompt to exit. The constructor clears
 * stored input indices and InitSection clears game manager state, so each menu visit starts
 * without a previous session. In trial mode an unlock button is added, and the trial message is
 * shown only once while the program runs. MainLoop then checks whether the trial has ended and
 * removes the unlock button once. Both cancel and the exit button open a yes/no dialog whose Yes
 * ends the game.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar;
using Quasar.Textures;
using Quasar.Global;
using Quasar.Scenes;
using Quasar.Input;
using Quasar.Language;
using Quasar.Shaders;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using AvatarPanic.Config;
using AvatarPanic.Items;
using AvatarPanic.Logic.Mode.Campaign;
using Quasar.GameUtils.Logic.Mode;
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Template;


namespace AvatarPanic.Sections
{
    /// <summary>
    /// Menú principal
    /// </summary>
    class MainMenuSection : GUISection
    {
        public const int ID = (int)Sections.MainMenu;

        /// <summary>
        /// Path of the unlock button as group id plus button id, used to find and remove it.
        /// </summary>
        const string UnlockButton="MainMenuGroup/Unlock";
        /// <summary>
        /// Static, so the trial message appears once across all instances of this menu rather than
        /// on every visit.
        /// </summary>
        static bool shownTrialMessage;
        /// <summary>
        /// True whenever there is no unlock button to remove. It starts true and is cleared only
        /// when the trial button is added.
        /// </summary>
        bool purchaseButtonRemoved = true;

        public MainMenuSection()
            : base((int)Sections.MainMenu, new Layout("", LanguageManager.Texts["MAIN_MENU"], ExtendedGameTemplate.Template))
        {
            // Clears stored input indices. The how-to-play and extras buttons set the pressing
            // player's index again before leaving.
            InputManager.ClearIndices();
            Group g = new Group(Layout);
            g.SetId("MainMenuGroup");
            AddButton(g, "ArcadeGame", LanguageExtender.Translate("ARCADE_GAME"), ArcadeButtonClick);
            AddButton(g, "PanicGame", LanguageExtender.Translate("PANIC_GAME"), PanicButtonClick);
            AddButton(g, "HowToPlay", LanguageExtender.Translate("HOW_TO_PLAY"), HowToPlayButtonClick);
            AddButton(g, "Extras", LanguageExtender.Translate("EXTRAS"), ExtrasButtonClick);
            // The unlock button exists only in trial mode. Clearing purchaseButtonRemoved tells
            // CheckPurchaseButton it must look for the button later.
            if (PlatformInterface.Instance.IsTrial)
            {
                AddButton(g, "Unlock", LanguageExtender.Translate("UNLOCK_FULL"), PurchaseButtonClick);
                purchaseButtonRemoved = false;
            }
            AddButton(g, "Exit", LanguageExtender.Translate("EXIT"), ExitButtonClick);
            Layout.AddControl(g);

            ButtonInstructions bis = new ButtonInstructions(Layout);
            bis.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(TemplateButtons.OK, LanguageExtender.Translate("OK")));
            Layout.AddControl(bis);

            Layout.OnCancel += OnCancel;

            if (PlatformInterface.Instance.IsTrial && !shownTrialMessage)
            {
                // The info text is a format string with the lowercase game title inserted at {0}.
                Layout.ShowMessage(LanguageExtender.Translate("TRIAL_MODE_TITLE"), string.Format(LanguageExtender.Translate("TRIAL_MODE_INFO_{0}"), LanguageExtender.Translate("GAME_TITLE_LOWCASE")));
                shownTrialMessage = true;
            }
        }

        public override void InitSection()
        {
            // Clears any setup left from a previous game. The arcade and panic buttons install a
            // new one before mode selection.
            GameManager.Clear();
            base.InitSection();
        }

        bool OnCancel(Layout layout, PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);
            return true;
        }
        
        void ExitButtonClick(Button button, PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);
        }
               
        void PromptExit(PlayerIndex whoPressed)
        {
            // OnExitDialog receives the answer. Only Yes ends the game, and No leaves the menu as
            // it was.
            Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"], DialogOptions.YesNo, OnExitDialog);
        }

        void HowToPlayButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Records which pad pressed the button before leaving the menu.
            InputManager.SetIndex(whoPressed);
            ((BaseGame)Engine.Game).NextGameSection = new HowToPlaySection(Id);
        }

        void ExtrasButtonClick(Button button, PlayerIndex whoPressed)
        {
            InputManager.SetIndex(whoPressed);
            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.Extras;
        }

        void OnExitDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
            {
                ((BaseGame)Engine.Game).FinishGame();
            }
        }

        void ArcadeButtonClick(Button button, PlayerIndex whoPressed)
        {
            CampaignGameSetup setup = new CampaignGameSetup();
            // The setup type installed here is the only difference from PanicButtonClick. Both go
            // to the same mode selection section.
            GameManager.SetSetup(setup);
            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.ModeSelect;
        }

        void PanicButtonClick(Button button, PlayerIndex whoPressed)
        {
            PanicGameSetup setup = new PanicGameSetup();
            GameManager.SetSetup(setup);
            ((BaseGame)Engine.Game).NextGameSectionId = (int)Sections.ModeSelect;
        }

        void CheckPurchaseButton()
        {
            // Runs every frame but acts only once: after a purchase ends trial mode, it removes
            // the unlock button and sets the flag so the check stops.
            if (!purchaseButtonRemoved)
            {
                if (!PlatformInterface.Instance.IsTrial)
                {
                    Control c = Layout.GetControl(UnlockButton);
                    // The null check lets the flag still be set if the button is already gone.
                    if (c != null)
                    {
                        Layout.Remove(UnlockButton);
                    }
                    purchaseButtonRemoved = true;
                }
            }
        }

        public void PurchaseButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Purchase is handled by the platform. The menu learns of success only through the
            // per-frame IsTrial check in CheckPurchaseButton.
            PlatformInterface.Instance.TryBuy(whoPressed, Layout);
        }

        public override void MainLoop()
        {
            Player.SetPresence((int)GamerPresenceMode.ParaPanique_MainMenu);
            // Checked before the base loop runs, on every frame this menu is active.
            CheckPurchaseButton();
            base.MainLoop();
        }
    }
}
