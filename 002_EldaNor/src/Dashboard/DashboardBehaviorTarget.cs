/*
 * Keeps the dashboard's target reticle on the player's aim point while the right trigger is held.
 * Reset seeds a screen-position calculation from the player's LookAt. Each completion shows the
 * reticle there and queues the next calculation, so the loop keeps running until the trigger reads
 * zero. Then the reticle is hidden and control passes through the flush behavior back to normal.
 */
namespace EldaNor.Dashboard {
    public class DashboardBehaviorTarget : DashboardBehavior
    {
        public override void Reset()
        {
            base.Reset();
            //Display the target reticle.

            Data.CalcPlayerTargetPosition.WorldPosition = Data.PlayerService.IFollowable.LookAt;
            Data.CalcPlayerTargetPosition.AddToQueue();
        }

        public override void CalcPlayerTargetPositionComplete()
        {
            base.CalcPlayerTargetPositionComplete();
            Data.Dashboard.DisplayTargetReticle = true;
            Data.Dashboard.TargetReticlePosition = Data.CalcPlayerTargetPosition.ScreenPosition;
            // Shifting by half the spice reticle's size centres it on the target point; for
            // example, screen X 400 with a 32-wide reticle gives 384.
            Data.Dashboard.TargetReticlePosition.X -= Data.Dashboard.TargetReticleSpice.Width / 2;
            Data.Dashboard.TargetReticlePosition.Y -= Data.Dashboard.TargetReticleSpice.Height / 2;
            //follow player target position until PlayerService State is changed.

            Data.CalcPlayerTargetPosition.WorldPosition = Data.PlayerService.IFollowable.LookAt;
            Data.CalcPlayerTargetPosition.AddToQueue();
        }

        public override void RightTriggerComplete()
        {
            base.RightTriggerComplete();
            if (Data.InputService.RightTrigger == 0)
            {
                Data.Dashboard.DisplayTargetReticle = false; 
                    
                Data.FlushBehavior.NextBehavior = Data.NormalBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }
        }

    }
}
