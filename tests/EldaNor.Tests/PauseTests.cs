/*
 * Exercises the pause menu during play and the look controls that menu configures. ToStage goes
 * from the main menu through team selection into play with the default choices, and Pause presses
 * Enter to open the pause screen; items are reached by counting S and W presses from the top item.
 * Some tests reach private fields of Input by reflection to fire a D-pad change without a pad
 * attached, or run the player's look update directly while paused. Tests that change the Y-axis or
 * sensitivity settings set them back at the end, because the game and its ScreenManager are shared
 * by every test in the collection.
 */
using System.Reflection;
using EldaNor.Dashboard;
using EldaNor.GameScreen;
using EldaNor.Player;
using EldaNor.Stage;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Microsoft.Xna.Framework;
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
            fixture.ToMainMenu();
            fixture.Press(Keys.Enter);
            fixture.WaitFor<TeamSelectionScreen>();
            fixture.Press(Keys.Enter);
            return fixture.InPlay();
        }

        private PauseScreen Pause()
        {
            fixture.Press(Keys.Enter);
            return fixture.WaitFor<PauseScreen>();
        }

        [Fact]
        public void StartPausesTheMusicAndReturnOrEscapeResumesPlayInputAndMusic()
        {
            GamePlayScreen play = ToStage();
            // The player service's IFollowable is cast to WorkEventPlayerUpdate, which holds the
            // look angles checked below.
            WorkEventPlayerUpdate look = (WorkEventPlayerUpdate)fixture.Service<IPlayerService>().IFollowable;

            Pause();
            Assert.True(ScreenManager.Instance.BackgroundMusic.IsPaused);
            // S then W returns to the top item, so Enter picks the item that resumes play; the
            // assert shows it is the same GamePlayScreen instance and not a new one.
            fixture.Press(Keys.S);
            fixture.Press(Keys.W);
            fixture.Press(Keys.Enter);
            Assert.Same(play, fixture.WaitFor<GamePlayScreen>());
            Assert.False(ScreenManager.Instance.BackgroundMusic.IsPaused);

            // Pressing Left after resuming must change TargetAngleX, which shows keyboard input
            // reaches the look again once the pause screen is gone.
            float angle = look.TargetAngleX;
            fixture.Press(Keys.Left);
            Assert.NotEqual(angle, look.TargetAngleX);

            Pause();
            fixture.Press(Keys.Escape);
            Assert.Same(play, fixture.WaitFor<GamePlayScreen>());
            Assert.False(ScreenManager.Instance.BackgroundMusic.IsPaused);
        }

        [Fact]
        public void RestartLoadsTheSameStageAgain()
        {
            GamePlayScreen play = ToStage();
            StageDescription stage = (StageDescription)ScreenManager.Instance.GameDescription;

            Pause();
            // Restart is the second item: it builds a new GamePlayScreen while GameDescription
            // stays the very same StageDescription object.
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);

            Assert.NotSame(play, fixture.WaitFor<GamePlayScreen>());
            Assert.Same(stage, ScreenManager.Instance.GameDescription);
        }

        [Fact]
        public void ControllerSettingsExitWritesTheSettingsAndOneEscapeThenResumes()
        {
            ToStage();
            Pause();
            // Two steps down and Enter open controller settings, the third item.
            fixture.Press(Keys.S);
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<ControllerSettingsScreen>();

            // Going by the asserts: D on the first row inverts the Y axis, two D presses on the
            // second row set the sensitivity to High, and Enter on the row below leaves to the
            // pause screen with both settings written to the ScreenManager.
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
            // Inversion and sensitivity are put back to false and Low so later tests in the shared
            // game start from these values.
            fixture.Run(() =>
            {
                ScreenManager.Instance.YAxisInverted = false;
                ScreenManager.Instance.ControllerSensitivity = ControllerSensitivity.Low;
            });
        }

        [Fact]
        public void ViewControllerGoesBackToThePauseMenuOnEscape()
        {
            ToStage();
            Pause();
            fixture.Press(Keys.S);
            fixture.Press(Keys.S);
            // Three steps down and Enter open the controller view, the fourth item; Escape then
            // goes back one screen at a time.
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<ViewControllerScreen>();

            fixture.Press(Keys.Escape);
            fixture.WaitFor<PauseScreen>();

            fixture.Press(Keys.Escape);
            fixture.WaitFor<GamePlayScreen>();
        }

        [Fact]
        public void ExitToMainMenuAsksFirstNoGoesBackYesPlaysRisingLightOnTheMainMenu()
        {
            ToStage();
            Pause();
            // W from the top item selects the exit item, which opens a confirmation screen; that
            // screen's type is checked by name only.
            fixture.Press(Keys.W);
            fixture.Press(Keys.Enter);
            Assert.Equal("AreYouSureScreen", ScreenManager.Instance.CurrentScreen.GetType().Name);
            // Enter on the confirmation's default answer goes back to the pause screen.
            fixture.Press(Keys.Enter);
            fixture.WaitFor<PauseScreen>();

            // The pause screen opens again with the exit item still selected, so Enter asks again;
            // W moves to the other answer, which leaves to the main menu.
            fixture.Press(Keys.Enter);
            fixture.Press(Keys.W);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<MainMenuScreen>();
            Assert.Equal("Rising Light", ScreenManager.Instance.BackgroundMusic.Name);
        }

        [Fact]
        public void DPadLeftOrRightTogglesTheTeamOrder()
        {
            ToStage();
            IDashboardService dashboard = fixture.Service<IDashboardService>();
            int team = fixture.Service<IPlayerService>().PlayerDescription.TeamId;
            bool order = dashboard.GetTeamOrder(team);

            // XNA's GamePadDPad takes up, down, left, right in that order, so this presses Left
            // and the next call presses Right; each press is expected to flip the team's order
            // once.
            PressDPad(new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released));
            Assert.Equal(!order, dashboard.GetTeamOrder(team));

            PressDPad(new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed));
            Assert.Equal(order, dashboard.GetTeamOrder(team));
        }

        /// <summary>
        /// No pad is attached here, so the D-pad is put into play's input and its change fired as
        /// WorkEventInput does for a pad.
        /// </summary>
        private void PressDPad(GamePadDPad dPad)
        {
            // Input's private input field is the WorkEventInput that stores the pad state, and
            // dPadChange is the batch run when the D-pad changes.
            Input input = (Input)fixture.Service<IInputService>();
            WorkEventInput pad = (WorkEventInput)typeof(Input).GetField("input", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(input);
            WorkEventSyncBatch change = (WorkEventSyncBatch)typeof(Input).GetField("dPadChange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(input);
            fixture.Run(() =>
            {
                // The D-pad value is stored first, then the change batch is executed and completed
                // on the game thread, as WorkEventInput would for a real pad.
                pad.DPadValue = dPad;
                change.Execute();
                change.Complete();
            });
            // Eight frames give the game time to act on the change before the test reads the team
            // order.
            fixture.Frames(8);
        }

        /// <summary>
        /// Runs one step of the player's look, as a worker does, while play is paused.
        /// </summary>
        private float[] Look(Vector2 stick, float seconds)
        {
            // Sets the stick and elapsed time, runs one Execute on the game thread and returns the
            // change in TargetAngleX and TargetAngleY, in radians, as a two-element array.
            WorkEventPlayerUpdate look = (WorkEventPlayerUpdate)fixture.Service<IPlayerService>().IFollowable;
            float[] before = null;
            fixture.Run(() =>
            {
                before = new[] { look.TargetAngleX, look.TargetAngleY };
                look.InputTargetPosition = stick;
                look.ElapsedTime = seconds;
                look.Execute();
            });
            // The difference is taken after Run returns, so the array holds only what that single
            // Execute changed.
            return new[] { look.TargetAngleX - before[0], look.TargetAngleY - before[1] };
        }

        [Fact]
        public void LookTurnsAt35_65Or95DegreesASecondAndItsPitchFollowsTheYAxisSetting()
        {
            ToStage();
            Pause();

            // A full right stick for 1 s should change TargetAngleX by minus the listed degrees in
            // radians; at Low that is -35 degrees, about -0.6109, compared to 4 decimal places.
            foreach ((ControllerSensitivity sensitivity, float degrees) in new[] {
                (ControllerSensitivity.Low, 35f), (ControllerSensitivity.Medium, 65f), (ControllerSensitivity.High, 95f) })
            {
                fixture.Run(() => ScreenManager.Instance.ControllerSensitivity = sensitivity);
                Assert.Equal(-MathHelper.ToRadians(degrees), Look(new Vector2(1, 0), 1f)[0], 4);
            }

            // Stick up lowers the pitch angle, which looks up; inverted, it looks down.
            fixture.Run(() => ScreenManager.Instance.ControllerSensitivity = ControllerSensitivity.Low);
            // At Low, 0.1 s of full stick up gives 35 × 0.1 = 3.5 degrees of pitch change,
            // negative normally and positive once the Y axis is inverted.
            Assert.Equal(-MathHelper.ToRadians(3.5f), Look(new Vector2(0, 1), 0.1f)[1], 4);
            fixture.Run(() => ScreenManager.Instance.YAxisInverted = true);
            Assert.Equal(MathHelper.ToRadians(3.5f), Look(new Vector2(0, 1), 0.1f)[1], 4);

            // Inversion is cleared again, and Escape leaves the pause screen so the next test
            // starts from play.
            fixture.Run(() => ScreenManager.Instance.YAxisInverted = false);
            fixture.Press(Keys.Escape);
            fixture.WaitFor<GamePlayScreen>();
        }
    }
}
