using Xunit;

namespace AvatarPanic.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartShowsMainMenuWithTrialNotice()
        {
            string output = GameHelper.Play("WAIT 5\n");

            Assert.StartsWith("== MainMenuSection (id 0) ==", output);
            Assert.Contains("  > ARCADE_GAME", output);
            Assert.Contains("UNLOCK_FULL", output);
            Assert.Contains("Message: TRIAL_MODE_TITLE", output);
        }
    }
}
