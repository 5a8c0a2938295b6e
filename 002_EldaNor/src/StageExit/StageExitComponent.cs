/*
 * Runs a stage-exit object on the map, driven by work events and behavior objects that share one
 * StageExitBehaviorData. The constructor creates the collision, register, sleep and spawn-sound
 * events and the register and wait-for-player behaviors. It then binds the completion of the
 * collision, register and sleep events to adapter handlers through stateController. Initialize
 * connects the work queues, map and services from Game.Services and starts in the register
 * behavior. At run time, collisions are gathered and queued as a single work item, and Update
 * emits spawn particles on every second frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;
using EldaNor.Dashboard;
using EldaNor.ParticleSystem;
using EldaNor.Stage;
using EldaNor.Sound;

namespace EldaNor.StageExit
{
    public class StageExitComponent : BasicComponent
    {
        /// <summary>
        /// Receives the completion bindings made in the constructor and shares behaviorData with
        /// both behaviors.
        /// </summary>
        StageExitBehaviorAdapter adapter;
        StageExitBehaviorData behaviorData;
        private IParticleManagerService particleManagerService;
        private IScreenService screenService;
        public static string STAGE_EXIT_TEXTURE = "StageExitTexture";
        /// <summary>
        /// Casts the base description, so the cast fails if MapComponentDescription holds any other
        /// description type.
        /// </summary>
        public StageExitDescription StageExitDescription
        {
            get
            {
                return (StageExitDescription)MapComponentDescription;
            }
        }
        public StageExitComponent(Game g):base(g)
        {
            this.Description = new StageExitDescription();
            this.behaviorData = new StageExitBehaviorData();

            this.behaviorData.Collision = new WorkEventUniqueMapComponents();
            this.behaviorData.Collision.UpdateComponent = this;
            this.behaviorData.Register = new WorkEventRegister();
            this.behaviorData.Register.UpdateComponent = this;
            this.behaviorData.Sleep = new WorkEventSleep();
            this.behaviorData.Sleep.UpdateComponent = this;
            this.behaviorData.Sleep.SleepTime = .5;
            this.behaviorData.SpawnSound = new WorkEventSoundPlay();
            this.behaviorData.SpawnSound.AddToWorkQueueMethod = Worker.AddNormal;
            // The SoundBank for this sound is assigned only in Initialize, so the spawn sound has
            // no bank until then.
            this.behaviorData.SpawnSound.SoundName = SoundId.Sounds3D[SoundId.EXIT_SPAWN];
            this.behaviorData.SpawnSound.UpdateComponent = this;
            this.behaviorData.RegisterBehavior = new StageExitBehaviorRegister();
            this.behaviorData.RegisterBehavior.Data = this.behaviorData;
            this.behaviorData.WaitForPlayerBehavior = new StageExitBehaviorWaitForPlayer();
            this.behaviorData.WaitForPlayerBehavior.Data = this.behaviorData;
            this.behaviorData.StageExitComponent = this;

            this.adapter = new StageExitBehaviorAdapter();
            this.adapter.Data = this.behaviorData;

            // Only Collision, Register and Sleep are bound here, each to its adapter method on
            // COMPLETE_STATE; SpawnSound has no binding.
            stateController.RegisterState(behaviorData.Collision.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.Collision));
            stateController.RegisterState(behaviorData.Register.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.Register));
            stateController.RegisterState(behaviorData.Sleep.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.Sleep));
        }
        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);

            ITransformBatcherService transformBatcherService = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            // Collision and Register get their queue methods only here, so they cannot be queued
            // before Initialize runs.
            this.behaviorData.Collision.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddNonWaitingWorkRequest;
            this.behaviorData.Register.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;

            IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            this.behaviorData.Register.Map = screenPlayService.Map;

            this.behaviorData.StageService = (IStageService)Game.Services.GetService(typeof(IStageService));
            this.behaviorData.DashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));

            this.behaviorData.SleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));
            this.behaviorData.ScreenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));

            // Every initialization starts with the register behavior, which is reset before use.
            this.behaviorData.CurrentBehavior = this.behaviorData.RegisterBehavior;
            this.behaviorData.CurrentBehavior.Reset();

            this.screenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            IAudioEngineService audio = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            this.behaviorData.AudioEngineService = audio;
            this.behaviorData.SpawnSound.SoundBank = audio.SoundBank;

            this.particleManagerService = (IParticleManagerService)Game.Services.GetService(typeof(IParticleManagerService));
        }
        public override void CollideMap(MapComponent mc)
        {
            base.CollideMap(mc);
            // AddUnique stores each map component once. The event is queued only while idle, so
            // several collisions before processing lead to one work item that sees them all.
            this.behaviorData.Collision.AddUnique(mc);
            if (behaviorData.Collision.StateEntity.State == WorkState.IDLE_STATE)
            {
                behaviorData.Collision.AddToQueue();
            }
        }
        int smokeCount = 0;
        public override void Update()
        {
            // Copied to a local because AddParticle takes the position by ref.
            Vector3 v = this.MapComponentDescription.World.Translation;
            // The counter goes 1, then 2; on 2 one spawn particle is emitted and the counter
            // resets, so a particle appears on every second Update.
            smokeCount++;
            if (smokeCount > 1)
            {
                particleManagerService.AddParticle(ParticleManagerComponent.TYPE_SPAWN_EXIT, 1, ref v);
                smokeCount = 0;
            }
            base.Update();
            // UpdateCount is incremented atomically with Interlocked.
            System.Threading.Interlocked.Increment(ref UpdateCount);
        }
    }
}
