/*
 * Moves a map component to NewPosition if the map will register it there, and keeps it in place
 * otherwise. The bounding box is shifted first and Map.Register decides. On success, UpdateWorld
 * rebuilds the world matrix. On failure, the box is moved back around the old position and
 * registered again, and an exception is thrown if even that fails.
 */
using System;
using Integrity.Component;
using Integrity.GameMap;
using Microsoft.Xna.Framework;

namespace Integrity.Work
{
    public class WorkEventTranslate : WorkEvent
    {
        public Map Map { get; set; }
        bool success;
        public bool Success{ get{ return success; } }
        public Vector3 NewPosition;

        public MapComponent MapComponent 
        {
            get { return (MapComponent)UpdateComponent; }
        }

        public WorkEventTranslate() 
        {
        }

        public override void Execute()
        {
            MapComponentDescription mCD = MapComponent.MapComponentDescription;
            Vector3 oldPosition = mCD.World.Translation;

            // Attempt new registration
            mCD.BoundingBox.Min = NewPosition + mCD.MinOffset;
            mCD.BoundingBox.Max = NewPosition + mCD.MaxOffset;


            success = Map.Register(MapComponent);
            if (success)
            {
                UpdateWorld(ref oldPosition);
            }
            else
            {
                mCD.BoundingBox.Min = oldPosition + mCD.MinOffset;
                mCD.BoundingBox.Max = oldPosition + mCD.MaxOffset;
                if (!Map.Register(MapComponent))
                {
                    string error = "Unable to register object on map.  " + mCD.World.Translation;
                    throw new Exception(error);
                }
            }

            base.Execute();
        }

        Matrix tempMatrix1, tempMatrix2;

        protected virtual void UpdateWorld(ref Vector3 oldPosition)
        {
            MapComponentDescription mCD = MapComponent.MapComponentDescription;
            // The facing angle comes from the move on the X-Z plane, less a quarter turn. A step
            // toward -Z gives 0 and a step along +X gives -π/2; with no movement, Atan2(0, 0) is
            // 0, so the angle is -π/2.
            float tempAngle = (float)Math.Atan2(oldPosition.Z - NewPosition.Z, NewPosition.X - oldPosition.X);
            tempAngle -= (float)Math.PI * 0.5f;

            Matrix.CreateRotationY(tempAngle, out tempMatrix2);
            Matrix.CreateTranslation(ref NewPosition, out tempMatrix1);

            Matrix.Multiply(ref tempMatrix2, ref tempMatrix1, out mCD.World);
        }
    }
}
