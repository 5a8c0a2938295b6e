/*
 * A collectible power-up that sits at a random map spot, boosts the first grunt or player that
 * shares its cell, then removes itself. Start queues a register work event, and RegisterComplete
 * either shows the item with particles and a sound or moves it and queues the register event
 * again. Contact through IsAcceptableCellCompanion multiplies one stat, queues the unregister
 * event and hides the item. UnregisterComplete then detaches it from the camera-distance manager
 * and the screen. Meanwhile, camera-distance events toggle the shadow and Update spins the model
 * each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Integrity.Utils;
using Integrity.Component;
using Integrity.Screen;
using Integrity.GameMap;
using Integrity.Work;
using EldaNor.Grunt;
using EldaNor.Stage;
using EldaNor.Dashboard;
using EldaNor.ParticleSystem;
using EldaNor.Sound;
using EldaNor.PowerUp;
using EldaNor.CharacterCommon;
using EldaNor.Player;
using EldaNor.GameScreen;

namespace EldaNor.PowerUp
{
    public class PowerUpComponent : BasicComponent
    {
        /// <summary>
        /// Casts the base description, so it relies on Description being the PowerUpDescription set
        /// in the constructor.
        /// </summary>
        public PowerUpDescription PowerUpDescription
        {
            get { return (PowerUpDescription)MapComponentDescription; }
        }

        private WorkEventRegister register;
        private WorkEventUnregister unregister;
        private WorkEventSoundPlay3D powerUpSound;
        private WorkEventSoundPlay3D spawnSound;
        /// <summary>
        /// Callbacks bound to COMPLETE_STATE of the register and unregister events in the
        /// constructor.
        /// </summary>
        StateChange registerComplete;
        StateChange unregisterComplete;
        /// <summary>
        /// Scratch matrices shared by Update and WorldUpdate; Update copies tempMatrix1 into World
        /// before calling WorldUpdate, which then overwrites both.
        /// </summary>
        Matrix tempMatrix1;
        Matrix tempMatrix2;
        /// <summary>
        /// Spin angle in degrees, kept in 0..359 and advanced by one per Update.
        /// </summary>
        int rotationAngle;
        IScreenService screenService;
        IDashboardService dashboardService;
        IAudioEngineService audioEngineService;
        IParticleManagerService particleManagerService;
        StageDescription stageDescription;

        Model shadow;
        Texture2D shadowTexture;
        Matrix[] shadowBones;
        Matrix shadowWorld;

        /// <summary>
        /// Handlers for the camera-distance crossings, which switch drawShadow.
        /// </summary>
        StateChange farDistance;
        StateChange closeDistance;
        CameraDistanceEvent cameraDistanceEvent;
        WorkEvent crossLess;
        WorkEvent crossGreat;
        /// <summary>
        /// The shadow stays hidden until the first close-distance crossing arrives.
        /// </summary>
        bool drawShadow = false;

        public PowerUpComponent(Game g) : base(g)
        {
            // Hidden until registration on the map succeeds in RegisterComplete.
            IsDrawable = false;
            Description = new PowerUpDescription();
            registerComplete = new StateChange(RegisterComplete);
            unregisterComplete = new StateChange(UnregisterComplete);
            register = new WorkEventRegister();
            register.UpdateComponent = this;
            unregister = new WorkEventUnregister();
            unregister.UpdateComponent = this;

            powerUpSound = new WorkEventSoundPlay3D();
            powerUpSound.UpdateComponent = this;
            powerUpSound.SoundName = SoundId.Sounds3D[SoundId.POWER_UP];
            spawnSound = new WorkEventSoundPlay3D();
            spawnSound.UpdateComponent = this;
            spawnSound.SoundName = SoundId.Sounds3D[SoundId.GIFT_SPAWN];

            farDistance = new StateChange(FarDistance);
            closeDistance = new StateChange(CloseDistance);

            crossLess = new WorkEvent();
            crossLess.UpdateComponent = this;
            crossGreat = new WorkEvent();
            crossGreat.UpdateComponent = this;
            // The camera-distance event uses a threshold of 25 units; completion of crossLess is
            // bound below to CloseDistance, and completion of crossGreat to FarDistance.
            cameraDistanceEvent = new CameraDistanceEvent(this, 25.0f, crossLess, crossGreat);

            stateController.RegisterState(register.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, registerComplete));
            stateController.RegisterState(unregister.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, unregisterComplete));
            stateController.RegisterState(crossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, closeDistance));
            stateController.RegisterState(crossGreat.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, farDistance));

            shadow = Game.Content.Load<Model>("Shadow");
            shadowTexture = Game.Content.Load<Texture2D>("ShadowTexture");
            // Sized to the shadow model's bone count so that CopyAbsoluteBoneTransformsTo can fill
            // it in DrawModel.
            if (shadowBones == null)
            {
                shadowBones = new Matrix[shadow.Bones.Count];
            }
        }

        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);

            // Both events start idle, and the pickup check in IsAcceptableCellCompanion reads the
            // unregister state.
            register.StateEntity.State = WorkState.IDLE_STATE;
            unregister.StateEntity.State = WorkState.IDLE_STATE;

            IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            register.Map = screenPlayService.Map;
            unregister.Map = screenPlayService.Map;

            ITransformBatcherService transformBatcherService = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            register.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
            unregister.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;

            audioEngineService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            powerUpSound.ComponentDescription = MapComponentDescription;
            spawnSound.ComponentDescription = MapComponentDescription;

            screenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            dashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));

            // Widens the box by one unit on each side in X and Z only, so a box spanning -0.5..0.5
            // becomes -1.5..1.5 and characters touch it sooner. The widened corners are kept as
            // offsets, and UpdatePosition adds the translation to them.
            MapComponentDescription.BoundingBox.Min.X -= 1.0f;
            MapComponentDescription.BoundingBox.Min.Z -= 1.0f;
            MapComponentDescription.BoundingBox.Max.X += 1.0f;
            MapComponentDescription.BoundingBox.Max.Z += 1.0f;
            MapComponentDescription.MinOffset = MapComponentDescription.BoundingBox.Min;
            MapComponentDescription.MaxOffset = MapComponentDescription.BoundingBox.Max;

            // Places the item at its first random position before any register attempt.
            UpdatePosition();

            particleManagerService = (IParticleManagerService)Game.Services.GetService(typeof(IParticleManagerService));
            IStageService stageService = (IStageService)Game.Services.GetService(typeof(IStageService));
            stageDescription = stageService.StageDescription;

            ICameraDistanceManagerService cameraDistanceManagerService = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
            cameraDistanceManagerService.Register(cameraDistanceEvent);
        }

        /// <summary>
        /// The item stays invisible until the queued register work completes and RegisterComplete
        /// runs.
        /// </summary>
        public void Start()
        {
            register.AddToQueue();
        }

        /// <summary>
        /// Always returns true, so the power-up never blocks a grunt or player from entering its
        /// cell. The boost is applied only while the unregister event is idle.
        /// </summary>
        public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc)
        {
            if (gmc is GruntComponent || gmc is PlayerComponent)
            {
                if (unregister.StateEntity.State == WorkState.IDLE_STATE)
                {
                    CharacterCommonDescription characterCommonDescription = (CharacterCommonDescription)gmc.MapComponentDescription;
                    LevelUpDescription levelUpDescription=null;
                    // Any team other than TEAM_SKUNK is credited to the spice team's level-up
                    // counters.
                    if (characterCommonDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
                    {
                        levelUpDescription = stageDescription.SkunkTeamDescription.LevelUpDescription;
                    }
                    else
                    {
                        levelUpDescription = stageDescription.SpiceTeamDescription.LevelUpDescription;
                    }

                    // Each type scales one stat by Multiplier; for example, a Power of 10 with a
                    // Multiplier of 1.5 becomes 15. A type matching none of the three changes no
                    // stat but is still consumed below.
                    if (PowerUpDescription.Type == PowerUpDescription.TYPE_DAMAGE)
                    {
                        characterCommonDescription.ProjectileDescription.ExplosionDescription.Power *= PowerUpDescription.Multiplier;
                        if (gmc is PlayerComponent)
                        {
                            dashboardService.PowerUpName("+ Damage");
                        }
                        ++levelUpDescription.DamageIndex;
                    }
                    else if (PowerUpDescription.Type == PowerUpDescription.TYPE_HEALTH)
                    {
                        characterCommonDescription.MaxSmell *= PowerUpDescription.Multiplier;
                        // The health boost also refills Smell to the new maximum.
                        characterCommonDescription.Smell = characterCommonDescription.MaxSmell;
                        if (gmc is PlayerComponent)
                        {
                            dashboardService.PowerUpName("+ Health");
                        }
                        ++levelUpDescription.HealthIndex;
                    }
                    else if (PowerUpDescription.Type == PowerUpDescription.TYPE_SPEED)
                    {
                        characterCommonDescription.Speed *= PowerUpDescription.Multiplier;
                        if (gmc is PlayerComponent)
                        {
                            dashboardService.PowerUpName("+ Speed");
                        }
                        ++levelUpDescription.RunSpeedIndex;
                    }

                    // Removal is queued rather than done here; the screen removal happens later in
                    // UnregisterComplete.
                    unregister.AddToQueue();
                    IsDrawable = false;
                    audioEngineService.PlaySound3D(powerUpSound);
                }
            }
            return true;
        }

        /// <summary>
        /// Reset to idle so that the event can be queued again after a failed attempt.
        /// </summary>
        public void RegisterComplete()
        {
            register.StateEntity.State = WorkState.IDLE_STATE;
            if (register.Success)
            {
                // Spawns 50 spawn-gift particles at the item's position as it appears.
                Vector3 pos = MapComponentDescription.World.Translation;
                particleManagerService.AddParticle(ParticleManagerComponent.TYPE_SPAWN_GIFT, 50, ref pos);
                IDashboardService dashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));
                // Adds the item to the dashboard's list of visible components.
                dashboardService.VisibleComponents().Add(this);
                audioEngineService.PlaySound3D(spawnSound);
                IsDrawable = true;
            }
            else
            {
                // When registration fails, the item picks a new random spot and retries, repeating
                // until an attempt succeeds.
                UpdatePosition();
                register.AddToQueue();
            }
        }

        /// <summary>
        /// Runs after the map removal completes. It stops camera-distance callbacks and takes the
        /// item off the screen when a screen service exists.
        /// </summary>
        public void UnregisterComplete()
        {
            unregister.StateEntity.State = WorkState.IDLE_STATE;
            ICameraDistanceManagerService cameraDistanceManagerService = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
            cameraDistanceManagerService.UnRegister(cameraDistanceEvent);
            IScreenService screenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            if (screenService != null)
            {
                screenService.Remove(this);
            }
            // Moves the leftover description to the origin.
            MapComponentDescription.World.Translation = Vector3.Zero;
        }

        /// <summary>
        /// Sets the height to 0.75 whatever the map returns, then rebuilds the box from the stored
        /// offsets. For example, a position of (4, ?, 7) with MinOffset (-1.5, 0, -1.5) gives a Min
        /// of (2.5, 0.75, 5.5).
        /// </summary>
        private void UpdatePosition()
        {
            IStageService stage = (IStageService)Game.Services.GetService(typeof(IStageService));
            Vector3 pos = Vector3.Zero;
            stage.GetRandomMapPosition(out pos);
            pos.Y = 0.75f;
            MapComponentDescription.World.Translation = pos;
            MapComponentDescription.BoundingBox.Min = MapComponentDescription.World.Translation + MapComponentDescription.MinOffset;
            MapComponentDescription.BoundingBox.Max = MapComponentDescription.World.Translation + MapComponentDescription.MaxOffset;
            // Refreshes the shadow matrix for the new position.
            WorldUpdate();
        }

        /// <summary>
        /// Rebuilds World every frame from the current translation. The order matters with XNA's
        /// row-vector matrices: scale by 0.3, tilt 45 degrees about X, spin about Y, then
        /// translate.
        /// </summary>
        public override void Update()
        {
            base.Update();

            Matrix.CreateScale(0.3f, out tempMatrix1);

            Matrix.CreateRotationX(MathHelper.ToRadians(45), out tempMatrix2);
            Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out tempMatrix1);

            ++rotationAngle;
            if (rotationAngle >= 360)
            {
                rotationAngle = 0;
            }
            Matrix.CreateRotationY(MathHelper.ToRadians(rotationAngle), out tempMatrix2);
            Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out tempMatrix1);

            Vector3 pos = MapComponentDescription.World.Translation;
            Matrix.CreateTranslation(ref pos, out tempMatrix2);
            Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out tempMatrix1);

            MapComponentDescription.World = tempMatrix1;

            WorldUpdate();
            // UpdateCount is set to 1 on every frame.
            UpdateCount = 1;
        }

        /// <summary>
        /// The shadow is the base draw world's position flattened to a height of 0.01, just above
        /// the ground, and scaled by 0.4, with no rotation.
        /// </summary>
        public override void WorldUpdate()
        {
            base.WorldUpdate();
            Matrix.CreateScale(0.4f, out tempMatrix1);
            Vector3 pos = drawWorld.Translation;
            pos.Y = 0.01f;
            Matrix.CreateTranslation(ref pos, out tempMatrix2);
            Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out shadowWorld);
        }

        /// <summary>
        /// The shadow is drawn after the item's own model, and only while the camera is within the
        /// close-distance threshold.
        /// </summary>
        protected override void DrawModel()
        {
            base.DrawModel();
            if (drawShadow)
            {
                shadow.CopyAbsoluteBoneTransformsTo(shadowBones);
                foreach (ModelMesh mesh in shadow.Meshes)
                {
                    foreach (BasicEffect basicEffect in mesh.Effects)
                    {
                        basicEffect.EnableDefaultLighting();
                        // Without a loaded shadow texture, the effect keeps whatever texture
                        // settings it already has.
                        if (shadowTexture != null)
                        {
                            basicEffect.TextureEnabled = true;
                            basicEffect.Texture = shadowTexture;
                        }
                        basicEffect.World = shadowWorld;
                        basicEffect.View = cameraDescription.View;
                        basicEffect.Projection = cameraDescription.Projection;
                    }
                    mesh.Draw();
                }
            }
        }

        public void FarDistance()
        {
            // Resets the event to idle so that the next outward crossing can complete again.
            crossGreat.StateEntity.State = WorkState.IDLE_STATE;
            drawShadow = false;
        }

        public void CloseDistance()
        {
            // Resets the event to idle so that the next inward crossing can complete again.
            crossLess.StateEntity.State = WorkState.IDLE_STATE;
            drawShadow = true;
        }
    }
}
