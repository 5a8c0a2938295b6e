/*
 * Checks a particle system's lifetime handling by rendering it offscreen and counting the pixels
 * it covers. DrawnPixels points a camera from z = 10 at the origin, draws into a 64 by 64 target
 * cleared to transparent, reads it back and counts pixels with alpha above zero. After builds the
 * GameTime passed to Update. The test fills the system, lets time pass its particles' lifetime,
 * checks that nothing is drawn any more, then checks that a new particle can still be added and
 * shown.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace EldaNor.Tests
{
    [Collection("Game")]
    public class ParticleSystemTests
    {
        private readonly GameFixture fixture;

        public ParticleSystemTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Draws the system in front of a camera into a small target and counts the pixels it covers.
        /// </summary>
        private static int DrawnPixels(Game game, ParticleSystem.ParticleSystem particles)
        {
            GraphicsDevice device = game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 64, 64, false, SurfaceFormat.Color, DepthFormat.Depth24))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                particles.SetCamera(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up),
                                    Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.1f, 100));
                particles.Draw(game);
                device.SetRenderTarget(null);
                Color[] pixels = new Color[64 * 64];
                target.GetData(pixels);
                // Any alpha above zero counts, so even a faint blended particle edge makes the
                // result positive.
                return pixels.Count(p => p.A > 0);
            }
        }

        private static GameTime After(double seconds)
        {
            // Elapsed time is zero and total game time is the given seconds; the test passes
            // readings of 0.2, 1.3 and 0.2 s in turn.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void ParticlesShowWhileTheyLiveAndAreRetiredAfterTheirDuration()
        {
            fixture.Run(() =>
            {
                Game game = fixture.Game;
                // SpawnSmokeGift holds 200 particles, each living 1.5 s.
                ParticleSystem.ParticleSystem particles = new ParticleSystem.ParticleSystem(game, game.Content, "SpawnSmokeGift");
                particles.LoadContent(game);
                Assert.Equal(0, DrawnPixels(game, particles));

                // 250 particles are added to a system stated to hold 200, so the system is full;
                // the test only checks that some of them are drawn.
                for (int i = 0; i < 250; i++)
                    particles.AddParticle(Vector3.Zero, Vector3.Zero);
                particles.Update(After(0.2));
                Assert.True(DrawnPixels(game, particles) > 0);

                // At a total time of 1.3 s the test expects every particle to be retired and the
                // target to stay fully transparent.
                particles.Update(After(1.3));
                Assert.Equal(0, DrawnPixels(game, particles));

                // The retired particles made room for new ones.
                particles.AddParticle(Vector3.Zero, Vector3.Zero);
                particles.Update(After(0.2));
                Assert.True(DrawnPixels(game, particles) > 0);
            });
        }
    }
}
