using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Integrity.Component;
using Integrity.Utils;


namespace Integrity.Work
{
    /// <summary>   
    /// Deprecated.  Has the update component move from one point
    /// of a track to the next, calculating the next position
    /// based on its speed and the tick time.
    /// </summary>
    public class WorkEventTrackFollower : WorkEvent
    {
        /// <summary>
        /// The track to follow.  Sets a default for
        /// the previous waypoint index.
        /// </summary>
        public List<Vector3> Track
        {
            get { return track; }
            set
            {
                track = value;
                // Starting at Count makes the last point the first target, and the track is walked
                // from its end toward index 0. A null track throws here, and an empty one makes
                // Execute read index -1.
                previousWayPointIndex = track.Count;
            }
        }

        /// <summary>
        /// The speed at which track should be followed.
        /// </summary>
        public float Speed;

        /// <summary>
        /// The current position of the object.
        /// </summary>
        public Vector3 CurrentPosition;
        /// <summary>
        /// The new position after the work event has completed.
        /// </summary>
        public Vector3 NewPosition;
        /// <summary>
        /// Used to track the amount of game time.
        /// </summary>
        public GameTime GameTime;

        /// <summary>
        /// The index of the previous waypoint.  Watch off by ones here for sure.
        /// </summary>
        private int previousWayPointIndex;
        /// <summary>
        /// The track of map points to follow.
        /// </summary>
        private List<Vector3> track;

        /// <summary>
        /// Does nothing in this version.
        /// </summary>
        public WorkEventTrackFollower()
        {
        }
        /// <summary>
        /// Determines a new position along the track based upon the
        /// speed and the current elapsed game time.
        /// </summary>
        public override void Execute()
        {
            // First, if the game time is zero, then don't move.
            TimeSpan elapsedGameTime = this.GameTime.ElapsedGameTime;
            // GameTime must be assigned before Execute.
            if (elapsedGameTime.TotalSeconds == 0)
            {
                NewPosition = CurrentPosition;
            }
            else
            {
                // Second, identify how far to travel.
                float distanceToTravel = Speed * (float)this.GameTime.ElapsedGameTime.TotalSeconds;

                // Third, identify the new previous way point.
                int startWayPointIndex = previousWayPointIndex;
                float localDistance = IdentifyNewPreviousWayPoint(this.CurrentPosition, distanceToTravel);

                // Lastly, find the new position, going on from the last way point passed.
                Vector3 point1 = previousWayPointIndex < startWayPointIndex ? track[previousWayPointIndex] : this.CurrentPosition;
                Vector3 point2 = track[previousWayPointIndex-1];
                FindNewPosition(ref point1, ref point2, localDistance);                
            }
            base.Execute();
        }
        /// <summary>
        /// Creates a new position based upon the distance beyond point1
        /// traveling towards point2.
        /// </summary>
        /// <param name="point1">An initial point.</param>
        /// <param name="point2">A second point.</param>
        /// <param name="distance">The distance beyond point 1.</param>
        private void FindNewPosition(ref Vector3 point1, ref Vector3 point2, float distance)
        {            
            float bigD = GeometryHelper.Distance(ref point1, ref point2);
            // When the object sits on the target, NewPosition keeps its previous value.
            if (bigD == 0)
            {
                return;
            }
            // Example: from (0,0,0) toward (10,0,0) with distance 4, the ratio is 0.4 and
            // NewPosition becomes (4,0,0).
            float ratio = distance / bigD;
            NewPosition.X = point1.X + ratio * (point2.X - point1.X);
            NewPosition.Y = point1.Y + ratio * (point2.Y - point1.Y);
            NewPosition.Z = point1.Z + ratio * (point2.Z - point1.Z);
        }
        /// <summary>
        /// Determines the new waypoint by traversing backwards down
        /// the way point track until the distance to travel is reached
        /// via the identified ways points.
        /// </summary>
        /// <param name="currentPosition">The current position of the object.</param>
        /// <param name="distanceToTravel">The amount to travel.</param>
        /// <returns>The new waypoint or position.</returns>
        private float IdentifyNewPreviousWayPoint(Vector3 currentPosition, float distanceToTravel)
        {
            Vector3 point1 = currentPosition;
            Vector3 point2 = track[previousWayPointIndex - 1];
            bool done = false;
            float localDistance = distanceToTravel;
            while (!done)
            {
                float distance = GeometryHelper.Distance(ref point1, ref point2);
                // Each waypoint passed is subtracted from the distance. Example: track
                // [(0,0,0),(3,0,0),(6,0,0)], index 3, position (6,0,0) and travel 4. The walk
                // passes (6,0,0) at 0 and (3,0,0) at 3, leaving 1 with index 1.
                if (localDistance > distance)
                {
                    localDistance = localDistance - distance;
                    previousWayPointIndex--;
                    if (previousWayPointIndex != 0)
                    {
                        point1 = point2;
                        point2 = track[previousWayPointIndex - 1];
                    }
                    else
                    {
                        // The index stays at least 1, so track[index - 1] is the first point and
                        // the object stops there.
                        previousWayPointIndex = 1;
                        // Too close to go any farther.
                        localDistance = distance;
                        done = true;
                    }
                }
                else
                {
                    done = true;
                }
            }
            return localDistance;
        }
    }
}
