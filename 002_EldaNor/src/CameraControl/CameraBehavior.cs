using Integrity.Work;

namespace EldaNor.CameraControl {
    /// <summary>
    /// Base behavior for camera controll.
    /// </summary>
    public class CameraBehavior {
        /// <summary>
        /// The behavior's data.
        /// </summary>
        public CameraBehaviorData Data;

        /// <summary>
        /// Reset the behavior.
        /// </summary>
        public virtual void Reset() { }

        /// <summary>
        /// Called when the right trigger input is done.
        /// </summary>
        public virtual void RightTriggerComplete() {
            // The base handlers only return the work to idle. Subclasses call them first so that
            // it can be queued again.
            Data.RightTrigger.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when the track follower is done.
        /// </summary>
        public virtual void TrackFollowerComplete() {
            Data.TrackFollower.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when the camera target is complete.
        /// </summary>
        public virtual void CameraTargetComplete() {
            Data.CameraTarget.StateEntity.State = WorkState.IDLE_STATE;
        }
    }
}
