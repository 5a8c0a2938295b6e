/*
 * A weapon power-up placed at a random map position. Start queues a register event. On success it
 * spawns particles, becomes visible and plays a spawn sound. On failure it picks a new position
 * and retries. When a grunt or the player shares its map cell, that character's projectile is
 * upgraded, the dashboard names the power-up for the player, and an unregister removes it from the
 * screen. Each update spins the model about Y. Camera-distance events turn its ground shadow on
 * and off.
 */
using Integrity.Avatar;
using Integrity.Component;
using Integrity.GameMap;
using Integrity.Screen;
using Integrity.Utils;

using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.CommonDescription;
using EldaNor.Dashboard;
using EldaNor.Grunt;
using EldaNor.ParticleSystem;
using EldaNor.Player;
using EldaNor.CharacterCommon;

using EldaNor.Stage;
using EldaNor.Sound;

namespace EldaNor.WeaponPowerUp
{
	public class WeaponPowerUpComponent : BasicComponent
	{
		private WorkEventRegister register;

		private WorkEventUnregister unregister;

		private WorkEventSoundPlay3D powerUpSound;

		private WorkEventSoundPlay3D spawnSound;

		private StateChange registerComplete;

		private StateChange unregisterComplete;

		private Matrix tempMatrix1;

		private Matrix tempMatrix2;

		private int rotationAngle;

		private IScreenService screenService;

		private IDashboardService dashboardService;

		private IParticleManagerService particleManagerService;

		private IAudioEngineService audioEngineService;

		private Model shadow;

		private Texture2D shadowTexture;

		private Matrix[] shadowBones;

		private Matrix shadowWorld;

		private StateChange farDistance;

		private StateChange closeDistance;

		private CameraDistanceEvent cameraDistanceEvent;

		private WorkEvent crossLess;

		private WorkEvent crossGreat;

		private bool drawShadow;

		public WeaponPowerUpDescription WeaponPowerUpDescription
		{
			get
			{
				return (WeaponPowerUpDescription)base.MapComponentDescription;
			}
		}

