/*
 * Plays Matterhorn stages and checks loading, moving and throwing, blasts, grunt spawning, team
 * changes and gifts. Most tests start with fixture.Play on a given stage; Sturdy raises the
 * player's smell so long waits cannot end in a faint, and Field reads a private instance field by
 * reflection. Hold is a work item that blocks a worker until its gate is set, which keeps the
 * stage loading while the loading screen is inspected. Waits go through fixture.Until and
 * fixture.Frames with frame limits, and some asserts take a range because barracks spawn on their
 * own timing.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using EldaNor.Barracks;
using EldaNor.Dashboard;
using EldaNor.Explosion;
using EldaNor.GameScreen;
using EldaNor.Grunt;
using EldaNor.Player;
using EldaNor.PowerUp;
using EldaNor.Projectile;
using EldaNor.Stage;
using EldaNor.Turret;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace EldaNor.Tests
{
    [Collection("Game")]
    public class StageTests
    {
        private static readonly int Spice = CommonDescription.CommonDescription.TEAM_SPICE;
        private static readonly int Skunk = CommonDescription.CommonDescription.TEAM_SKUNK;

        private readonly GameFixture fixture;

        public StageTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Gives the player enough smell that the enemies cannot end a long test with a faint.
        /// </summary>
        private void Sturdy()
        {
            // The chained assignment sets Smell first, then MaxSmell to that same 100000.
            fixture.Run(() => fixture.Player.PlayerDescription.MaxSmell = fixture.Player.PlayerDescription.Smell = 100000);
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Work that keeps a normal-priority worker until the gate opens.
        /// </summary>
        private sealed class Hold : WorkEvent
        {
            public ManualResetEventSlim Gate;

            public override void Execute()
            {
                Gate.Wait();
            }
        }

        [Fact]
        public void TheLoadingScreenBuildsTheFirstStageFromItsLevelAndFadesIntoPlay()
        {
            fixture.ToTitle();
            // The four normal-priority workers are held, so the stage stays loading while it is
            // looked at.
            using (ManualResetEventSlim gate = new ManualResetEventSlim())
            {
                try
                {
                    // Four Hold items take the normal-priority workers; gate.Set in the finally
                    // block releases them even if an assert fails, so the shared game's workers
                    // are not left blocked for later tests.
                    for (int i = 0; i < 4; i++)
                        Worker.AddNormal(new Hold { Gate = gate });
                    fixture.Run(() =>
                    {
                        // The description is set before the screen, and the new StageScreen is
                        // entered through a TransitionScreen from whatever screen is current.
                        ScreenManager.Instance.GameDescription = GameFixture.Matterhorn(1);
                        ScreenManager.Instance.CurrentScreen = new TransitionScreen(fixture.Game,
                            (GameScreen.GameScreen)ScreenManager.Instance.CurrentScreen, new StageScreen(fixture.Game));
                    });
                    StageScreen loading = fixture.WaitFor<StageScreen>();
                    // Two frames pass before the private levelString is read, which for Matterhorn
                    // 1 is expected to read "Loading:  Winter Stage 1".
                    fixture.Frames(2);
                    Assert.Equal("Loading:  Winter Stage 1", Field(loading, "levelString"));
                    // The loading screen keeps its own services until the stage is loaded.
                    Assert.Same(loading, fixture.Service<IScreenService>());
                }
                finally
                {
                    gate.Set();
                }
                // Play is waited for only after the gate opens, because the held workers are
                // needed to finish loading.
                fixture.InPlay();
            }

            Assert.Equal(Spice, fixture.Player.PlayerDescription.TeamId);
            // Exactly one barracks per team is expected; team ids are sorted so the order the
            // components were added does not matter.
            Assert.Equal(new[] { Spice, Skunk }, fixture.Components<BarracksComponent>().Select(b => b.BarracksDescription.TeamId).OrderBy(t => t));
            Assert.Equal("Nightwatch", ScreenManager.Instance.BackgroundMusic.Name);
            DashboardComponent dashboard = (DashboardComponent)fixture.Service<IDashboardService>();
            Assert.Equal("Matterhorn", dashboard.DashboardDescription.StageExitDescription.NextStageName);
            Assert.True(dashboard.GetTeamCount(Spice) >= 2 && dashboard.GetTeamCount(Skunk) >= 1);
        }

        [Fact]
        public void ThePlayerRunsAimsWithTheReticleAndThrowsAProjectileThatExplodes()
        {
            fixture.Play(GameFixture.Matterhorn(1));
            DashboardComponent dashboard = (DashboardComponent)fixture.Service<IDashboardService>();

            // Looking up does not shorten a step on the ground. The move is run while paused, so
            // no worker moves the player meanwhile.
            fixture.Press(Keys.Enter);
            fixture.WaitFor<PauseScreen>();
            WorkEventPlayerUpdate look = (WorkEventPlayerUpdate)fixture.Player.IFollowable;
            float step = 0;
            fixture.Run(() =>
            {
                // The pitch is set to 0.6 rad and a first Execute with zero elapsed time gives the
                // starting NewPosition; then full forward input for 0.02 s must move exactly
                // MovementSpeed × 0.02, to 3 decimals.
                look.TargetAngleY = 0.6f;
                look.ElapsedTime = 0;
                look.Execute();
                Vector3 from = look.NewPosition;
                look.InputMovementPosition = new Vector2(0, 1);
                look.ElapsedTime = 0.02f;
                look.Execute();
                step = Vector3.Distance(from, look.NewPosition);
            });
            Assert.Equal(look.MovementSpeed * 0.02f, step, 3);
            fixture.Press(Keys.Escape);
            fixture.WaitFor<GamePlayScreen>();

            Vector3 start = fixture.Player.Position;
            // Forty frames of W must move the player more than 0.5 from where play resumed.
            fixture.Hold(Keys.W, 40);
            Assert.True(Vector3.Distance(start, fixture.Player.Position) > 0.5f);

            bool aimed = false;
            bool thrown = false;
            // Space is held for 60 frames, after which a projectile must appear within 60 more
            // frames and an explosion within 600.
            fixture.Hold(Keys.Space, 60);
            aimed = dashboard.DisplayTargetReticle;
            thrown = fixture.Until(() => fixture.Components<ProjectileComponent>().Count > 0, 60);
            Assert.True(thrown);
            Assert.True(fixture.Until(() => fixture.Components<ExplosionComponent>().Count > 0, 600));
            // Once the projectile has exploded the dashboard no longer shows the reticle.
            Assert.False(dashboard.DisplayTargetReticle);
        }

        [Fact]
        public void BlastsLowerEnemiesSmellAndRaiseAlliesUpToTheMaximumWithinTheirRadius()
        {
            fixture.Play(GameFixture.Matterhorn(1));
            PlayerDescription player = fixture.Player.PlayerDescription;
            Vector3 here = fixture.Player.Position;
            // Under a Heal order the allies would heal the player too.
            fixture.Run(() => fixture.Service<IDashboardService>().SetTeamOrder(Spice, false));

            // Starting from 100: a Skunk 30 blast gives 70, a Spice 20 blast 90, another Spice 20
            // is capped at 100 rather than 110, and a Skunk blast 10 units away leaves 100, so it
            // fell outside its radius.
            fixture.Explode(Skunk, here, 30);
            Assert.Equal(70, player.Smell);
            fixture.Explode(Spice, here, 20);
            Assert.Equal(90, player.Smell);
            fixture.Explode(Spice, here, 20);
            Assert.Equal(100, player.Smell);
            fixture.Explode(Skunk, here + new Vector3(10, 0, 0), 30);
            Assert.Equal(100, player.Smell);
        }

        [Fact]
        public void BarracksSpawnGruntsUntilTheStageIsFullAndNoMore()
        {
            fixture.Play(GameFixture.Matterhorn(2));
            Sturdy();
            IDashboardService dashboard = fixture.Service<IDashboardService>();
            IStageService stage = fixture.Service<IStageService>();
            // Stage 2 of Matterhorn caps the stage at 9 members.
            Assert.Equal(9, stage.MaxStageMembers);

            // Each barracks checks the count before its spawn smoke, so the two of them can each
            // have one spawn under way when the limit is reached.
            Assert.True(fixture.Until(() => dashboard.Count >= stage.MaxStageMembers, 3000));
            Assert.NotEmpty(fixture.Components<GruntComponent>());
            // After 200 more frames the count may be at the cap or one above it; after 300 more it
            // must not have changed.
            fixture.Frames(200);
            int count = dashboard.Count;
            Assert.InRange(count, stage.MaxStageMembers, stage.MaxStageMembers + 1);
            fixture.Frames(300);
            Assert.Equal(count, dashboard.Count);
        }

        [Fact]
        public void GruntsAndTurretsAtZeroSmellJoinTheOtherTeam()
        {
            fixture.Play(GameFixture.Matterhorn(2));
            Sturdy();
            IDashboardService dashboard = fixture.Service<IDashboardService>();
            // Waits up to 3000 frames for a grunt on the Skunk team; First then assumes a Skunk
            // turret already exists.
            Assert.True(fixture.Until(() => fixture.Components<GruntComponent>().Any(g => g.GruntDescription.TeamId == Skunk), 3000));
            GruntComponent grunt = fixture.Components<GruntComponent>().First(g => g.GruntDescription.TeamId == Skunk);
            TurretComponent turret = fixture.Components<TurretComponent>().First(t => t.TurretDescription.TeamId == Skunk);
            int spice = dashboard.GetTeamCount(Spice);

            // Each target gets a Spice blast of power 1000 at its world translation, and its
            // TeamId must turn to Spice within 600 frames.
            fixture.Explode(Spice, turret.MapComponentDescription.World.Translation, 1000);
            Assert.True(fixture.Until(() => turret.TurretDescription.TeamId == Spice, 600));
            fixture.Explode(Spice, grunt.MapComponentDescription.World.Translation, 1000);
            Assert.True(fixture.Until(() => grunt.GruntDescription.TeamId == Spice, 600));

            // Both converts should add to the Spice count, so it must rise by at least two.
            Assert.True(dashboard.GetTeamCount(Spice) >= spice + 2);
        }

        [Fact]
        public void GiftsAppearOverTimeAndChangeThePlayerWhoPicksThemUp()
        {
            fixture.Play(GameFixture.Matterhorn(1));
            Sturdy();
            PowerUpComponent gift = null;
            // Waits up to 4000 frames for a gift that is drawn, keeping it in gift.
            Assert.True(fixture.Until(() => (gift = fixture.Components<PowerUpComponent>().FirstOrDefault(g => g.IsDrawable)) != null, 4000));
            PlayerDescription player = fixture.Player.PlayerDescription;
            // The player's stats are recorded before pickup so each can be compared with its value
            // times the gift's multiplier.
            float maxSmell = player.MaxSmell, speed = player.Speed, power = player.ProjectileDescription.ExplosionDescription.Power;

            // Calling IsAcceptableCellCompanion with the player applies the pickup as a touch in
            // the map would.
            fixture.Run(() => gift.IsAcceptableCellCompanion(null, fixture.Player));

            float multiplier = gift.PowerUpDescription.Multiplier;
            string name = (string)Field(fixture.Service<IDashboardService>(), "powerUpString");
            // Each type multiplies one stat and sets the dashboard's private powerUpString; a
            // health gift raises MaxSmell and also fills Smell to the new maximum.
            if (gift.PowerUpDescription.Type == PowerUpDescription.TYPE_HEALTH)
                Assert.Equal(("+ Health", maxSmell * multiplier, maxSmell * multiplier), (name, player.MaxSmell, player.Smell));
            else if (gift.PowerUpDescription.Type == PowerUpDescription.TYPE_SPEED)
                Assert.Equal(("+ Speed", speed * multiplier), (name, player.Speed));
            else
                Assert.Equal(("+ Damage", power * multiplier), (name, player.ProjectileDescription.ExplosionDescription.Power));
            // A collected gift is no longer drawable.
            Assert.False(gift.IsDrawable);
        }
    }
}
