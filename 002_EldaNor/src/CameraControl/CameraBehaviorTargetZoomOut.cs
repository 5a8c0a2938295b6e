/*
 * Moves the camera's follow offset step by step along a two-point track between the zoom-in and
 * zoom-out offsets, then hands control to the flush behavior. Each step is a chain of queued work:
 * Reset seeds and queues the track follower. Its completion writes the new offset into the camera
 * and queues the camera target. That completion either seeds another follower step or, once the
 * offset reaches ZoomOutOffset, switches behavior.
 */
namespace EldaNor.CameraControl
{
    public class CameraBehaviorTargetZoomOut : CameraBehavior
    {
        public override void Reset()
        {
            base.Reset();

            // Track point 0 is the zoom-out offset, the value CameraTargetComplete compares
            // against to end the zoom.
            this.Data.TrackFollower.Track[1] = this.Data.ZoomInOffset;
            this.Data.TrackFollower.Track[0] = this.Data.ZoomOutOffset;
            // The follower starts from wherever the camera's offset is now, so a zoom begun
            // mid-transition continues from that point.
            this.Data.TrackFollower.CurrentPosition = this.Data.CameraComponent.UpdateDescription.FollowOffset;
            this.Data.TrackFollower.GameTime = this.Data.ScreenManagerService.UpdateTime;
            this.Data.TrackFollower.Speed = this.Data.ZoomOutSpeed;
            this.Data.TrackFollower.AddToQueue();
        }

        public override void TrackFollowerComplete()
        {
            base.TrackFollowerComplete();

            this.Data.CameraComponent.UpdateDescription.FollowOffset = this.Data.TrackFollower.NewPosition;
            this.Data.CameraTarget.AddToQueue();
        }

        public override void CameraTargetComplete()
        {
            base.CameraTargetComplete();

            this.Data.CameraComponent.UpdateDrawDescription();

            // The loop ends only when NewPosition equals ZoomOutOffset exactly; otherwise another
            // step is queued from the offset just applied.
            if (this.Data.TrackFollower.NewPosition.Equals(this.Data.ZoomOutOffset))
            {
                this.Data.FlushBehavior.NextBehavior = this.Data.NormalBehavior;
                this.Data.CurrentBehavior = this.Data.FlushBehavior;
                this.Data.CurrentBehavior.Reset();
            }
            else
            {
                // Refreshing the position and time before requeueing makes each step measure from
                // the last applied offset and the current update time.
                this.Data.TrackFollower.CurrentPosition = this.Data.CameraComponent.UpdateDescription.FollowOffset;
                this.Data.TrackFollower.GameTime = this.Data.ScreenManagerService.UpdateTime;
                this.Data.TrackFollower.AddToQueue();
            }
        }
    }
}
