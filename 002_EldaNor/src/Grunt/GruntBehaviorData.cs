using System;

using Microsoft.Xna.Framework;

using Integrity.Avatar;
using Integrity.Work;
using Integrity.Screen;
using Integrity.Component;

using EldaNor.CommonDescription;
using EldaNor.Projectile;
using EldaNor.Stage;
using EldaNor.Dashboard;



namespace EldaNor.Grunt
{
    /// <summary>
    /// Shared state for one grunt: its work events, services, animations and the set of behaviours
    /// it switches between.
    /// </summary>
    public class GruntBehaviorData
    {
        /// <summary>
        /// The work event to track to find another avatar.
        /// </summary>
        public WorkEventTrackFinder TrackFinder;
        /// <summary>
        /// The work event to track to follow another avatar.
        /// </summary>
        public WorkEventTrackFollower TrackFollower;
        /// <summary>
        /// The work event to move an avatar. 
        /// </summary>
        public WorkEventTranslate Translate;
        /// <summary>
        /// The work event to detect collisions.
        /// </summary>
        public WorkEventUniqueMapComponents Collision;
        /// <summary>
        /// The work event to register the avatar.
        /// </summary>
        public WorkEventRegister Register;
        /// <summary>
        /// The work event to asses the enviorment around the avatar.
        /// </summary>
        public WorkEventSensor Sensor;
        /// <summary>
        /// The work event to pause the avatar.
        /// </summary>
        public WorkEventSleep Sleep;
        /// <summary>
        /// The work event for the avatar to create a projectile.
        /// </summary>
        public WorkEvent ProjectileCreate;
        /// <summary>
        /// The work event for the avatar to release a projectile.
        /// </summary>
        public WorkEvent ProjectileRelease;
        /// <summary>
        /// The work event for the avatar to finish a throaw.
        /// </summary>
        public WorkEvent ThrowComplete;
        /// <summary>
        /// The work event for the avatar to finish faint.
        /// </summary>
        public WorkEvent FaintComplete;
        /// <summary>
        /// The work event for the avatar finish smoke.
        /// </summary>
        public WorkEvent FaintSmokeComplete;
        /// <summary>    
        /// The work event for the avatar to manage animation in its world space.
        /// </summary>
        public WorkEventAnimWorldUpdate AnimationWorldUpdate;
        /// <summary>
        /// The work event for the avatar manage animation batches.
        /// </summary>
        public WorkEventSwapBatch AnimationBatch;
        /// <summary>
        /// The work event to calculate and update the line of sight.
        /// </summary>
        public WorkEventLineOfSight LineOfSight;
        /// <summary>
        /// The Screen Manager
        /// </summary>
        public IScreenManagerService ScreenManagerService;
        public IScreenService ScreenService;
        public IStageService StageService;
        public ISleepManagerService SleepManagerService;
        public IDashboardService DashboardService;
        /// <summary>
        /// The Animation for the avatar 
        /// </summary>
        public IntegrityAvatarAnimation Stand;
        public IntegrityAvatarAnimation Run;
        public IntegrityAvatarAnimation Throw;
        public IntegrityAvatarAnimation Faint;
        public GruntComponent Grunt;
        public ProjectileComponent CurrentProjectile;
        /// <summary>
        /// The behaviour that receives forwarded events; it is expected to point at one of the
        /// behaviour instances below.
        /// </summary>
        public GruntBehavior CurrentBehavior;
        public GruntBehaviorSearch SearchBehavior;
        public GruntBehaviorFlush FlushBehavior;
        public GruntBehaviorAttack AttackBehavior;
        public GruntBehaviorRegister RegisterBehavior;
        public GruntBehaviorRunToPowerUp RunToPowerUpBehavior;
        public GruntBehaviorFaint FaintBehavior;
        /// <summary>
        /// Movement speed used while running.
        /// </summary>
        public float RunSpeed = 4f;
        /// <summary>
        /// TimeSpan ticks are 100 ns, so 10200000 is 1.02 s into the throw animation.
        /// </summary>
        public TimeSpan ThrowCompletePosition = new TimeSpan(10200000);
        /// <summary>
        /// 0.5 s into the throw, the projectile is created.
        /// </summary>
        public TimeSpan ProjectileCreatePosition = new TimeSpan(5000000);
        /// <summary>
        /// 0.7 s into the throw, the projectile is released; this falls after creation and before
        /// the throw ends at 1.02 s.
        /// </summary>
        public TimeSpan ProjectileReleasePosition = new TimeSpan(7000000);
        /// <summary>
        /// 0.5 s into the faint, the smoke completes.
        /// </summary>
        public TimeSpan FaintSmokeCompletePosition = new TimeSpan(5000000);
        /// <summary>
        /// 1.09 s into the faint, the faint completes.
        /// </summary>
        public TimeSpan FaintCompletePosition = new TimeSpan(10900000);
        /// <summary>
        /// Stays at zero until a target power-up location is set.
        /// </summary>
        public Vector3 PowerUpLocation = Vector3.Zero;
    }
}
