/*
 * Camera behavior that waits for the track follower to reach its idle state and then makes
 * NextBehavior the current behavior and resets it, checking on its own reset and on every
 * track-follower completion.
 */
using Integrity.Work;


namespace EldaNor.CameraControl
{
	public class CameraBehaviorFlush : CameraBehavior
	{
        /// <summary>
        /// Must be set before this behavior is reset or completes, because it is reset as soon as
        /// the follower is idle.
        /// </summary>
        public CameraBehavior NextBehavior;

        public override void Reset()
        {
            base.Reset();
            CheckFlushStatus();
        }

        public override void TrackFollowerComplete()
        {
            base.TrackFollowerComplete();
            CheckFlushStatus();          
        }

        public void CheckFlushStatus()
        {
            // While the follower is not idle, this behavior stays current and waits for the next
            // completion.
            if (Data.TrackFollower.StateEntity.State == WorkState.IDLE_STATE)
            {
                Data.CurrentBehavior = NextBehavior;
                Data.CurrentBehavior.Reset();
            }
        }
	}
}
