using Integrity.Work;

namespace EldaNor.StageExit {
    /// <summary>
    /// Stage exit behavior base class.
    /// </summary>
    public class StageExitBehavior {
        /// <summary>
        /// Data for this behavior.
        /// </summary>
        public StageExitBehaviorData Data;

        /// <summary>
        /// Reset the behavior.
        /// </summary>
        public virtual void Reset() { }

        /// <summary>
        /// Called when registration is complete.
        /// </summary>
        public virtual void RegisterComplete() {
            // The base handlers only return the work to idle so it can be queued again. Overrides
            // should call them before starting new work.
            Data.Register.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when collision processing is complete.
        /// </summary>
        public virtual void CollisionComplete() {
            Data.Collision.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when sleep is done.
        /// </summary>
        public virtual void SleepComplete() {
            Data.Sleep.StateEntity.State = WorkState.IDLE_STATE;
        }
    }
}
