using EldaNor.GameScreen;
using EldaNor.Stage;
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

        private MainMenuScreen ToMainMenu()
        {
            fixture.ToTitle();
            fixture.Press(Keys.Enter);
            return fixture.WaitFor<MainMenuScreen>();
        }

        [Fact]
        public void StartOnTheTitleOpensTheMainMenuForPadOne()
        {
            fixture.Run(() => ScreenManager.Instance.PrimaryPlayerIndex = PlayerIndex.Three);

            ToMainMenu();

            Assert.Equal(PlayerIndex.One, ScreenManager.Instance.PrimaryPlayerIndex);
        }

        [Fact]
        public void EscapeOnTheMainMenuGoesBackToTheTitle()
        {
            ToMainMenu();

            fixture.Press(Keys.Escape);

            fixture.WaitFor<TitleScreen>();
        }

        [Fact]
        public void PurchaseLeavesTheGameInTrialWithItsPurchaseItem()
        {
            ToMainMenu();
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
            ToMainMenu();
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
            ToMainMenu();
            fixture.Press(Keys.Enter);
            fixture.WaitFor<TeamSelectionScreen>();
            fixture.Press(Keys.Escape);
            fixture.WaitFor<MainMenuScreen>();

            fixture.Press(Keys.Enter);
            fixture.WaitFor<TeamSelectionScreen>();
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
