/*
 * Resets and syncs the player's transform and animation batches each time one reports completion.
 * TransformBatch and AnimationBatch must be assigned before Initialize, which registers the
 * callbacks with stateController. The callbacks are stored in fields at construction. Each
 * callback sets its batch back to idle before calling Sync.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Component;
using Integrity.Work;
using Integrity.Utils;

namespace EldaNor.Player
{
	public class PlayerBatchBegin:UpdateComponent
	{
		public WorkEventSyncBatch TransformBatch;
		private StateChange transformBatchComplete;

		public WorkEventSwapBatch AnimationBatch;
		private StateChange animationBatchComplete;


		public PlayerBatchBegin(Game g):
			base(g)
		{
			transformBatchComplete = TransformBatchComplete;
			animationBatchComplete = AnimationBatchComplete;

			// Sets this component's position in the update order.
			UpdateOrder = 200;
		}

		public void Initialize()
		{
			stateController.RegisterState(TransformBatch.StateEntity,new StateEntityBinding(WorkState.COMPLETE_STATE,transformBatchComplete));
			stateController.RegisterState(AnimationBatch.StateEntity,new StateEntityBinding(WorkState.COMPLETE_STATE,animationBatchComplete));
		}

		public void TransformBatchComplete()
		{
			// Idle is restored before Sync so the batch is not left in the complete state.
			TransformBatch.StateEntity.State = WorkState.IDLE_STATE;
			TransformBatch.Sync();
		}
		public void AnimationBatchComplete()
		{
			AnimationBatch.StateEntity.State = WorkState.IDLE_STATE;
			AnimationBatch.Sync();
		}
	}
}
