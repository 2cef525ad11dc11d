// Stand-in for the engine's main loop and screen (Quasar.Global): scripted pads in, text screen out.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.Input;
using Quasar.Meshes;

namespace Quasar.Global
{
    /// <summary>
    /// Runs a game: start-up, then frames of 1/60 s driven by pad steps read one a line.
    /// Steps (case-insensitive): a button (A B X Y START BACK LB RB LT RT UP DOWN LEFT RIGHT),
    /// optionally "2:"…"4:" for another pad, several joined by "+", with an optional count of frames
    /// to hold; each press is followed by one released frame. "WAIT n" runs n frames with nothing
    /// held, "SCREEN" prints the screen; empty and "#" lines are skipped.
    /// </summary>
    internal class GameRunner
    {
        /// <summary>Length of a frame in seconds.</summary>
        public const float FrameSeconds = 1f / 60f;

        private readonly BaseGame game;
        private readonly TextReader input;
        private readonly TextWriter output;

        public GameRunner(BaseGame game, TextReader input, TextWriter output)
        {
            this.game = game;
            this.input = input;
            this.output = output;
        }

        public void Run()
        {
            Gamepad.ResetAll();
            InputManager.ClearForcedPlayerIndex();
            InputManager.ClearIndices();

            game.Start();
            string line;
            while (!game.IsFinished && (line = input.ReadLine()) != null)
            {
                RunStep(line);
            }
            if (game.SectionChanged && !game.IsFinished)
            {
                PrintScreen();
            }
            game.FinishGame();
            game.Dispose();
            output.Flush();
        }

        private void RunStep(string line)
        {
            string step = line.Trim();
            if (step.Length == 0 || step.StartsWith("#"))
            {
                return;
            }
            string[] words = step.ToUpperInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int count = 1;
            if (words.Length > 2 || (words.Length == 2 && (!int.TryParse(words[1], out count) || count < 0)))
            {
                output.WriteLine("Unknown input: " + line);
                return;
            }
            if (words[0] == "SCREEN")
            {
                PrintScreen();
                return;
            }
            PadButtons[] held = new PadButtons[4];
            if (words[0] == "WAIT")
            {
                RunFrames(held, count);
                return;
            }
            if (!ParseButtons(words[0], held))
            {
                output.WriteLine("Unknown input: " + line);
                return;
            }
            RunFrames(held, count);
            RunFrames(new PadButtons[4], 1);
        }

        private static bool ParseButtons(string spec, PadButtons[] held)
        {
            int pad = 0;
            foreach (string part in spec.Split('+'))
            {
                string name = part;
                int colon = part.IndexOf(':');
                if (colon >= 0)
                {
                    int number;
                    if (!int.TryParse(part.Substring(0, colon), out number) || number < 1 || number > 4)
                    {
                        return false;
                    }
                    pad = number - 1;
                    name = part.Substring(colon + 1);
                }
                PadButtons button = ButtonOf(name);
                if (button == PadButtons.None)
                {
                    return false;
                }
                held[pad] |= button;
            }
            return true;
        }

        private static PadButtons ButtonOf(string name)
        {
            switch (name)
            {
                case "A": return PadButtons.A;
                case "B": return PadButtons.B;
                case "X": return PadButtons.X;
                case "Y": return PadButtons.Y;
                case "START": return PadButtons.Start;
                case "BACK": return PadButtons.Back;
                case "LB": return PadButtons.LB;
                case "RB": return PadButtons.RB;
                case "LT": return PadButtons.LT;
                case "RT": return PadButtons.RT;
                case "UP": return PadButtons.Up;
                case "DOWN": return PadButtons.Down;
                case "LEFT": return PadButtons.Left;
                case "RIGHT": return PadButtons.Right;
            }
            return PadButtons.None;
        }

        private void RunFrames(PadButtons[] held, int count)
        {
            for (int i = 0; i < count && !game.IsFinished; i++)
            {
                Timer.DefaultTimer.Clock(FrameSeconds);
                Gamepad.BeginFrame(held);
                game.MainLoop();
                Engine.Instance.ElapsedFrames++;
                if (game.SectionChanged && !game.IsFinished)
                {
                    PrintScreen();
                }
            }
        }

        private void PrintScreen()
        {
            game.SectionChanged = false;
            foreach (string line in ScreenPrinter.Lines(game))
            {
                output.WriteLine(line);
            }
            output.Flush();
        }
    }

    /// <summary>
    /// The text screen: section class and id, the layouts on show (title, controls with "&gt;" on the
    /// focused one, open dialog or message), then every visible text of the section's enabled scenes once.
    /// </summary>
    internal static class ScreenPrinter
    {
        public static List<string> Lines(BaseGame game)
        {
            List<string> lines = new List<string>();
            GameSection section = game.CurrentGameSection;
            if (section == null)
            {
                lines.Add("== (no section) ==");
                lines.Add("== end ==");
                return lines;
            }
            lines.Add("== " + section.GetType().Name + " (id " + section.Id + ") ==");
            foreach (Scene scene in section.Scenes.ToArray())
            {
                LayoutScene layoutScene = scene as LayoutScene;
                if (layoutScene != null && scene.Enabled)
                {
                    lines.AddRange(layoutScene.Layout.ScreenLines());
                }
            }
            HashSet<Mesh> seen = new HashSet<Mesh>();
            foreach (Scene scene in section.Scenes.ToArray())
            {
                if (!scene.Enabled)
                {
                    continue;
                }
                foreach (Element element in scene.Elements.ToArray())
                {
                    Walk(element, seen, lines);
                }
            }
            lines.Add("== end ==");
            return lines;
        }

        private static void Walk(Element element, HashSet<Mesh> seen, List<string> lines)
        {
            LayoutElement layoutElement = element as LayoutElement;
            if (layoutElement != null)
            {
                // Title, groups and dialog are shown from the layout itself.
                Walk(layoutElement.ControlsRoot, seen, lines);
                return;
            }
            RenderItem item = element as RenderItem;
            if (item != null)
            {
                if (!item.Visible)
                {
                    return;
                }
                foreach (Mesh mesh in item.Meshes.ToArray())
                {
                    if (mesh == null || !seen.Add(mesh))
                    {
                        continue;
                    }
                    string text = mesh.ScreenText;
                    if (!string.IsNullOrEmpty(text))
                    {
                        lines.Add("Text: " + text.Replace("\r", string.Empty).Replace("\n", " "));
                    }
                }
            }
            foreach (Element child in element.Children.ToArray())
            {
                Walk(child, seen, lines);
            }
        }
    }
}
