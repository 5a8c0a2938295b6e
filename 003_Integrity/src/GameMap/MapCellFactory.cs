/*
 * Pool of MapCell objects built on Factory; Free calls Reset on a cell before passing it back to
 * the base pool.
 */
using Integrity.Utils;

namespace Integrity.GameMap
{
    public class MapCellFactory : Factory<MapCell> 
    {
        public MapCellFactory() : base(3000) { }
        public MapCellFactory(int cacheCount) : base(cacheCount) { }
        protected override MapCell Create()
        {
            return new MapCell();
        }

        public override void Free(MapCell c)
        {
            c.Reset();
            base.Free(c);
        }
    }
}
