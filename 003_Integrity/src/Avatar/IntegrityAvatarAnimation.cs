/*
 * Double-buffered avatar animation driven by the work queue. A work event advances UpdateAnimation
 * on a normal-priority worker thread while Draw reads DrawAnimation. When the event's state
 * reaches COMPLETE_STATE, the owner's state controller calls AvatarComplete. AvatarComplete swaps
 * the two players, points the work event at the new update player and requeues it while the
 * animation is enabled and has not passed its end.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using Integrity.Component;
using Integrity.Utils;
using Integrity.Screen;
using Integrity.Work;
using Integrity.GameMap;

namespace Integrity.Avatar
{
    public class IntegrityAvatarAnimation
    {
        public CustomAvatarAnimationPlayer UpdateAnimation = null;
        public CustomAvatarAnimationPlayer DrawAnimation = null;

        public WorkEventAvatarUpdate AvatarUpdate;
        public StateChange AvatarUpdateComplete = null;
        public bool Enabled = false;
        protected IScreenManagerService screenManagerService;

        /// <summary>
        /// AddAnimation never queues an animation 20 ms long or shorter.
        /// </summary>
        private TimeSpan minLength = new TimeSpan(0, 0, 0, 0, 20);
        public IntegrityAvatarAnimation(Game g, UpdateComponent uc, string name, StateController stateController, bool loop)
        {
            AvatarUpdate = new WorkEventAvatarUpdate();
            AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;
            AvatarUpdate.UpdateComponent = uc;
            AvatarUpdate.Loop = loop;
            screenManagerService = (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));

            AvatarUpdateComplete = new StateChange(AvatarComplete);
            IAvatarAnimationPool aap = (IAvatarAnimationPool)g.Services.GetService(typeof(IAvatarAnimationPool));
            // Two players of the same animation, so one can be advanced while the other is drawn.
            UpdateAnimation = aap.CreateAnimation(name);
            DrawAnimation = aap.CreateAnimation(name);

            AvatarUpdate.AvatarAnimation = UpdateAnimation;

            // Binds the work event's COMPLETE_STATE to AvatarComplete on the owning component's
            // state controller.
            stateController.RegisterState(AvatarUpdate.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, AvatarUpdateComplete));
            Enabled = false; 
        }

        public virtual void Reset()
        {
            UpdateAnimation.CurrentPosition = TimeSpan.Zero;
            DrawAnimation.CurrentPosition = TimeSpan.Zero;
            // Stamps the current update time so the next update advances from here.
            AvatarUpdate.TotalGameTime = screenManagerService.UpdateTime.TotalGameTime;
            AvatarUpdate.Reset();
        }

        public virtual void Swap()
        {
            CustomAvatarAnimationPlayer temp = DrawAnimation;
            DrawAnimation = UpdateAnimation;
            UpdateAnimation = temp;
        }

        public virtual void AvatarComplete()
        {
            // Returns the event to IDLE before it is possibly requeued by AddAnimation below.
            AvatarUpdate.StateEntity.State = WorkState.IDLE_STATE;
            Swap();
            AvatarUpdate.AvatarAnimation = UpdateAnimation;
            AvatarUpdate.TotalGameTime = screenManagerService.UpdateTime.TotalGameTime;
            // Requeues only while enabled and while the new update player's position is still
            // short of the animation length.
            if (Enabled && AvatarUpdate.AvatarAnimation.Length > AvatarUpdate.AvatarAnimation.CurrentPosition)
            {
                AddAnimation();
            }
        }

        public virtual void AddAnimation()
        {
            if (AvatarUpdate.AvatarAnimation.Length > minLength)
                AvatarUpdate.AddToQueue();
        }
    }
}
