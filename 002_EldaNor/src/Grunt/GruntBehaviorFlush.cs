using Integrity.Work;
using Integrity.GameMap;
using Integrity.Component;
using Integrity.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.Stage;
using EldaNor.ParticleSystem;
using EldaNor.Dashboard;

/*
 * A flush behavior should be called after some number of tets and set of work has been completed.
 * The main use for the flush behavior I have is, when I want to switch on of the descritions of 
 * a component, or creat a new component like a grunt. I don't want to create the description or
 * component until no other code is using it, or will recieve a reset call back. Thus you can 
 * dicscover when other code is using a component, by counter the work that is using it, and wait
 * for that work to end.
 */
namespace EldaNor.Grunt
{
    /// <summary>
    /// Switches the unit to NextBehavior only once every tracked piece of work has gone idle, so no
    /// pending work completes into the new behavior or receives its reset.
    /// </summary>
    public class GruntBehaviorFlush : GruntBehavior
    {
        /// <summary>
        /// Must be set before this behavior is reset; the switch assigns it and calls Reset on it
        /// with no null check.
        /// </summary>
        public GruntBehavior NextBehavior;

        /// <summary>
        /// Checking on reset lets the switch happen at once when nothing is pending.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            CheckFlushStatus();
        }

        /// <summary>
        /// Each completion callback re-checks the flush, because any of them may be the last
        /// pending work to finish.
        /// </summary>
        public override void TrackFinderComplete()
        {
            base.TrackFinderComplete();

            CheckFlushStatus();
        }

        public override void TrackFollowerComplete()
        {
            base.TrackFollowerComplete();

            CheckFlushStatus();
        }

        public override void TranslateComplete()
        {
            base.TranslateComplete();

            CheckFlushStatus();
        }

        public override void LineOfSightComplete()
        {
            base.LineOfSightComplete();

            CheckFlushStatus();
        }

        public override void SleepComplete()
        {
            base.SleepComplete();

            CheckFlushStatus();
        }

        public override void SensorComplete()
        {
            base.SensorComplete();

            CheckFlushStatus();
        }

        public override void CollisionComplete()
        {
            base.CollisionComplete();

            CheckFlushStatus();
        }

        public override void AnimationBatchComplete()
        {
            base.AnimationBatchComplete();

            CheckFlushStatus();
        }

        public override void ProjectileCreateComplete()
        {
            base.ProjectileCreateComplete();

            CheckFlushStatus();
        }

        public override void ProjectileReleaseComplete()
        {
            base.ProjectileReleaseComplete();

            CheckFlushStatus();
        }

        public override void ThrowComplete()
        {
            base.ThrowComplete();

            CheckFlushStatus();
        }

        public override void FaintComplete()
        {
            base.FaintComplete();

            CheckFlushStatus();
        }
        
        private void CheckFlushStatus()
        {
            // Every work item must be idle; one that is still busy postpones the switch until its
            // own completion callback runs this again.
            if (Data.TrackFinder.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.TrackFollower.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.Translate.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.Sleep.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.LineOfSight.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.Sensor.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.AnimationBatch.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.ProjectileCreate.StateEntity.State == WorkState.IDLE_STATE && 
                 Data.ProjectileRelease.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.ThrowComplete.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.Collision.StateEntity.State == WorkState.IDLE_STATE &&
                 Data.FaintComplete.StateEntity.State == WorkState.IDLE_STATE)
            {
                // Assigned before Reset so that the new behavior is current while it resets and
                // receives any callbacks raised by that reset.
                Data.CurrentBehavior = NextBehavior;
                Data.CurrentBehavior.Reset();
            }
        }        
    }
}
