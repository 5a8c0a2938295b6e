/*
 * Camera behavior that stays active while the right trigger is held for a target zoom. On reset
 * and on every trigger change it checks the trigger, and a reading of exactly 0 switches to the
 * zoom-out behavior through the flush behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Avatar;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Component;
using Integrity.Work;

namespace EldaNor.CameraControl
{
    public class CameraBehaviorTargetZoom : CameraBehavior
    {
        #region Methods
        public override void Reset()
        {
            base.Reset();

            CheckZoomOutStatus();
        }

        public override void RightTriggerComplete()
        {
            base.RightTriggerComplete();

            CheckZoomOutStatus();
        }

        /// <summary>
        /// Only a fully released trigger (0) leaves this behavior; any partial press keeps the
        /// zoom.
        /// </summary>
        public void CheckZoomOutStatus()
        {
            if (Data.InputService.RightTrigger == 0)
            {
                Data.FlushBehavior.NextBehavior = Data.TargetZoomOutBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }
        }
        #endregion
    }
}
