/*
 * Checks how winning or losing a stage leads to the next screen and stage, and how level-up points
 * carry across stages. WinAndLeave brings the Skunk team's count to zero through the dashboard,
 * waits for a StageExitComponent to reach its wait-for-player behaviour, then queues a Contact on
 * the transform batch so the exit collides with the player and play ends; Faint loses the stage
 * instead with a large Skunk blast. Current reads whatever StageDescription the screen manager
 * holds at that moment, so it reflects the stage loaded after each transition. Tests that clear
 * trial mode set it back in a finally block, because later tests in the shared game expect trial
 * mode.
 */
using System.Reflection;
using EldaNor.Dashboard;
using EldaNor.GameScreen;
using EldaNor.Player;
using EldaNor.Stage;
using EldaNor.StageExit;
using EldaNor.Team;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace EldaNor.Tests
{
    [Collection("Game")]
    public class ProgressionTests
    {
        private static readonly int Skunk = CommonDescription.CommonDescription.TEAM_SKUNK;

        private readonly GameFixture fixture;

        public ProgressionTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private StageDescription Current
        {
            get { return (StageDescription)ScreenManager.Instance.GameDescription; }
        }

        /// <summary>
        /// Sums the three level indices and the unspent points, so it counts every point a team has
        /// been given whether spent or not; (1, 1, 0, 0) gives 2.
        /// </summary>
        private static int Points(TeamDescription team)
        {
            LevelUpDescription levelUp = team.LevelUpDescription;
            return levelUp.HealthIndex + levelUp.DamageIndex + levelUp.RunSpeedIndex + levelUp.PointsRemaining;
        }

        /// <summary>
        /// Takes the enemy team's count to 0 the way captures do, one at a time, waits for the exit
        /// to find its spot and wait for the player, then has the player touch it.
        /// </summary>
        private void WinAndLeave()
        {
            IDashboardService dashboard = fixture.Service<IDashboardService>();
            fixture.Run(() =>
            {
                while (dashboard.GetTeamCount(Skunk) > 0)
                    dashboard.DecrementTeamCount(Skunk);
            });
            StageExitComponent exit = null;
            Assert.True(fixture.Until(() =>
            {
                // Each poll looks for an exit whose private behaviorData has
                // StageExitBehaviorWaitForPlayer as its current behaviour; Until gives up after
                // 1500 checks and the assert then fails.
                exit = fixture.Components<StageExitComponent>().Find(e =>
                    ((StageExitBehaviorData)typeof(StageExitComponent).GetField("behaviorData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(e)).CurrentBehavior is StageExitBehaviorWaitForPlayer);
                return exit != null;
            }, 1500));
            // The exit found must be the same object the dashboard keeps in its private
            // stageExitComponent field.
            Assert.Same(exit, typeof(DashboardComponent).GetField("stageExitComponent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dashboard));
            // The map reports a contact from its transform batch, on a worker, where the exit's
            // own collision work joins the batch under way; the contact is put there the same way.
            Contact contact = new Contact { Exit = exit, Player = fixture.Player };
            fixture.Run(() => fixture.Service<ITransformBatcherService>().TransformBatch.AddWork(contact));
            // Touching the exit is confirmed once the current screen is no longer a
            // GamePlayScreen.
            Assert.True(fixture.Until(() => !(ScreenManager.Instance.CurrentScreen is GamePlayScreen), 300));
        }

        /// <summary>
        /// Work item whose Execute only calls CollideMap on the exit with the player, so the
        /// collision runs inside the transform batch like a reported contact.
        /// </summary>
        private sealed class Contact : WorkEvent
        {
            public StageExitComponent Exit;
            public PlayerComponent Player;

            public override void Execute()
            {
                Exit.CollideMap(Player);
            }
        }

        [Fact]
        public void TheNextStageCountsUpOnTheSameLevelStartsAnotherAtOneAndLevelsUpTheTeams()
        {
            // HealthIndex is set to 5 on Spice before moving on, to show the level is applied when
            // the next stage is built: the Spice player's MaxSmell becomes 135 while Skunk grunts
            // stay at 100.
            StageDescription stage = new StageDescription();
            stage.InitToFirstStage(true);
            stage.SpiceTeamDescription.LevelUpDescription.HealthIndex = 5;

            // The same level name counts the stage up to 2 with a member cap of 9.
            stage.UpdateNextStage("Matterhorn");
            Assert.Equal(("Matterhorn", 2, 9), (stage.LevelName, stage.StageNumber, stage.MaxStageMembers));
            Assert.Equal(135f, stage.SpiceTeamDescription.BarracksDescription.PlayerDescription.MaxSmell, 3);
            Assert.Equal(100f, stage.SkunkTeamDescription.BarracksDescription.GruntDescription.MaxSmell);

            // A different level name restarts at stage 1, here with a member cap of 13.
            stage.UpdateNextStage("Fiji");
            Assert.Equal(("Fiji", 1, 13), (stage.LevelName, stage.StageNumber, stage.MaxStageMembers));
        }

        [Fact]
        public void WinningShowsTheExitAndTouchingItStartsTheNextStageWithTheAiTeamGivenTwoPoints()
        {
            fixture.Play(GameFixture.Matterhorn(1));
            WinAndLeave();
            fixture.InPlay();

            Assert.Equal(("Matterhorn", 2, 9), (Current.LevelName, Current.StageNumber, Current.MaxStageMembers));
            // After stage 1 the Skunk team holds 2 points in all and the Spice team none.
            Assert.Equal(2, Points(Current.SkunkTeamDescription));
            Assert.Equal(0, Points(Current.SpiceTeamDescription));
        }

        [Fact]
        public void AfterStageTwoTheLevelUpScreenSellsTiersLeftToRightAndExitLoadsTheNextStage()
        {
            fixture.Play(GameFixture.Matterhorn(2));
            WinAndLeave();
            fixture.WaitFor<LevelUpScreen>();
            Assert.Equal("Nightwatch", ScreenManager.Instance.BackgroundMusic.Name);
            LevelUpDescription levelUp = Current.SpiceTeamDescription.LevelUpDescription;
            Assert.Equal(2, levelUp.PointsRemaining);

            // Starting with 2 points on the first row: Enter on the second tier does nothing while
            // the first is unbought; the first then the second spend both points; Enter on the
            // first with none left changes nothing; Enter on the bought second tier gives its
            // point back; and the first tier of the next row takes it, leaving (1, 1, 0, 0) as
            // asserted below.
            fixture.Press(Keys.D);
            fixture.Press(Keys.Enter);
            Assert.Equal(2, levelUp.PointsRemaining);
            fixture.Press(Keys.A);
            fixture.Press(Keys.Enter);
            fixture.Press(Keys.D);
            fixture.Press(Keys.Enter);
            Assert.Equal(0, levelUp.PointsRemaining);
            fixture.Press(Keys.A);
            fixture.Press(Keys.Enter);
            Assert.Equal(0, levelUp.PointsRemaining);
            fixture.Press(Keys.D);
            fixture.Press(Keys.Enter);
            Assert.Equal(1, levelUp.PointsRemaining);
            fixture.Press(Keys.S);
            fixture.Press(Keys.A);
            fixture.Press(Keys.Enter);
            Assert.Equal(0, levelUp.PointsRemaining);

            // Two more steps down reach the item that leaves the level-up screen and loads stage
            // 3.
            fixture.Press(Keys.S);
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            fixture.InPlay();
            Assert.Equal((1, 1, 0, 0), (levelUp.HealthIndex, levelUp.DamageIndex, levelUp.RunSpeedIndex, levelUp.PointsRemaining));
            Assert.Equal(("Matterhorn", 3), (Current.LevelName, Current.StageNumber));
            // With HealthIndex 1 the loaded player's MaxSmell is 105.
            Assert.Equal(105f, ((IPlayerService)fixture.Service<IPlayerService>()).PlayerDescription.MaxSmell, 3);
        }

        [Fact]
        public void InTrialTheThirdStageEndsOnTrialOverWherePurchaseStaysAndEscapeGoesToTheMainMenu()
        {
            fixture.Play(GameFixture.Matterhorn(3));
            WinAndLeave();
            fixture.WaitFor<TrialOverScreen>();

            // Enter on the purchase item still leaves trial mode on after 30 frames, and the
            // trial-over screen stays current.
            fixture.Press(Keys.Enter);
            fixture.Frames(30);
            Assert.True(Guide.IsTrialMode);
            Assert.IsType<TrialOverScreen>(ScreenManager.Instance.CurrentScreen);

            fixture.Press(Keys.Escape);
            fixture.WaitFor<MainMenuScreen>();
        }

        [Fact]
        public void OnceTheGameIsBoughtTheTrialOverScreenStartsTheFourthStage()
        {
            fixture.Play(GameFixture.Matterhorn(3));
            WinAndLeave();
            fixture.WaitFor<TrialOverScreen>();
            try
            {
                // Clearing trial mode while the trial-over screen is shown is enough for it to
                // load stage 4 with no key pressed.
                fixture.Run(() => Guide.IsTrialMode = false);
                fixture.InPlay();
            }
            finally
            {
                fixture.Run(() => Guide.IsTrialMode = true);
            }
            Assert.Equal(("Matterhorn", 4), (Current.LevelName, Current.StageNumber));
        }

        [Fact]
        public void TheFourthStageLeadsToFijiWithAnExtraAiPointAndFijiToTheCredits()
        {
            fixture.Run(() => Guide.IsTrialMode = false);
            try
            {
                fixture.Play(GameFixture.Matterhorn(4));
                WinAndLeave();
                fixture.WaitFor<LevelUpScreen>();
                // W from the top item picks the item that the assert below shows goes on to the
                // next stage.
                fixture.Press(Keys.W);
                fixture.Press(Keys.Enter);
                fixture.InPlay();
                Assert.Equal(("Fiji", 1), (Current.LevelName, Current.StageNumber));
                // Leaving Matterhorn 4 gives the Skunk team 3 points on Fiji stage 1, one more
                // than after Matterhorn 1.
                Assert.Equal(3, Points(Current.SkunkTeamDescription));

                WinAndLeave();
                // Ten frames are given for the credits music to start before its name is checked.
                fixture.WaitFor<CreditsScreen>();
                fixture.Frames(10);
                Assert.Equal("Spice and Skunk People Theme", ScreenManager.Instance.BackgroundMusic.Name);
            }
            finally
            {
                fixture.Run(() => Guide.IsTrialMode = true);
            }
        }

        [Fact]
        public void APlayerFaintedAtZeroSmellLosesTheStageToReplayItOrLeaveThroughAreYouSure()
        {
            fixture.Play(GameFixture.Matterhorn(1));
            Faint();
            // Enter on the stage-lost screen's first item replays the same stage, Matterhorn 1.
            fixture.Press(Keys.Enter);
            fixture.InPlay();
            Assert.Equal(("Matterhorn", 1), (Current.LevelName, Current.StageNumber));

            Faint();
            // The second item leads through the confirmation screen, where W and Enter choose the
            // answer that goes to the main menu.
            fixture.Press(Keys.S);
            fixture.Press(Keys.Enter);
            Assert.Equal("AreYouSureScreen", ScreenManager.Instance.CurrentScreen.GetType().Name);
            fixture.Press(Keys.W);
            fixture.Press(Keys.Enter);
            fixture.WaitFor<MainMenuScreen>();
        }

        /// <summary>
        /// An enemy blast takes all the player's smell; the Faint animation then plays out.
        /// </summary>
        private void Faint()
        {
            PlayerComponent player = fixture.Player;
            // A Skunk blast of power 1000 at the player's own position; Smell must then read
            // exactly 0 before the stage-lost screen appears.
            fixture.Explode(Skunk, player.Position, 1000);
            Assert.True(fixture.Until(() => player.PlayerDescription.Smell == 0, 300));
            fixture.WaitFor<StageLostScreen>();
        }
    }
}
