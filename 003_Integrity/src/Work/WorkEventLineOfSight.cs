/*
 * Decides which target components can be seen from StartPosition, working on the ground plane
 * only. For each target, it draws a segment from StartPosition to the target's translation using X
 * and Z, ignoring height. It tests that segment against the four edges of every blocker's bounding
 * box. Targets whose segment crosses no edge are listed in OutputComponents, which is cleared at
 * the start of each Execute.
 */
using System.Collections.Generic;
using Integrity.Component;
using Microsoft.Xna.Framework;

namespace Integrity.Work
{
    public class WorkEventLineOfSight : WorkEvent
    {
        public Vector3 StartPosition { get; set; }
        public List<MapComponent> TargetComponents;
        public List<MapComponent> BlockingComponents;
        public List<MapComponent> OutputComponents;

        public WorkEventLineOfSight()
        {
            TargetComponents = new List<MapComponent>();
            BlockingComponents = new List<MapComponent>();
            OutputComponents = new List<MapComponent>();
        }

        public override void Execute()
        {
            OutputComponents.Clear();

            Vector2 sightStart = Vector2.Zero;
            Vector2 edgeStart = Vector2.Zero;
                        
            Vector2 edgeEnd = Vector2.Zero;
            
            sightStart.X = StartPosition.X;
            sightStart.Y = StartPosition.Z;
                        
            for (int i = 0; i < TargetComponents.Count; i++)
            {
                MapComponent target = TargetComponents[i];

                Vector2 targetEnd = Vector2.Zero;
                targetEnd.X = target.MapComponentDescription.World.Translation.X;
                targetEnd.Y = target.MapComponentDescription.World.Translation.Z;                

                bool intersectionFound = false;

                for (int j = 0; j < BlockingComponents.Count; j++)
                {
                    MapComponent blocker = BlockingComponents[j];

                    // A component in both lists is never tested against itself; the check compares
                    // references.
                    if (target != blocker)
                    {
                        Vector2 bbDimensions;
                        bbDimensions.X = blocker.MapComponentDescription.BoundingBox.Max.X - blocker.MapComponentDescription.BoundingBox.Min.X;
                        bbDimensions.Y = blocker.MapComponentDescription.BoundingBox.Max.Z - blocker.MapComponentDescription.BoundingBox.Min.Z;

                        // The edges go round the box's rectangle: min X to max X along min Z, up
                        // to max Z, back to min X, then down to the start corner.
                        edgeStart.X = blocker.MapComponentDescription.BoundingBox.Min.X;
                        edgeStart.Y = blocker.MapComponentDescription.BoundingBox.Min.Z;
                        edgeEnd.X = edgeStart.X + bbDimensions.X;
                        edgeEnd.Y = edgeStart.Y;
                        
                        // One crossed edge is enough to count the target as blocked, so the
                        // remaining edges and blockers are skipped.
                        if (intersects(sightStart, targetEnd, edgeStart, edgeEnd))
                        {
                            intersectionFound = true;
                            break;
                        }

                        edgeStart.X = edgeEnd.X;
                        edgeStart.Y = edgeEnd.Y;
                        edgeEnd.Y = edgeEnd.Y + bbDimensions.Y;
                        
                        if (intersects(sightStart, targetEnd, edgeStart, edgeEnd))
                        {
                            intersectionFound = true;
                            break;
                        }

                        edgeStart.X = edgeEnd.X;
                        edgeStart.Y = edgeEnd.Y;
                        edgeEnd.X = edgeEnd.X - bbDimensions.X;

                        if (intersects(sightStart, targetEnd, edgeStart, edgeEnd))
                        {
                            intersectionFound = true;
                            break;
                        }

                        edgeStart.X = edgeEnd.X;
                        edgeStart.Y = edgeEnd.Y;
                        edgeEnd.Y = edgeEnd.Y - bbDimensions.Y;

                        if (intersects(sightStart, targetEnd, edgeStart, edgeEnd))
                        {
                            intersectionFound = true;
                            break;
                        }                        
                    }
                }

                if (!intersectionFound)
                {
                    OutputComponents.Add(target);
                }
            }

            base.Execute();
        }

        /// <summary>
        /// Tests whether segment b1-e1 crosses segment b2-e2, endpoints included, so a sight line
        /// that only grazes a box corner counts as blocked.
        /// </summary>
        private bool intersects(Vector2 b1, Vector2 e1, Vector2 b2, Vector2 e2) 
        {
            float x1 = b1.X;
            float y1 = b1.Y;
            float x2 = e1.X;
            float y2 = e1.Y;

            float x3 = b2.X;
            float y3 = b2.Y;
            float x4 = e2.X;
            float y4 = e2.Y;

            float m1 = (y2 - y1) / (x2 - x1);
            float m2 = (y4 - y3) / (x4 - x3);

            
            // Equal slopes mean parallel segments, which are reported as not crossing even when
            // they overlap. Two vertical segments pointing the same way both give the same
            // infinity and land here.
            if (m1 == m2)
            {
                return false;
            }
            else
            {
                float d;
                float r, s;
                d = (x2 - x1) * (y4 - y3) - (y2-y1)*(x4-x3);
                // d is zero for parallel segments that pass the slope test, such as one vertical
                // segment going up and one going down, whose slopes are opposite infinities.
                if (d != 0)
                {
                    r = ((y1 - y3) * (x4 - x3) - (x1 - x3) * (y4 - y3)) / d;
                    s = ((y1 - y3) * (x2 - x1) - (x1 - x3) * (y2 - y1)) / d;
                    // r and s are the crossing's fractions along each segment. For example,
                    // (0,0)-(2,2) against (0,2)-(2,0) gives d = -8 and r = s = 0.5, so the
                    // segments cross.
                    if (r >= 0 && r <= 1 && s >= 0 && s <= 1)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
