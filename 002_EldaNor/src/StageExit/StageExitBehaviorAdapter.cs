using Integrity.Utils;

namespace EldaNor.StageExit {
    /// <summary>
    /// Adapter for invoking behavior methods.
    /// </summary>
    public class StageExitBehaviorAdapter {

        /// <summary>
        /// The data that we're using for the behavior.
        /// </summary>
        public StageExitBehaviorData Data;

        /// <summary>
        /// Called when registration completes.
        /// </summary>
        public StateChange Register;

        /// <summary>
        /// Called when collision completes.
        /// </summary>
        public StateChange Collision;

        /// <summary>
        /// Called when sleep completes.
        /// </summary>
        public StateChange Sleep;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public StageExitBehaviorAdapter() {
            // The delegates are created once so that they can be registered with state bindings;
            // each one forwards to whichever behavior is current when it fires.
            Register = new StateChange(RegisterComplete);
            Collision = new StateChange(CollisionComplete);
            Sleep = new StateChange(SleepComplete);
        }

        /// <summary>
        /// Invoke the current behavior's registration complete method.
        /// </summary>
        public void RegisterComplete() {
            // Data and its CurrentBehavior must be assigned before any registered state completes,
            // or this call dereferences null.
            Data.CurrentBehavior.RegisterComplete();
        }

        /// <summary>
        /// Invoke the current behavior's collision complete method.
        /// </summary>
        public void CollisionComplete() {
            Data.CurrentBehavior.CollisionComplete();
        }

        /// <summary>
        /// Invoke the current behavior's sleep complete method.
        /// </summary>
        public void SleepComplete() {
            Data.CurrentBehavior.SleepComplete();
        }
    }
}
