/*
 * Defines the per-particle vertex layout: position, velocity, a random color and a time value,
 * packed into 32 bytes for the graphics device.
 */
namespace EldaNor.ParticleSystem
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;    

    struct ParticleVertex
    {
        public const int SizeInBytes = 32;

        /// <summary>
        /// Offsets follow the field sizes: 12 bytes each for the two Vector3s, 4 for Color, 4 for
        /// float. Velocity is bound to the Normal slot and Time to a texture coordinate, so a
        /// shader reading this layout must use those slots.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
        };

        public Vector3 Position;

        public Vector3 Velocity;

        public Color Random;

        public float Time;
    }
}
