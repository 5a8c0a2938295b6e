/*
 * Switches a turret's team. Reset emits 50 particles at the turret's ground position and starts a
 * sleep. When the sleep ends, the turret changes team, its smell drops to an eighth of its
 * maximum, and control passes through flush to search.
 */
using EldaNor.CommonDescription;

namespace EldaNor.Turret {

    public class TurretBehaviorSwitchTeam : TurretBehavior {
        
        public override void Reset() {
            base.Reset();
            Microsoft.Xna.Framework.Vector3 loc = Data.Turret.TurretDescription.World.Translation;
            loc.Y = 0;
            // A skunk turret emits spice particles, and a turret on any other team emits skunk
            // particles.
            if (Data.Turret.TurretDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK) {
                Data.ParticleManagerService.AddParticle(EldaNor.ParticleSystem.ParticleManagerComponent.TYPE_BARRACKS_SPICE, 50, ref loc);
            }
            else {
                Data.ParticleManagerService.AddParticle(EldaNor.ParticleSystem.ParticleManagerComponent.TYPE_BARRACKS_SKUNK, 50, ref loc);
            }
            Data.SleepManagerService.AddSleepEvent(Data.Sleep2);
        }

        public override void Sleep2Complete() {
            base.Sleep2Complete();
            Data.Turret.TeamSwitch();
            Data.Turret.TurretDescription.Smell = Data.Turret.TurretDescription.MaxSmell / 8;
            Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
            Data.CurrentBehavior = Data.FlushBehavior;
            Data.CurrentBehavior.Reset();
        }

        public override void CollisionComplete() {
            // Base is not called here, so any collision during the switch is dropped: the event
            // returns to idle and its component list is emptied.
            Data.Collision.StateEntity.State = Integrity.Work.WorkState.IDLE_STATE;
            Data.Collision.MapComponents.Clear();            
        }

    }
}
