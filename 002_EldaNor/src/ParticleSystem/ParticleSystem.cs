/*
 * Keeps a bounded set of short-lived particles of one kind and draws them as camera-facing quads.
 * The constructor loads the settings and sizes both arrays, and LoadContent must run before Draw
 * because it builds the effect with the settings' texture. AddParticle writes at the back of the
 * ring, Update advances the clock and retires from the front, and Draw walks the ring from front
 * to back. Draw computes each particle's place, size and colour from its spawn time rather than
 * storing them. The ring's two indices and the clock are only touched while holding the particles
 * array's lock.
 */
namespace EldaNor.ParticleSystem
{
    using System;
    using IntegrityLevel;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// One kind of particle, described by its settings asset. Live particles sit in a ring buffer
    /// in the order they were added, so the oldest are retired from its front; each is drawn as a
    /// textured quad facing the camera. AddParticle may be called from worker threads.
    /// </summary>
    public class ParticleSystem
    {
        private static readonly Random random = new Random();

        private ContentManager content;
        private ParticleSettings settings;
        private BasicEffect effect;

        private ParticleVertex[] particles;
        /// <summary>
        /// Index of the oldest live particle; when it equals firstFreeParticle the ring is empty.
        /// </summary>
        private int firstActiveParticle;
        /// <summary>
        /// Slot the next added particle is written to.
        /// </summary>
        private int firstFreeParticle;
        /// <summary>
        /// Seconds summed by Update; particles are stamped with it, and Draw measures their age
        /// against it.
        /// </summary>
        private float currentTime;

        private VertexPositionColorTexture[] vertices;
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;

        public ParticleSystem(Game game, ContentManager content, string settingsName)
        {
            this.content = content;
            settings = content.Load<ParticleSettings>(settingsName);
            // One slot stays empty so that a full buffer can be told from an empty one.
            particles = new ParticleVertex[settings.MaxParticles + 1];
            // A quad is two triangles of three vertices, so six per particle; at most MaxParticles
            // are live, so Draw never writes past the end. For MaxParticles 100: 101 ring slots,
            // 600 vertices.
            vertices = new VertexPositionColorTexture[settings.MaxParticles * 6];
        }

        public void LoadContent(Game game)
        {
            effect = new BasicEffect(game.GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = content.Load<Texture2D>(settings.TextureName);
        }

        /// <summary>
        /// Adds a particle moving with the given velocity plus its own random one; when the buffer
        /// is full the particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            lock (particles)
            {
                // Example with 101 slots: if firstFreeParticle is 100 and firstActiveParticle is
                // 0, the next index wraps to 0, so the ring is full with 100 live particles.
                int nextFreeParticle = (firstFreeParticle + 1) % particles.Length;
                if (nextFreeParticle == firstActiveParticle)
                    return;

                // Random horizontal speed in the settings' range, pointed in a random direction on
                // the XZ plane.
                float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
                double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;
                velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
                velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
                velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

                particles[firstFreeParticle].Position = position;
                particles[firstFreeParticle].Velocity = velocity;
                // Four random bytes fixed at birth, so Draw gives a particle the same result every
                // frame: R scales its ageing, G picks its start size, B its end size, A its
                // colour.
                particles[firstFreeParticle].Random = new Color((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
                // Age is counted from the clock as of the last Update, not from the exact moment
                // of the call.
                particles[firstFreeParticle].Time = currentTime;
                firstFreeParticle = nextFreeParticle;
            }
        }

        /// <summary>
        /// Ages the particles and retires those older than the settings' duration.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            lock (particles)
            {
                currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                float duration = (float)settings.Duration.TotalSeconds;
                // Particles sit in the order they were added, so spawn times never decrease from
                // the front and the loop stops at the first one still young enough. Particles that
                // age faster stop being drawn earlier but keep their slot until the full duration.
                while (firstActiveParticle != firstFreeParticle &&
                       currentTime - particles[firstActiveParticle].Time >= duration)
                {
                    firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
                }
            }
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Moves each live particle by its velocity and gravity, grows it from its start to its end
        /// size, and fades it in and out over its life.
        /// </summary>
        public void Draw(Game game)
        {
            // The inverse of the view holds the camera's world axes; building the quad from its
            // right and up vectors makes it face the camera.
            Matrix cameraWorld = Matrix.Invert(view);
            Vector3 right = cameraWorld.Right;
            Vector3 up = cameraWorld.Up;
            float duration = (float)settings.Duration.TotalSeconds;
            int vertexCount = 0;

            lock (particles)
            {
                for (int i = firstActiveParticle; i != firstFreeParticle; i = (i + 1) % particles.Length)
                {
                    ParticleVertex particle = particles[i];
                    float age = currentTime - particle.Time;
                    // Example: duration 2 s, age 1 s, DurationRandomness 1. With R 255 this gives
                    // 0.5 × 2 = 1 and the particle is skipped; with R 0 it gives 0.5.
                    float normalizedAge = age / duration * (1 + settings.DurationRandomness * particle.Random.R / 255f);
                    if (normalizedAge >= 1)
                        continue;

                    // Constant acceleration from the spawn point: position + velocity·t +
                    // ½·gravity·t².
                    Vector3 center = particle.Position + particle.Velocity * age + settings.Gravity * (0.5f * age * age);
                    float startSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, particle.Random.G / 255f);
                    float endSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, particle.Random.B / 255f);
                    float halfSize = MathHelper.Lerp(startSize, endSize, normalizedAge) / 2;
                    // Fade curve t(1−t)²·6.7 is 0 at birth and death and peaks near t = 1/3, where
                    // it gives about 0.99.
                    float alpha = MathHelper.Clamp(normalizedAge * (1 - normalizedAge) * (1 - normalizedAge) * 6.7f, 0, 1);
                    Color color = Color.Lerp(settings.MinColor, settings.MaxColor, particle.Random.A / 255f) * alpha;

                    Vector3 x = right * halfSize;
                    Vector3 y = up * halfSize;
                    // Two triangles, top-left/top-right/bottom-left and
                    // top-right/bottom-right/bottom-left, with texture corners matching.
                    vertices[vertexCount++] = new VertexPositionColorTexture(center - x + y, color, new Vector2(0, 0));
                    vertices[vertexCount++] = new VertexPositionColorTexture(center + x + y, color, new Vector2(1, 0));
                    vertices[vertexCount++] = new VertexPositionColorTexture(center - x - y, color, new Vector2(0, 1));
                    vertices[vertexCount++] = new VertexPositionColorTexture(center + x + y, color, new Vector2(1, 0));
                    vertices[vertexCount++] = new VertexPositionColorTexture(center + x - y, color, new Vector2(1, 1));
                    vertices[vertexCount++] = new VertexPositionColorTexture(center - x - y, color, new Vector2(0, 1));
                }
            }
            // With no live quad, nothing is drawn and the device state is left alone.
            if (vertexCount == 0)
                return;

            GraphicsDevice device = game.GraphicsDevice;
            device.BlendState = BlendState.AlphaBlend;
            // Particles are tested against depth but do not write it, so they do not hide one
            // another; with no culling the quad's winding does not matter.
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.RasterizerState = RasterizerState.CullNone;
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertexCount / 3);
            // Puts the blend, depth and rasterizer states back to the device's defaults.
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
