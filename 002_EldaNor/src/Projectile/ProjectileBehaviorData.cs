/*
 * Holds the shared state for one projectile's behaviours: the active behaviour, the behaviour
 * instances it can switch between, its work events and the services they use.
 * ProjectileBehaviorFlush reads the FollowHand, FollowTrack, Register and Unregister states here
 * and replaces CurrentBehavior.
 */
using Integrity.Utils;
using Integrity.Work;
using Integrity.Component;
using Integrity.Screen;

namespace EldaNor.Projectile
{
    public class ProjectileBehaviorData
    {
        public ProjectileComponent Projectile;
        /// <summary>
        /// Completion callbacks are routed to whichever behaviour this field holds when they fire.
        /// </summary>
        public ProjectileBehavior CurrentBehavior;

        public ProjectileBehaviorFollowTrack FollowTrackBehavior;
        public ProjectileBehaviorStartLaunch StartLaunchBehavior;
        public ProjectileBehaviorFlush FlushBehavior;

        public WorkEventFollowHand FollowHand;
        public WorkEventTrackFollower FollowTrack;
        public WorkEventTranslate Translate;
        public WorkEventUnregister Unregister;
        public WorkEventRegister Register;

        public CameraDistanceEvent CameraDistanceEvent;
        public WorkEventSoundPlay3D ThrowSound;

        public IScreenManagerService ScreenManagerService;
        public IScreenService ScreenService;
        public IAudioEngineService AudioEngineService;
        public ICameraDistanceManagerService CameraDistanceService;
    }
}
