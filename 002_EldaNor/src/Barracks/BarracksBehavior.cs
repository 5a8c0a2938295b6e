/*
 * Barracks behaviors react to finished work events: the base class only marks each finished event
 * idle. The team-switch variant, on Reset, emits 100 particles at the barracks' ground position
 * and queues the Sleep3 event. When Sleep3 completes, it switches the barracks' team, sets its
 * smell to an eighth of the maximum and hands control back to the normal behavior.
 */
namespace EldaNor.Barracks {
	using Integrity.Work;
	using Microsoft.Xna.Framework;
	using EldaNor.CommonDescription;
	using EldaNor.ParticleSystem;

	public class BarracksBehavior {
		public BarracksBehaviorData Data;

		public virtual void Reset() {}

		public virtual void SleepComplete() {
			this.Data.Sleep.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void Sleep2Complete() {
			this.Data.Sleep2.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void RegisterComplete() {
			this.Data.Register.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void CollisionComplete() {
			this.Data.Collision.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void Sleep3Complete() {
			this.Data.Sleep3.StateEntity.State = WorkState.IDLE_STATE;
		}
	}

	public class BarracksBehaviorSwitchTeam : BarracksBehavior {
		public override void Reset() {
			base.Reset();
			Vector3 pos = this.Data.Barracks.BarracksDescription.World.Translation;
			// Only the horizontal position is kept, so the particles start at ground height
			// whatever the barracks' own height.
			pos.Y = 0.0f;
			// A TEAM_SKUNK barracks gets the SPICE particle type; any other team gets the SKUNK
			// type.
			if (this.Data.Barracks.BarracksDescription.TeamId == CommonDescription.TEAM_SKUNK) {
				this.Data.ParticleManagerService.AddParticle(ParticleManagerComponent.TYPE_BARRACKS_SPICE, 100, ref pos);
			}
			else {
				this.Data.ParticleManagerService.AddParticle(ParticleManagerComponent.TYPE_BARRACKS_SKUNK, 100, ref pos);
			}
			this.Data.SleepManagerService.AddSleepEvent(this.Data.Sleep3);
		}
		public override void Sleep3Complete() {
			base.Sleep3Complete();
			this.Data.Barracks.TeamSwitch();
			// For example, a MaxSmell of 80 leaves the barracks at a smell of 10 after the switch.
			this.Data.Barracks.BarracksDescription.Smell = this.Data.Barracks.BarracksDescription.MaxSmell / 8.0f;
			this.Data.CurrentBehavior = this.Data.NormalBehavior;
		}
	}
}
