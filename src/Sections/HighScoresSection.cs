/*
 * Shows the high-score screen as a GUI section: a ProHighScores control and a back-button hint
 * inside a layout titled with the HIGH_SCORES text. Cancelling from either the control or the
 * layout sends the game back to the main menu by setting NextGameSectionId. Each MainLoop pass
 * shows a warning message if the config says it hasn't been shown yet, and sets the player
 * presence to menus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Quasar;
using Quasar.Global;
using Quasar.Language;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Meshes;
using Quasar.Meshes.Text;
using Quasar.Elements.Cameras;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using AvatarPanic.Scores;
using AvatarPanic.Template;
using AvatarPanic.Template.Controls;
using AvatarPanic.Config;

namespace AvatarPanic.Sections
{
  class HighScoresSection : GUISection
  {
    public const int ID = (int)GameSectionsE.GameSectionsEx.HighScoresGame;

    private ProHighScores highScores;

    public HighScoresSection()
      : base((int)GameSectionsE.GameSectionsEx.HighScoresGame, new Layout("", LanguageManager.Texts["HIGH_SCORES"],  ExtendedGameTemplate.Template))
    {
      this.highScores = new ProHighScores(Layout);
      this.highScores.OnCancel += new Action<ProHighScores, PlayerIndex>(highScores_OnCancel);
      this.Layout.AddControl(this.highScores);

      ButtonInstructions buttonInstructions = new ButtonInstructions(this.Layout);
      buttonInstructions.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.BUTTON_BACK, LanguageExtender.Translate("BACK")));
      this.Layout.AddControl(buttonInstructions);

      this.Layout.OnCancel += new Func<Layout, PlayerIndex, bool>(OnCancel);
    }

    void highScores_OnCancel(ProHighScores arg1, PlayerIndex arg2)
    {
      GoBack();
    }

    private void ShowWarning()
    {
      this.Layout.ShowMessage(LanguageExtender.Translate("HIGH_SCORES"),
          string.Format(LanguageExtender.Translate("HIGH_SCORES_WARNING_{0}"),  LanguageExtender.Translate("GAME_TITLE_LOWCASE")));
      // Records in GameConfig that the warning was shown, so the check in MainLoop stops
      // triggering it.
      GameConfig.HighScoresWarningIsShown();
    }

    private bool OnCancel(ProHighScores ph, PlayerIndex whoPressed)
    {
      GoBack();
      return true;
    }

    private bool OnCancel(Layout layout, PlayerIndex whoPressed)
    {
      GoBack();
      return true;
    }

    /// <summary>
    /// Only requests the switch to the main menu; the change itself is left to whatever reads
    /// NextGameSectionId.
    /// </summary>
    private void GoBack()
    {
      ((BaseGame)Engine.Game).NextGameSectionId = (int)GameSectionsE.GameSectionsEx.MainMenu;
    }

    public override void MainLoop()
    {
      // Runs every frame, so the warning depends on the config flag set in ShowWarning to appear
      // only once.
      if (!GameConfig.HighScoresWarningShown)
      {
        this.ShowWarning();
      }
      Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.AtMenus);
      base.MainLoop();
    }

    public override void Dispose()
    {
      base.Dispose();
    }
  }
}
