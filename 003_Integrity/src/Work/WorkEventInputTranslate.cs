/*
 * Turns a 2D input into a camera-relative step on the ground plane and tries it through the base
 * translation, keeping NewPosition changed only if the move succeeded.
 */
using System;
using Integrity.Component;
using Microsoft.Xna.Framework;

namespace Integrity.Work 
{
    public class WorkEventInputTranslate : WorkEventTranslate
    {
        public Vector2 InputPosition;
        public CameraDescription CameraDescription;
        public float Speed;
        public float ElapsedTime;

        Matrix tempMatrix1;
        Vector3 originReference;
        
        public WorkEventInputTranslate() : base()
        {
        }

        public override void Execute()
        {
            originReference.X = InputPosition.X * Speed * ElapsedTime;
            originReference.Y = 0;
            originReference.Z = -InputPosition.Y * Speed * ElapsedTime;

            // This is the angle of the camera's right vector in the X-Z plane. With RightVector
            // (1, 0, 0) the angle is 0, so input (0, 1) with Speed 2 and ElapsedTime 0.5 stays (0,
            // 0, -1).
            float tempAngle = (float)Math.Atan2(-CameraDescription.RightVector.Z, CameraDescription.RightVector.X);
            Matrix.CreateRotationY(tempAngle, out tempMatrix1);
            Vector3.Transform(ref originReference, ref tempMatrix1, out originReference);

            NewPosition += originReference;
            
            base.Execute();

            if (!Success)
            {
                // An intersection was found, undo the movement
                NewPosition -= originReference;
            }
        }
    }
}
