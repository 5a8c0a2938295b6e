using System;
using Integrity.Work;

namespace EldaNor.CameraControl {
    /// <summary>
    /// Behavior for manual targetting where camera is zoomed in.
    /// </summary>
    public class CameraBehaviorTargetZoomIn : CameraBehavior {

        /// <summary>
        /// Reset the behavior. Begin the zoom processing.
        /// </summary>
        public override void Reset() {
            base.Reset();
            // The zoom moves along a two-point track from the zoom-in offset to the zoom-out
            // offset, starting at the current follow offset.
            Data.TrackFollower.Track[0] = Data.ZoomInOffset;
            Data.TrackFollower.Track[1] = Data.ZoomOutOffset;
            Data.TrackFollower.CurrentPosition = Data.CameraComponent.UpdateDescription.FollowOffset;
            Data.TrackFollower.GameTime = Data.ScreenManagerService.UpdateTime;
            Data.TrackFollower.Speed = Data.ZoomInSpeed;
            Data.TrackFollower.AddToQueue();
        }

        /// <summary>
        /// Called when track follower completes. Apply the new offset and update the camera target.
        /// </summary>
        public override void TrackFollowerComplete() {
            base.TrackFollowerComplete();
            // The offset must be applied before the target update, which runs next and depends on
            // it.
            Data.CameraComponent.UpdateDescription.FollowOffset = Data.TrackFollower.NewPosition;
            Data.CameraTarget.AddToQueue();
        }

        /// <summary>
        /// Called when the camera target completes.
        /// </summary>
        public override void CameraTargetComplete() {
            base.CameraTargetComplete();
            Data.CameraComponent.UpdateDrawDescription();
            // The zoom is finished only when the follower lands exactly on ZoomInOffset; until
            // then a further follow step is queued from the new offset.
            if (Data.TrackFollower.NewPosition.Equals(Data.ZoomInOffset)) {
                // Flush state and go to target zoom after the zoom is done
                Data.FlushBehavior.NextBehavior = Data.TargetZoomBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }
            else {
                // Keep zooming
                Data.TrackFollower.CurrentPosition = Data.CameraComponent.UpdateDescription.FollowOffset;
                Data.TrackFollower.GameTime = Data.ScreenManagerService.UpdateTime;
                Data.TrackFollower.AddToQueue();
            }
        }
    }
}
