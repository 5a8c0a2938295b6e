/*
 * Approximate Euclidean distance: squares the per-axis differences, sums them and passes the sum
 * to FloatUnion.ApproxSqrt. For points (0,0,0) and (3,4,0) the sum is 25, giving roughly 5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Integrity.Utils
{
    public class GeometryHelper
    {
        private static FloatUnion fuInit = new FloatUnion(0);        

        public static float Distance(ref Vector3 p1, ref Vector3 p2)
        {
            float dx = p2.X - p1.X; dx = dx * dx;
            float dy = p2.Y - p1.Y; dy = dy * dy;
            float dz = p2.Z - p1.Z; dz = dz * dz;
            FloatUnion fu = fuInit;
            fu.x = (dx + dy + dz);
            return fu.ApproxSqrt();
        }
    }
}
