/*
 * Drives the running game through its title and main menu with simulated key presses, and checks
 * which screen or setting each choice leads to. Each test starts with fixture.ToMainMenu, moves
 * the selection with W and S, picks with Enter or backs out with Escape, then waits for the screen
 * type it expects. The "Game" collection makes xUnit share one fixture among these tests and run
 * them one at a time, so screen manager state such as the primary pad carries from one test to the
 * next.
 */
using System.Reflection;
using EldaNor.GameScreen;
using EldaNor.Stage;
using Integrity.Component;
using Integrity.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace EldaNor.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartOnTheTitleOpensTheMainMenuForPadOne()
        {
            // A pad other than One is set first, so the assert below shows that starting from the
            // title reassigned it rather than leaving an earlier value in place.
            fixture.Run(() => ScreenManager.Instance.PrimaryPlayerIndex = PlayerIndex.Three);

            fixture.ToMainMenu();

            Assert.Equal(PlayerIndex.One, ScreenManager.Instance.PrimaryPlayerIndex);
        }

        [Fact]
        public void EscapeOnTheMainMenuGoesBackToTheTitle()
        {
            fixture.ToMainMenu();

            fixture.Press(Keys.Escape);

            fixture.WaitFor<TitleScreen>();
        }

        [Fact]
        public void PurchaseLeavesTheGameInTrialWithItsPurchaseItem()
        {
            fixture.ToMainMenu();
            // S moves to the second item, Purchase; after Enter the game is still in trial mode.
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            Assert.True(Guide.IsTrialMode);

            // Purchase is still the second item: the one below it is Credits.
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<CreditsScreen>();
        }

        [Fact]
        public void CreditsGoBackToTheMainMenuOnEscape()
        {
            fixture.ToMainMenu();
            // Down, down, up, down nets two steps down, so Enter lands on Credits, the third item.
            fixture.Press(Keys.S);
            fixture.Press(Keys.S);
            fixture.Press(Keys.W);
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<CreditsScreen>();

            fixture.Press(Keys.Escape);

            fixture.WaitFor<MainMenuScreen>();
        }

        [Fact]
        public void TeamSelectionGoesBackOnEscapeAndLoadsTheFirstStageOfTheChosenTeam()
        {
            fixture.ToMainMenu();
            fixture.Press(Keys.Enter);
            TeamSelectionScreen teams = fixture.WaitFor<TeamSelectionScreen>();
            // The screen's private floor field is read by reflection and must be among the game's
            // BasicComponents, so team selection has added its floor to the game.
            Assert.Contains(typeof(TeamSelectionScreen).GetField("floor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(teams), fixture.Components<BasicComponent>());
            fixture.Press(Keys.Escape);
            fixture.WaitFor<MainMenuScreen>();

            fixture.Press(Keys.Enter);
            fixture.WaitFor<TeamSelectionScreen>();
            // S selects the second team; the asserts below show that choice is Matterhorn stage 1
            // with PlayerOnSpiceTeam false.
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<GamePlayScreen>();

            StageDescription stage = Assert.IsType<StageDescription>(ScreenManager.Instance.GameDescription);
            Assert.Equal("Matterhorn", stage.LevelName);
            Assert.Equal(1, stage.StageNumber);
            Assert.False(stage.PlayerOnSpiceTeam);
        }
    }
}
