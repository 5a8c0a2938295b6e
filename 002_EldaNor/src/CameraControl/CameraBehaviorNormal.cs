namespace EldaNor.CameraControl {
    /// <summary>
    /// Normal behavior for camera control.
    /// </summary>
    public class CameraBehaviorNormal : CameraBehavior {

        /// <summary>
        /// Reset the behavior.
        /// </summary>
        public override void Reset() {
            base.Reset();
        }

        /// <summary>
        /// Check for change to manual targetting mode.
        /// </summary>
        public override void RightTriggerComplete() {
            base.RightTriggerComplete();
            // Any positive trigger value starts manual targeting. Going through the flush behavior
            // lets the pending work go idle before the zoom-in behavior resets.
            if (Data.InputService.RightTrigger > 0) {
                // Flush states before resetting
                // This way, we can ensure that the target is really left
                // where it was before manual targetting changes state
                Data.FlushBehavior.NextBehavior = Data.TargetZoomInBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }
        }
    }
}
