/*
 * Turns three work-completion callbacks into calls on whichever behavior is current in Data when
 * each one fires, so switching Data.CurrentBehavior redirects them without rebinding. Data must be
 * assigned before any of them runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Integrity.Utils;

namespace EldaNor.CameraControl {
    public class CameraBehaviorAdapter {

        public CameraBehaviorData Data;
        public StateChange RightTrigger;
        public StateChange TrackFollow;
        public StateChange CameraTarget;

        public CameraBehaviorAdapter() {
            RightTrigger = new StateChange(RightTriggerComplete);
            TrackFollow = new StateChange(TrackFollowComplete);
            CameraTarget = new StateChange(CameraTargetComplete);
        }

        public void RightTriggerComplete() {
            Data.CurrentBehavior.RightTriggerComplete();
        }

        public void TrackFollowComplete() {
            Data.CurrentBehavior.TrackFollowerComplete();
        }

        public void CameraTargetComplete() {
            Data.CurrentBehavior.CameraTargetComplete();
        }
    }
}
