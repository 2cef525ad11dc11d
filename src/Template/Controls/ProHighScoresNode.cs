/*
 * Draws the high-score table for a ProHighScores selector: a framed panel with 15 rows of
 * position, name, score and level, plus column headers and two lines showing the current location
 * and period filters with their trigger buttons. The constructor builds every mesh once and keeps
 * the row meshes in entries; nothing is added or removed later. On each update, DoUpdate pulls the
 * current page from the selector and rewrites the row texts and both filter lines in place. It
 * then lets the base RenderItem update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Quasar;
using Quasar.Language;
using Quasar.GameUtils.Scores;
using Quasar.Global;
using Quasar.Meshes.Text;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Meshes;
using Quasar.Elements.Cameras;
using AvatarPanic.Scores;
using Quasar.GameUtils.Template;

namespace AvatarPanic.Template.Controls
{
  class ProHighScoresNode : RenderItem
  {
    /// <summary>
    /// Source of the shown page, its base index, location and period; read on every update.
    /// </summary>
    private ProHighScores selector;
    
    /// <summary>
    /// One entry per table row, filled in order by UpdateData; its count of 15 caps how many scores
    /// are shown.
    /// </summary>
    private List<ProHighScoreEntry> entries = new List<ProHighScoreEntry>();
    private TextMesh filterText;
    private TextMesh periodText;

    public ProHighScoresNode(ProHighScores selector)
    {
      Element root = new Element();
      root.Transform.Translation = new Vector3(0, -235, 0);
      this.addChild(root);
      // Scales the panel with the pseudo back buffer height relative to 720: at 720 the ratio is
      // 1, and at 1080 it is (490 + 180) / 490, about 1.37, so the 490-high panel grows by half
      // the extra height.
      float screenRatio = (490 + (Camera2D.PseudoBackBufferHeight - 720) * 0.5f) / 490.0f;

      RenderItem node = new RenderItem();

      HUDRectangle back = new HUDRectangle(new Vector2(700, 490));
      HUDDetailRectangle content = new HUDDetailRectangle(new Vector2(660, 400));
      content.Offset = new Vector2(0, 25);
      HUDDetailRectangle title = new HUDDetailRectangle(new Vector2(660, 58));
      title.Offset = new Vector2(0, -201);
      node.addMesh(back);
      node.addMesh(content);
      node.addMesh(title);
      
      // Rows are 24 units apart: row 0 sits at y 185 and row 14 at y -151, below the header row at
      // 215.
      for (int i = 0; i < 15; i++)
      {
        ProHighScoreEntry entry = new ProHighScoreEntry();
        // Positions are left aligned and scores, levels right aligned, matching the column headers
        // set up below at the same x values, except the score header at 230.
        entry.pos = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-315, 185 - 24 * i), HorizontalAlignment.Left), 8, true);
        entry.score = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(245, 185 - 24 * i), HorizontalAlignment.Right), 40, true);
        entry.gamertag = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-250, 185 - 24 * i), HorizontalAlignment.Left), 40);
        entry.level = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(315, 185 - 24 * i), HorizontalAlignment.Right), 40, true);
        // All four row columns are drawn at 0.7 scale, while the headers use 1.
        entry.pos.Scale = entry.score.Scale = entry.gamertag.Scale = entry.level.Scale = 0.7f;
        entries.Add(entry);
  
        node.addMesh(entry.pos);
        node.addMesh(entry.score);
        node.addMesh(entry.gamertag);
        node.addMesh(entry.level);
      }

      // The filter and period lines start empty and are filled each frame by DoUpdate; the button
      // hints beside them are static text.
      this.filterText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-325, -180), HorizontalAlignment.Left), 20, true);
      node.addMesh(this.filterText);
      this.periodText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-325, -212), HorizontalAlignment.Left), 20, true);
      node.addMesh(this.periodText);

      TextMesh scoreButtonText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-75, -180), HorizontalAlignment.Left), 20);
      scoreButtonText.Text = ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.BUTTON_Y, true) + LanguageExtender.Translate("MY_BEST_SCORE");
      node.addMesh(scoreButtonText);
      TextMesh challengeButtonText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-75, -212), HorizontalAlignment.Left), 20);
      challengeButtonText.Text = ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.DPAD_DOWN, true) + LanguageExtender.Translate("CHALLENGE");
      node.addMesh(challengeButtonText);
      TextMesh instructionsButtonText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(325,-196), HorizontalAlignment.Right), 40);
      instructionsButtonText.Text = LanguageExtender.Translate("HIGH_SCORES_INSTRUCTIONS");
      node.addMesh(instructionsButtonText);

      // The column headers share the variable x, which is reassigned for each new mesh after the
      // previous one has been added to node.
      TextMesh x = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(230, 215), HorizontalAlignment.Right), 40);
      x.Diffuse = GameTemplate.DialogTitleColor;
      x.Text = LanguageManager.Texts["SCORE"];
      node.addMesh(x);
      x = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(315, 215), HorizontalAlignment.Right), 40);
      x.Diffuse = GameTemplate.DialogTitleColor;
      x.Text = LanguageManager.Texts["LEVEL"];
      node.addMesh(x);
      x = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-315, 215), HorizontalAlignment.Left), 40);
      x.Diffuse = GameTemplate.DialogTitleColor;
      x.Text = "#";
      node.addMesh(x);
      x = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1, new Vector2(-250, 215), HorizontalAlignment.Left), 40);
      x.Diffuse = GameTemplate.DialogTitleColor;
      x.Text = LanguageManager.Texts["NAME"];
      node.addMesh(x);

      // The offset and screenRatio apply to the whole node, so the frame, rows and headers all
      // scale together under root's -235 offset.
      node.Transform.Translation = new Vector3(0, -30, 0);
      node.Transform.Scale = new Vector3(screenRatio);

      root.addChild(node);

      this.selector = selector;
    }

    protected override void DoUpdate()
    {
      UpdateData();
      // Setting Length to 0 empties the builder, so the text is rebuilt in place instead of being
      // replaced with a new string.
      filterText.StringBuilder.Length = 0;
      filterText.StringBuilder.Append(ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.BUTTON_LEFT_TRIGGER, true));
      filterText.StringBuilder.Append(LanguageExtender.Translate("SCORE_LOCATION"));
      filterText.StringBuilder.Append(' ');
      // Only the three listed locations get a label; any other value leaves just the trigger
      // symbol and the prefix.
      switch (this.selector.ScoreLocation)
      {
        case ProHighScores.ScoreLocations.Local:
          filterText.StringBuilder.Append(LanguageExtender.Translate("SCORE_LOCATION_LOCAL"));
          break;
        case ProHighScores.ScoreLocations.Global:
          filterText.StringBuilder.Append(LanguageExtender.Translate("SCORE_LOCATION_GLOBAL"));
          break;
        case ProHighScores.ScoreLocations.Friends:
          filterText.StringBuilder.Append(LanguageExtender.Translate("SCORE_LOCATION_FRIENDS"));
          break;
      }

      periodText.StringBuilder.Length = 0;
      periodText.StringBuilder.Append(ButtonInstructions.ButtonToCharacter(ButtonInstructions.InstructionsButtons.BUTTON_RIGHT_TRIGGER, true));
      periodText.StringBuilder.Append(LanguageExtender.Translate("SCORE_PERIOD"));
      periodText.StringBuilder.Append(' ');
      // Same pattern for the period: the right trigger symbol, the SCORE_PERIOD text, a space and
      // then the period name.
      switch (this.selector.ScorePeriod)
      {
        case ScorePeriod.AllTime:
          periodText.StringBuilder.Append(LanguageExtender.Translate("SCORE_PERIOD_ALL_TIME"));
          break;
        case ScorePeriod.Monthly:
          periodText.StringBuilder.Append(LanguageExtender.Translate("SCORE_PERIOD_MONTHLY"));
          break;
        case ScorePeriod.Weekly:
          periodText.StringBuilder.Append(LanguageExtender.Translate("SCORE_PERIOD_WEEKLY"));
          break;
        case ScorePeriod.Daily:
          periodText.StringBuilder.Append(LanguageExtender.Translate("SCORE_PERIOD_DAILY"));
          break;
      }

      base.DoUpdate();
    }

    private void UpdateData()
    {
      // The selector supplies the current page; its first entry belongs at rank BaseIndex + 1.
      List<GameHighscore> hscores = selector.GetEntries();

      int i = 0;
      // Fills as many rows as both lists allow: if the selector returns 20 scores only 15 are
      // shown, and if it returns 4, rows 4 to 14 are cleared below.
      for (; i < Math.Min(entries.Count, hscores.Count); i++)
      {
        ProHighScoreEntry entry = entries[i];
        GameHighscore score = hscores[i];
        // A null score leaves its row's previous texts and colours untouched.
        if (score != null)
        {
          entry.pos.StringBuilder.Length = 0;
          // The rank is page-relative: with BaseIndex 30, the first row reads 31.
          entry.pos.StringBuilder.AppendNumber((selector.BaseIndex + i) + 1);
          entry.pos.StringBuilder.Append('.');
          entry.gamertag.Text = score.Gamer;
          entry.level.StringBuilder.Length = 0;
          entry.level.StringBuilder.AppendNumber(score.Level);
          entry.score.StringBuilder.Length = 0;
          entry.score.StringBuilder.AppendNumber(score.Score, AppendNumberOptions.HasThousandSeparator);

          // Local lists are all white; in global and friends lists, scores flagged IsLocal are
          // tinted with DialogTitleColor.
          if (selector.ScoreLocation == ProHighScores.ScoreLocations.Local)
            entry.pos.Diffuse = entry.level.Diffuse = entry.score.Diffuse = entry.gamertag.Diffuse = Vector3.One;
          else 
            entry.pos.Diffuse = entry.level.Diffuse = entry.score.Diffuse = entry.gamertag.Diffuse = score.IsLocal ? GameTemplate.DialogTitleColor : Vector3.One;
        }     
      }
      // i continues from the filled count, so every remaining row gets empty text.
      for (; i < entries.Count; i++)
      {
        ProHighScoreEntry entry = entries[i];
        entry.pos.Text = "";
        entry.gamertag.Text = "";
        entry.score.Text = "";
        entry.level.Text = "";
      }
    }

    /// <summary>
    /// Adds nothing to the base disposal.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
    }
  }
}
