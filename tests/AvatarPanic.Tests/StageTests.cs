using AvatarPanic.Logic;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Xunit;

namespace AvatarPanic.Tests
{
    public class StageTests
    {
        [Fact]
        public void GrappleHitSplitsBallAndScores()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls><Ball position=\"13,6\" size=\"3\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            int score = 0;
            stage.OnGetScore += (s, p, pos, n) => score += n;

            StageHelper.Run(stage, 3);
            StageHelper.Run(stage, 1, PadButtons.X);
            StageHelper.Run(stage, 60);

            Assert.Equal(2, stage.Balls.Count);
            Assert.All(stage.Balls, b => Assert.Equal(2, b.Size));
            Assert.Equal(GameGlobals.BallScore(Ball.ExtraFeatures.None, Ball.MovementTypes.Standard, 3, 1), score);
        }
    }
}
