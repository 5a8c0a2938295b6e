/*
 * Implements a map turret that belongs to one of two teams and flips to the other when enemy
 * explosions drain its smell value to zero. The constructor wires a set of work events (collision,
 * line of sight, sensor, two sleeps, register) into a shared TurretBehaviorData and binds each
 * event's completion to an adapter callback, so the turret's logic runs as queued work. Initialize
 * must run after construction: it resolves services, loads team textures, builds the spinning top
 * marker, sizes the bounding box and queues registration. When the camera crosses a set distance,
 * the turret changes the queue priority of its sensor and line-of-sight work and turns shadow
 * drawing on or off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Integrity.Component;
using Integrity.GameMap;
using Integrity.Utils;
using Integrity.Work;

using EldaNor.Dashboard;
using EldaNor.Explosion;
using EldaNor.Projectile;
using EldaNor.Sound;
using EldaNor.Stage;
using EldaNor.CommonDescription;
using Integrity.Screen;
using EldaNor.ParticleSystem;

namespace EldaNor.Turret
{
    public class TurretComponent : MapComponent
    {
        /// <summary>
        /// Shared state handed to every behavior and to the adapter; behaviors reach back to this
        /// turret through its Turret field.
        /// </summary>
        private TurretBehaviorData behaviorData;
        private TurretBehaviorAdapter adapter;

        /// <summary>
        /// Draws the turret body; its bounding offsets are copied into this component's description
        /// during Initialize.
        /// </summary>
        private BasicComponent basicComponent;


        /// <summary>
        /// 3D sounds played by TeamSwitch for the team just joined; created in Initialize because
        /// they need this component's map description.
        /// </summary>
        private WorkEventSoundPlay3D switchToSpice;
        private WorkEventSoundPlay3D switchToSkunk;

        /// <summary>
        /// Shadow model, drawn only while the camera is close; its world matrix is rebuilt in
        /// WorldUpdate.
        /// </summary>
        private Model shadow;
        private Texture2D shadowTexture;
        private Matrix[] shadowBones;
        private Matrix shadowWorld;
        private Matrix shadowScaleMatrix;

        /// <summary>
        /// Marker spinning above the turret; its model is chosen by the projectile's explosion type
        /// and its texture by the team.
        /// </summary>
        private BasicComponent top;
        private Texture2D topTexture;
        /// <summary>
        /// Each pair holds the current team's texture and the other team's; TeamSwitch swaps them,
        /// so the pair is always ready for the next flip.
        /// </summary>
        private Texture2D opposingTopTexture;
        private Texture2D turretTexture;
        private Texture2D opposingTurretTexture;

        private IDashboardService dashboardService;
        private IAudioEngineService audioEngineService;

        /// <summary>
        /// crossLess completing runs CloseDistance and crossGreat completing runs FarDistance; both
        /// are fired by cameraDistanceEvent.
        /// </summary>
        private StateChange farDistance;
        private StateChange closeDistance;
        private CameraDistanceEvent cameraDistanceEvent;
        private WorkEvent crossLess;
        private WorkEvent crossGreat;
        private bool drawShadow;

        /// <summary>
        /// Scratch matrices filled through the ref/out Matrix calls in Update.
        /// </summary>
        private Matrix tempMatrix1;
        private Matrix tempMatrix2;
        /// <summary>
        /// Spin angle of the top in whole degrees, stepped by one each Update and kept in 0..359.
        /// </summary>
        private int rotationAngle;

        /// <summary>
        /// Typed view of Description, which the constructor sets to a TurretDescription.
        /// </summary>
        public TurretDescription TurretDescription
        {
            get
            {
                return (TurretDescription)Description;
            }
        }

        /// <summary>
        /// Builds each work event with UpdateComponent set to this turret, hands the shared data to
        /// each behavior, then binds states so that when an event reaches COMPLETE_STATE the
        /// matching adapter or distance callback runs. Queue methods for collision and register and
        /// the map references are left unset here and filled by Initialize.
        /// </summary>
        public TurretComponent(Game g)
            : base(g)
        {
            Description = new TurretDescription();
            behaviorData = new TurretBehaviorData();
            adapter = new TurretBehaviorAdapter();

            behaviorData.Collision = new WorkEventUniqueMapComponents();
            behaviorData.Collision.UpdateComponent = this;

            behaviorData.FlushBehavior = new TurretBehaviorFlush();
            behaviorData.FlushBehavior.Data = behaviorData;

            behaviorData.LineOfSight = new WorkEventLineOfSight();
            behaviorData.LineOfSight.UpdateComponent = this;
            // Line of sight and the sensor start at below-normal priority, the same as the
            // far-camera state; CloseDistance raises them to normal.
            behaviorData.LineOfSight.AddToWorkQueueMethod = Worker.AddBelowNormal;
            behaviorData.LineOfSightBehavior = new TurretBehaviorLineOfSight();
            behaviorData.LineOfSightBehavior.Data = behaviorData;

            behaviorData.SearchBehavior = new TurretBehaviorSearch();
            behaviorData.SearchBehavior.Data = behaviorData;

            behaviorData.SwitchTeamBehavior = new TurretBehaviorSwitchTeam();
            behaviorData.SwitchTeamBehavior.Data = behaviorData;

            behaviorData.Sensor = new WorkEventSensor();
            behaviorData.Sensor.UpdateComponent = this;
            behaviorData.Sensor.AddToWorkQueueMethod = Worker.AddBelowNormal;
            // The sensor searches within a radius of 20.0 around the turret.
            behaviorData.Sensor.Radius = 20.0f;

            behaviorData.Sleep = new WorkEventSleep();
            behaviorData.Sleep.UpdateComponent = this;
            behaviorData.Sleep.SleepTime = TurretDescription.SleepTime;

            behaviorData.Sleep2 = new WorkEventSleep();
            behaviorData.Sleep2.UpdateComponent = this;
            // Sleep2 waits a fixed 0.5, unlike Sleep, which takes its time from the description.
            behaviorData.Sleep2.SleepTime = 0.5f;

            behaviorData.Turret = this;

            behaviorData.Register = new WorkEventRegister();
            behaviorData.Register.UpdateComponent = this;

            adapter.Data = behaviorData;

            farDistance = new StateChange(FarDistance);
            closeDistance = new StateChange(CloseDistance);
            crossLess = new WorkEvent();
            crossLess.UpdateComponent = this;
            crossGreat = new WorkEvent();
            crossGreat.UpdateComponent = this;
            // Fires crossLess or crossGreat when the camera distance crosses 25.0; it is
            // registered with the distance manager at the end of Initialize.
            cameraDistanceEvent = new CameraDistanceEvent(this, 25.0f, crossLess, crossGreat);

            // FarDistance and CloseDistance set their own events back to IDLE_STATE, so the next
            // crossing can fire them again.
            stateController.RegisterState(behaviorData.Collision.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Collision));
            stateController.RegisterState(behaviorData.LineOfSight.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.LineOfSight));
            stateController.RegisterState(behaviorData.Sensor.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sensor));
            stateController.RegisterState(behaviorData.Sleep.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sleep));
            stateController.RegisterState(behaviorData.Sleep2.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sleep2));
            stateController.RegisterState(behaviorData.Register.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Register));
            stateController.RegisterState(crossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, closeDistance));
            stateController.RegisterState(crossGreat.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, farDistance));
            
            basicComponent = new BasicComponent(g);

            // Shadow assets are loaded once here, and the bone array is sized to the model's bone
            // count for CopyAbsoluteBoneTransformsTo in DrawShadow.
            shadow = Game.Content.Load<Model>("Shadow");
            shadowTexture = Game.Content.Load<Texture2D>("ShadowTexture");
            if (shadowBones == null)
            {
               shadowBones = new Matrix[shadow.Bones.Count];
            }
            // Flattens the shadow to 75% in X and Z, leaving Y at full size.
            shadowScaleMatrix = Matrix.CreateScale(0.75f, 1.0f, 0.75f);
            


            top = new BasicComponent(g);
        }

        /// <summary>
        /// Must run before the turret is updated or drawn: fills the queue methods and map
        /// references, loads the textures named by the description, picks the models, sizes the
        /// bounding box, and last queues registration and registers the camera-distance event.
        /// </summary>
        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);
            ITransformBatcherService tbs = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            // Collision requests go through the non-waiting batch call, while registration uses
            // the regular AddWorkRequest.
            behaviorData.Collision.AddToWorkQueueMethod = tbs.TransformBatch.AddNonWaitingWorkRequest;
            behaviorData.Register.AddToWorkQueueMethod = tbs.TransformBatch.AddWorkRequest;

            IScreenPlayService sps = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            behaviorData.Register.Map = sps.Map;
            behaviorData.Sensor.Map = sps.Map;

            behaviorData.ParticleManagerService = (IParticleManagerService)Game.Services.GetService(typeof(IParticleManagerService));
            behaviorData.ScreenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            behaviorData.SleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));
            behaviorData.StageService = (IStageService)Game.Services.GetService(typeof(IStageService));

            turretTexture = Game.Content.Load<Texture2D>(TurretDescription.TurretTexture);
            opposingTurretTexture = Game.Content.Load<Texture2D>(TurretDescription.OpposingTurretTexture);

            BasicComponentDescription topDescription = new BasicComponentDescription();
            Vector3 topTranslation = TurretDescription.World.Translation;
            // The top sits at a fixed height of 2.25 over the turret's X and Z, whatever the
            // turret's own Y is.
            topTranslation.Y = 2.25f;
            topDescription.World = Matrix.CreateTranslation(topTranslation);
            // Sphere for explosion type 1, SphereMedium for type 2, Triangle for any other type.
            if (TurretDescription.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_1)
            {
                topDescription.ModelName = "Sphere";
            }
            else if (TurretDescription.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_2)
            {
                topDescription.ModelName = "SphereMedium";
            }
            else
            {
                topDescription.ModelName = "Triangle";
            }
            // Only TEAM_SPICE and TEAM_SKUNK are handled; with any other TeamId the body is not
            // initialized, the top gets no texture and the top texture fields stay null.
            if (TurretDescription.TeamId == CommonDescription.CommonDescription.TEAM_SPICE)
            {
                BasicComponentDescription spiceTurretDescription = new BasicComponentDescription();
                spiceTurretDescription.TextureNames.Add(TurretDescription.TurretTexture);
                spiceTurretDescription.ModelName = "Turret";
                spiceTurretDescription.World = TurretDescription.World;
                basicComponent.Initialize(spiceTurretDescription);

                topDescription.TextureNames.Add("ProjectileSpice");
                topTexture = Game.Content.Load<Texture2D>("ProjectileSpice");
                opposingTopTexture = Game.Content.Load<Texture2D>("ProjectileSkunk");

                // Keeps the projectiles on the turret's team; TeamSwitch updates this value as
                // well.
                TurretDescription.ProjectileDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
            }
            else if (TurretDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                BasicComponentDescription skunkTurretDescription = new BasicComponentDescription();
                skunkTurretDescription.TextureNames.Add(TurretDescription.TurretTexture);
                skunkTurretDescription.ModelName = "Turret";
                skunkTurretDescription.World = TurretDescription.World;
                basicComponent.Initialize(skunkTurretDescription);

                topDescription.TextureNames.Add("ProjectileSkunk");
                topTexture = Game.Content.Load<Texture2D>("ProjectileSkunk");
                opposingTopTexture = Game.Content.Load<Texture2D>("ProjectileSpice");

                TurretDescription.ProjectileDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
            }
            top.Initialize(topDescription);
            
            // The box comes from the body's offsets added to this component's translation, so
            // basicComponent must be initialized first. Example: translation (10,0,5) with
            // MinOffset (-1,0,-1) gives Min (9,0,4).
            MapComponentDescription.MinOffset = basicComponent.MapComponentDescription.MinOffset;
            MapComponentDescription.MaxOffset = basicComponent.MapComponentDescription.MaxOffset;
            Vector3 temp = MapComponentDescription.World.Translation;
            MapComponentDescription.BoundingBox.Min = temp + MapComponentDescription.MinOffset;
            MapComponentDescription.BoundingBox.Max = temp + MapComponentDescription.MaxOffset;

            // Both sound events point at this turret's description; TeamSwitch picks one by the
            // team joined.
            switchToSkunk = new WorkEventSoundPlay3D();
            switchToSkunk.ComponentDescription = MapComponentDescription;
            switchToSkunk.SoundName = SoundId.Sounds3D[SoundId.SWITCH_TO_SKUNK];

            switchToSpice = new WorkEventSoundPlay3D();
            switchToSpice.ComponentDescription = MapComponentDescription;
            switchToSpice.SoundName = SoundId.Sounds3D[SoundId.SWITCH_TO_SPICE];

            audioEngineService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));

            dashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));
            // Counts the turret toward its starting team; TeamSwitch later moves this count from
            // one team to the other.
            dashboardService.IncrementTeamCount(TurretDescription.TeamId);
            dashboardService.AddHealthBinding(this);
            behaviorData.DashboardService = dashboardService;
            behaviorData.Sensor.VisibleComponents = dashboardService.VisibleComponents();

            // WorldUpdate pushes the bounding box set above to the body and top and places the
            // shadow; the turret then starts in the search behavior.
            WorldUpdate();
            behaviorData.CurrentBehavior = behaviorData.SearchBehavior;

            // Registration is queued only once all state is in place, because its completion calls
            // back into the adapter.
            behaviorData.Register.AddToQueue();

            ICameraDistanceManagerService cameraDistanceManagerService = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
            cameraDistanceManagerService.Register(cameraDistanceEvent);
        }

        /// <summary>
        /// Spins the top one degree per update around Y at its current position, wrapping from 359
        /// back to 0.
        /// </summary>
        public override void Update()
        {
            base.Update();
            rotationAngle++;
            if (rotationAngle >= 360)
            {
                rotationAngle = 0;
            }

            // Rotation is multiplied before translation, so the top turns in place rather than
            // orbiting the origin; rebuilding from the translation each time drops the previous
            // rotation while keeping the position.
            Matrix.CreateRotationY(MathHelper.ToRadians(rotationAngle), out tempMatrix1);
            Vector3 topTranslation = top.MapComponentDescription.World.Translation;

            Matrix.CreateTranslation(ref topTranslation, out tempMatrix2);
            Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out tempMatrix1);
            top.MapComponentDescription.World = tempMatrix1;
            top.WorldUpdate();

            UpdateCount = 1;
        }

        /// <summary>
        /// Body, top and shadow are drawn only inside the camera frustum, and the shadow also needs
        /// the camera within the close distance.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            if (InCameraFrustum)
            {
                basicComponent.Draw();
                top.Draw();

                if (drawShadow)
                {
                    DrawShadow();
                }
            }
        }

        /// <summary>
        /// Draws the shadow model at shadowWorld with the camera's view and projection; each effect
        /// is cast to BasicEffect, and BasicComponent.UpdateBasicEffect, when set, adjusts each
        /// effect last.
        /// </summary>
        private void DrawShadow()
        {
            shadow.CopyAbsoluteBoneTransformsTo(shadowBones);
            BasicEffect basicEffect;

            foreach (ModelMesh mesh in shadow.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    basicEffect = (BasicEffect)effect;
                    basicEffect.EnableDefaultLighting();
                    if (shadowTexture != null)
                    {
                        basicEffect.TextureEnabled = true;
                        basicEffect.Texture = shadowTexture;
                    }
                    basicEffect.World = shadowWorld;
                    basicEffect.View = cameraDescription.View;
                    basicEffect.Projection = cameraDescription.Projection;

                    if (BasicComponent.UpdateBasicEffect != null)
                    {
                        BasicComponent.UpdateBasicEffect(basicEffect);
                    }
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Gives the body and top this component's bounding box, then places the shadow 0.01 above
        /// drawWorld's position so it does not lie exactly on the surface. Example: position
        /// (3,0,7) puts the shadow at (3,0.01,7), scaled 0.75 in X and Z.
        /// </summary>
        public override void WorldUpdate()
        {
            base.WorldUpdate();
            basicComponent.MapComponentDescription.BoundingBox = MapComponentDescription.BoundingBox;
            basicComponent.WorldUpdate();

            top.MapComponentDescription.BoundingBox = MapComponentDescription.BoundingBox;
            top.WorldUpdate();

            Vector3 temp = drawWorld.Translation;
            temp.Y = temp.Y + 0.01f;
            shadowWorld = shadowScaleMatrix * Matrix.CreateTranslation(temp);
        }

        /// <summary>
        /// Adds each colliding component once and queues the collision event only while it is idle,
        /// so collisions that arrive before it is processed join the one pending batch instead of
        /// queuing again.
        /// </summary>
        public override void CollideMap(MapComponent mc)
        {
            base.CollideMap(mc);
            behaviorData.Collision.AddUnique(mc);

            if (behaviorData.Collision.StateEntity.State == WorkState.IDLE_STATE)
            {
                behaviorData.Collision.AddToQueue();
            }
        }

        /// <summary>
        /// Only explosions count, and only while smell is non-zero. An enemy explosion subtracts
        /// its power and reports this position as the latest enemy position for the turret's team;
        /// a friendly one adds its power. At zero or below, smell is clamped to 0,
        /// SwitchTeamBehavior is reset and made current, and true is returned; above MaxSmell it is
        /// clamped. Example: smell 3 hit by enemy power 5 gives -2, clamped to 0, and a switch. At
        /// zero, later explosions, friendly ones included, are ignored here.
        /// </summary>
        public override bool Collide(MapComponent mc)
        {
            bool hit = false;
            if (mc is ExplosionComponent)
            {
                if (behaviorData.Turret.TurretDescription.Smell != 0.0f)
                {
                    ExplosionComponent component = (ExplosionComponent)mc;
                    if (component.ExplosionDescription.TeamId != behaviorData.Turret.TurretDescription.TeamId)
                    {
                        behaviorData.Turret.TurretDescription.Smell -= component.ExplosionDescription.Power;
                        behaviorData.StageService.SetLatestEnemyPosition(TurretDescription.TeamId, MapComponentDescription.World.Translation);
                    }
                    else
                    {
                        behaviorData.Turret.TurretDescription.Smell += component.ExplosionDescription.Power;
                    }

                    if (behaviorData.Turret.TurretDescription.Smell <= 0.0f)
                    {
                        behaviorData.Turret.TurretDescription.Smell = 0.0f;
                        behaviorData.CurrentBehavior = behaviorData.SwitchTeamBehavior;
                        behaviorData.CurrentBehavior.Reset();
                        hit = true;
                    }

                    if (behaviorData.Turret.TurretDescription.Smell > behaviorData.Turret.TurretDescription.MaxSmell)
                    {
                        behaviorData.Turret.TurretDescription.Smell = behaviorData.Turret.TurretDescription.MaxSmell;
                    }
                }
            }
            return hit;
        }


        /// <summary>
        /// Lets the turret share a map cell with projectiles it fired itself; every other case
        /// falls back to the base rule.
        /// </summary>
        public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc)
        {
            if (gmc is ProjectileComponent)
            {
                ProjectileComponent pc = (ProjectileComponent)gmc;
                if (pc.Owner == this)
                {
                    return true;
                }
            }
            return base.IsAcceptableCellCompanion(cell, gmc);
        }

        /// <summary>
        /// Flips the turret to the other team: moves the dashboard count, sets the turret and
        /// projectile TeamId, swaps each texture pair and applies the new current texture, then
        /// plays the sound for the new team. Any TeamId other than TEAM_SKUNK is treated as spice
        /// and becomes TEAM_SKUNK; smell is not changed here.
        /// </summary>
        public void TeamSwitch()
        {
            Texture2D temp;
            if (TurretDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                dashboardService.IncrementTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
                dashboardService.DecrementTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
                TurretDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
                TurretDescription.ProjectileDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
                temp = turretTexture;
                turretTexture = opposingTurretTexture;
                opposingTurretTexture = temp;
                basicComponent.SetTexture(0, turretTexture);

                temp = topTexture;
                topTexture = opposingTopTexture;
                opposingTopTexture = temp;
                top.SetTexture(0, topTexture);

                audioEngineService.PlaySound3D(switchToSpice);
            }
            else
            {
                dashboardService.IncrementTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
                dashboardService.DecrementTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
                TurretDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
                TurretDescription.ProjectileDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
                temp = turretTexture;
                turretTexture = opposingTurretTexture;
                opposingTurretTexture = temp;
                basicComponent.SetTexture(0, turretTexture);

                temp = topTexture;
                topTexture = opposingTopTexture;
                opposingTopTexture = temp;
                top.SetTexture(0, topTexture);

                audioEngineService.PlaySound3D(switchToSkunk);
            }
        }

        /// <summary>
        /// Runs when the camera moves beyond the threshold: resets crossGreat so it can fire again,
        /// drops line-of-sight and sensor work to below-normal priority and stops shadow drawing.
        /// </summary>
        public void FarDistance()
        {
            crossGreat.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.LineOfSight.AddToWorkQueueMethod = Worker.AddBelowNormal;
            behaviorData.Sensor.AddToWorkQueueMethod = Worker.AddBelowNormal;
            drawShadow = false;
        }

        /// <summary>
        /// Runs when the camera comes within the threshold: resets crossLess, raises line-of-sight
        /// and sensor work to normal priority and turns shadow drawing on.
        /// </summary>
        public void CloseDistance()
        {
            crossLess.StateEntity.State = WorkState.IDLE_STATE;
            behaviorData.LineOfSight.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.Sensor.AddToWorkQueueMethod = Worker.AddNormal;
            drawShadow = true;
        }
    }
}
