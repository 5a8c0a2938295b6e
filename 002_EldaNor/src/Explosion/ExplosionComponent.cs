/*
 * Sets up a one-shot explosion on the map when initialized. It sizes a flat bounding box from the
 * description's radius and queues a distance calculation against the dashboard's visible
 * components. It spawns fire and smoke particles chosen by explosion type and team, and plays a 3D
 * sound if the camera is close. The constructor wires a shared behavior data object, its normal
 * behavior and an adapter, so the adapter is called when the distance work event completes.
 * Disposing passes the component to the explosion factory.
 */
using Integrity;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using EldaNor.CommonDescription;
using EldaNor.Dashboard;
using EldaNor.ParticleSystem;
using EldaNor.Sound;

namespace EldaNor.Explosion {
    /// <summary>
    /// Component for explosion.
    /// </summary>
    public class ExplosionComponent : MapComponent {
        /// <summary>
        /// The component that this explosion is associated with.
        /// </summary>
        public MapComponent Owner;

        /// <summary>
        /// Data for behavior.
        /// </summary>
        private ExplosionBehaviorData behaviorData;
        /// <summary>
        /// Adapter for behavior.
        /// </summary>
        private ExplosionBehaviorAdapter adapter;

        /// <summary>
        /// Screen manager service.
        /// </summary>
        private IScreenManagerService screenManagerService;

        /// <summary>
        /// Preferred positionof the explosion.
        /// </summary>
        private Vector3 pos;

        /// <summary>
        /// Component's descriptor.
        /// </summary>
        public ExplosionDescription ExplosionDescription {
            // Hard cast of the base Description; the constructor sets it to an
            // ExplosionDescription, and any other type assigned later makes this getter throw
            // InvalidCastException.
            get {
                return (ExplosionDescription)Description;
            }
        }

        /// <summary>
        /// Particle counts per burst; Initialize overwrites all four every time, choosing the full
        /// set for near explosions and a reduced set otherwise.
        /// </summary>
        private int smallExplosionCount = 30;
        private int smallSmokeCount = 50;
        private int largeExplosionCount = 60;
        private int largeSmokeCount = 100;
        /// <summary>
        /// Constructor
        /// </summary>
        public ExplosionComponent(Game g) : base(g) {
            UpdateCount = 1;
            DrawOrder = 100000;
            UpdateOrder = 100000;
            Description = new ExplosionDescription();

            // The normal behavior, the adapter and the distance work event all refer back to this
            // one data object, and CurrentBehavior starts as the normal behavior.
            behaviorData = new ExplosionBehaviorData();
            behaviorData.NormalBehavior = new ExplosionBehaviorNormal();
            behaviorData.NormalBehavior.Data = behaviorData;
            behaviorData.CurrentBehavior = behaviorData.NormalBehavior;
            behaviorData.CalcExplosionDistance = new WorkEventCalcExplosionDistance();
            behaviorData.CalcExplosionDistance.UpdateComponent = this;
            behaviorData.ExplosionSound = new WorkEventSoundPlay3D();

            adapter = new ExplosionBehaviorAdapter();
            adapter.Data = behaviorData;
            // When the distance event's state entity reaches COMPLETE_STATE the controller calls
            // the adapter's CalcExplosionDistance callback; the binding is made once here, and
            // Initialize only resets the state to IDLE_STATE.
            stateController.RegisterState(behaviorData.CalcExplosionDistance.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.CalcExplosionDistance));
        }

