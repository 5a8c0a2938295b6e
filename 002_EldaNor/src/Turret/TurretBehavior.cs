using Integrity.Component;
using Integrity.Work;
using System.Collections.Generic;
using EldaNor.CommonDescription;

namespace EldaNor.Turret {
    /// <summary>
    /// Base behavior for turret AI.
    /// </summary>
    public class TurretBehavior {

        /// <summary>
        /// Data used by the behavior.
        /// </summary>
        public TurretBehaviorData Data;

        /// <summary>
        /// Reset the behavior.
        /// </summary>
        public virtual void Reset() { }

        /// <summary>
        /// Called when sleep completes.
        /// </summary>
        public virtual void SleepComplete() {
            Data.Sleep.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when sleep2 completes.
        /// </summary>
        public virtual void Sleep2Complete() {
            Data.Sleep2.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when collision detection completes.
        /// </summary>
        public virtual void CollisionComplete() {
            // The state is set back to idle first, so the collision work can be requeued from
            // inside Collide.
            Data.Collision.StateEntity.State = WorkState.IDLE_STATE;
            List<MapComponent> components = Data.Collision.MapComponents;
            for(int i = 0; i < components.Count; i++) {
                // Only the first component that Collide accepts is handled per pass.
                if(Data.Turret.Collide(components[i])) {
                    break;
                }
            }
            // The list is cleared so the next collision pass does not process stale hits.
            Data.Collision.MapComponents.Clear();
        }

        /// <summary>
        /// Called when sensor detection completes.
        /// </summary>
        public virtual void SensorComplete() {
            Data.Sensor.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when the line of sight check completes.
        /// </summary>
        public virtual void LineOfSightComplete() {
            Data.LineOfSight.StateEntity.State = WorkState.IDLE_STATE;
        }

        /// <summary>
        /// Called when registration completes.
        /// </summary>
        public virtual void RegisterComplete() {
            Data.Register.StateEntity.State = WorkState.IDLE_STATE;
        }
    }
}
