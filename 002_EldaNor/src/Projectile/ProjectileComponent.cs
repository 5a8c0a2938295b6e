/*
 * A thrown projectile on the map. The constructor wires work events, behaviors and adapter
 * callbacks into one shared behaviorData, and binds each event's completion on the state
 * controller. Initialize resets the events and looks up services, maps and the launch setup.
 * Follow makes the projectile track hand bones before launch. Launch moves to a flush behavior
 * that leads into the start-launch behavior, and registers the projectile for camera-distance
 * checks. Crossing that distance switches the shadow, the particle trail and the track-step
 * priority. WorldUpdate spins the model and places its ground shadow.
 */
namespace EldaNor.Projectile {
	using System;
	using System.Collections.Generic;
	using Integrity.Component;
	using Integrity.Screen;
	using Integrity.Utils;
	using Integrity.Work;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Graphics;
	using EldaNor.CommonDescription;
	using EldaNor.Explosion;
	using EldaNor.ParticleSystem;
	using EldaNor.Sound;

	public class ProjectileComponent : BasicComponent {
		/// <summary>
		/// Shared by the adapter and every behavior; CurrentBehavior decides which behavior handles
		/// each completion.
		/// </summary>
		private ProjectileBehaviorData behaviorData;
		private ProjectileBehaviorAdapter adapter;
		private ProjectileBehaviorPreLaunch preLaunchBehavior;
		public MapComponent Owner;
		private Model shadow;
		private Texture2D shadowTexture;
		private Matrix[] shadowBones;
		private Matrix shadowWorld;
		private Matrix shadowScaleMatrix;
		private IParticleManagerService particleManagerService;
		private int particleType;
		/// <summary>
		/// Camera-distance callbacks: crossLess completing calls closeDistance, and crossGreat
		/// completing calls farDistance.
		/// </summary>
		private StateChange farDistance;
		private StateChange closeDistance;
		private WorkEvent crossLess;
		private WorkEvent crossGreat;
		public bool DrawShadow;
		private Matrix tempMatrix1;
		private Matrix tempMatrix2;
		/// <summary>
		/// Spin angle in degrees, stepping 0, 10, …, 350 and then wrapping to 0.
		/// </summary>
		private int rotationAngle;
		public ProjectileDescription ProjectileDescription {
			get {
				return (ProjectileDescription)this.Description;
			}
		}
		public ProjectileComponent(Game g) : base(g) {
			this.Description = new ProjectileDescription();
			this.behaviorData = new ProjectileBehaviorData();
			this.behaviorData.Projectile = this;
			this.behaviorData.FollowHand = new WorkEventFollowHand();
			this.behaviorData.FollowHand.UpdateComponent = this;
			this.behaviorData.FollowHand.Description = this.ProjectileDescription;
			this.behaviorData.FollowTrack = new WorkEventTrackFollower();
			// This default of 40 is replaced in Initialize by the description's Speed.
			this.behaviorData.FollowTrack.Speed = 40f;
			// Two zero points make Track[0] and Track[1] exist before launch; Track[0] is later
			// compared with positions as the flight's end point.
			List<Vector3> t = new List<Vector3>();
			t.Add(new Vector3(0.0f, 0.0f, 0.0f));
			t.Add(new Vector3(0.0f, 0.0f, 0.0f));
			this.behaviorData.FollowTrack.Track = t;
			// Track steps start at below-normal priority; CloseDistance raises them while the
			// camera is near.
			this.behaviorData.FollowTrack.AddToWorkQueueMethod = Worker.AddBelowNormal;
			this.behaviorData.FollowTrack.UpdateComponent = this;
			this.behaviorData.Translate = new WorkEventTranslate();
			this.behaviorData.Translate.UpdateComponent = this;
			this.behaviorData.Translate.UpdateComponent = this;
			this.behaviorData.Unregister = new WorkEventUnregister();
			this.behaviorData.Unregister.UpdateComponent = this;
			this.behaviorData.Register = new WorkEventRegister();
			this.behaviorData.Register.UpdateComponent = this;
			this.adapter = new ProjectileBehaviorAdapter();
			this.adapter.Data = this.behaviorData;
			this.preLaunchBehavior = new ProjectileBehaviorPreLaunch();
			this.preLaunchBehavior.Data = this.behaviorData;
			this.behaviorData.FollowTrackBehavior = new ProjectileBehaviorFollowTrack();
			this.behaviorData.FollowTrackBehavior.Data = this.behaviorData;
			this.behaviorData.StartLaunchBehavior = new ProjectileBehaviorStartLaunch();
			this.behaviorData.StartLaunchBehavior.Data = this.behaviorData;
			this.behaviorData.FlushBehavior = new ProjectileBehaviorFlush();
			this.behaviorData.FlushBehavior.Data = this.behaviorData;
			this.farDistance = new StateChange(this.FarDistance);
			this.closeDistance = new StateChange(this.CloseDistance);
			this.crossLess = new WorkEvent();
			this.crossLess.UpdateComponent = this;
			this.crossGreat = new WorkEvent();
			this.crossGreat.UpdateComponent = this;
			// The camera-distance event uses a distance of 25.0 and reports crossings through
			// crossLess and crossGreat.
			this.behaviorData.CameraDistanceEvent = new CameraDistanceEvent(this, 25.0f, this.crossLess, this.crossGreat);
			// Each work event's COMPLETE_STATE is bound to its adapter callback, which forwards it
			// to the current behavior.
			base.stateController.RegisterState(this.behaviorData.FollowHand.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.FollowHand));
			base.stateController.RegisterState(this.behaviorData.Translate.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.Translate));
			base.stateController.RegisterState(this.behaviorData.Unregister.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.Unregister));
			base.stateController.RegisterState(this.behaviorData.Register.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.Register));
			base.stateController.RegisterState(this.behaviorData.FollowTrack.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.adapter.FollowTrack));
			this.behaviorData.ThrowSound = new WorkEventSoundPlay3D();
			base.stateController.RegisterState(this.crossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.closeDistance));
			base.stateController.RegisterState(this.crossGreat.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.farDistance));
			this.shadow = base.Game.Content.Load<Model>("Shadow");
			this.shadowTexture = base.Game.Content.Load<Texture2D>("ShadowTexture");
			if (this.shadowBones == null) {
				// One absolute transform slot for each bone of the shadow model, filled on every
				// draw.
				this.shadowBones = new Matrix[this.shadow.Bones.Count];
			}
		}
		public override void Initialize(IntegrityDescription description) {
			base.Initialize(description);
			// Every event starts idle before any is queued.
			this.behaviorData.FollowHand.StateEntity.State = WorkState.IDLE_STATE;
			this.behaviorData.FollowTrack.StateEntity.State = WorkState.IDLE_STATE;
			this.behaviorData.Translate.StateEntity.State = WorkState.IDLE_STATE;
			this.behaviorData.Unregister.StateEntity.State = WorkState.IDLE_STATE;
			this.behaviorData.Register.StateEntity.State = WorkState.IDLE_STATE;
			IScreenPlayService screenPlayService = (IScreenPlayService)base.Game.Services.GetService(typeof(IScreenPlayService));
			if (screenPlayService == null) {
				// Without a screen-play service, the maps, services, sound, shadow scale and
				// CurrentBehavior are all left unassigned.
				return;
			}
			this.behaviorData.Translate.Map = screenPlayService.Map;
			this.behaviorData.Unregister.Map = screenPlayService.Map;
			this.behaviorData.Register.Map = screenPlayService.Map;
			ITransformBatcherService transformBatcherService = (ITransformBatcherService)base.Game.Services.GetService(typeof(ITransformBatcherService));
			// Translate, unregister and register are queued through the transform batcher's batch
			// rather than directly.
			this.behaviorData.Translate.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			this.behaviorData.Unregister.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			this.behaviorData.Register.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			this.behaviorData.ScreenManagerService = (IScreenManagerService)base.Game.Services.GetService(typeof(IScreenManagerService));
			this.behaviorData.ScreenService = (IScreenService)base.Game.Services.GetService(typeof(IScreenService));
			this.behaviorData.CurrentBehavior = this.preLaunchBehavior;
			this.behaviorData.FollowTrack.Speed = this.ProjectileDescription.Speed;
			this.behaviorData.ThrowSound.ComponentDescription = base.MapComponentDescription;
			IAudioEngineService audioEngineService = (IAudioEngineService)base.Game.Services.GetService(typeof(IAudioEngineService));
			this.behaviorData.AudioEngineService = audioEngineService;
			// The sound and shadow size follow the explosion type: TYPE_EXPLOSION_2 gets a shadow
			// scaled 0.8 on X and Z, and every other type gets 0.3; height is never scaled.
			if (this.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.TYPE_EXPLOSION_1) {
				this.behaviorData.ThrowSound.SoundName = SoundId.Sounds3D[SoundId.THROW1];
				this.shadowScaleMatrix = Matrix.CreateScale(0.3f, 1.0f, 0.3f);
			}
			else if (this.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.TYPE_EXPLOSION_2) {
				this.behaviorData.ThrowSound.SoundName = SoundId.Sounds3D[SoundId.THROW2];
				this.shadowScaleMatrix = Matrix.CreateScale(0.8f, 1.0f, 0.8f);
			}
			else {
				this.behaviorData.ThrowSound.SoundName = SoundId.Sounds3D[SoundId.THROW3];
				this.shadowScaleMatrix = Matrix.CreateScale(0.3f, 1.0f, 0.3f);
			}
			// The particle trail type follows the projectile's team.
			if (this.ProjectileDescription.TeamId == CommonDescription.TEAM_SKUNK) {
				this.particleType = ParticleManagerComponent.TYPE_PROJECTILE_SKUNK;
			}
			else {
				this.particleType = ParticleManagerComponent.TYPE_PROJECTILE_SPICE;
			}
			this.particleManagerService = (IParticleManagerService)base.Game.Services.GetService(typeof(IParticleManagerService));
			this.behaviorData.CameraDistanceService = (ICameraDistanceManagerService)base.Game.Services.GetService(typeof(ICameraDistanceManagerService));
		}
		/// <summary>
		/// Disposing also hands the instance back to the projectile factory.
		/// </summary>
		public override void Dispose() {
			base.Dispose();
			ProjectileFactory pf = ProjectileFactory.Instance(base.Game);
			pf.Free(this);
		}
		/// <summary>
		/// The follow-hand work goes into the caller's batch and reads the given bone matrices, and
		/// handling returns to the pre-launch behavior.
		/// </summary>
		public void Follow(WorkEventBatch batch, List<Matrix> BonesWorldSpace) {
			this.behaviorData.CurrentBehavior = this.preLaunchBehavior;
			this.behaviorData.FollowHand.AddToWorkQueueMethod = batch.AddWorkRequest;
			this.behaviorData.FollowHand.BonesWorldSpace = BonesWorldSpace;
			this.behaviorData.FollowHand.AddToQueue();
		}
		/// <summary>
		/// Target and NextBehavior are set before CurrentBehavior changes and Reset runs, so the
		/// flush behavior sees the launch setup.
		/// </summary>
		public void Launch(Vector3 target) {
			this.behaviorData.FlushBehavior.NextBehavior = this.behaviorData.StartLaunchBehavior;
			this.behaviorData.StartLaunchBehavior.Target = target;
			this.behaviorData.CurrentBehavior = this.behaviorData.FlushBehavior;
			this.behaviorData.CurrentBehavior.Reset();
			this.behaviorData.CameraDistanceService.Register(this.behaviorData.CameraDistanceEvent);
		}
		/// <summary>
		/// The owner, other projectiles and explosions may share a cell with the projectile; any
		/// other companion is judged by the base rule.
		/// </summary>
		public override bool IsAcceptableCellCompanion(Integrity.GameMap.MapCell cell, MapComponent gmc) {
			if (gmc == this.Owner || gmc is ProjectileComponent || gmc is ExplosionComponent) {
				return true;
			}
			return base.IsAcceptableCellCompanion(cell, gmc);
		}
		public override void WorldUpdate() {
			// The spin adds 10 degrees per update, so one full turn takes 36 updates.
			this.rotationAngle += 10;
			if (this.rotationAngle >= 360) {
				this.rotationAngle = 0;
			}
			Matrix.CreateRotationY(MathHelper.ToRadians(this.rotationAngle), out this.tempMatrix1);
			Vector3 vp = base.MapComponentDescription.World.Translation;
			Matrix.CreateTranslation(ref vp, out this.tempMatrix2);
			// Rotation times translation spins the model around its own centre and then places it,
			// replacing any earlier rotation in World.
			Matrix.Multiply(ref this.tempMatrix1, ref this.tempMatrix2, out this.tempMatrix1);
			base.MapComponentDescription.World = this.tempMatrix1;
			base.WorldUpdate();
			// Particles appear only while the shadow is shown: 5 on an update where the last
			// translation target equals Track[0], otherwise 1.
			if (this.DrawShadow) {
				if (this.behaviorData.Translate.NewPosition.Equals(this.behaviorData.FollowTrack.Track[0])) {
					this.particleManagerService.AddParticle(this.particleType, 5, ref vp);
				}
				else {
					this.particleManagerService.AddParticle(this.particleType, 1, ref vp);
				}
			}
			// The shadow is placed at the projectile's X and Z, at a height of 0.01, after being
			// scaled.
			vp.Y = 0.01f;
			this.shadowWorld = this.shadowScaleMatrix * Matrix.CreateTranslation(vp);
		}
		protected override void DrawModel() {
			base.DrawModel();
			// The shadow is drawn only while the camera is close, on top of the base model.
			if (this.DrawShadow) {
				this.shadow.CopyAbsoluteBoneTransformsTo(this.shadowBones);
				foreach (ModelMesh mesh in this.shadow.Meshes) {
					foreach (Effect e in mesh.Effects) {
						// Each shadow mesh effect is cast to BasicEffect; any other effect type
						// throws an InvalidCastException here.
						BasicEffect effect = (BasicEffect)e;
						effect.EnableDefaultLighting();
						if (this.shadowTexture != null) {
							effect.TextureEnabled = true;
							effect.Texture = this.shadowTexture;
						}
						effect.World = this.shadowWorld;
						effect.View = this.cameraDescription.View;
						effect.Projection = this.cameraDescription.Projection;
						// The optional static hook gets the last word on each effect before the
						// mesh is drawn.
						if (BasicComponent.UpdateBasicEffect != null) {
							BasicComponent.UpdateBasicEffect(effect);
						}
					}
					mesh.Draw();
				}
			}
		}
		/// <summary>
		/// Beyond the camera distance: the shadow and particle trail turn off and track steps drop
		/// to below-normal priority.
		/// </summary>
		public void FarDistance() {
			this.crossGreat.StateEntity.State = WorkState.IDLE_STATE;
			this.DrawShadow = false;
			this.behaviorData.FollowTrack.AddToWorkQueueMethod = Worker.AddBelowNormal;
		}
		/// <summary>
		/// Within the camera distance: the shadow and particle trail turn on and track steps rise
		/// to above-normal priority.
		/// </summary>
		public void CloseDistance() {
			this.crossLess.StateEntity.State = WorkState.IDLE_STATE;
			this.DrawShadow = true;
			this.behaviorData.FollowTrack.AddToWorkQueueMethod = Worker.AddAboveNormal;
		}
	}
}
