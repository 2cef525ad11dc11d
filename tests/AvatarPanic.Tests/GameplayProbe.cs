using System;
using AvatarPanic.Logic;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Xunit;
using Xunit.Abstractions;

namespace AvatarPanic.Tests
{
    public class GameplayProbe
    {
        ITestOutputHelper o;
        public GameplayProbe(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Probe()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls><Ball position=\"13,5\" size=\"1\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            StageHelper.Run(stage, 3);
            StageHelper.Run(stage, 1, PadButtons.A);
            for (int i = 0; i < 40; i++) { StageHelper.Run(stage, 1); o.WriteLine($"{i} {(stage.Balls.Count>0?stage.Balls[0].Position:Vector2.Zero)} {(stage.Grapples.Count>0?stage.Grapples[0].Position:Vector2.Zero)}"); }
        }
    }
}
