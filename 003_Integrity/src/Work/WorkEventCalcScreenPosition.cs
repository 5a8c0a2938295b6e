/*
 * Projects a world position to viewport coordinates using the camera's view and projection. It
 * stores X and Y in ScreenPosition and drops the depth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Component;
using Integrity.Utils;

namespace Integrity.Work
{
    public class WorkEventCalcScreenPosition : WorkEvent
    {
        public Vector3 WorldPosition;
        public Viewport Viewport;
        public CameraDescription CameraDescription;
        public Vector2 ScreenPosition;

        /// <summary>
        /// Scratch values held in fields and reused by every Execute, so one instance must not run
        /// Execute on two threads at once.
        /// </summary>
        private Vector4 tempV4_1, tempV4_2;
        private Matrix tempMatrix_1, tempMatrix_2;
        private Vector3 tempV3_1;
        public WorkEventCalcScreenPosition()
        {
            ScreenPosition = new Vector2(0, 0);
            tempV4_1 = new Vector4();
            tempV4_2 = new Vector4();
            tempMatrix_1 = new Matrix();
            tempMatrix_2 = new Matrix();
            tempV3_1 = new Vector3();
        }
        public override void Execute()
        {
            tempV4_1.X = WorldPosition.X;
            tempV4_1.Y = WorldPosition.Y;
            tempV4_1.Z = WorldPosition.Z;
            tempV4_1.W = 1;
            Matrix.CreateTranslation(ref WorldPosition, out tempMatrix_1);

            // The point is moved by the inverse of its own translation, and the translation is
            // passed back as the world matrix to Project. For WorldPosition (2,3,4) the local
            // point is (0,0,0), and Project places it at (2,3,4).
            Matrix.Invert(ref tempMatrix_1, out tempMatrix_2);
            Vector4.Transform(ref tempV4_1, ref tempMatrix_2, out tempV4_2);
            tempV3_1.X = tempV4_2.X;
            tempV3_1.Y = tempV4_2.Y;
            tempV3_1.Z = tempV4_2.Z;

            Vector3 screenPosition = Viewport.Project(tempV3_1, CameraDescription.Projection, CameraDescription.View, tempMatrix_1);

            ScreenPosition.X = screenPosition.X;
            ScreenPosition.Y = screenPosition.Y;
            base.Execute();
        }
    }
}
