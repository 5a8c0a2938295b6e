/*
 * Runs once per update to pass the player's stick input and chosen animation into work batches,
 * but only when those batches are idle. Nothing happens while the player is in the dead behavior.
 * Stick values go into the Translate event, which is queued through TransformBatch. A pending
 * animation is applied to the avatar, and the throw and blend animations also queue a world
 * update. The animation batch is then swapped and queued if events are waiting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Integrity.Screen;
using Integrity.Avatar;
using Integrity.Work;
using Integrity.Component;
using EldaNor.Team;
using EldaNor.Stage;

namespace EldaNor.Player
{
    public class PlayerBatchEnd : UpdateComponent
    {
        public WorkEventSyncBatch TransformBatch;
        public WorkEventSwapBatch AnimationBatch;

        public Vector2 LeftStickValue;
        public Vector2 RightStickValue;
        public WorkEventPlayerUpdate Translate;
        public IScreenManagerService ScreenManagerService;
        public IntegrityAvatarAnimation NextAnimation;
        public bool NextAnimationReset;

        public PlayerBehaviorData Data;

        public PlayerBatchEnd(Game g) : base(g)
        {
            UpdateOrder = 9000;
            UpdateCount = 1;
            NextAnimationReset = false;
        }

        public override void Update()
        {
            // A dead player queues no movement and no animation work, and any pending
            // NextAnimation is left as it is.
            if (Data.CurrentBehavior == Data.DeadBehavior)
            {
                return;
            }
            // Movement is queued only when the transform batch is idle and at least one stick is
            // off centre; otherwise this frame's stick values are not sent.
            if (TransformBatch.StateEntity.State == WorkState.IDLE_STATE)
            {
                if (!LeftStickValue.Equals(Vector2.Zero) || !RightStickValue.Equals(Vector2.Zero))
                {
                    Translate.InputMovementPosition = LeftStickValue;
                    Translate.InputTargetPosition = RightStickValue;
                    // Elapsed seconds for the frame, e.g. about 0.0167 at 60 updates per second.
                    Translate.ElapsedTime = (float)ScreenManagerService.UpdateTime.ElapsedGameTime.TotalSeconds;
                    TransformBatch.AddToQueue();
                }
            }
            if (AnimationBatch.StateEntity.State == WorkState.IDLE_STATE)
            {
                // The reset request is only used while the animation batch is idle, and it is
                // cleared on every idle pass whether or not the animation was a blend.
                if (NextAnimationReset)
                {
                    if (NextAnimation == Data.BlendWalk || NextAnimation == Data.BlendRun)
                    {
                        // This cast assumes BlendWalk and BlendRun are AvatarAnimationBlend
                        // instances; if not, it throws InvalidCastException.
                        AvatarAnimationBlend avatarBlend = (AvatarAnimationBlend)NextAnimation;
                        avatarBlend.ResetThrowAnimation();
                    }
                }
                NextAnimationReset = false;
                // A null NextAnimation keeps the current animation, and an unchanged one is not
                // reassigned.
                if (NextAnimation != null && NextAnimation != Data.Player.CurrentAnimation)
                {
                    Data.Player.CurrentAnimation = NextAnimation;
                }
                // The world update is queued on every idle pass while one of these three
                // animations is pending, even if it has not changed.
                if (NextAnimation == Data.Throw || NextAnimation == Data.BlendRun || NextAnimation == Data.BlendWalk)
                {
                    Data.AnimationWorldUpdate.Animation = NextAnimation;
                    Data.AnimationWorldUpdate.AddToQueue();
                }
                if (AnimationBatch.WaitingEventCount > 0)
                {
                    AnimationBatch.Swap();
                    AnimationBatch.AddToQueue();
                }
            }
        }
    }
}
