/*
 * Indexes components by integer grid cells. A hashtable holds one pooled MapCell per occupied
 * cell, and each cell keeps the components registered in it. Register turns a component's bounding
 * box into cells, registers the component in all of them or none, and records them in its
 * FootPrint; UnRegister walks that footprint and frees the cells left empty. GetCell and
 * GetNewCells never hand out the map's own cells, only copies written into cells from the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Integrity.Component;


using Microsoft.Xna.Framework;
using Integrity.Utils;

namespace Integrity.GameMap
{
    public class Map
    {
        /// <summary>
        /// Decides what one cell position adds to the two lists: AddCell keeps the map's own cells
        /// for Register, while AddCellCopy makes copies for callers.
        /// </summary>
        private delegate void AddCellDelegate(MapCell index, 
                                              List<MapCell> occuppiedCells,
                                              List<MapCell> unoccuppiedCells,
                                              MapCellFactory factory);

        AddCellDelegate addCellMethod;
        AddCellDelegate addCellCopyMethod;
        
        Hashtable map;
        
        /// <summary>
        /// Register clears and refills these lists on every call; they hold nothing between calls.
        /// </summary>
        List<MapCell> tempOccuppiedCells;
        List<MapCell> tempUnoccuppiedCells;
        List<MapCell> tempRegisteredCells;

        MapCellFactory cellFactory;

        public Map()
        {
            map = new Hashtable(5000);
            tempOccuppiedCells = new List<MapCell>();
            tempOccuppiedCells.Capacity = 10;

            tempUnoccuppiedCells = new List<MapCell>();
            tempUnoccuppiedCells.Capacity = 10;

            tempRegisteredCells = new List<MapCell>();
            tempRegisteredCells.Capacity = 10;

            cellFactory = new MapCellFactory(8000);
            cellFactory.PopulateCache();

            // Kept in fields so that GetCells does not create a new delegate from a method group
            // on each call.
            addCellMethod = AddCell;
            addCellCopyMethod = AddCellCopy;
        }

        public bool Register(MapComponent component)
        {
            // both calls are redundent and may cause a remove and re-add of the
            // same cell...but this is the safest and most general way of keeping things
            // chugging along with no leaks
            UnRegister(component);

            // The old footprint is already gone here, so re-registering a moved component replaces
            // its cells instead of adding to them.
            tempOccuppiedCells.Clear();
            tempUnoccuppiedCells.Clear();
            tempRegisteredCells.Clear();
                        
            GetCells(ref component.MapComponentDescription.BoundingBox, tempOccuppiedCells, tempUnoccuppiedCells, cellFactory, addCellMethod);
            
            List<MapCell> cells = component.FootPrint;
            
            // register all the registered maps
            for (int i = 0; i < tempOccuppiedCells.Count; i++)
            {
                MapCell cell = tempOccuppiedCells[i];
                // MapCell.Register may refuse the component, and its result decides whether the
                // whole registration stands.
                if (cell.Register(component))
                {
                    cells.Add(cell);
                    tempRegisteredCells.Add(cell);
                }
            }

            // if we couldn't register all the occupied cells then we can't register 
            // our component, unregister the once that were added, and return to the pool
            if (tempRegisteredCells.Count != tempOccuppiedCells.Count)
            {
                // All or nothing: undo the cells that accepted the component, clear the footprint
                // and return the fresh cells to the pool. None of the fresh cells were added to
                // the map yet.
                for (int i = 0; i < tempRegisteredCells.Count; i++)
                {
                    tempRegisteredCells[i].Unregister(component);
                }

                cells.Clear();

                for (int i = 0; i < tempUnoccuppiedCells.Count; i++)
                {
                    MapCell cell = tempUnoccuppiedCells[i];
                    cellFactory.Free(cell);
                }
                return false;
            }
            else
            {
                for (int i = 0; i < tempUnoccuppiedCells.Count; i++)
                {
                    MapCell cell = tempUnoccuppiedCells[i];
                    cell.Register(component);
                    // New cells enter the map only on success, so a failed registration never
                    // leaves empty cells behind.
                    map.Add(cell, cell);
                    cells.Add(cell);
                }
            }
            // GetCells clamps the box, so a box partly outside the limits is first registered on
            // its in-range cells and then removed here. For example, a Min.X one below MIN_X
            // returns false.
            if (!IsInBounds(component))
            {
                UnRegister(component);
                return false;
            }
            return true;
        }

        public bool GetCell(int x, int y, int z, MapCell cell)
        {
            // The caller's cell serves as both lookup key and destination; on false it holds only
            // the index just set.
            cell.SetCellIndex(x,y,z);
            return GetCell(cell, cell);
        }

        public bool GetCell(Vector3 position, MapCell cell)
        {
            // Casting truncates toward zero, so 2.9 maps to cell 2 and -0.5 to cell 0.
            cell.SetCellIndex((int)position.X, (int)position.Y, (int)position.Z);
            return GetCell(cell, cell);
        }

        private bool GetCell(MapCell cellIndex, MapCell cell)
        {
            bool success = false;
            if (map.Contains(cellIndex))
            {
                try
                {
                    // If the entry vanishes after Contains, the indexer returns null and CopyTo
                    // throws, which the catch turns into false.
                    MapCell hashedCell = (MapCell)map[cellIndex];
                    hashedCell.CopyTo(cell);
                    cell.SetCellIndex(cellIndex.X, cellIndex.Y, cellIndex.Z);
                    success = true;
                }
                catch { } // it probably was removed by another thread...not much we can do
                // else success is false. We could not get the cell
            }
            return success;
        }

        private bool IsInBounds(MapComponent component)
        {
            Vector3 min = component.MapComponentDescription.BoundingBox.Min;
            Vector3 max = component.MapComponentDescription.BoundingBox.Max;
            return min.X >= MapCell.MIN_X && max.X <= MapCell.MAX_X &&
                   min.Y >= MapCell.MIN_Y && max.Y <= MapCell.MAX_Y &&
                   min.Z >= MapCell.MIN_Z && max.Z <= MapCell.MAX_Z;
        }

        public void UnRegister(MapComponent component)
        {
            List<MapCell> footPrint = component.FootPrint;

            for (int i = 0; i < footPrint.Count; i++)
            {
                MapCell cell = footPrint[i];
                cell.Unregister(component);
                // Cells still used by other components stay in the map; only cells with no
                // registrations left are removed and pooled.
                if (cell.RegisterCount == 0)
                {
                    map.Remove(cell);
                    cellFactory.Free(cell);
                }
            }

            footPrint.Clear();
        }

        public void GetNewCells(ref BoundingBox bb, MapCellFactory factory, 
                                List<MapCell> occuppiedCells, List<MapCell> unoccuppiedCells)
        {
            // Every cell put into the lists comes from the given factory, not from the map's own
            // factory.
            GetCells(ref bb, occuppiedCells, unoccuppiedCells, factory, addCellCopyMethod);
        }

        private void GetCells(ref BoundingBox bb, List<MapCell> occuppiedCells,
                                                  List<MapCell> unoccuppiedCells,
                                                  MapCellFactory factory, AddCellDelegate addCellMethod)
        {
            // Casts truncate, then each bound is clamped to MapCell's limits, and the loops are
            // inclusive. Example: a box from (0.2,0,0) to (2.9,1.5,0.5) covers x 0..2, y 0..1 and
            // z 0, which is six cells.
            int x1 = (int)bb.Min.X;
            int x2 = (int)bb.Max.X;
            
            int y1 = (int)bb.Min.Y;
            int y2 = (int)bb.Max.Y;
            
            int z1 = (int)bb.Min.Z;
            int z2 = (int)bb.Max.Z;
            if (x1 < MapCell.MIN_X)
            {
                x1 = MapCell.MIN_X;
            }
            if (x2 > MapCell.MAX_X)
            {
                x2 = MapCell.MAX_X;
            }
            if (y1 < MapCell.MIN_Y)
            {
                y1 = MapCell.MIN_Y;
            }
            if (y2 > MapCell.MAX_Y)
            {
                y2 = MapCell.MAX_Y;
            }
            if (z1 < MapCell.MIN_Z)
            {
                z1 = MapCell.MIN_Z;
            }
            if (z2 > MapCell.MAX_Z)
            {
                z2 = MapCell.MAX_Z;
            }
            
            // One scratch cell is reused for every position and freed at the end, so the add
            // methods must never store index itself.
            MapCell index = factory.New();
            for (int x = x1; x <= x2; x++)
            {
                for (int y = y1; y <= y2; y++)
                {
                    for (int z = z1; z <= z2; z++)
                    {
                        index.SetCellIndex(x, y, z);
                        addCellMethod(index, occuppiedCells, unoccuppiedCells, factory);
                    }
                }
            }
            factory.Free(index);
        }

        private void AddCell(MapCell index, List<MapCell> occuppiedCells, 
                                            List<MapCell> unoccuppiedCells, 
                                            MapCellFactory factory)
        {
            if (map.Contains(index))
            {
                try
                {
                    occuppiedCells.Add((MapCell)map[index]);
                }
                catch
                {
                    MapCell cell = factory.New();
                    cell.SetHashCode(index.GetHashCode());
                    unoccuppiedCells.Add(cell);
                }
            }
            else
            {
                MapCell cell = factory.New();
                // Only the hash code is taken from index, because index is reused for the next
                // position.
                cell.SetHashCode(index.GetHashCode());
                unoccuppiedCells.Add(cell);
            }
        }

        private void AddCellCopy(MapCell index, List<MapCell> occuppiedCells,
                                                List<MapCell> unoccuppiedCells,
                                                MapCellFactory factory)
        {
            MapCell newCell = factory.New();
            if (GetCell(index, newCell))
            {
                occuppiedCells.Add(newCell);
            }
            else
            {
                // A copy of the index is added, because index itself is reused and then freed by
                // GetCells.
                index.CopyTo(newCell);
                unoccuppiedCells.Add(newCell);
            }
        }
    }
}
