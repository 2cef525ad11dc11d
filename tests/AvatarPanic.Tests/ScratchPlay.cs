using System;
using System.IO;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Xunit;
using Xunit.Abstractions;

namespace AvatarPanic.Tests
{
    public class ScratchPlay
    {
        private readonly ITestOutputHelper o;
        public ScratchPlay(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Content/Levels/1.xml"));
            foreach (int move in new[] { -8, -10, -12, 10 })
            foreach (int gap in new[] { 6 })
            for (int d = 0; d < 30; d += 3)
            {
                Stage stage = StageHelper.Start(xml);
                string log = "";
                int t = 0;
                for (; t < 1500 && stage.EffectiveBallCount > 0 && stage.PlayersAlive > 0; t++)
                {
                    PadButtons held = PadButtons.None;
                    if (t < d) held = PadButtons.None; else if (t < d + Math.Abs(move)) held = move < 0 ? PadButtons.Left : PadButtons.Right;
                    else if (t > d + Math.Abs(move) && (t - Math.Abs(move) - d - 1) % gap == 0) held = PadButtons.X;
                    StageHelper.Run(stage, 1, held);
                }
                o.WriteLine($"d {d} move {move} gap {gap}: t={t} balls={stage.EffectiveBallCount} alive={stage.PlayersAlive} state={stage.StageState} px={stage.Players[0].Position.X:F1}");
            }
        }
    }
}
