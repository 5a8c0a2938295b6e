/*
 * Holds one StateChange callback per dashboard work event and forwards each completion to whatever
 * behavior Data.CurrentBehavior holds when the event fires. Swapping CurrentBehavior therefore
 * changes how completions are handled without creating the callbacks again. Data must be assigned
 * before any event completes.
 */
namespace EldaNor.Dashboard {
	using Integrity.Utils;
	public class DashboardBehaviorAdapter {
		public DashboardBehaviorData Data;
		public StateChange RightTrigger;
		public StateChange DPad;
		public StateChange CalcPlayerTargetPosition;
		public StateChange CalcScreenBatch;
		public StateChange CalcStageExit;
		/// <summary>
		/// The callbacks are built once here; Data is left for the owner to set.
		/// </summary>
		public DashboardBehaviorAdapter() {
			this.RightTrigger = new StateChange(this.RightTriggerComplete);
			this.DPad = new StateChange(this.DPadComplete);
			this.CalcPlayerTargetPosition = new StateChange(this.CalcPlayerTargetPositionComplete);
			this.CalcScreenBatch = new StateChange(this.CalcScreenBatchComplete);
			this.CalcStageExit = new StateChange(this.CalcStageExitComplete);
		}

		public void RightTriggerComplete() {
			this.Data.CurrentBehavior.RightTriggerComplete();
		}

		public void DPadComplete() {
			this.Data.CurrentBehavior.DPadComplete();
		}

		public void CalcPlayerTargetPositionComplete() {
			this.Data.CurrentBehavior.CalcPlayerTargetPositionComplete();
		}

		public void CalcScreenBatchComplete() {
			this.Data.CurrentBehavior.CalcScreenBatchComplete();
		}

		public void CalcStageExitComplete() {
			this.Data.CurrentBehavior.CalcStageExitComplete();
		}
	}
}