        /// <summary>
        /// Initialize the component.
        /// </summary>
        /// <param name="d">Component description</param>
        public override void Initialize(IntegrityDescription d) {
            base.Initialize(d);
            behaviorData.CalcExplosionDistance.StateEntity.State = WorkState.IDLE_STATE;
            ExplosionDescription ed = this.ExplosionDescription;
            // min and max start as copies of the translation, but all three axes are then
            // overwritten, so they end up as pure offsets (-Radius, -1, -Radius) and (Radius, 1,
            // Radius), a box two units tall.
            Vector3 min = ed.World.Translation;
            min.X = -ed.Radius;
            min.Y = -1f;
            min.Z = -ed.Radius;
            Vector3 max = ed.World.Translation;
            max.X = ed.Radius;
            max.Y = 1f;
            max.Z = ed.Radius;
            // Radius 4 at translation (10, 0, 5) gives Min (6, -1, 1) and Max (14, 1, 9); the
            // offsets themselves are kept in MinOffset and MaxOffset.
            ed.BoundingBox.Min = ed.World.Translation + min;
            ed.BoundingBox.Max = ed.World.Translation + max;
            ed.MinOffset = min;
            ed.MaxOffset = max;
            ITransformBatcherService transformBatcherService = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            behaviorData.ScreenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            behaviorData.Explosion = this;
            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
            // pos is the explosion's world position, captured once and used as the origin for the
            // distance event, the particles and the camera distance.
            pos = MapComponentDescription.World.Translation;
            IAudioEngineService audio = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            behaviorData.ExplosionSound.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.ExplosionSound.ComponentDescription = MapComponentDescription;
            // Explosion sound
            IDashboardService dashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));
            behaviorData.CalcExplosionDistance.Components = dashboardService.VisibleComponents();
            behaviorData.CalcExplosionDistance.DistanceThreshold = ExplosionDescription.Radius;
            behaviorData.CalcExplosionDistance.ExplosionPosition = pos;
            // Distance from the explosion to the camera position; it decides both the detail level
            // below and whether the sound plays.
            float distance = GeometryHelper.Distance(ref pos, ref cameraDescription.Position);
            // Full detail needs both a camera distance under 25 and a dashboard count under 25:
            // normal queue priority and counts 30, 50, 60, 100. Failing either test, e.g. distance
            // 10 with count 30, gives below-normal priority and reduced counts.
            if (distance < 25f && dashboardService.Count < 25) {
                behaviorData.CalcExplosionDistance.AddToWorkQueueMethod = Worker.AddNormal;
                smallExplosionCount = 30;
                smallSmokeCount = 50;
                largeExplosionCount = 60;
                largeSmokeCount = 100;
            } else {
                behaviorData.CalcExplosionDistance.AddToWorkQueueMethod = Worker.AddBelowNormal;
                smallExplosionCount = 10;
                smallSmokeCount = 20;
                largeExplosionCount = 20;
                // 100f/3f is 33.33, and the int cast truncates it to 33.
                largeSmokeCount = (int)(100f/3f);
            }
            // Queued only after all its inputs are set; completion returns through the binding
            // made in the constructor.
            behaviorData.CalcExplosionDistance.AddToQueue();
            IParticleManagerService particles = (IParticleManagerService)Game.Services.GetService(typeof(IParticleManagerService));
            // TYPE_EXPLOSION_1 and TYPE_EXPLOSION_2 use the small counts; any other TypeId falls
            // to the last branch with the large counts. In each branch TEAM_SKUNK picks the skunk
            // systems and every other team the spice ones, and the branch sets the SoundName
            // played below.
            if (ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_1) {
                if (ExplosionDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK) {
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SKUNK, smallExplosionCount, ref pos);
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SMOKE_SKUNK, smallSmokeCount, ref pos);
                }
                else {
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SPICE, smallExplosionCount, ref pos);
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SMOKE_SPICE, smallSmokeCount, ref pos);
                }
                behaviorData.ExplosionSound.SoundName = SoundId.Sounds3D[SoundId.EXPLOSION1];
            }
            else if (ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_2) {
                if (ExplosionDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK) {
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SKUNK2, smallExplosionCount, ref pos);
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SMOKE_SKUNK2, smallSmokeCount, ref pos);
                }
                else {
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SPICE2, smallExplosionCount, ref pos);
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SMOKE_SPICE2, smallSmokeCount, ref pos);
                }
                behaviorData.ExplosionSound.SoundName = SoundId.Sounds3D[SoundId.EXPLOSION2];
            }
            else {
                if(ExplosionDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK) { 
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SKUNK3, largeExplosionCount, ref pos);
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SMOKE_SKUNK3, largeSmokeCount, ref pos);
                }
                else {
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SPICE3, largeExplosionCount, ref pos);
                    particles.AddParticle(ParticleManagerComponent.TYPE_EXPLOSION_SMOKE_SPICE3, largeSmokeCount, ref pos);
                }
                behaviorData.ExplosionSound.SoundName = SoundId.Sounds3D[SoundId.EXPLOSION3];
            }
            // Only the camera distance is checked here, so a near explosion plays its sound even
            // when a high dashboard count reduced its particles.
            if (distance < 25f) {
                audio.PlaySound3D(behaviorData.ExplosionSound);
            }
        }

        /// <summary>
        /// Clean up resources.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            ExplosionFactory factory = ExplosionFactory.Instance(Game);
            factory.Free(this);

        }

        /// <summary>
        /// Determine if this component can be in the same cell as another.
        /// </summary>
        /// <param name="cell">Cell of interest</param>
        /// <param name="gmc">Other component</param>
        /// <returns></returns>
        public override bool IsAcceptableCellCompanion(Integrity.GameMap.MapCell cell, Integrity.Component.MapComponent gmc) {
            // Projectiles may always share a cell with an explosion; any other component is left
            // to the base rule.
            if (gmc is Projectile.ProjectileComponent) {
                return true;
            }
            return base.IsAcceptableCellCompanion(cell, gmc);
        }
    }
}
