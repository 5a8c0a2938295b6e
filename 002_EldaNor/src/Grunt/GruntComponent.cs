/*
 * Builds one game character, a grunt avatar, whose work is split into many small work events that
 * run on worker queues and report back through a state controller. The constructor creates every
 * event, animation, camera-distance detector and behavior once, and binds each event's
 * COMPLETE_STATE to a handler on the behavior adapter or on this class. Initialize must run before
 * use: it returns all events to IDLE_STATE, fetches the game services, sets the team lighting and
 * makes the register behavior current. After that, Collide, SwitchTeams and the saying methods
 * change health, team and 3D speech. The camera-distance callbacks change work-queue priority and
 * shadow drawing as the camera moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Integrity.Component;
using Integrity.Avatar;
using Integrity.Work;
using Integrity.Utils;
using Integrity.Screen;
using Integrity.GameMap;
using System.Xml.Serialization;
using EldaNor.Stage;
using EldaNor.Dashboard;
using EldaNor.ParticleSystem;
using EldaNor.Explosion;
using EldaNor.Projectile;
using EldaNor.Sound;
using EldaNor.CommonDescription;

namespace EldaNor.Grunt
{
    /// <summary>
    /// An Avatar subclass that does no per-frame logic of its own. Each step (path finding, moving,
    /// sensing, throwing, fainting) is a work event queued on a worker. When an event's StateEntity
    /// reaches COMPLETE_STATE, the stateController calls whatever was bound to it in the
    /// constructor, and that handler decides what to queue next.
    /// </summary>
    public class GruntComponent : Integrity.Avatar.Avatar
    {
        /// <summary>
        /// Casts the base Description to GruntDescription. The constructor stores a
        /// GruntDescription there, and every team, smell and projectile access in this class goes
        /// through this cast, so any other description type in Description would make those reads
        /// throw InvalidCastException.
        /// </summary>
        public GruntDescription GruntDescription
        {
            get
            {
                return (GruntDescription) Description;
            }
        }

        /// <summary>
        /// Shared state for the adapter and all six behaviors. It holds every work event,
        /// animation, service reference and the current behavior, so a change made by one behavior
        /// is seen by the others.
        /// </summary>
        private GruntBehaviorData behaviorData;

        /// <summary>
        /// Holds the handler methods that the stateController calls when the behavior events
        /// complete. It reaches the events only through behaviorData, which is assigned to it in
        /// the constructor.
        /// </summary>
        private GruntBehaviorAdapter adapter;

        // Audio
        private WorkEventSoundPlay3D switchToSpice;

        /// <summary>
        /// The team-switch sound events get their sound names and world position in Initialize, not
        /// here. SwitchTeams must therefore not run before Initialize.
        /// </summary>
        private WorkEventSoundPlay3D switchToSkunk;

        // Speech
        //MALE
        private static List<string> startSayingsMaleSpice;

        /// <summary>
        /// All saying lists are static, so they are shared by every grunt. They are filled once by
        /// initializeSayings, and the first grunt constructed pays that cost.
        /// </summary>
        private static List<string> startSayingsMaleSkunk;

        //FEMALE
        private static List<string> startSayingsFemaleSpice;

        private static List<string> startSayingsFemaleSkunk;

        //MALE
        private static List<string> faintSayingsMaleSpice;

        private static List<string> faintSayingsMaleSkunk;

        //FEMALE
        private static List<string> faintSayingsFemaleSpice;

        private static List<string> faintSayingsFemaleSkunk;

        //MALE
        private static List<string> enemySpottedSayingsMaleSpice;

        private static List<string> enemySpottedSayingsMaleSkunk;

        //FEMALE
        private static List<string> enemySpottedSayingsFemaleSpice;

        private static List<string> enemySpottedSayingsFemaleSkunk;

        //MALE
        private static List<string> celMaleSpice;

        /// <summary>
        /// The celebration lists get three entries each in initializeSayings, while the start,
        /// faint and enemy-spotted lists get four. Random picks use each list's Count, so the sizes
        /// can differ without breaking anything.
        /// </summary>
        private static List<string> celMaleSkunk;

        //FEMALE
        private static List<string> celFemaleSpice;

        private static List<string> celFemaleSkunk;

        /// <summary>
        /// Per-instance random source, created in initializeSayings. It chooses both whether a
        /// saying plays and which entry of a list is used.
        /// </summary>
        private Random random;

        /// <summary>
        /// One reusable sound event per kind of saying. Its StateEntity state also acts as a busy
        /// flag: a new line is only assigned while the state is IDLE or COMPLETE.
        /// </summary>
        private WorkEventSoundPlay3D startSaying;

        /// <summary>
        /// PlayCelebrationSound also reuses this event. A faint line and a celebration line from
        /// the same grunt therefore block each other rather than overlapping.
        /// </summary>
        private WorkEventSoundPlay3D faintSaying;

        private WorkEventSoundPlay3D enemySpottedSaying;

        /// <summary>
        /// Fetched in Initialize. SwitchTeams and every saying method call PlaySound3D on it, so
        /// none of them may run before Initialize.
        /// </summary>
        private IAudioEngineService audioEngineService;

        // particle manager
        private IParticleManagerService particleManagerService;

        // if the camera is too far or to near, don't draw or move
        private StateChange farDistance;

        // if the camera is too far or to near, don't draw or move
        private StateChange closeDistance;

        // close distance detector
        private CameraDistanceEvent cameraDistanceEvent;

        // distance crossing detection notification 
        private WorkEvent crossLess;

        // distance crossing detection notification 
        private WorkEvent crossGreat;

        //***********************************************
        // CELLEBRATION
        //***********************************************

        // if the camera is too far, dont play celebration sound
        private StateChange playCelebrationSound;

        // if the camera is too far, dont play celebration sound
        private StateChange noCelebrationSound;

        // close distance detector
        private CameraDistanceEvent celebrationDistanceEvent;

        // distance crossing detection notification 
        private WorkEvent celebrationCrossLess;

        // distance crossing detection notification 
        private WorkEvent celebrationCrossGreat;

        // break camera distance detection
        private StateChange stageComplete;


        /// <summary>
        /// Everything built here lives as long as the object, which Dispose hands back to the
        /// factory for reuse, so per-use resetting is left to Initialize. The order matters:
        /// Description is set first because Sleep reads GruntDescription.SleepTime, and
        /// AnimationBatch is created before AnimationWorldUpdate and Throw route their requests
        /// into it.
        /// </summary>
        public GruntComponent(Game g) : base(g)
        {
            // Description
            Description = new GruntDescription();

            // Create data
            behaviorData = new GruntBehaviorData();

            // Behavior events
            // TrackFinder
            behaviorData.TrackFinder = new WorkEventTrackFinder();
            // Every event gets UpdateComponent = this so its work can reach back to this grunt.
            behaviorData.TrackFinder.UpdateComponent = this;
            // Path finding is queued below normal from the start. Unlike TrackFollower,
            // FarDistance and CloseDistance never change its priority.
            behaviorData.TrackFinder.AddToWorkQueueMethod = Worker.AddBelowNormal;

            // TrackFollower
            behaviorData.TrackFollower = new WorkEventTrackFollower();
            behaviorData.TrackFollower.UpdateComponent = this;
            behaviorData.TrackFollower.AddToWorkQueueMethod = Worker.AddNormal;

            // Translate
            behaviorData.Translate = new WorkEventTranslate();
            behaviorData.Translate.UpdateComponent = this;

            // Register
            behaviorData.Register = new WorkEventRegister();
            behaviorData.Register.UpdateComponent = this;

            // Sensor
            behaviorData.Sensor = new WorkEventSensor();
            behaviorData.Sensor.UpdateComponent = this;
            // Radius for the sensor's map search, in the map's own units. Only the constructor
            // sets it.
            behaviorData.Sensor.Radius = 20.0f;
            behaviorData.Sensor.AddToWorkQueueMethod = Worker.AddNormal;

            // Sleep
            behaviorData.Sleep = new WorkEventSleep();
            behaviorData.Sleep.UpdateComponent = this;
            // Copied from the fresh default GruntDescription created above. Nothing in Initialize
            // reassigns it, so the sleep event keeps this construction-time value even after a
            // later description is applied.
            behaviorData.Sleep.SleepTime = GruntDescription.SleepTime;

            // ThrowObject
            behaviorData.ProjectileCreate = new WorkEvent();
            // ProjectileCreate, ProjectileRelease and ThrowComplete are plain WorkEvents with no
            // queue method. They are triggered by the Throw animation's position events below, not
            // by a worker.
            behaviorData.ProjectileCreate.UpdateComponent = this;

            behaviorData.ProjectileRelease = new WorkEvent();
            behaviorData.ProjectileRelease.UpdateComponent = this;

            // ThrowComplete
            behaviorData.ThrowComplete = new WorkEvent();
            behaviorData.ThrowComplete.UpdateComponent = this;

            // LineOfSight
            behaviorData.LineOfSight = new WorkEventLineOfSight();
            behaviorData.LineOfSight.UpdateComponent = this;
            behaviorData.LineOfSight.AddToWorkQueueMethod = Worker.AddNormal;

            //FaintComplete
            behaviorData.FaintComplete = new WorkEvent();
            // FaintComplete does two jobs. Its COMPLETE_STATE calls adapter.Faint, and Collide
            // only accepts explosion hits while it is IDLE.
            behaviorData.FaintComplete.UpdateComponent = this;

            // FaintSmokeComplete
            behaviorData.FaintSmokeComplete = new WorkEvent();
            behaviorData.FaintSmokeComplete.UpdateComponent = this;

            // Animation out batch request
            behaviorData.AnimationBatch = new WorkEventSwapBatch();
            // AnimationBatch gathers the Throw animation and AnimationWorldUpdate requests and is
            // queued as one unit at normal priority. FarDistance and CloseDistance switch that
            // priority.
            behaviorData.AnimationBatch.SyncOnExecute = true;
            behaviorData.AnimationBatch.UpdateComponent = this;
            behaviorData.AnimationBatch.AddToWorkQueueMethod = Worker.AddNormal;

            //************************************************
            // Animations
            //************************************************
            behaviorData.AnimationWorldUpdate = new WorkEventAnimWorldUpdate();
            behaviorData.AnimationWorldUpdate.UpdateComponent = this;
            behaviorData.AnimationWorldUpdate.MapComponentDescription = MapComponentDescription;
            // World-update requests go into AnimationBatch instead of straight to a worker, so
            // they run together with the Throw animation update.
            behaviorData.AnimationWorldUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
            behaviorData.AnimationWorldUpdate.BindPose = BindPoses;
            // BindPoses and ParentBones come from the base Avatar. They are passed by reference at
            // construction, so the base must already have them when this constructor body runs.
            behaviorData.AnimationWorldUpdate.ParentBones = ParentBones;

            // collision
            behaviorData.Collision = new WorkEventUniqueMapComponents();
            behaviorData.Collision.UpdateComponent = this;

            // Suppliers
            behaviorData.Grunt = this;

            // Stand
            behaviorData.Stand = new IntegrityAvatarAnimation(g, this, "Stand", stateController, false);
            // Stand, Run and Faint each own an AvatarUpdate queued on the normal worker.
            // FarDistance and CloseDistance later retarget these three queue methods.
            behaviorData.Stand.AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;

            // Run
            behaviorData.Run = new IntegrityAvatarAnimation(g, this, "Run", stateController, true);
            behaviorData.Run.AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;

            // Faint
            behaviorData.Faint = new IntegrityAvatarAnimation(g, this, "Faint", stateController, false);
            behaviorData.Faint.AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;

            // Add animation events
            behaviorData.Faint.AvatarUpdate.AddAnimationEvent(behaviorData.FaintSmokeCompletePosition, behaviorData.FaintSmokeComplete);
            // FaintSmokeComplete and FaintComplete fire when the faint animation reaches the
            // positions stored in behaviorData. That happens only if those positions lie within
            // the animation's playback.
            behaviorData.Faint.AvatarUpdate.AddAnimationEvent(behaviorData.FaintCompletePosition, behaviorData.FaintComplete);


            // Throw
            behaviorData.Throw = new IntegrityAvatarAnimation(g, this, "Throw", stateController, false);
            // Throw is the only animation whose updates go into AnimationBatch, and it is the
            // animation given to AnimationWorldUpdate on the next line.
            behaviorData.Throw.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
            behaviorData.AnimationWorldUpdate.Animation = behaviorData.Throw;
            // Add animation events
            behaviorData.Throw.AvatarUpdate.AddAnimationEvent(behaviorData.ProjectileCreatePosition, behaviorData.ProjectileCreate);
            behaviorData.Throw.AvatarUpdate.AddAnimationEvent(behaviorData.ProjectileReleasePosition, behaviorData.ProjectileRelease);
            // Three events along one throw, at their stored positions: create the projectile,
            // release it, and finish. Each is bound below to its own adapter handler.
            behaviorData.Throw.AvatarUpdate.AddAnimationEvent(behaviorData.ThrowCompletePosition, behaviorData.ThrowComplete);

            ///////////////////////////////////////////
            // Camera distance detection
            //////////////////////////////////////////
            farDistance = new StateChange(FarDistance);
            // Camera-distance handling for this grunt. The two StateChange wrappers call
            // FarDistance and CloseDistance when the bindings below fire.
            closeDistance = new StateChange(CloseDistance);
            crossLess = new WorkEvent();
            crossLess.UpdateComponent = this;
            crossGreat = new WorkEvent();
            crossGreat.UpdateComponent = this;
            // The 25.0f threshold detector reports through crossLess and crossGreat. crossLess is
            // bound to CloseDistance and crossGreat to FarDistance further down.
            cameraDistanceEvent = new CameraDistanceEvent(this,25.0f,crossLess,crossGreat);

            //*************************************************
            // Celebration
            //*************************************************
            stageComplete = new StateChange(StageComplete);
            playCelebrationSound = new StateChange(PlayCelebrationSound);
            noCelebrationSound = new StateChange(NoCelebrationSound);
            celebrationCrossLess = new WorkEvent();
            celebrationCrossLess.UpdateComponent = this;
            celebrationCrossGreat = new WorkEvent();
            celebrationCrossGreat.UpdateComponent = this;
            // Same kind of detector with a tighter 5.0f threshold. It does nothing until
            // StageComplete registers it with the camera distance manager.
            celebrationDistanceEvent = new CameraDistanceEvent(this, 5.0f, celebrationCrossLess, celebrationCrossGreat);


            // Behavior adapter
            adapter = new GruntBehaviorAdapter();
            // The adapter works only through behaviorData, so this assignment must come before any
            // bound event can complete.
            adapter.Data = behaviorData;

            //Register states
            stateController.RegisterState(behaviorData.TrackFinder.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.TrackFinder));
            // Each registration means: when this event's state becomes COMPLETE_STATE, call this
            // handler. Events left unregistered, such as AnimationWorldUpdate, trigger nothing
            // here.
            stateController.RegisterState(behaviorData.TrackFollower.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.TrackFollower));
            stateController.RegisterState(behaviorData.Collision.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Collision));
            stateController.RegisterState(behaviorData.Translate.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Translate));
            stateController.RegisterState(behaviorData.Register.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Register));
            stateController.RegisterState(behaviorData.Sleep.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sleep));
            stateController.RegisterState(behaviorData.Sensor.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sensor));
            stateController.RegisterState(behaviorData.ProjectileCreate.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.ProjectileCreate));
            stateController.RegisterState(behaviorData.ProjectileRelease.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.ProjectileRelease));
            stateController.RegisterState(behaviorData.AnimationBatch.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.AnimationBatch));
            // The adapter's Throw handler is bound to ThrowComplete, so it runs at the end of the
            // throw animation, not at its start.
            stateController.RegisterState(behaviorData.ThrowComplete.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Throw));
            stateController.RegisterState(behaviorData.LineOfSight.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.LineOfSight));
            stateController.RegisterState(behaviorData.FaintSmokeComplete.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.FaintSmoke));
            // Distance crossings are handled on this class, not on the adapter. They only swap
            // priorities and the shadow flag.
            stateController.RegisterState(crossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, closeDistance));
            stateController.RegisterState(crossGreat.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, farDistance));

            // Only the near-crossing of the celebration detector is bound. celebrationCrossGreat
            // has no handler in this class.
            stateController.RegisterState(celebrationCrossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, playCelebrationSound));

            // Once fainting finishes, adapter.Faint runs. Until this event is reset to IDLE_STATE,
            // Collide ignores explosions.
            stateController.RegisterState(behaviorData.FaintComplete.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Faint));
            
            

            // Create Behaviors and intall references to them
            behaviorData.SearchBehavior = new GruntBehaviorSearch();
            // All six behaviors receive the same behaviorData. Switching behavior is done by
            // assigning CurrentBehavior and calling Reset, as Initialize and Collide both do.
            behaviorData.SearchBehavior.Data = behaviorData;

            behaviorData.FlushBehavior = new GruntBehaviorFlush();
            behaviorData.FlushBehavior.Data = behaviorData;

            behaviorData.AttackBehavior = new GruntBehaviorAttack();
            behaviorData.AttackBehavior.Data = behaviorData;

            behaviorData.RegisterBehavior = new GruntBehaviorRegister();
            behaviorData.RegisterBehavior.Data = behaviorData;

            behaviorData.RunToPowerUpBehavior = new GruntBehaviorRunToPowerUp();
            behaviorData.RunToPowerUpBehavior.Data = behaviorData;

            behaviorData.FaintBehavior = new GruntBehaviorFaint();
            behaviorData.FaintBehavior.Data = behaviorData;

            // The two team-switch sound events are created once. Their names and positions are
            // filled in by Initialize.
            switchToSkunk = new WorkEventSoundPlay3D();
            switchToSpice = new WorkEventSoundPlay3D();

            //*******************************************************
            // Speech
            //*******************************************************
            startSaying = new WorkEventSoundPlay3D();
            faintSaying = new WorkEventSoundPlay3D();
            enemySpottedSaying = new WorkEventSoundPlay3D();

            // The static lists are filled on the first construction. Every construction also
            // creates this grunt's own Random.
            initializeSayings();
        }


        /// <summary>
        /// The object is recycled rather than dropped. The base is disposed first, then the
        /// instance goes back to GruntFactory, and the next user must call Initialize before
        /// relying on any per-use state.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // return the grunt component to the factory
            GruntFactory.Instance(Game).Free(this);
        }


        /// <summary>
        /// Initializes properties on the object
        /// </summary>
        /// <param name="description"></param>
        public override void Initialize(IntegrityDescription description)
        {
            // Base initialization runs first. Everything below reads GruntDescription.TeamId and
            // MapComponentDescription, and then points this grunt's events at the current level's
            // services.
            base.Initialize(description);

            // Turn off events
            behaviorData.TrackFinder.StateEntity.State = WorkState.IDLE_STATE;
            // Every behavior event is set back to IDLE_STATE so that a state left over from an
            // earlier use of a recycled grunt does not count as COMPLETE. Resetting FaintComplete
            // also lets Collide accept explosions again.
            behaviorData.TrackFollower.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.Collision.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.Translate.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.Register.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.Sleep.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.Sensor.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.ProjectileCreate.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.ProjectileRelease.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.AnimationBatch.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.ThrowComplete.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.LineOfSight.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.FaintComplete.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.FaintSmokeComplete.StateEntity.State = WorkState.IDLE_STATE;
            
            

            // Drops any projectile still held from a previous use of this object.
            behaviorData.CurrentProjectile = null;

            // Camera distance
            crossGreat.StateEntity.State = WorkState.IDLE_STATE;
            // Only the 25.0f detector's events are reset here. The celebration events are not
            // touched by Initialize.
            crossLess.StateEntity.State = WorkState.IDLE_STATE;


            // Get service references from game
            IScreenPlayService screenPlayService = (IScreenPlayService) Game.Services.GetService(typeof(IScreenPlayService));

            // Set the behaviors map to the map on current level
            behaviorData.TrackFinder.Map = screenPlayService.Map;
            // Only TrackFinder, Translate, Register and Sensor get the level map directly. The
            // other events reach map data in other ways or do not need it.
            behaviorData.Translate.Map = screenPlayService.Map;
            behaviorData.Register.Map = screenPlayService.Map;
            behaviorData.Sensor.Map = screenPlayService.Map;

            // Transform batcher
            ITransformBatcherService transformBatcher = (ITransformBatcherService) Game.Services.GetService(typeof(ITransformBatcherService));
            // Translate and Register go through the shared transform batch. Collision uses its
            // non-waiting request instead. None of these three change priority with camera
            // distance.
            behaviorData.Translate.AddToWorkQueueMethod = transformBatcher.TransformBatch.AddWorkRequest;
            behaviorData.Register.AddToWorkQueueMethod = transformBatcher.TransformBatch.AddWorkRequest;
            behaviorData.Collision.AddToWorkQueueMethod = transformBatcher.TransformBatch.AddNonWaitingWorkRequest;

            // Get sleep manager service
            behaviorData.SleepManagerService = (ISleepManagerService) Game.Services.GetService(typeof(ISleepManagerService));

            // Kept in behaviorData so the behaviors can reach the screen manager without a service
            // lookup of their own.
            behaviorData.ScreenManagerService = (IScreenManagerService) Game.Services.GetService(typeof(IScreenManagerService));

            // Get service references from game
            behaviorData.StageService = (IStageService) Game.Services.GetService(typeof(IStageService));
            behaviorData.ScreenService = (IScreenService) Game.Services.GetService(typeof(IScreenService));
            // Collide, SwitchTeams and the behaviors use these references. Collide needs
            // StageService when an enemy explosion hits.
            behaviorData.DashboardService = (IDashboardService) Game.Services.GetService(typeof(IDashboardService));

            // Install reference to visibile components since line of sight uses it
            // by reference and may not be the same object everytime the service is 
            // called that returns it
            behaviorData.Sensor.VisibleComponents = behaviorData.DashboardService.VisibleComponents();

            // The dashboard calls stageComplete at the end of the stage, which leads to
            // StageComplete registering the celebration detector.
            behaviorData.DashboardService.AddStageCompleteListener(stageComplete);

            // Lighting settings
            if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                // Any team id other than TEAM_SKUNK gets the spice light colours. SwitchTeams
                // follows the same two-way split.
                lightColor = CommonDescription.CommonDescription.TEAM_SKUNK_DIRECT_LIGHT_COLOR;
                ambientLightColor = CommonDescription.CommonDescription.TEAM_SKUNK_AMBIENT_LIGHT_COLOR;
            }
            else
            {
                lightColor = CommonDescription.CommonDescription.TEAM_SPICE_DIRECT_LIGHT_COLOR;
                ambientLightColor = CommonDescription.CommonDescription.TEAM_SPICE_AMBIENT_LIGHT_COLOR;
            }

            //****************************************************
            // Audio
            //****************************************************
            audioEngineService = (IAudioEngineService) Game.Services.GetService(typeof(IAudioEngineService));

            //****************************************************
            // Behavior
            //****************************************************
            // start the component with this behavior
            behaviorData.CurrentBehavior = behaviorData.RegisterBehavior;
            // Each use starts in the register behavior. Reset prepares it before the first event
            // completes.
            behaviorData.CurrentBehavior.Reset();

            // set audio paramters for switching teams
            switchToSkunk.ComponentDescription = MapComponentDescription;
            // Sound names are looked up in SoundId.Sounds3D. The component description supplies
            // the position the 3D sound plays from.
            switchToSkunk.SoundName = SoundId.Sounds3D[SoundId.SWITCH_TO_SKUNK];
            switchToSpice.ComponentDescription = MapComponentDescription;
            switchToSpice.SoundName = SoundId.Sounds3D[SoundId.SWITCH_TO_SPICE];

            //*******************************************************
            // Speech
            //*******************************************************
            startSaying.ComponentDescription = MapComponentDescription;
            // The speech events share this grunt's map description, so every saying plays from the
            // grunt's position.
            faintSaying.ComponentDescription = MapComponentDescription;
            enemySpottedSaying.ComponentDescription = MapComponentDescription;

            // particle system service
            particleManagerService = (IParticleManagerService) Game.Services.GetService(typeof(IParticleManagerService));

            //**********************************************************
            // Camera distance monitor
            //**********************************************************
            ICameraDistanceManagerService cameraDistanceManagerService =(ICameraDistanceManagerService) Game.Services.GetService(typeof(ICameraDistanceManagerService));
            // Registers the 25.0f detector with the camera distance manager. From here on,
            // crossLess and crossGreat can complete and call CloseDistance or FarDistance.
            cameraDistanceManagerService.Register(cameraDistanceEvent);
        }

        /// <summary>
        /// Returns true if grunt has been hit with an explosion
        /// </summary>
        /// <param name="mc"></param>
        /// <returns></returns>
        public override bool Collide(MapComponent mc)
        {
            // Default not killed
            bool killGrunt = false;

            // Check for collision with an explosion
            if (mc is ExplosionComponent && (behaviorData.FaintComplete.StateEntity.State == WorkState.IDLE_STATE))
            {
                // Only explosions count, and only while FaintComplete is IDLE, so a grunt whose
                // faint animation has finished takes no more hits. Any other MapComponent leaves
                // Smell unchanged and returns false.
                ExplosionComponent explosionComponent = (ExplosionComponent) mc;

                // Smell works as this grunt's health. An explosion from the other team subtracts
                // its Power, and one from the same team adds it.
                if (explosionComponent.ExplosionDescription.TeamId != behaviorData.Grunt.GruntDescription.TeamId)
                {
                    // The enemy hit also stores this grunt's own world position as the latest
                    // enemy position for its team.
                    behaviorData.Grunt.GruntDescription.Smell -= explosionComponent.ExplosionDescription.Power;

                    // We need this to tell us where to run when we are hunting power ups
                    behaviorData.StageService.SetLatestEnemyPosition(GruntDescription.TeamId,MapComponentDescription.World.Translation);
                }
                else
                {
                    // Heal this grunt
                    behaviorData.Grunt.GruntDescription.Smell += explosionComponent.ExplosionDescription.Power;
                }

                // Check if we were killed
                if (behaviorData.Grunt.GruntDescription.Smell <= 0.0f)
                {
                    // Example: Smell 30 hit by an enemy explosion of Power 40 gives -10. That is
                    // clamped to 0, the grunt switches to the flush behavior with faint queued
                    // next, and true is returned.
                    behaviorData.Grunt.GruntDescription.Smell = 0.0f;
                    // The flush behavior runs first, and FaintBehavior is set as what follows it.
                    // The Reset call makes the newly current behavior start from its beginning.
                    behaviorData.FlushBehavior.NextBehavior = behaviorData.FaintBehavior;
                    behaviorData.CurrentBehavior = behaviorData.FlushBehavior;
                    behaviorData.CurrentBehavior.Reset();
                    killGrunt = true;
                }

                // Check if we were overhealed
                if (behaviorData.Grunt.GruntDescription.Smell > behaviorData.Grunt.GruntDescription.MaxSmell)
                {
                    // Cap the grunts smell
                    behaviorData.Grunt.GruntDescription.Smell = behaviorData.Grunt.GruntDescription.MaxSmell;
                }
            }

            // True only on the hit that brought Smell to 0 or below. Healing and non-lethal hits
            // return false.
            return killGrunt;
        }


        public void SwitchTeams()
        {
            // Update scores
            if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                // Moves one from the old team's count to the new team's on the dashboard. TeamId,
                // lighting and the projectile's team id then follow, so projectiles thrown after
                // the switch carry the new team.
                behaviorData.DashboardService.IncrementTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
                behaviorData.DashboardService.DecrementTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
                behaviorData.Grunt.GruntDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
                lightColor = CommonDescription.CommonDescription.TEAM_SPICE_DIRECT_LIGHT_COLOR;
                ambientLightColor = CommonDescription.CommonDescription.TEAM_SPICE_AMBIENT_LIGHT_COLOR;
                GruntDescription.ProjectileDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
            }
            else
            {
                behaviorData.DashboardService.IncrementTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
                behaviorData.DashboardService.DecrementTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
                behaviorData.Grunt.GruntDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
                lightColor = CommonDescription.CommonDescription.TEAM_SKUNK_DIRECT_LIGHT_COLOR;
                ambientLightColor = CommonDescription.CommonDescription.TEAM_SKUNK_AMBIENT_LIGHT_COLOR;
                GruntDescription.ProjectileDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
            }

            //Audio
            // Play switching teams sound
            if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                // The sound is chosen after the switch, so a grunt that just became skunk plays
                // switchToSkunk.
                audioEngineService.PlaySound3D(switchToSkunk);
            }
            else
            {
                audioEngineService.PlaySound3D(switchToSpice);
            }
        }



        public void DrawFaintSmoke()
        {

            // The position is copied to a local because AddParticle takes it by ref, and a
            // property value cannot be passed by reference.
            Vector3 pos = GruntDescription.World.Translation;

            if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                // A skunk grunt emits TYPE_SPAWN_SPICE and any other team emits TYPE_SPAWN_SKUNK,
                // with 50 passed as the second argument.
                particleManagerService.AddParticle(ParticleManagerComponent.TYPE_SPAWN_SPICE, 50, ref pos);
            }
            else
            {
                particleManagerService.AddParticle(ParticleManagerComponent.TYPE_SPAWN_SKUNK, 50, ref pos);
            }


        }

        /// <summary>
        /// Projectiles should be able to cohabit because of the opposing teams and the fact the bullets are so close
        /// in size
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="gmc"></param>
        /// <returns></returns>
        public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc)
        {
            // A projectile may share a map cell with this grunt only if this grunt owns it. Every
            // other case, including projectiles from other grunts, is decided by the base rule.
            if (gmc is ProjectileComponent)
            {
                ProjectileComponent projectileComponent = (ProjectileComponent) gmc;

                if (projectileComponent.Owner == this)
                {
                    return true;
                }
            }

            return base.IsAcceptableCellCompanion(cell, gmc);
        }

        private void initializeSayings()
        {
            // A new Random for each instance, created on every construction, including when the
            // static lists are already filled.
            random = new Random();

            // All the static lists are built together, so a null startSayingsMaleSpice means none
            // are built yet, and this one check guards them all.
            if (startSayingsMaleSpice == null)
            {
                startSayingsMaleSpice = new List<string>();
                startSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.START_MALE_SPICE1]);
                startSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.START_MALE_SPICE2]);
                startSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.START_MALE_SPICE3]);
                startSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.START_MALE_SPICE4]);

                startSayingsMaleSkunk = new List<string>();
                startSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.START_MALE_SKUNK1]);
                startSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.START_MALE_SKUNK2]);
                startSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.START_MALE_SKUNK3]);
                startSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.START_MALE_SKUNK4]);

                startSayingsFemaleSpice = new List<string>();
                startSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SPICE1]);
                startSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SPICE2]);
                startSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SPICE3]);
                startSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SPICE4]);

                startSayingsFemaleSkunk = new List<string>();
                startSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SKUNK1]);
                startSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SKUNK2]);
                startSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SKUNK3]);
                startSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.START_FEMALE_SKUNK4]);

                // ENEMY SPOTTED
                enemySpottedSayingsMaleSpice = new List<string>();
                // Enemy-spotted lines, four per team and body type, read later by
                // EnemySpottedSaying.
                enemySpottedSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SPICE1]);
                enemySpottedSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SPICE2]);
                enemySpottedSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SPICE3]);
                enemySpottedSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SPICE4]);

                enemySpottedSayingsMaleSkunk = new List<string>();
                enemySpottedSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SKUNK1]);
                enemySpottedSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SKUNK2]);
                enemySpottedSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SKUNK3]);
                enemySpottedSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_MALE_SKUNK4]);

                enemySpottedSayingsFemaleSpice = new List<string>();
                enemySpottedSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SPICE1]);
                enemySpottedSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SPICE2]);
                enemySpottedSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SPICE3]);
                enemySpottedSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SPICE4]);

                enemySpottedSayingsFemaleSkunk = new List<string>();
                enemySpottedSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SKUNK1]);
                enemySpottedSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SKUNK2]);
                enemySpottedSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SKUNK3]);
                enemySpottedSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.ENEMY_SPOTTED_FEMALE_SKUNK4]);

                // FAINT
                faintSayingsMaleSpice = new List<string>();
                // Faint lines, four per team and body type, read later by FaintSaying.
                faintSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SPICE1]);
                faintSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SPICE2]);
                faintSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SPICE3]);
                faintSayingsMaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SPICE4]);

                faintSayingsMaleSkunk = new List<string>();
                faintSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SKUNK1]);
                faintSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SKUNK2]);
                faintSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SKUNK3]);
                faintSayingsMaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_MALE_SKUNK4]);

                faintSayingsFemaleSpice = new List<string>();
                faintSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SPICE1]);
                faintSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SPICE2]);
                faintSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SPICE3]);
                faintSayingsFemaleSpice.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SPICE4]);

                faintSayingsFemaleSkunk = new List<string>();
                faintSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SKUNK1]);
                faintSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SKUNK2]);
                faintSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SKUNK3]);
                faintSayingsFemaleSkunk.Add(SoundId.Sounds3D[SoundId.FAINT_FEMALE_SKUNK4]);

                //***************************************************
                //CELEBRATION
                //***************************************************
                celMaleSpice = new List<string>();
                // Celebration lines, three per team and body type, read later by
                // PlayCelebrationSound.
                celMaleSpice.Add(SoundId.Sounds3D[SoundId.CEL_MALE_SPICE1]);
                celMaleSpice.Add(SoundId.Sounds3D[SoundId.CEL_MALE_SPICE2]);
                celMaleSpice.Add(SoundId.Sounds3D[SoundId.CEL_MALE_SPICE3]);

                celMaleSkunk = new List<string>();
                celMaleSkunk.Add(SoundId.Sounds3D[SoundId.CEL_MALE_SKUNK1]);
                celMaleSkunk.Add(SoundId.Sounds3D[SoundId.CEL_MALE_SKUNK2]);
                celMaleSkunk.Add(SoundId.Sounds3D[SoundId.CEL_MALE_SKUNK3]);

                celFemaleSpice = new List<string>();
                celFemaleSpice.Add(SoundId.Sounds3D[SoundId.CEL_FEMALE_SPICE1]);
                celFemaleSpice.Add(SoundId.Sounds3D[SoundId.CEL_FEMALE_SPICE2]);
                celFemaleSpice.Add(SoundId.Sounds3D[SoundId.CEL_FEMALE_SPICE3]);

                celFemaleSkunk = new List<string>();
                celFemaleSkunk.Add(SoundId.Sounds3D[SoundId.CEL_FEMALE_SKUNK1]);
                celFemaleSkunk.Add(SoundId.Sounds3D[SoundId.CEL_FEMALE_SKUNK2]);
                celFemaleSkunk.Add(SoundId.Sounds3D[SoundId.CEL_FEMALE_SKUNK3]);
            }
        }

        //************************************************************************
        // Audio
        //************************************************************************
        public void StartSaying()
        {
            // Nothing happens while the previous start line is still queued or playing, because
            // the state is then neither IDLE nor COMPLETE. The call is dropped, not deferred.
            if (startSaying.StateEntity.State == WorkState.IDLE_STATE || startSaying.StateEntity.State == WorkState.COMPLETE_STATE)
            {
                // The team picks the spice lists, and any other team falls to the skunk lists. The
                // body type then picks male, and anything else falls to female.
                if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SPICE)
                {
                    if (avatarDescription.BodyType == AvatarBodyType.Male)
                    {
                        // random.Next(Count) returns 0 to Count-1. With four entries that is index
                        // 0 to 3, so each line has an equal chance.
                        startSaying.SoundName = startSayingsMaleSpice[random.Next(startSayingsMaleSpice.Count)];
                    }
                    else
                    {
                        startSaying.SoundName = startSayingsFemaleSpice[random.Next(startSayingsFemaleSpice.Count)];
                    }
                }
                else
                {
                    if (avatarDescription.BodyType == AvatarBodyType.Male)
                    {
                        startSaying.SoundName = startSayingsMaleSkunk[random.Next(startSayingsMaleSkunk.Count)];
                    }
                    else
                    {
                        startSaying.SoundName = startSayingsFemaleSkunk[random.Next(startSayingsFemaleSkunk.Count)];
                    }
                }

                audioEngineService.PlaySound3D(startSaying);
            }
        }

        public void EnemySpottedSaying()
        {

            if (enemySpottedSaying.StateEntity.State == WorkState.IDLE_STATE || enemySpottedSaying.StateEntity.State == WorkState.COMPLETE_STATE)
            {
                // Once the event is free, random.Next(3) == 0 gives a one-in-three chance that a
                // line plays at all. The state is checked before the chance is drawn.
                if (random.Next(3) == 0)
                {
                    if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SPICE)
                    {
                        if (avatarDescription.BodyType == AvatarBodyType.Male)
                        {
                            enemySpottedSaying.SoundName = enemySpottedSayingsMaleSpice[random.Next(enemySpottedSayingsMaleSpice.Count)];
                        }
                        else
                        {
                            enemySpottedSaying.SoundName = enemySpottedSayingsFemaleSpice[random.Next(enemySpottedSayingsFemaleSpice.Count)];
                        }
                    }
                    else
                    {
                        if (avatarDescription.BodyType == AvatarBodyType.Male)
                        {
                            enemySpottedSaying.SoundName = enemySpottedSayingsMaleSkunk[random.Next(enemySpottedSayingsMaleSkunk.Count)];
                        }
                        else
                        {
                            enemySpottedSaying.SoundName = enemySpottedSayingsFemaleSkunk[random.Next(enemySpottedSayingsFemaleSkunk.Count)];
                        }
                    }

                    // Plays through the same enemySpottedSaying event, which stays busy until its
                    // state returns to IDLE or COMPLETE.
                    audioEngineService.PlaySound3D(enemySpottedSaying);
                }
            }
        }

        public void FaintSaying()
        {
            // Here the coin flip comes first. random.Next(2) == 0 is a one-in-two chance, drawn
            // even when the event is busy.
            if (random.Next(2) == 0)
            {
                // Faint lines are picked the same way as start lines: the team chooses spice or
                // skunk, and the body type chooses male or female.
                if (faintSaying.StateEntity.State == WorkState.IDLE_STATE || faintSaying.StateEntity.State == WorkState.COMPLETE_STATE)
                {
                    if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SPICE)
                    {
                        if (avatarDescription.BodyType == AvatarBodyType.Male)
                        {
                            faintSaying.SoundName = faintSayingsMaleSpice[random.Next(faintSayingsMaleSpice.Count)];
                        }
                        else
                        {
                            faintSaying.SoundName = faintSayingsFemaleSpice[random.Next(faintSayingsFemaleSpice.Count)];
                        }
                    }
                    else
                    {
                        if (avatarDescription.BodyType == AvatarBodyType.Male)
                        {
                            faintSaying.SoundName = faintSayingsMaleSkunk[random.Next(faintSayingsMaleSkunk.Count)];
                        }
                        else
                        {
                            faintSaying.SoundName = faintSayingsFemaleSkunk[random.Next(faintSayingsFemaleSkunk.Count)];
                        }
                    }

                    audioEngineService.PlaySound3D(faintSaying);
                }
            }
        }

        /// <summary>
        /// Called when crossGreat completes. It returns that event to IDLE and then lowers the
        /// queue priority of the camera-dependent work.
        /// </summary>
        public void FarDistance()
        {
            // turn off this state
            crossGreat.StateEntity.State = WorkState.IDLE_STATE;

            // don't draw the shadow from this distance
            drawShadow = false;

            // lessen the workload
            behaviorData.TrackFollower.AddToWorkQueueMethod = Worker.AddBelowNormal;
            // TrackFollower, LineOfSight, AnimationBatch, the three AvatarUpdates and Sensor all
            // drop to below normal. TrackFinder is already below normal, and the transform-batched
            // events are left as they are.
            behaviorData.LineOfSight.AddToWorkQueueMethod = Worker.AddBelowNormal;
            behaviorData.AnimationBatch.AddToWorkQueueMethod = Worker.AddBelowNormal;
            behaviorData.Stand.AvatarUpdate.AddToWorkQueueMethod = Worker.AddBelowNormal;
            behaviorData.Run.AvatarUpdate.AddToWorkQueueMethod = Worker.AddBelowNormal;
            behaviorData.Faint.AvatarUpdate.AddToWorkQueueMethod = Worker.AddBelowNormal;
            // Sensor work still runs at the lower priority, so sounds it triggers come later
            // rather than stopping.
            behaviorData.Sensor.AddToWorkQueueMethod = Worker.AddBelowNormal; // this is used to play sounds as well

            
        }

        /// <summary>
        /// The mirror of FarDistance. It returns crossLess to IDLE, puts the same seven queue
        /// methods back on Worker.AddNormal and turns shadows back on.
        /// </summary>
        public void CloseDistance()
        {
            // turn off this state
            crossLess.StateEntity.State = WorkState.IDLE_STATE;

            // restore the workload
            behaviorData.TrackFollower.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.LineOfSight.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.AnimationBatch.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.Stand.AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.Run.AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.Faint.AvatarUpdate.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.Sensor.AddToWorkQueueMethod = Worker.AddNormal; // this is used to play sounds as well

            // The shadow flag is restored after the priorities, so shadow drawing and
            // normal-priority updates come back in the same call.
            drawShadow = true;
        }



        /// <summary>
        /// play celebration sound once past threshold
        /// </summary>
        public void StageComplete()
        {
            // Triggered by the dashboard's stage-complete notice. The celebration detector is only
            // registered from this point, so no celebration line can play during the stage.
            ICameraDistanceManagerService cameraDistanceManagerService = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
            cameraDistanceManagerService.Register(celebrationDistanceEvent);
        }

        //***********************************************************
        // CELEBRATION
        //***********************************************************
        public void PlayCelebrationSound()
        {
            // Returns celebrationCrossLess to IDLE before playing, like FarDistance and
            // CloseDistance do with their events.
            celebrationCrossLess.StateEntity.State = WorkState.IDLE_STATE;

            // The celebration uses the faint event. If a faint line is still playing, the
            // celebration is skipped for this crossing.
            if (faintSaying.StateEntity.State == WorkState.IDLE_STATE || faintSaying.StateEntity.State == WorkState.COMPLETE_STATE)
            {
                if (GruntDescription.TeamId == CommonDescription.CommonDescription.TEAM_SPICE)
                {
                    if (avatarDescription.BodyType == AvatarBodyType.Male)
                    {
                        // Lines are chosen by team and body type from the three-entry celebration
                        // lists, so each index 0 to 2 is equally likely.
                        faintSaying.SoundName = celMaleSpice[random.Next(celMaleSpice.Count)];
                    }
                    else
                    {
                        faintSaying.SoundName = celFemaleSpice[random.Next(celFemaleSpice.Count)];
                    }
                }
                else
                {
                    if (avatarDescription.BodyType == AvatarBodyType.Male)
                    {
                        faintSaying.SoundName = celMaleSkunk[random.Next(celMaleSkunk.Count)];
                    }
                    else
                    {
                        faintSaying.SoundName = celFemaleSkunk[random.Next(celFemaleSkunk.Count)];
                    }
                }

                // Plays through faintSaying, which already holds this grunt's position from
                // Initialize, so the line comes from where the grunt stands.
                audioEngineService.PlaySound3D(faintSaying);
            }
        }

        /// <summary>
        /// Too far away to hear it
        /// </summary>
        public void NoCelebrationSound()
        {
            // Do nothing
        }
    }
}
