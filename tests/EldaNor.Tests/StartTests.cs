/*
 * Asserts that after the fixture's Frames(30) call, the ScreenManager singleton holds a
 * TitleScreen with its background music playing.
 */
using EldaNor.GameScreen;
using Integrity.Screen;
using Xunit;

namespace EldaNor.Tests
{
    /// <summary>
    /// xUnit runs tests that share the "Game" collection one at a time, not in parallel.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheGameStartsOnTheTitleScreenWithItsMusic()
        {
            fixture.Frames(30);

            Assert.IsType<TitleScreen>(ScreenManager.Instance.CurrentScreen);
            Assert.True(ScreenManager.Instance.BackgroundMusic.IsPlaying);
        }
    }
}
