using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Integrity.Component;
using Integrity.GameMap;
using Integrity.Utils;

namespace Integrity.Work
{
    /// <summary>
    /// An event uses the grid to determine sensory
    /// perception.  It's a poor man's vision
    /// system.
    /// </summary>
    public class WorkEventSensorGrid : WorkEvent
    {
        /// <summary>
        /// The radius of the sensor in world space (XNA).
        /// </summary>
        public float Radius;
        /// <summary>
        /// The map associated with this event.
        /// </summary>
        public Map Map;
        /// <summary>
        /// The components sensed by this event.
        /// </summary>
        public List<MapComponent> SensedComponents;
        /// <summary>
        /// Temporary storage for a single cell to use as a point
        /// of comparison against others.  Could use a list of cells.
        /// </summary>
        private MapCell tempCell;
        /// <summary>
        /// Temporary storage for building the list of map
        /// components sensed.
        /// </summary>
        private List<MapComponent> tempList;
        /// <summary>
        /// Instantiates the temporary cell and list.
        /// </summary>
        public WorkEventSensorGrid() 
        {
            tempCell = new MapCell();
            tempList = new List<MapComponent>();
            SensedComponents = new List<MapComponent>();            
        }
        /// <summary>
        /// Uses the current position to determine the current
        /// cells available.  It then builds a list of MapComponents
        /// within the cells determined.
        /// </summary>
        public override void Execute()
        {
            tempList.Clear();    
            SensedComponents.Clear();

            // UpdateComponent must be a MapComponent.
            MapComponent mapComp = (MapComponent)this.UpdateComponent;
            Vector3 position = mapComp.MapComponentDescription.World.Translation;
            int startX, endX, startY, endY, startZ, endZ;
            // The int cast truncates toward zero. Example: X 2.5 with Radius 1 scans cells 1 to 3,
            // and X -0.5 scans -1 to 0.
            startX = (int)(position.X - this.Radius);
            endX = (int)(position.X + this.Radius);
            startY = (int)(position.Y - this.Radius);
            endY = (int)(position.Y + this.Radius);
            startZ = (int)(position.Z- this.Radius);
            endZ = (int)(position.Z + this.Radius);
            // A cube of cells is scanned, so components in its corners beyond Radius are sensed
            // too.
            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    for (int z = startZ; z <= endZ; z++)
                    {
                        // Cells for which GetCell returns false are skipped. tempCell is reused
                        // for every lookup.
                        if (Map.GetCell(x, y, z, tempCell))
                        {
                            List<MapComponent> rcs = tempCell.RegisteredComponents;
                            for (int k = 0; k < rcs.Count; k++)
                            {
                                MapComponent rc = rcs[k];
                                // A component registered in several cells is added once. Contains
                                // is a linear scan.
                                if (!tempList.Contains(rc))
                                {                                    
                                    tempList.Add(rc);
                                    SensedComponents.Add(rc);
                                }
                            }
                        }
                    }
                }
            }
            base.Execute();
        }
    }
}
