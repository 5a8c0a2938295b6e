/*
 * Turns stick input into a new ground position and a look target each frame, and exposes both
 * through IFollowable. Callers set input, ElapsedTime and MovementSpeed, then Execute consumes and
 * clears the input and lets the base translation accept or reject the move. Look angles and the
 * target change only when the move succeeds. UpdateWorld builds the map world matrix with the same
 * scratch matrices that Execute uses.
 */
using Microsoft.Xna.Framework.Input;
using Integrity.Utils;
using Integrity.Component;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace EldaNor.Player
{
    public class WorkEventPlayerUpdate : Integrity.Work.WorkEventTranslate, IFollowable
    {
        /// <summary>
        /// Both input vectors are read by the next Execute and reset to zero there, so they must be
        /// set again before every call.
        /// </summary>
        public Vector2 InputMovementPosition;
        public Vector2 InputTargetPosition;
        public CameraDescription CameraDescription;
        public float MovementSpeed;
        public float ElapsedTime;
        public Vector3 TargetOffset;
        public Vector3 NewTargetPosition;
        public float TargetAngleX;
        public float TargetAngleY;
        public float StartingAngleY;

        /// <summary>
        /// originReference holds this frame's movement delta so that a rejected move can be
        /// subtracted back out.
        /// </summary>
        private Vector3 originReference = Vector3.Zero;
        private Matrix tempMatrix2;
        private Matrix tempMatrix1;
        private float targetSpeed;


        public Vector3 Position
        {
            get
            {
                return NewPosition;
            }
        }

        public Vector3 LookAt
        {
            get
            {
                return NewTargetPosition;
            }
        }

        public float LookAtAngleX
        {
            get
            {
                return TargetAngleX;
            }
        }        
        
        public float LookAtAngleY
        {
            get
            {
                return TargetAngleY;
            }
        }

        public Integrity.Screen.IScreenManagerService ScreenManagerService { get; set; }



        public override void Execute()
        {

            // Sensitivity sets the look rate in degrees per unit of ElapsedTime: Medium gives 65,
            // High gives 95, and any other setting gives 35.
            if (ScreenManagerService.ControllerSensitivity == ControllerSensitivity.Medium)
            {
                targetSpeed = 65.0f;
            }
            else if (ScreenManagerService.ControllerSensitivity == ControllerSensitivity.High)
            {
                targetSpeed = 95.0f;
            }
            else
            {
                targetSpeed = 35.0f;
            }

            // Example: X = 1 at Medium with ElapsedTime 0.02 gives angleX = -1 * 65 * 0.02 = -1.3
            // degrees.
            float angleX = -InputTargetPosition.X * targetSpeed * ElapsedTime; // bigger value moves object faster
            float angleY = InputTargetPosition.Y * targetSpeed * ElapsedTime;

            // Pitch is negated unless the Y axis is set inverted.
            if (!ScreenManagerService.YAxisInverted)
            {
                angleY *= -1;
            }            

            originReference.X = -InputMovementPosition.X * MovementSpeed * ElapsedTime;
            originReference.Y = 0.0f;
            originReference.Z = InputMovementPosition.Y * MovementSpeed * ElapsedTime;
            
            // Movement is rotated by last frame's yaw matrix (tempMatrix1 from the previous
            // Execute), so the stick moves relative to where the camera faced, whatever its pitch.
            Vector3.Transform(ref originReference, ref tempMatrix1, out originReference);
            NewPosition += originReference;
            // Movement stays on the ground plane, because the delta has zero Y and the position's
            // Y is forced to zero after adding it.
            NewPosition.Y = 0.0f;
            // Input is cleared before the base call, so it is consumed even when the move is
            // rejected.
            InputTargetPosition = Vector2.Zero;
            InputMovementPosition = Vector2.Zero;

            base.Execute();

            // On failure the delta is removed to restore the previous position, and pitch, yaw and
            // the look target keep their old values.
            if (!this.Success)
            {
                NewPosition -= originReference;
                return;
            }

            Vector3 rotatedTargetOffset = Vector3.Zero;

            TargetAngleY += MathHelper.ToRadians(angleY);
            // Pitch stays between -0.45 and 0.7 radians because a step that would leave that range
            // is undone. For example, 0.69 plus a step of 0.02 reaches 0.71 and is reverted to
            // 0.69.
            if (TargetAngleY < -0.45 || TargetAngleY > 0.7)
            {
                TargetAngleY -= MathHelper.ToRadians(angleY);
            }
            
            Matrix.CreateFromAxisAngle(ref CameraDescription.RightVector, TargetAngleY, out tempMatrix2);
            
            // Yaw has no limit and keeps accumulating across frames.
            TargetAngleX += MathHelper.ToRadians(angleX);
            
            Matrix.CreateRotationY(TargetAngleX, out tempMatrix1);
            
            // Pitch about the right vector is applied first, then yaw, for the look target only;
            // tempMatrix1 keeps the yaw alone for next frame's movement.
            Matrix.Multiply(ref tempMatrix2, ref tempMatrix1, out tempMatrix2);
            
            Vector3.Transform(ref TargetOffset, ref tempMatrix2, out rotatedTargetOffset);
            
            // The look target is the position plus TargetOffset after the pitch-then-yaw rotation.
            NewTargetPosition = NewPosition + rotatedTargetOffset;
        }

        protected override void UpdateWorld(ref Vector3 oldPosition)
        {
            MapComponentDescription mapDescription = this.MapComponent.MapComponentDescription;

            // The model is yawed by TargetAngleX minus pi, half a turn from the look yaw, then
            // translated to NewPosition. This overwrites tempMatrix1 with a translation, the same
            // field Execute uses to carry yaw.
            Matrix.CreateRotationY(TargetAngleX - MathHelper.Pi, out tempMatrix2);
            Matrix.CreateTranslation(ref NewPosition, out tempMatrix1);
            Matrix.Multiply(ref tempMatrix2, ref tempMatrix1, out mapDescription.World);            
        }


    }
}
