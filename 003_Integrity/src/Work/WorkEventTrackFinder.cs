/*
 * Finds a track of cell-center points that moves a map component toward DestinationPosition, using
 * a best-first search over map cells. Execute borrows a PathCandidateFactory from a static, locked
 * pool; every cell and candidate it draws comes from that factory and is returned before the
 * factory goes back. Candidates are ranked by accumulated weight from CalculateWeight plus
 * distance to the destination. The search stops when a new candidate lands on the destination cell
 * or when the cheapest candidate lies beyond MAX_HOME_DISTANCE from the component. Track runs from
 * the end point back toward the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Integrity.GameMap;
using Integrity.Component;
using Integrity.Utils;

namespace Integrity.Work
{
    public class WorkEventTrackFinder : WorkEvent
    {
        /// <summary>
        /// A search node holding the cell reached, the node it came from, the summed cell weights
        /// so far and the distance to the destination. CompareTo orders nodes by WeightSum plus
        /// Distance, so a total of 7 sorts before 9.
        /// </summary>
        private class PathCandidate : IComparable<PathCandidate>
        {
            public MapCell Cell;
            PathCandidate previousPathCandidate;
            public float WeightSum;
            public float Distance;

            public void Initialize()
            {
                Cell = null;
                previousPathCandidate = null;
                WeightSum = 0.0f;
                Distance = 0.0f;
            }

            public PathCandidate PreviousPathCandidate
            {
                get { return previousPathCandidate; }
                set { previousPathCandidate = value; }
            }

            public int CompareTo(PathCandidate pc)
            {
                float myTotal = WeightSum + Distance;
                float theirTotal = pc.WeightSum + pc.Distance;

                if (myTotal < theirTotal)
                    return -1;
                else if (myTotal > theirTotal)
                    return 1;
                else
                    return 0;
            }
        }
        /// <summary>
        /// A per-search pool of candidates and map cells. The first NewFactory call builds
        /// FACTORY_COUNT factories of CACHE_SIZE candidates each, creating 32,000 candidates up
        /// front, and each factory also fills its cell factory through PopulateCache.
        /// </summary>
        private class PathCandidateFactory
        {
            const int CACHE_SIZE = 8000;

            private Queue<PathCandidate> freeCandidates;
            private Queue<PathCandidate> allocatedCandidates;

            public MapCellFactory CellFactory;

            private static int FACTORY_COUNT = 4;
            private static Queue<PathCandidateFactory> freeFactories =
                 new Queue<PathCandidateFactory>(FACTORY_COUNT);
            // The lock has an object of its own, since the pool's queue is replaced when it runs
            // out.
            private static readonly object freeFactoriesLock = new object();

            public static PathCandidateFactory NewFactory()
            {
                PathCandidateFactory pcf = null;

                lock (freeFactoriesLock)
                {
                    // An empty pool gets a new queue of fresh factories. Factories already lent
                    // out are later returned into this new queue, so the pool grows by four each
                    // time it runs dry.
                    if (freeFactories.Count == 0)
                    {
                        freeFactories = new Queue<PathCandidateFactory>();
                        for (int i = 0; i < FACTORY_COUNT; i++)
                        {
                            freeFactories.Enqueue(new PathCandidateFactory());
                        }
                    }

                    pcf = freeFactories.Dequeue();
                }

                return pcf;
            }

            public static void FreeFactory(PathCandidateFactory pcf)
            {                
                // Done outside the lock, because the caller still holds pcf alone and no other
                // thread can take it until it is queued.
                pcf.FreeAllPathCandidates();
                lock (freeFactoriesLock)
                {
                    freeFactories.Enqueue(pcf);
                }
            }

            private PathCandidateFactory()
            {
                freeCandidates = new Queue<PathCandidate>(CACHE_SIZE);
                allocatedCandidates = new Queue<PathCandidate>(CACHE_SIZE);

                for (int i = 0; i < CACHE_SIZE; i++)
                {
                    freeCandidates.Enqueue(new PathCandidate());
                }

                CellFactory = new MapCellFactory(CACHE_SIZE);
                CellFactory.PopulateCache();                
            }

            /// <summary>
            /// Every candidate handed out is recorded in allocatedCandidates. Once the free queue
            /// is empty, new ones are created, and after freeing they join freeCandidates, so the
            /// pool grows past CACHE_SIZE.
            /// </summary>
            public PathCandidate NewPathCandidate()
            {
                PathCandidate pc = null;

                if (freeCandidates.Count > 0)
                {
                    pc = freeCandidates.Dequeue();
                    pc.Initialize();
                    allocatedCandidates.Enqueue(pc);
                }
                else
                {
                    pc = new PathCandidate();
                    allocatedCandidates.Enqueue(pc);
                }
                
                return pc;
            }

            private void FreeAllPathCandidates() 
            {
                while (allocatedCandidates.Count > 0) 
                {
                    PathCandidate pc = allocatedCandidates.Dequeue();

                    // Each candidate's cell goes back to CellFactory here, so every candidate must
                    // have its Cell set before the factory is freed.
                    if(pc.Cell == null) 
                    {
                        throw new Exception("What is this?");
                    }
                    
                    CellFactory.Free(pc.Cell);
                    freeCandidates.Enqueue(pc);
                }
            }
        }

        
        /// <summary>
        /// Holds the start cell and every cell already given a candidate in the current search. As
        /// Hashtable keys, matches depend on MapCell's Equals and GetHashCode.
        /// </summary>
        Hashtable visitedCells;

        /// <summary>
        /// The component's current footprint cells, which CalculateWeight does not charge for.
        /// </summary>
        Hashtable originFootPrintCells;
        /// <summary>
        /// Components whose presence in an occupied cell costs 1 instead of that cell's Weight.
        /// </summary>
        public List<MapComponent> WeightlessComponents;
        /// <summary>
        /// Cells from the latest Map.GetNewCells call; they belong to the borrowed factory's
        /// CellFactory until ClearTempCellLists frees them.
        /// </summary>
        List<MapCell> tempCellListOccuppied;
        List<MapCell> tempCellListUnoccuppied;
        public Map Map;

        /// <summary>
        /// Holds the last result, end point first. Its vectors come from factoryVector3 and are
        /// handed back there at the start of the next Execute.
        /// </summary>
        private List<Vector3> track;
        public List<Vector3> Track { get { return track; } }
        FactoryVector3 factoryVector3;

        /// <summary>
        /// The open list, kept sorted by WeightSum plus Distance with the cheapest at index 0.
        /// </summary>
        private List<PathCandidate> pathCandidates;
        /// <summary>
        /// Only the candidates made by the latest expansion, which are the ones checked against the
        /// destination.
        /// </summary>
        private List<PathCandidate> newPathCandidates;
        /// <summary>
        /// Borrowed from the static pool for one Execute and returned near its end.
        /// </summary>
        PathCandidateFactory pathCandidateFactory;

        BoundingBox bb;
        MapCell tempCell;
        Vector3 tempPos;

        // Maximum distance before abort in game units
        static float MAX_HOME_DISTANCE = 24;

        /// <summary>
        /// Casts UpdateComponent, so this work event must be attached to a MapComponent or the cast
        /// throws InvalidCastException.
        /// </summary>
        MapComponent MapComponent 
        {
            get { return (MapComponent)UpdateComponent; }
        }

        /// <summary>
        /// Execute may replace this with a nearby cell's coordinates when the requested cell's
        /// Weight is above 1.
        /// </summary>
        public Vector3 DestinationPosition;

        public WorkEventTrackFinder()
        {
            visitedCells = new Hashtable(2500);
            originFootPrintCells = new Hashtable(20);
            tempCellListOccuppied = new List<MapCell>(50);
            tempCellListUnoccuppied = new List<MapCell>(50);
            WeightlessComponents = new List<MapComponent>(10);
            track = new List<Vector3>(100);
            pathCandidates = new List<PathCandidate>(100);
            newPathCandidates = new List<PathCandidate>(100);
            factoryVector3 = new FactoryVector3(200);

            bb = new BoundingBox();
            tempCell = new MapCell();
        }

        public override void Execute()
        {
            // Get a new pathCandidateFactory for use in this
            // work event
            pathCandidateFactory = PathCandidateFactory.NewFactory();

            Vector3 pos = MapComponent.MapComponentDescription.World.Translation;
            // The origin and destination cells come from the borrowed factory and are freed before
            // it goes back to the pool.
            MapCell originCell = pathCandidateFactory.CellFactory.New();
            Map.GetCell(pos, originCell);
                        
            MapCell destinationCell = pathCandidateFactory.CellFactory.New();
            Map.GetCell(DestinationPosition, destinationCell);


            factoryVector3.FreeListItems(track);
            track.Clear();

            // For the same cell, the track is just the destination followed by the current
            // position, in the same end-first order BuildTrack produces.
            if (originCell.Equals(destinationCell))
            {
                Vector3 tempPosition = factoryVector3.New();
                tempPosition = DestinationPosition;
                track.Add(tempPosition);
                tempPosition = factoryVector3.New();
                tempPosition = pos;
                track.Add(tempPosition);
            }
            else
            {
                // Destination cell is not empty, let's find an insignificant entrance
                if (destinationCell.Weight > 1)
                {
                    bool destinationFound = false;
                    // Scans a 10-by-10 window with X as the outer loop, from X-5 to X+4 and Z
                    // likewise. For a destination cell at (20, 30), that covers X 15 to 24 and Z
                    // 25 to 34.
                    for (int i = destinationCell.X - 5; i < destinationCell.X + 5; i++)
                    {
                        for (int j = destinationCell.Z - 5; j < destinationCell.Z + 5; j++)
                        {
                            tempPos.X = i;
                            tempPos.Y = 0;
                            tempPos.Z = j;

                            Map.GetCell(tempPos, tempCell);

                            // The first cell with Weight exactly 1 becomes the destination, and
                            // DestinationPosition becomes (i, 0, j). If no such cell is found,
                            // both stay as they were.
                            if (tempCell.Weight == 1)
                            {
                                tempCell.CopyTo(destinationCell);
                                DestinationPosition = tempPos;
                                destinationFound = true;
                                break;
                            }
                        }

                        if (destinationFound)
                            break;
                    }
                }

                if (originCell.Equals(destinationCell))
                {
                    Vector3 tempPosition = factoryVector3.New();
                    tempPosition = DestinationPosition;
                    track.Add(tempPosition);
                    tempPosition = factoryVector3.New();
                    tempPosition = pos;
                    track.Add(tempPosition);
                }
                else
                {
                    // If the open list runs out before either stop condition is met, track stays
                    // empty.
                    CalculateTrack(originCell, destinationCell);
                }
            }

            pathCandidateFactory.CellFactory.Free(destinationCell);
            pathCandidateFactory.CellFactory.Free(originCell);


            // Must run before FreeFactory, because these cells go back to pathCandidateFactory's
            // CellFactory, which another search may hold once the factory is back in the pool.
            ClearTempCellLists();

            PathCandidateFactory.FreeFactory(pathCandidateFactory);

            // Graph cleanup
            // 1. Let's clean up the pathCandidates, and the last expansion's, which the next
            // search would otherwise check for its destination
            pathCandidates.Clear();
            newPathCandidates.Clear();

            base.Execute();
        }

        private void ClearTempCellLists()
        {
            for (int i = 0; i < tempCellListOccuppied.Count; i++)
            {
                pathCandidateFactory.CellFactory.Free(tempCellListOccuppied[i]);
            }
            tempCellListOccuppied.Clear();
            for (int i = 0; i < tempCellListUnoccuppied.Count; i++)
            {
                pathCandidateFactory.CellFactory.Free(tempCellListUnoccuppied[i]);
            }
            tempCellListUnoccuppied.Clear();
        }

        /// <summary>
        /// Calculates the weight of moving the component onto the given cell.
        /// </summary>
        /// <param name="cell">The cell to weigh.</param>
        /// <returns>The weight of the cell.</returns>
        private float CalculateWeight(MapCell cell)
        {
            // Frees the cells left in the temp lists by the previous weighing, since each call
            // refills them.
            ClearTempCellLists();

            BoundingBox origin = MapComponent.MapComponentDescription.BoundingBox;
            float cX = origin.Max.X - origin.Min.X;
            float cY = origin.Max.Y - origin.Min.Y;
            float cZ = origin.Max.Z - origin.Min.Z;
            // The box has the component's own size, centred on the cell's middle in X and Z and
            // standing on Y 0. A component 2 units wide on cell X 10 spans 9.5 to 11.5.
            bb.Min.X = cell.X + 0.5f - cX * 0.5f;
            bb.Max.X = bb.Min.X + cX;
            bb.Min.Y = 0;
            bb.Max.Y = bb.Min.Y + cY;
            bb.Min.Z = cell.Z + 0.5f - cZ * 0.5f;
            bb.Max.Z = bb.Min.Z + cZ;

            Map.GetNewCells(ref bb, pathCandidateFactory.CellFactory, tempCellListOccuppied, tempCellListUnoccuppied);

            // Each cell in tempCellListUnoccuppied costs 1. With 3 of those, plus one footprint
            // cell and one Weight-5 cell in tempCellListOccuppied, the total is 3 + 0 + 5 = 8.
            float weight = tempCellListUnoccuppied.Count;

            // Origin Cells (from which the CHARACTER can move without hindrance) are more attractive than others

            for (int i = 0; i < tempCellListOccuppied.Count; i++)
            {
                MapCell mapCell = tempCellListOccuppied[i];

                // Footprint cells add nothing, so the component is not charged for space it
                // already holds.
                if (originFootPrintCells.Contains(mapCell) == false)
                {
                    // Only add to the weight of outstretched cells if it isn't in some form of the originFootprint
                    bool hasWeightlessComponent = false;
                    for (int j = 0; j < WeightlessComponents.Count; j++)
                    {
                        if (mapCell.IsRegistered(WeightlessComponents[j]))
                        {
                            hasWeightlessComponent = true;
                            break;
                        }
                    }

                    if (!hasWeightlessComponent)
                    {
                        weight += mapCell.Weight;
                    }
                    else
                    {
                        weight += 1;
                    }
                }
            }

            return weight;
        }

        /// <summary>
        /// Attempts to calculate a list of Vector3 in the direction of origin to destination,
        /// a track.
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="destinationCell"></param>
        private void CalculateTrack(MapCell startCell, MapCell destinationCell)
        {
            List<MapCell> originFootPrint = MapComponent.FootPrint;
            int originFootPrintCount = originFootPrint.Count;

            originFootPrintCells.Clear();
            for (int i = 0; i < originFootPrintCount; i++)
            {
                MapCell mapCell = originFootPrint[i];
                originFootPrintCells.Add(mapCell, mapCell);
            }

            visitedCells.Clear();
            // The start cell counts as visited so no expansion leads back to it.
            visitedCells.Add(startCell, startCell);

            PathCandidate pathCandidate = pathCandidateFactory.NewPathCandidate();
            // Will not allocate a new object, since threadsafe factory
            MapCell newCell = pathCandidateFactory.CellFactory.New();

            // The root candidate gets its own copy because FreeAllPathCandidates returns every
            // candidate's cell, while originCell is freed separately in Execute.
            startCell.CopyTo(newCell);

            pathCandidate.Cell = newCell;
            pathCandidate.PreviousPathCandidate = null;

            // Neighbours are taken only along X and Z; every call here and in the loop passes a Y
            // offset of 0.
            AddAdjacentCell(pathCandidate, 1, 0, 0);
            AddAdjacentCell(pathCandidate, -1, 0, 0);
            AddAdjacentCell(pathCandidate, 0, 0, 1);
            AddAdjacentCell(pathCandidate, 0, 0, -1);

            // The first expansion adds through AddToSortedList, so the list is already in order
            // when it is sorted here.
            pathCandidates.Sort();

            CalculateTrack(destinationCell);
        }

        private void CalculateTrack(MapCell destinationCell)
        {            
            // Ends when the open list is empty, meaning every reachable valid cell was visited
            // without meeting a stop condition.
            while(pathCandidates.Count > 0)
            {                
                // The destination is accepted as soon as a candidate is created on it, not when it
                // becomes the cheapest, so the track found need not have the lowest total.
                for(int i = 0; i < newPathCandidates.Count; i++) 
                {
                    // Luckily, we find the end cell!
                    PathCandidate pc = newPathCandidates[i];
                    if (pc.Cell.Equals(destinationCell)) 
                    {
                        BuildTrack(pc);
                        return;
                    }
                }
                
                newPathCandidates.Clear();

                PathCandidate tempPathCandidate = pathCandidates[0];
                Vector3 tempVec3 = factoryVector3.New();
                MapCell cell = tempPathCandidate.Cell;
                tempVec3.X = cell.X + 0.5f;
                tempVec3.Y = cell.Y;
                tempVec3.Z = cell.Z + 0.5f;
                Vector3 pos = MapComponent.MapComponentDescription.World.Translation;
                float dPos = GeometryHelper.Distance(ref tempVec3, ref pos);
                factoryVector3.Free(tempVec3);
                // The limit is measured from the component's current position. Once the cheapest
                // candidate is more than 24 units away, the track is built toward that candidate
                // instead of the destination.
                if (dPos > MAX_HOME_DISTANCE) 
                {
                    BuildTrack(tempPathCandidate);
                    return;
                }

                // The best node is expanded before it is removed. The new nodes can still be
                // inserted at index 0, ahead of it, so it is removed by reference.
                AddAdjacentCell(tempPathCandidate, 1, 0, 0);
                AddAdjacentCell(tempPathCandidate, -1, 0, 0);
                AddAdjacentCell(tempPathCandidate, 0, 0, 1);
                AddAdjacentCell(tempPathCandidate, 0, 0, -1);

                // This is the only part of the loop that can modify pathCandidates, so
                // no worries
                pathCandidates.Remove(tempPathCandidate);
            }
        }

        /// <summary>
        /// Walks the parent links from pc back to the root, adding each cell's centre with the
        /// cell's own Y. The root is not added, so a chain root, A, B gives the track B, A.
        /// </summary>
        private void BuildTrack(PathCandidate pc)
        {
            while (pc.PreviousPathCandidate != null)
            {
                Vector3 trackPoint = factoryVector3.New();
                trackPoint.X = pc.Cell.X + 0.5f;
                trackPoint.Z = pc.Cell.Z + 0.5f;
                trackPoint.Y = pc.Cell.Y;
                track.Add(trackPoint);

                pc = pc.PreviousPathCandidate;

                // Guards against a parent chain longer than the cells visited by stopping early.
                if (track.Count > visitedCells.Count)
                    return;
            }
        }

        private void AddAdjacentCell(PathCandidate parentPathCandidate, int xOffset, int yOffset, int zOffset)
        {
            MapCell mc = parentPathCandidate.Cell;

            int x = mc.X + xOffset;
            int y = mc.Y + yOffset;
            int z = mc.Z + zOffset;

            // Does not allocate a new object, instead uses threadsafe factory
            if (MapCell.IsValidCellIndex(x, y, z))
            {                
                MapCell newMapCell = pathCandidateFactory.CellFactory.New();                
                Map.GetCell(x, y, z, newMapCell);

                // A visited neighbour gets no candidate, so its pooled cell is freed at once. An
                // unvisited one is owned by its new candidate until FreeAllPathCandidates runs.
                if (!visitedCells.Contains(newMapCell))
                {
                    visitedCells.Add(newMapCell, newMapCell);

                    // Will attempt to fetch a free object (if some exist) otherwise
                    // creates a new object 
                    PathCandidate newPathCandidate = pathCandidateFactory.NewPathCandidate();
                    
                    newPathCandidate.Cell = newMapCell;
                    newPathCandidate.PreviousPathCandidate = parentPathCandidate;

                    // WeightSum accumulates along the parent chain: a parent at 4 and a cell
                    // weighing 3 give 7.
                    newPathCandidate.WeightSum = CalculateWeight(newMapCell) + parentPathCandidate.WeightSum;
                    Vector3 tempVec3 = factoryVector3.New();
                    tempVec3.X = newMapCell.X + 0.5f;
                    tempVec3.Y = newMapCell.Y;
                    tempVec3.Z = newMapCell.Z + 0.5f;

                    // The distance from the cell's centre to DestinationPosition is the estimate
                    // of the remaining cost.
                    newPathCandidate.Distance = GeometryHelper.Distance(ref tempVec3, ref DestinationPosition);
                    factoryVector3.Free(tempVec3);
                                    
                    // Inserted in cost order here, and also listed in newPathCandidates for the
                    // destination check on the next loop pass.
                    AddToSortedList(newPathCandidate, pathCandidates);
                    newPathCandidates.Add(newPathCandidate);
                }
                else 
                {                    
                    // Hmm this gets hit -- it means we went back to a cell already visited
                    pathCandidateFactory.CellFactory.Free(newMapCell);
                }
            }
        }

        /// <summary>
        /// A binary search for where to insert, with right exclusive. Equal costs can go anywhere
        /// among the equal run.
        /// </summary>
        private void AddToSortedList(PathCandidate pc, List<PathCandidate> pathCandidates)
        {
            bool added = false;
            int left = 0;
            int right = pathCandidates.Count;
            int mid = 0;

            // An empty list takes the node at index 0; a node costlier than all is appended.
            if (right > 0)
            {
                while (!added)
                {
                    // Example with totals [2, 5, 9] and a new 6: mid 1 moves left to 2, mid 2
                    // moves right to 2, left meets right, and 6 goes in at index 2.
                    mid = (left + right) / 2;                    
                    int result = pc.CompareTo(pathCandidates[mid]);

                    if (result > 0)
                    {
                        left = mid + 1;
                    }
                    else if (result < 0)
                    {
                        right = mid;
                    }
                    else if (result == 0)
                    {
                        added = true;
                    }

                    if (left == right)
                    {
                        // We narrowed down to one point
                        mid = left;
                        added = true;
                    }
                    else if (left > right)
                    {
                        // We narrowed past the true point
                        mid = left;
                        added = true;
                    }
                }
            }

            pathCandidates.Insert(mid, pc);
        }
    }
}
