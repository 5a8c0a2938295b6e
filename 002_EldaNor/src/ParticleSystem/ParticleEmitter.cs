/*
 * Spawns particles at a steady rate along the path an emitter moves between updates. Each Update
 * spaces particles evenly in time, places them by interpolating between the previous and new
 * positions, and gives them all the frame's velocity. Time that does not fill a whole interval
 * carries over to the next frame.
 */
namespace EldaNor.ParticleSystem
{
    using System;
    using Microsoft.Xna.Framework;    

    public class ParticleEmitter
    {
        ParticleSystem particleSystem;

        float timeBetweenParticles;

        Vector3 previousPosition;

        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // At 10 particles per second the gap is 0.1 s; a rate of 0 gives infinity, so no
            // particles are ever emitted.
            this.timeBetweenParticles = 1 / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame spawns nothing and skips the division by dt, but still updates
            // previousPosition.
            if (dt > 0)
            {
                Vector3 velocity = (newPosition - this.previousPosition) / dt;
                float timeToSpend = this.timeLeftOver + dt;
                // Example at 0.1 s spacing: leftover 0 and dt 0.25 give particles at mu 0.4 and
                // 0.8 with 0.05 left over. The next frame then starts at -0.05, so its first
                // particle lands 0.05 s in.
                float currentTime = -this.timeLeftOver;
                while (timeToSpend > this.timeBetweenParticles)
                {
                    currentTime += this.timeBetweenParticles;
                    timeToSpend -= this.timeBetweenParticles;
                    float mu = currentTime / dt;
                    Vector3 position = Vector3.Lerp(this.previousPosition, newPosition, mu);
                    this.particleSystem.AddParticle(position, velocity);
                }

                this.timeLeftOver = timeToSpend;
            }

            this.previousPosition = newPosition;
        }
    }
}
