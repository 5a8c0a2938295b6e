/*
 * Base for the grunt's state objects, which all work through one shared Data object. By default
 * each XxxComplete method only sets the matching work event in Data back to IDLE_STATE. Derived
 * behaviors override the methods they need, usually calling the base first, and queue the next
 * work from there. Reset is the hook a behavior gets when it is made current, and here it does
 * nothing. UpdateRotation is a shared helper that turns the grunt to face a point.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using Integrity;
using Integrity.Component;
using Integrity.Work;

namespace EldaNor.Grunt
{
    public class GruntBehavior
    {
        public GruntBehaviorData Data;
        /// <summary>
        /// Scratch matrices that UpdateRotation reuses as out targets.
        /// </summary>
        private Matrix tempMatrix1;
        private Matrix tempMatrix2;
        
        public virtual void Reset()
        {
        }

        public virtual void TranslateComplete()
        {
            Data.Translate.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void TrackFinderComplete()
        {
            Data.TrackFinder.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void TrackFollowerComplete()
        {
            Data.TrackFollower.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void SensorComplete()
        {
            Data.Sensor.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void CollisionComplete()
        {
            Data.Collision.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void RegisterComplete()
        {
            Data.Register.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void SleepComplete()
        {
            Data.Sleep.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void ProjectileCreateComplete()
        {
            Data.ProjectileCreate.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void ProjectileReleaseComplete()
        {
            Data.ProjectileRelease.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void AnimationBatchComplete()
        {
            Data.AnimationBatch.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void ThrowComplete()
        {
            Data.ThrowComplete.StateEntity.State = WorkState.IDLE_STATE;
        }

        //this method is protected so it can only be called from within this class, or derived classes
        protected void UpdateRotation(Vector3 targetPosition)
        {
            Vector3 myPosition = Data.Grunt.MapComponentDescription.World.Translation;

            //Calculate Angle between two points
            double x = myPosition.X - targetPosition.X;
            double z = myPosition.Z - targetPosition.Z;
            // Atan2(x, z) gives the yaw about Y. For example, a grunt at the origin facing a
            // target at (0, 0, 10) gives x = 0, z = -10 and angle = π.
            double angle = Math.Atan2(x, z);
            Matrix.CreateRotationY((float)angle, out tempMatrix1);
            Matrix.CreateTranslation(ref myPosition, out tempMatrix2);
            // World becomes the rotation followed by the translation, so any earlier rotation or
            // scale is discarded and only the position survives.
            Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out Data.Grunt.MapComponentDescription.World);
            Data.Grunt.WorldUpdate();
        }

        public virtual void LineOfSightComplete()
        {
            Data.LineOfSight.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void FaintComplete()
        {
            Data.FaintComplete.StateEntity.State = WorkState.IDLE_STATE;
        }

        public virtual void FaintSmokeComplete()
        {
            Data.FaintSmokeComplete.StateEntity.State = WorkState.IDLE_STATE;
        }
    }
}
