/*
 * Stores one named level object's position, rotation and scale as XNA vectors.
 */
using Microsoft.Xna.Framework;

namespace IntegrityLevel
{
    public class LevelItem 
    {
        public string Name;
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;
    }
}
