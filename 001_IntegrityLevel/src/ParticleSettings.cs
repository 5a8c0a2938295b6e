using System;
using Microsoft.Xna.Framework;

namespace IntegrityLevel
{
    /// <summary>
    /// How one kind of particle looks and moves, loaded from its settings asset. Each particle
    /// picks its velocity, colour and sizes at random between the Min and Max values.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName;
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>
        /// 0 gives every particle the full duration; 1 lets some age up to twice as fast.
        /// </summary>
        public float DurationRandomness;
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;
        public Vector3 Gravity;
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;
    }
}
