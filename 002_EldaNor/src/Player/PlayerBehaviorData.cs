/*
 * Holds the state that the player's behaviors share: the work events they queue, the behavior
 * states they switch between, the services, the animation set and blends, the projectile in hand,
 * and the animation time marks that fire throw and faint events. One instance links them through
 * its public fields.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Integrity.Avatar;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using EldaNor.Projectile;

namespace EldaNor.Player
{
    public class PlayerBehaviorData
    {
        #region Fields
        // events
        public WorkEventSyncBatch TranslateBatch;
        public WorkEventSwapBatch AnimationBatch;
        public WorkEventPlayerUpdate Translate;
        public WorkEventAnimWorldUpdate AnimationWorldUpdate;
        public WorkEventUniqueMapComponents Collision;
        public WorkEvent LeftStickChange;
        public WorkEvent RightStickChange;
        public WorkEvent RightTriggerChange;
        public WorkEvent LeftTriggerChange;
        public WorkEvent ThrowComplete;
        public WorkEvent ProjectileCreate;
        public WorkEvent ProjectileRelease;
        public WorkEvent FaintComplete;
        
        // behaviorstates
        public PlayerBehavior CurrentBehavior;
        /// <summary>
        /// Behaviors change the player's mode by assigning one of these to CurrentBehavior.
        /// </summary>
        public PlayerBehaviorNormal NormalBehavior;
        public PlayerBehaviorDead DeadBehavior;

        // services
        public IInputService InputService;
        public IScreenManagerService ScreenManagerService;
        public IScreenService ScreenService;
        
        // general
        public ProjectileComponent CurrentProjectile;

        // animations
        public IntegrityAvatarAnimation Stand;
        public IntegrityAvatarAnimation Walk;
        public IntegrityAvatarAnimation Run;
        public IntegrityAvatarAnimation Throw;
        public AvatarAnimationBlend BlendWalk;
        public AvatarAnimationBlend BlendRun;
        public IntegrityAvatarAnimation Faint;

        public PlayerBatchBegin BatchBegin;
        public PlayerBatchEnd BatchEnd;

        public PlayerComponent Player;

        /// <summary>
        /// TimeSpan counts 100 ns ticks: the projectile is created at 0.5 s into the throw
        /// animation and released at 0.7 s, and the throw completes at 1.02 s. The creation mark
        /// must stay before the release mark.
        /// </summary>
        public TimeSpan ThrowCompletePosition = new TimeSpan(10200000);
        public TimeSpan ProjectileCreatePosition = new TimeSpan(5000000);
        public TimeSpan ProjectileReleasePosition = new TimeSpan(7000000);
        public TimeSpan FaintCompletePosition = new TimeSpan(10200000);
        #endregion
    }
}
