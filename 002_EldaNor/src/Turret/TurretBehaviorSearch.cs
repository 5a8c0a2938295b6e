using System;
using Integrity.Component;
using EldaNor.CommonDescription;

namespace EldaNor.Turret {
    /// <summary>
    /// Behavior for searching for targets.
    /// </summary>
    public class TurretBehaviorSearch : TurretBehavior {

        /// <summary>
        /// Reset the behavior and begin the searching process.
        /// </summary>
        public override void Reset() {
            base.Reset();
            // A new sleep is queued only when none is pending, which prevents duplicate sleep
            // events when Reset is called repeatedly.
            if (Data.Sleep.StateEntity.State == Integrity.Work.WorkState.IDLE_STATE) {
                Data.Sleep.SleepTime = Data.Turret.TurretDescription.SleepTime;
                Data.SleepManagerService.AddSleepEvent(Data.Sleep);
            }
        }

        /// <summary>
        /// Called when normal sleep is done. Sense other components.
        /// </summary>
        public override void SleepComplete() {
            base.SleepComplete();
            Data.Sensor.AddToQueue();
        }

        /// <summary>
        /// Called when sensor component finishes. Manage the data and switch to next behavior.
        /// </summary>
        public override void SensorComplete() {
            base.SensorComplete();

            // Identify what we can see and what we can shoot
            Data.LineOfSight.BlockingComponents.Clear();
            Data.LineOfSight.TargetComponents.Clear();
            for (int i = 0; i < Data.Sensor.SensedComponents.Count; i++) {
                MapComponent gmc = Data.Sensor.SensedComponents[i];
                // Skips the turret itself and anything without a CommonDescription, since those
                // have no team or smell to check.
                if (gmc != Data.Turret && gmc.MapComponentDescription is CommonDescription.CommonDescription) {
                    CommonDescription.CommonDescription gmcd = (CommonDescription.CommonDescription)(gmc.MapComponentDescription);
                    if (gmcd.TypeId != CommonDescription.CommonDescription.TYPE_EXPLOSION_1) {
                        if (gmcd.TeamId == Data.Turret.TurretDescription.TeamId) {
                            // Allies are targeted only when Smell is below MaxSmell; enemies are
                            // always targeted. Components on other teams and TYPE_EXPLOSION_1
                            // components are ignored.
                            if (gmcd.Smell < gmcd.MaxSmell) { // Heal allied tanks
                                Data.LineOfSight.TargetComponents.Add(gmc);
                            }
                        }
                        else if (gmcd.TeamId == Data.Turret.TurretDescription.EnemyTeamId) {
                            Data.LineOfSight.TargetComponents.Add(gmc);
                        }
                    }
                }
            }

            // If we can't see any targets redo sensor
            if (Data.LineOfSight.TargetComponents.Count == 0) {
                // With no targets the turret goes back to sleep and senses again later.
                this.Reset();
                return;
            }
            // Else
            Data.LineOfSight.StartPosition = Data.Turret.MapComponentDescription.World.Translation;

            // Flush the state before moving to next one
            Data.FlushBehavior.NextBehavior = Data.LineOfSightBehavior;
            Data.CurrentBehavior = Data.FlushBehavior;
            Data.CurrentBehavior.Reset();
        }
       
        public override void RegisterComplete() {
            base.RegisterComplete();
            // A failed registration throws instead of letting the turret run unregistered.
            if (!Data.Register.Success) {
                throw new Exception("Unable to register barracks");
            }
            this.Reset();
        }
    }
}
