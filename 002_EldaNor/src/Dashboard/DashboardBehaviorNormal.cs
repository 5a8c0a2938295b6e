/*
 * Default dashboard behavior: a right-trigger completion with the trigger held moves control
 * through the flush behavior to targeting.
 */
namespace EldaNor.Dashboard
{
	public class DashboardBehaviorNormal : DashboardBehavior
	{		
		public override void RightTriggerComplete()
		{
            base.RightTriggerComplete();
            if (Data.InputService.RightTrigger > 0.0f)
            {
                // The flush behavior is pointed at targeting before it becomes current and resets.
                Data.FlushBehavior.NextBehavior = Data.TargetBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }	
		}			
       
        public override void Reset()
        {
            base.Reset();        
        }
	}
}
