/*
 * Places a follow camera behind a target and pulls it in until nothing blocks its view. The
 * target's look angles rotate the follow offset, and CollisionTestComponent is moved to the
 * resulting point so the sensor can gather nearby map components. Those components become blockers
 * for a line-of-sight test toward the target's position. While the target is hidden, the
 * horizontal part of the offset shrinks and the test repeats; the final position and look-at point
 * go into Description.
 */
using System;
using System.Collections.Generic;
using Integrity.GameMap;
using Integrity.Component;
using Integrity.Utils;
using Microsoft.Xna.Framework;

namespace Integrity.Work
{
    public class WorkEventCameraTarget : WorkEvent 
    {
        public CameraDescription Description;
        public IFollowable Target;

        public List<Type> TypeToIgnore;
        public Map Map;
        public MapComponent CollisionTestComponent;

        private WorkEventSensorGrid sensor;
        private WorkEventLineOfSight lineOfSight;

        Matrix tempMatrix;
        Matrix tempMatrix1;
        Vector3 tempPos;
        Vector3 newPositionOffset;

        /// <summary>
        /// Used only to carry the target's position into the line-of-sight test as its single
        /// target.
        /// </summary>
        MapComponent targetComponent;
        
        public WorkEventCameraTarget(Game g) 
        {
            sensor = new WorkEventSensorGrid();
            sensor.Radius = 3.0f;

            lineOfSight = new WorkEventLineOfSight();

            targetComponent = new MapComponent(g);
        }

        public override void Execute()
        {
            // Target 
            Matrix.CreateFromAxisAngle(ref Description.RightVector, Target.LookAtAngleY, out tempMatrix);
            Matrix.CreateRotationY(Target.LookAtAngleX, out tempMatrix1);
            Matrix.Multiply(ref tempMatrix, ref tempMatrix1, out tempMatrix1);
            // The offset is turned first about the camera's right vector by LookAtAngleY, then
            // about Y by LookAtAngleX.
            Vector3.Transform(ref Description.FollowOffset, ref tempMatrix1, out newPositionOffset);
            tempPos = Target.Position + newPositionOffset;

            CollisionTestComponent.MapComponentDescription.World.Translation = tempPos;
            CollisionTestComponent.MapComponentDescription.BoundingBox.Min = tempPos - CollisionTestComponent.MapComponentDescription.MinOffset;
            CollisionTestComponent.MapComponentDescription.BoundingBox.Max = tempPos + CollisionTestComponent.MapComponentDescription.MaxOffset;
            
            targetComponent.MapComponentDescription.World.Translation = Target.Position;
            
            sensor.UpdateComponent = CollisionTestComponent;
            sensor.Map = Map;
            // Blockers are gathered once, around this first position; the pull-in loop below
            // reuses the list without sensing again.
            sensor.Execute();
                        
            lineOfSight.StartPosition = tempPos;
            lineOfSight.BlockingComponents.Clear();
            lineOfSight.TargetComponents.Clear();
            lineOfSight.TargetComponents.Add(targetComponent);
            
            for (int i = 0; i < sensor.SensedComponents.Count; i++)
            {
                MapComponent component = sensor.SensedComponents[i];

                // The exact position match drops the component standing at the target's position,
                // which would otherwise count as a blocker.
                if ((component.MapComponentDescription.World.Translation.Equals(Target.Position) == false) &&
                    (TypeToIgnore.Contains(component.GetType()) == false))
                {
                    lineOfSight.BlockingComponents.Add(component);
                }
            }

            bool intersectionPassed = false;

            if (lineOfSight.TargetComponents.Count == 0)
            {
                intersectionPassed = true;
            }
            
            while (intersectionPassed == false)
            {
                lineOfSight.Execute();

                if (lineOfSight.OutputComponents.Count == 0)
                {
                    // View is blocked, pull the camera closer to the target
                    newPositionOffset.X = newPositionOffset.X * 0.95f;
                    newPositionOffset.Z = newPositionOffset.Z * 0.95f;
                    // Y is left alone, so the camera keeps its height: an offset of (10, 4, 0)
                    // becomes (9.5, 4, 0), then (9.025, 4, 0).
                    tempPos = Target.Position + newPositionOffset;                    
                    lineOfSight.StartPosition = tempPos;
                }
                else
                {
                    intersectionPassed = true;
                }                
            }

            // Uses the possibly shortened offset, so the view ends at the last point the loop
            // found clear.
            Description.Position = Target.Position + newPositionOffset;
            Description.Target = Target.LookAt;
            Description.UpdateView();
            
            base.Execute();
        }
    }
}
