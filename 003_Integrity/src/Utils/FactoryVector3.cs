/*
 * Pools Vector3 values, 100 by default, filling the cache at construction rather than on the first
 * New.
 */
using Microsoft.Xna.Framework;

namespace Integrity.Utils
{
    public class FactoryVector3 : Factory<Vector3>
    {
        public FactoryVector3() : base(100) { PopulateCache(); }
        public FactoryVector3(int cacheSize) : base(cacheSize) { PopulateCache(); }
        protected override Vector3 Create()
        {
            return new Vector3();
        }
    }
}
