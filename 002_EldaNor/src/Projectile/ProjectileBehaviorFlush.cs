/*
 * Holds the projectile until its FollowHand, FollowTrack, Register and Unregister work events are
 * all idle, and then hands control to NextBehavior. The check runs on Reset and after each
 * completion callback, so the switch happens as soon as the last of those events finishes.
 */
using Integrity.Work;

namespace EldaNor.Projectile
{
    public class ProjectileBehaviorFlush : ProjectileBehavior
    {
        /// <summary>
        /// This must be set before the flush can succeed, because it is assigned and then reset
        /// without a null check.
        /// </summary>
        public ProjectileBehavior NextBehavior;
        public override void Reset()
        {
            base.Reset();
            CheckFlush();
        }

        public override void FollowHandComplete()
        {
            base.FollowHandComplete();
            CheckFlush();
        }

        public override void RegisterComplete()
        {
            base.RegisterComplete();
            CheckFlush();
        }

        public override void TranslateComplete()
        {
            base.TranslateComplete();
            CheckFlush();
        }

        public override void UnregisterComplete()
        {
            base.UnregisterComplete();
            CheckFlush();
        }

        private void CheckFlush()
        {
            // Translate's state is not among those checked, so a running translate does not delay
            // the switch.
            if (Data.FollowHand.StateEntity.State == WorkState.IDLE_STATE &&
                Data.FollowTrack.StateEntity.State == WorkState.IDLE_STATE &&
                Data.Register.StateEntity.State == WorkState.IDLE_STATE &&
                Data.Unregister.StateEntity.State == WorkState.IDLE_STATE)
            {
                // CurrentBehavior is replaced before Reset is called, so completions raised during
                // that reset reach the new behaviour.
                Data.CurrentBehavior = NextBehavior;
                Data.CurrentBehavior.Reset();
            }
        }
    }
}