		public WeaponPowerUpComponent( Microsoft.Xna.Framework.Game g )
            : base( g )
		{
			// The power-up stays hidden until a registration succeeds.
			IsDrawable = false;
			Description = new WeaponPowerUpDescription();
			// The delegates are stored in fields and then bound to each event's COMPLETE state, so
			// the state controller calls the matching handler when that event finishes.
			registerComplete = RegisterComplete;
			unregisterComplete = UnregisterComplete;
			register = new WorkEventRegister();
			register.UpdateComponent = this;
			unregister = new WorkEventUnregister();
			unregister.UpdateComponent = this;
			powerUpSound = new WorkEventSoundPlay3D();
			powerUpSound.UpdateComponent = this;
			powerUpSound.SoundName = SoundId.Sounds3D[ SoundId.POWER_UP ];
			spawnSound = new WorkEventSoundPlay3D();
			spawnSound.UpdateComponent = this;
			spawnSound.SoundName = SoundId.Sounds3D[ SoundId.GIFT_SPAWN ];
			farDistance = FarDistance;
			closeDistance = CloseDistance;
			crossLess = new WorkEvent();
			crossLess.UpdateComponent = this;
			crossGreat = new WorkEvent();
			crossGreat.UpdateComponent = this;
			// crossLess is bound to CloseDistance and crossGreat to FarDistance below. 25f is the
			// value handed to CameraDistanceEvent along with both events.
			cameraDistanceEvent = new CameraDistanceEvent( this, 25f, crossLess, crossGreat );
			stateController.RegisterState( register.StateEntity, new StateEntityBinding( WorkState.COMPLETE_STATE, registerComplete ) );
			stateController.RegisterState( unregister.StateEntity, new StateEntityBinding( WorkState.COMPLETE_STATE, unregisterComplete ) );
			stateController.RegisterState( crossLess.StateEntity, new StateEntityBinding( WorkState.COMPLETE_STATE, closeDistance ) );
			stateController.RegisterState( crossGreat.StateEntity, new StateEntityBinding( WorkState.COMPLETE_STATE, farDistance ) );
			shadow = Game.Content.Load<Model>( "Shadow" );
			shadowTexture = Game.Content.Load<Texture2D>( "ShadowTexture" );

			if ( shadowBones == null )
			{
				shadowBones = new Matrix[ shadow.Bones.Count ];
			}
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Both events are returned to idle before use, and the map and transform-batch queue are
		/// wired in before Start can queue anything.
		/// </summary>
		public override void Initialize( IntegrityDescription description )
		{
			base.Initialize( description );
			register.StateEntity.State = WorkState.IDLE_STATE;
			unregister.StateEntity.State = WorkState.IDLE_STATE;
            IScreenPlayService screenPlayService = Game.Services.GetService(typeof(IScreenPlayService)) as IScreenPlayService;
			register.Map = screenPlayService.Map;
			unregister.Map = screenPlayService.Map;
            ITransformBatcherService transformBatcherService = Game.Services.GetService(typeof(ITransformBatcherService)) as ITransformBatcherService;
			register.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			unregister.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			audioEngineService = Game.Services.GetService( typeof( IAudioEngineService ) ) as IAudioEngineService;
			powerUpSound.ComponentDescription = MapComponentDescription;
			spawnSound.ComponentDescription = MapComponentDescription;
			screenService = Game.Services.GetService( typeof( IScreenService ) ) as IScreenService;
			dashboardService = Game.Services.GetService( typeof( IDashboardService ) ) as IDashboardService;
			// The bounding box is widened by 1 on each side in X and Z, so a box from -0.5 to 0.5
			// becomes -1.5 to 1.5. This gives characters a larger cell footprint to touch.
			MapComponentDescription.BoundingBox.Min.X -= 1f;
			MapComponentDescription.BoundingBox.Min.Z -= 1f;
			MapComponentDescription.BoundingBox.Max.X += 1f;
			MapComponentDescription.BoundingBox.Max.Z += 1f;
			// The offsets are taken from the widened box before UpdatePosition adds the world
			// translation to them, so the box is used here as relative to the component's origin.
			MapComponentDescription.MinOffset = MapComponentDescription.BoundingBox.Min;
			MapComponentDescription.MaxOffset = MapComponentDescription.BoundingBox.Max;
			UpdatePosition();
			particleManagerService = (IParticleManagerService)Game.Services.GetService( typeof( IParticleManagerService ) );
			ICameraDistanceManagerService cameraDistanceManagerService = (ICameraDistanceManagerService)Game.Services.GetService( typeof( ICameraDistanceManagerService ) );
			// Registering the distance event is what lets the shadow toggle. UnregisterComplete
			// removes it again.
			cameraDistanceManagerService.Register( cameraDistanceEvent );
		}

		public void Start()
		{
			register.AddToQueue();
		}

		/// <summary>
		/// Only grunts and the player trigger a pickup, and every path returns true. A character's
		/// upgrade is skipped if its explosion is already the target type.
		/// </summary>
		public override bool IsAcceptableCellCompanion( MapCell cell, MapComponent gmc )
		{
			if ( gmc is GruntComponent || gmc is PlayerComponent )
			{
				CharacterCommonDescription characterCommonDescription = (CharacterCommonDescription)gmc.MapComponentDescription;
				if ( gmc is PlayerComponent )
				{
					// The player gets a dashboard name picked by team and explosion type. A
					// non-skunk team with TYPE_EXPLOSION_2 shows "Spice Rocket".
					if ( characterCommonDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK )
					{
						if ( WeaponPowerUpDescription.ExplosionType == CommonDescription.CommonDescription.TYPE_EXPLOSION_2 )
						{
							dashboardService.PowerUpName( "Skunk Rocket" );
						}
						else
						{
							dashboardService.PowerUpName( "Skunk Nuke" );
						}
					}
					else if ( WeaponPowerUpDescription.ExplosionType == CommonDescription.CommonDescription.TYPE_EXPLOSION_2 )
					{
						dashboardService.PowerUpName( "Spice Rocket" );
					}
					else
					{
						dashboardService.PowerUpName( "Spice Nuke" );
					}
				}
				// TYPE_EXPLOSION_2 sets radius 2, power 50 and the "SphereMedium" model. Any other
				// power-up type sets TYPE_EXPLOSION_3 with radius 4, power 80 and "Triangle".
				if ( WeaponPowerUpDescription.ExplosionType == CommonDescription.CommonDescription.TYPE_EXPLOSION_2 )
				{
					if ( characterCommonDescription.ProjectileDescription.ExplosionDescription.TypeId != CommonDescription.CommonDescription.TYPE_EXPLOSION_2 )
					{
						characterCommonDescription.ProjectileDescription.ExplosionDescription.Radius = 2f;
						characterCommonDescription.ProjectileDescription.ExplosionDescription.Power = 50f;
						characterCommonDescription.ProjectileDescription.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_2;
						characterCommonDescription.ProjectileDescription.ModelName = "SphereMedium";
					}
				}
				else if ( characterCommonDescription.ProjectileDescription.ExplosionDescription.TypeId != CommonDescription.CommonDescription.TYPE_EXPLOSION_3 )
				{
					characterCommonDescription.ProjectileDescription.ExplosionDescription.Radius = 4f;
					characterCommonDescription.ProjectileDescription.ExplosionDescription.Power = 80f;
					characterCommonDescription.ProjectileDescription.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_3;
					characterCommonDescription.ProjectileDescription.ModelName = "Triangle";
				}
				// The unregister is queued and the power-up hidden at once, so it disappears
				// before the queued removal completes.
				unregister.AddToQueue();
				IsDrawable = false;
				audioEngineService.PlaySound3D( powerUpSound );
			}
			return true;
		}

		public void RegisterComplete()
		{
			// The event is returned to idle first, matching its state after Initialize, before
			// either branch reuses it.
			register.StateEntity.State = WorkState.IDLE_STATE;
			if ( register.Success )
			{
				Vector3 translation = MapComponentDescription.World.Translation;
				particleManagerService.AddParticle( ParticleManagerComponent.TYPE_SPAWN_GIFT, 50, ref translation );
                IDashboardService dashboardService = Game.Services.GetService(typeof(IDashboardService)) as IDashboardService;
				dashboardService.VisibleComponents().Add( this );
				audioEngineService.PlaySound3D( spawnSound );
				IsDrawable = true;
			}
			else
			{
				// A failed registration moves to a new random position and queues again. This
				// repeats until a registration succeeds.
				UpdatePosition();
				register.AddToQueue();
			}
		}

		public void UnregisterComplete()
		{
            ICameraDistanceManagerService cameraDistanceManagerService = Game.Services.GetService(typeof(ICameraDistanceManagerService)) as ICameraDistanceManagerService;
			cameraDistanceManagerService.UnRegister( cameraDistanceEvent );
            IScreenService screenService = Game.Services.GetService(typeof(IScreenService)) as IScreenService;
			screenService.Remove( this );
			// The translation is zeroed after the power-up leaves the screen.
			MapComponentDescription.World.Translation = Vector3.Zero;
		}

		/// <summary>
		/// Takes a random stage position, lifts it to height 0.75 and rebuilds the bounding box
		/// from the stored offsets. The result is the new position plus MinOffset and MaxOffset.
		/// </summary>
		private void UpdatePosition()
		{
            IStageService stageService = Game.Services.GetService(typeof(IStageService)) as IStageService;
			Vector3 position = Vector3.Zero;
			stageService.GetRandomMapPosition( out position );
			position.Y = 0.75f;
			MapComponentDescription.World.Translation = position;
			MapComponentDescription.BoundingBox.Min = MapComponentDescription.World.Translation + MapComponentDescription.MinOffset;
			MapComponentDescription.BoundingBox.Max = MapComponentDescription.World.Translation + MapComponentDescription.MaxOffset;
			WorldUpdate();
		}

		public override void Update()
		{
			base.Update();
			// The world matrix is rebuilt from scratch each update, keeping only the previous
			// translation, so no error builds up. In XNA's row-vector order it scales to 0.3,
			// tilts 45 degrees about X, spins about Y, then translates.
			Matrix.CreateScale(0.3f, out tempMatrix1 );
			Matrix.CreateRotationX( MathHelper.ToRadians( 45f ), out tempMatrix2 );
			Matrix.Multiply( ref tempMatrix1, ref tempMatrix2, out tempMatrix1 );
			// The spin advances one degree per update and wraps at 360, so a full turn takes 360
			// updates.
			rotationAngle++;
			if ( rotationAngle >= 360 )
			{
				rotationAngle = 0;
			}
			Matrix.CreateRotationY( MathHelper.ToRadians( (float)rotationAngle ), out tempMatrix2 );
			Matrix.Multiply( ref tempMatrix1, ref tempMatrix2, out tempMatrix1 );
			Vector3 translation = MapComponentDescription.World.Translation;
			Matrix.CreateTranslation( ref translation, out tempMatrix2 );
			Matrix.Multiply( ref tempMatrix1, ref tempMatrix2, out tempMatrix1 );
			MapComponentDescription.World = tempMatrix1;
			WorldUpdate();
			UpdateCount = 1;
		}

		/// <summary>
		/// The shadow is half scale and sits at height 0.01 under the drawn position, just above
		/// the ground plane so it stays visible.
		/// </summary>
		public override void WorldUpdate()
		{
			base.WorldUpdate();
			Matrix.CreateScale(0.5f, out tempMatrix1 );
			Vector3 translation = drawWorld.Translation;
			translation.Y = 0.01f;
			Matrix.CreateTranslation( ref translation, out tempMatrix2 );
			Matrix.Multiply( ref tempMatrix1, ref tempMatrix2, out shadowWorld );
		}

		protected override void DrawModel()
		{
			// The shadow is drawn before the model, and only while the camera is close.
			if ( drawShadow )
			{
				DrawShadow();
			}
			base.DrawModel();
		}

		private void DrawShadow()
		{
			// The absolute bone transforms are filled into shadowBones.
			shadow.CopyAbsoluteBoneTransformsTo( shadowBones );
			foreach ( ModelMesh mesh in shadow.Meshes )
			{
				foreach ( Effect effect in mesh.Effects )
				{
					// Each mesh effect is cast to BasicEffect, so a shadow model that uses another
					// effect type would throw here. The texture is applied only when one was
					// loaded.
					BasicEffect basicEffect = (BasicEffect)effect;
					basicEffect.EnableDefaultLighting();
					if ( shadowTexture != null )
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

		/// <summary>
		/// Each handler puts its event back to idle, so the next crossing can complete it again.
		/// </summary>
		public void FarDistance()
		{
			crossGreat.StateEntity.State = WorkState.IDLE_STATE;
			drawShadow = false;
		}

		public void CloseDistance()
		{
			crossLess.StateEntity.State = WorkState.IDLE_STATE;
			drawShadow = true;
		}
	}
}
