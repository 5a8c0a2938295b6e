using EldaNor.GameScreen;
using EldaNor.Player;
using Integrity.Screen;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace EldaNor.Tests
{
    [Collection("Game")]
    public class PauseTests
    {
        private readonly GameFixture fixture;

        public PauseTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private GamePlayScreen ToStage()
        {
            fixture.ToTitle();
            fixture.Press(Keys.Enter);
            fixture.WaitFor<MainMenuScreen>();
            fixture.Press(Keys.Enter);
            fixture.WaitFor<TeamSelectionScreen>();
            fixture.Press(Keys.Enter);
            GamePlayScreen play = fixture.WaitFor<GamePlayScreen>();
            // Play's input takes an Enter already held on its first frame for no press, and the
            // player leaves the barracks a moment later.
            fixture.Frames(1);
            for (int i = 0; i < 600 && Service<IPlayerService>() == null; i++)
                fixture.Frames(1);
            return play;
        }

        private PauseScreen Pause()
        {
            fixture.Press(Keys.Enter);
            return fixture.WaitFor<PauseScreen>();
        }

        private T Service<T>()
        {
            return (T)fixture.Game.Services.GetService(typeof(T));
        }

        [Fact]
        public void ControllerSettingsExitWritesTheSettingsAndOneEscapeThenResumes()
        {
            ToStage();
            Pause();
            fixture.Press(Keys.S);
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<ControllerSettingsScreen>();

            fixture.Press(Keys.D);
            fixture.Press(Keys.S);
            fixture.Press(Keys.D);
            fixture.Press(Keys.D);
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<PauseScreen>();
            Assert.True(ScreenManager.Instance.YAxisInverted);
            Assert.Equal(ControllerSensitivity.High, ScreenManager.Instance.ControllerSensitivity);

            fixture.Press(Keys.Escape);
            fixture.WaitFor<GamePlayScreen>();
            fixture.Run(() =>
            {
                ScreenManager.Instance.YAxisInverted = false;
                ScreenManager.Instance.ControllerSensitivity = ControllerSensitivity.Low;
            });
        }
    }
}
