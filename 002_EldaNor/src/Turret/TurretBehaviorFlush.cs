using Integrity.Work;

namespace EldaNor.Turret {
    /// <summary>
    /// Behavior for making sure all states are inactive.
    /// </summary>
    public class TurretBehaviorFlush : TurretBehavior {
        /// <summary>
        /// What to switch to when all state is inactive.
        /// </summary>
        public TurretBehavior NextBehavior;

        /// <summary>
        /// Reset the behavior.
        /// </summary>
        public override void Reset() {
            base.Reset();
            // reset only when no states are working
            if (Data.Sleep.StateEntity.State == WorkState.IDLE_STATE &&
                Data.LineOfSight.StateEntity.State == WorkState.IDLE_STATE &&
                Data.Sensor.StateEntity.State == WorkState.IDLE_STATE &&
                Data.Sleep2.StateEntity.State == WorkState.IDLE_STATE) {
                // Change state
                Data.CurrentBehavior = NextBehavior;
                Data.CurrentBehavior.Reset();
            }
        }

        /// <summary>
        /// Force a reset.
        /// </summary>
        public override void SensorComplete() {
            base.SensorComplete();
            // Each completion re-checks idleness, so the switch happens on whichever pending work
            // finishes last.
            this.Reset();
        }

        /// <summary>
        /// Force a reset.
        /// </summary>
        public override void SleepComplete() {
            base.SleepComplete();
            this.Reset();
        }

        /// <summary>
        /// Force a reset.
        /// </summary>
        public override void Sleep2Complete() {
            base.Sleep2Complete();
            this.Reset();
        }

        /// <summary>
        /// Force a reset.
        /// </summary>
        public override void LineOfSightComplete() {
            base.LineOfSightComplete();
            this.Reset();
        }
    }
}
