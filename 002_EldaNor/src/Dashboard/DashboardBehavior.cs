/*
 * Dashboard behaviors handle the completion of dashboard work events. The base class marks each
 * finished event idle. A D-pad press left or right toggles the player team's order and plays a
 * sound chosen by the order before the toggle. CalcScreenBatch and CalcStageExit queue themselves
 * again each time they finish, so they repeat. The flush variant waits until both the
 * player-target-position and right-trigger events are idle, then switches to NextBehavior and
 * resets it.
 */
namespace EldaNor.Dashboard {
	using Integrity.Work;
	using Microsoft.Xna.Framework.Input;

	public class DashboardBehavior {
		public DashboardBehaviorData Data;

		public virtual void Reset() {}

		public virtual void RightTriggerComplete() {
			this.Data.RightTrigger.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void DPadComplete() {
			this.Data.DPad.StateEntity.State = WorkState.IDLE_STATE;
			GamePadDPad dp = this.Data.InputService.DPad;
			// Nothing happens without a player service or unless left or right is pressed; up and
			// down are ignored.
			if (this.Data.PlayerService != null && (dp.Left == ButtonState.Pressed || this.Data.InputService.DPad.Right == ButtonState.Pressed)) {
				// The sound reflects the current order: if it is true the fight sound plays and
				// the order then becomes false; if it is false the heal sound plays and the order
				// becomes true.
				if (this.Data.Dashboard.GetTeamOrder(this.Data.PlayerService.PlayerDescription.TeamId)) {
					this.Data.FightSound.AddToQueue();
				}
				else {
					this.Data.HealSound.AddToQueue();
				}
				if (this.Data.PlayerService != null) {
					this.Data.Dashboard.SetTeamOrder(this.Data.PlayerService.PlayerDescription.TeamId, !this.Data.Dashboard.GetTeamOrder(this.Data.PlayerService.PlayerDescription.TeamId));	
				}
			}
		}

		public virtual void CalcPlayerTargetPositionComplete() {
			this.Data.CalcPlayerTargetPosition.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void CalcScreenBatchComplete() {
			this.Data.CalcScreenBatch.StateEntity.State = WorkState.IDLE_STATE;
			// The batch is synced and swapped before it is queued again, so the next pass starts
			// on the swapped buffers.
			this.Data.CalcScreenBatch.Sync();
			this.Data.CalcScreenBatch.Swap();
			this.Data.CalcScreenBatch.AddToQueue();
		}

		public virtual void CalcStageExitComplete() {
			this.Data.CalcStageExit.StateEntity.State = WorkState.IDLE_STATE;
			this.Data.CalcStageExit.AddToQueue();
		}
	}

	public class DashboardBehaviorFlush : DashboardBehavior {
		public DashboardBehavior NextBehavior;
		/// <summary>
		/// CheckStatus also runs on Reset, so if both events are already idle the flush finishes at
		/// once.
		/// </summary>
		public override void Reset() {
			base.Reset();
			this.CheckStatus();
		}
		public override void CalcPlayerTargetPositionComplete() {
			base.CalcPlayerTargetPositionComplete();
			this.CheckStatus();
		}
	
		public override void RightTriggerComplete() {
			base.RightTriggerComplete();
			this.CheckStatus();
		}

		/// <summary>
		/// Called after each relevant completion; whichever of the two events finishes last
		/// triggers the switch.
		/// </summary>
		public void CheckStatus() {
			if (this.Data.CalcPlayerTargetPosition.StateEntity.State == WorkState.IDLE_STATE &&
			   this.Data.RightTrigger.StateEntity.State == WorkState.IDLE_STATE) {
				// NextBehavior must be assigned before the flush becomes current, because its
				// Reset runs here right away.
				this.Data.CurrentBehavior = this.NextBehavior;
				this.Data.CurrentBehavior.Reset();
			}
		}
	}
}
