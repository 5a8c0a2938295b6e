/*
 * Holds a camera's vectors, its view and projection matrices and a frustum built from them, and
 * can copy all of these from another description. UpdateRotations orbits the camera around Target
 * and rebuilds the view. UpdateView and UpdateProjection each rebuild one matrix and then refresh
 * the frustum from View times Projection, so the frustum is only meaningful once both matrices
 * have been built.
 */
using System;
using Integrity.Work;
using Microsoft.Xna.Framework.Input;
using Integrity.GameMap;

using Integrity.Screen;
using Microsoft.Xna.Framework;


namespace Integrity.Component
{
    [Serializable]
    public class CameraDescription : IntegrityDescription
    {
        
        public Vector3 Position;
        public Vector3 OriginReference;
        public Vector3 Target;
        public Vector3 UpVector;
        public Vector3 RightVector;
        public Vector3 FollowOffset;
        /// <summary>
        /// Scratch rotation matrix used by UpdateRotations; Copy does not copy it.
        /// </summary>
        private Matrix tempMatrix;
        
        public Matrix View;

        public float FieldOfView { get; set; }
        public float AspectRatio { get; set; }
        public float NearPlaneDistance { get; set; }
        public float FarPlaneDistance { get; set; }
        public Matrix Projection;

        // Physics
        public BoundingFrustum BoundingFrustum;

        public CameraDescription()
        {
            BoundingFrustum = new BoundingFrustum(Matrix.Identity);
            //the camera is follwoing an object...we optimize for behind it
            FollowOffset = new Vector3(-0.5f, 1.5f, -3.0f);
        }

        public void UpdateRotations(float xAngle, float yAngle)
        {
            // Pitch comes first, about the current RightVector; then yaw about world Y is applied
            // to both the offset and RightVector. UpVector is never rotated, and angles are in
            // radians. Example: offset (0,0,5), Target (1,0,0), xAngle π/2 and yAngle 0 turn the
            // offset to (5,0,0) and put Position at (6,0,0).
            Matrix.CreateFromAxisAngle(ref RightVector, yAngle, out tempMatrix);
            Vector3.Transform(ref OriginReference, ref tempMatrix, out OriginReference);
            Matrix.CreateRotationY(xAngle, out tempMatrix);
            Vector3.Transform(ref RightVector, ref tempMatrix, out RightVector);
            Vector3.Transform(ref OriginReference, ref tempMatrix, out OriginReference);
            Position = OriginReference + Target;
            UpdateView();
        }

        public void UpdateView()
        {
            Matrix.CreateLookAt(ref Position, ref Target, ref UpVector, out View);
            UpdateBoundingFrustum();
        }

        public void UpdateProjection()
        {
            Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlaneDistance, FarPlaneDistance, out Projection);
            UpdateBoundingFrustum();
        }

        public void UpdateBoundingFrustum()
        {
            // With XNA row vectors, the view is applied first and then the projection.
            BoundingFrustum.Matrix = View * Projection;
        }

        public override void Copy(IntegrityDescription id)
        {
            // The cast throws InvalidCastException when id is not a CameraDescription; base values
            // are copied before it.
            base.Copy(id);
            CameraDescription cameraDescription = (CameraDescription)id;
            Position = cameraDescription.Position;
            OriginReference = cameraDescription.OriginReference;
            Target = cameraDescription.Target;
            UpVector = cameraDescription.UpVector;
            RightVector = cameraDescription.RightVector;
            FollowOffset = cameraDescription.FollowOffset;
            View = cameraDescription.View;
            FieldOfView = cameraDescription.FieldOfView;
            AspectRatio = cameraDescription.AspectRatio;
            NearPlaneDistance = cameraDescription.NearPlaneDistance;
            FarPlaneDistance = cameraDescription.FarPlaneDistance;
            Projection = cameraDescription.Projection;
            // Only the frustum's matrix is copied, so each description keeps its own
            // BoundingFrustum object.
            BoundingFrustum.Matrix = cameraDescription.BoundingFrustum.Matrix;
        }
    }
}
