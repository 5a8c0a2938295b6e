using EldaNor.Projectile;
using EldaNor.Stage;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.Dashboard;
using EldaNor.Sound;
using EldaNor.Explosion;
using EldaNor.CommonDescription;
using Microsoft.Xna.Framework.Audio;

namespace EldaNor.Barracks
{
	/// <summary>
    //Each team has a barracks.  This is the place were the team procreates.  Spawning projectiles until the health of the 
    //opponent is gone.  
	/// </summary>
	public class BarracksComponent : MapComponent
	{
        //data
		BarracksBehaviorData behaviorData;
        /// <summary>
        /// Receives every state-change completion registered below and routes it to
        /// behaviorData.CurrentBehavior.
        /// </summary>
        public BarracksBehaviorAdapter adapter; //this class converts the component state events into behavior events
        BasicComponent basicComponent;
        WorkEventSoundPlay3D switchToSpice;
        WorkEventSoundPlay3D switchToSkunk;
        //Shadow Resources
        Model shadow;
        Texture2D shadowTexture;
        Matrix[] shadowBones;
        Matrix shadowWorld;
        Matrix shadowScaleMatrix;
        //Stage Specific Barracks Colors
        Texture2D barracksTexture;
        Texture2D opposingBarracksTexture;
        //When the barracks exit camera distance max, turn off the shadow code, otherwise it blows up.
        Integrity.Utils.StateChange farDistance;
        Integrity.Utils.StateChange closeDistance;
        CameraDistanceEvent cameraDistanceEvent;
        WorkEvent crossLess;
        WorkEvent crossGreat;
        //Indicates whether or not to draw the barracks shadow
        bool drawShadow = false;
      
		/// <summary>
        //describes all the attributes of the barrack's factory, spawning direction, location, etc...
		/// </summary>
		public BarracksDescription BarracksDescription { get { return (BarracksDescription)Description; } }

		public BarracksComponent(Microsoft.Xna.Framework.Game g) : base(g)
		{
			Description = new BarracksDescription();
            behaviorData = new BarracksBehaviorData();

            behaviorData.Sleep = new WorkEventSleep();
            behaviorData.Sleep.UpdateComponent = this;

            behaviorData.Sleep2 = new WorkEventSleep();
            // Sleep2 takes its own share of the spawn time, set in Initialize.
            behaviorData.Sleep2.UpdateComponent = this; //by starting sleeping second cycle now, the brackets will be out of sync

            behaviorData.Sleep3 = new WorkEventSleep();
            behaviorData.Sleep3.UpdateComponent = this;
            // Fixed at 0.8 seconds, independent of SpawnTime.
            behaviorData.Sleep3.SleepTime = .8f;

            behaviorData.Register = new WorkEventRegister();
            behaviorData.Register.UpdateComponent = this;

            behaviorData.NormalBehavior = new BarracksBehaviorNormal();
            behaviorData.NormalBehavior.Data = behaviorData;
            behaviorData.SwitchTeamBehavior = new BarracksBehaviorSwitchTeam();
            behaviorData.SwitchTeamBehavior.Data = behaviorData;

            behaviorData.Collision = new WorkEventUniqueMapComponents();
            behaviorData.Collision.UpdateComponent = this;

            behaviorData.Barracks = this;
            
            adapter = new BarracksBehaviorAdapter();
            adapter.Data = behaviorData;

            farDistance = new Integrity.Utils.StateChange(FarDistance);
            closeDistance = new Integrity.Utils.StateChange(CloseDistance);

            crossLess = new WorkEvent();
            crossLess.UpdateComponent = this;
            crossGreat = new WorkEvent();
            crossGreat.UpdateComponent = this;

			// Distance 25 is the threshold; crossLess fires when the camera comes closer and
			// crossGreat when it moves away.
			cameraDistanceEvent = new CameraDistanceEvent(this, 25f, crossLess, crossGreat);

            // Each work event's completion is routed through the adapter to the current behavior,
            // so the behavior must be set before any of them completes.
            stateController.RegisterState(behaviorData.Sleep.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sleep));
            stateController.RegisterState(behaviorData.Register.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Register));
            stateController.RegisterState(behaviorData.Collision.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Collision));
            stateController.RegisterState(behaviorData.Sleep2.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sleep2));
            stateController.RegisterState(behaviorData.Sleep3.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Sleep3));
			// Crossing events are bound straight to the shadow toggles, not to a behavior.
			stateController.RegisterState(crossLess.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, closeDistance));
			stateController.RegisterState(crossGreat.StateEntity, new Integrity.Utils.StateEntityBinding(WorkState.COMPLETE_STATE, farDistance));
            
            //Create the basic component
            basicComponent = new BasicComponent(g);
            
            //Load and set up the shadow 
            shadow = Game.Content.Load<Model>("Shadow");
            // The shadow model is loaded in the constructor, so Game.Content must be usable before
            // Initialize.
            shadowTexture = Game.Content.Load<Texture2D>("ShadowTexture");

            //Grab amount of bones in the model
            if (shadowBones == null)
                shadowBones = new Matrix[shadow.Bones.Count];

            //set up the world matrix
            shadowScaleMatrix = Matrix.CreateScale(1.5f,1, 3);
        }

        //This method will grab the appropriate services and set up important barracks parameters.
        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);
            //get services
            behaviorData.StageService = (IStageService)Game.Services.GetService(typeof(IStageService));
            behaviorData.SleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));
            //set up sleeping parameters, the spawn time is split in 2
            behaviorData.Sleep.SleepTime = BarracksDescription.SpawnTime - BarracksDescription.SpawnTime/5;
            // Sleep gets four fifths of SpawnTime and Sleep2 the rest; for a 5 s spawn time that
            // is 4 s and 1 s.
            behaviorData.Sleep2.SleepTime = BarracksDescription.SpawnTime - behaviorData.Sleep.SleepTime; 
            //set up the barracks behavior
            behaviorData.CurrentBehavior = behaviorData.NormalBehavior;
            behaviorData.CameraService = (ICameraService)Game.Services.GetService(typeof(ICameraService));
            behaviorData.ScreenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            behaviorData.ParticleManagerService = (EldaNor.ParticleSystem.IParticleManagerService)Game.Services.GetService(typeof(EldaNor.ParticleSystem.IParticleManagerService));
            //setup the registry
            IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            behaviorData.Register.Map = screenPlayService.Map;

            ITransformBatcherService transformBatcherService = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            // Registration waits for the batch, but collision requests are added without waiting.
            behaviorData.Register.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
            behaviorData.Collision.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddNonWaitingWorkRequest;

            //set up the barracks texture
            barracksTexture = Game.Content.Load<Texture2D>(BarracksDescription.BarracksTexture);
            // Both textures are kept so TeamSwitch can swap them without loading anything.
            opposingBarracksTexture = Game.Content.Load<Texture2D>(BarracksDescription.OpposingBarracksTexture);

            //Initalize basic component for the barracks
            if (BarracksDescription.TypeId == CommonDescription.CommonDescription.TYPE_BARRACKS_1)
            {
                //this is the spice barracks, so set the texture here
                if (BarracksDescription.TeamId == CommonDescription.CommonDescription.TEAM_SPICE)
                {
                    BasicComponentDescription bcDesc = new BasicComponentDescription();
                    bcDesc.TextureNames.Add(BarracksDescription.BarracksTexture);

                    //set base model to be the spicebarracks
                    bcDesc.ModelName = "Barracks";
                    bcDesc.World = BarracksDescription.World;
                    // Only TYPE_BARRACKS_1 on a known team initializes basicComponent; otherwise
                    // the offsets copied below come from an uninitialized component.
                    basicComponent.Initialize(bcDesc);

                }
                //this is the skunk barracks, so set the texture here
                else if (BarracksDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
                {
                    BasicComponentDescription bcDesc = new BasicComponentDescription();
                    bcDesc.TextureNames.Add(BarracksDescription.BarracksTexture);

                    //set base mdoel to be the skunkbarracks
                    bcDesc.ModelName = "Barracks";
                    bcDesc.World = BarracksDescription.World;
                    basicComponent.Initialize(bcDesc);
                }
            }
            //synchronize description with that of basicComponents
            MapComponentDescription.MinOffset = basicComponent.MapComponentDescription.MinOffset;
			// The box is rebuilt from the current translation plus the model's offsets, so it
			// follows World at this point.
			MapComponentDescription.MaxOffset = basicComponent.MapComponentDescription.MaxOffset;
			Vector3 currentPosition = MapComponentDescription.World.Translation;
			MapComponentDescription.BoundingBox.Min = currentPosition + MapComponentDescription.MinOffset;
			MapComponentDescription.BoundingBox.Max = currentPosition + MapComponentDescription.MaxOffset;

            //setup the powermeter role
            behaviorData.DashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));
            // Each barracks counts toward its team once here, and TeamSwitch moves that count
            // between teams.
            behaviorData.DashboardService.IncrementTeamCount(BarracksDescription.TeamId);
            behaviorData.DashboardService.AddHealthBinding(this);

            // WorldUpdate places the shadow before the shared bounding box is handed to the basic
            // component.
            WorldUpdate();

            // Both components share one BoundingBox value, so they hit-test the same extent.
            basicComponent.MapComponentDescription.BoundingBox = this.MapComponentDescription.BoundingBox;
            basicComponent.WorldUpdate();

            IAudioEngineService audioEngineService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            behaviorData.AudioEngineService = audioEngineService;
            behaviorData.SpawnFromBarracksSound = new WorkEventSoundPlay3D();
            behaviorData.SpawnFromBarracksSound.SoundName = SoundId.Sounds3D[SoundId.SPAWN_FROM_BARRACKS];
            behaviorData.SpawnFromBarracksSound.ComponentDescription = MapComponentDescription;
 
            // The register request is queued before the switch sounds are created, so those sounds
            // exist only after Initialize returns.
            behaviorData.Register.AddToQueue();

            switchToSkunk = new WorkEventSoundPlay3D();
            switchToSkunk.ComponentDescription = MapComponentDescription;
            switchToSkunk.SoundName = SoundId.Sounds3D[SoundId.SWITCH_TO_SKUNK];
            switchToSpice = new WorkEventSoundPlay3D();
            switchToSpice.ComponentDescription = MapComponentDescription;
            switchToSpice.SoundName = SoundId.Sounds3D[SoundId.SWITCH_TO_SPICE];

			ICameraDistanceManagerService cameraDistanceManagerService = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
			// Until the first crossing arrives drawShadow stays false, so no shadow is drawn.
			cameraDistanceManagerService.Register(cameraDistanceEvent);
        }
        
        //draw basic component and the shadow
        public override void Draw()
        {
            base.Draw();
            // Both the barracks and its shadow are skipped when outside the frustum.
            if (InCameraFrustum)
            {
                basicComponent.Draw();
                if (drawShadow) DrawShadow();
            }
        }

        //This method is responsible for determining the shadow draw method.  Model processing is used
        private void DrawShadow()
        {
            // The bone transforms are refreshed every draw, before the mesh effects read them.
            shadow.CopyAbsoluteBoneTransformsTo(shadowBones);
            //Draw the model, a model can have multiple meshes, so loop through
            foreach (ModelMesh mesh in shadow.Meshes)
            {
                //This is where the mesh orientation is set, as well as the camera and projection
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect be = (BasicEffect)effect;
                    be.EnableDefaultLighting();
                    if (shadowTexture != null)
                    {
                        be.TextureEnabled = true;
                        be.Texture = shadowTexture;
                    }

                    //Set the world matrix of the shadow
                    be.World = shadowWorld;

                    //set the usualy view matrix
                    be.View = cameraDescription.View;
                    //set the camera projection matrix
                    be.Projection = cameraDescription.Projection;

                    // Shared effect hook; applied last so it can override the settings above.
                    if (BasicComponent.UpdateBasicEffect != null) BasicComponent.UpdateBasicEffect(be);
                }
                //Now that the effects of the mesh are set we call the draw method of the mesh class
                //and let XNA draw it for us. 
                mesh.Draw();
            }
        }
        
        public override void WorldUpdate()
        {
            base.WorldUpdate();
            Vector3 pos = drawWorld.Translation;    
            // The shadow sits 2 units below the draw origin, plus 0.01 so it floats just off the
            // ground plane.
            pos.Y = pos.Y - 2;
            pos.Y = pos.Y + .01f;
            // Scale is applied before translation, so the 1.5 x 1 x 3 footprint stays centered on
            // the barracks.
            shadowWorld = shadowScaleMatrix * Matrix.CreateTranslation(pos); 
        }

		public override void CollideMap(MapComponent mc)
		{
			base.CollideMap(mc);
			// AddUnique collects each component once per pass, however many collisions are
			// reported.
			behaviorData.Collision.AddUnique(mc);

			// Queues only from idle, so a pass already in flight picks up the new entries instead
			// of being queued twice.
			if (behaviorData.Collision.StateEntity.State == WorkState.IDLE_STATE)
            {
                behaviorData.Collision.AddToQueue();
            }
		}

		/// <summary>
		/// Returns true if the statechange desiders to keep collision detection.  Unlike other map components,
		/// it doesn't matter if the player collides with the barracks, only the enemy.
		/// </summary>
		public override bool Collide(MapComponent mc)
		{
			// Only a drop to zero smell returns true; every other hit leaves collision off.
			bool collision = false;

            // At zero smell explosions are ignored, so a barracks that has just been drained
            // cannot switch again from the same blast.
            if (mc is ExplosionComponent && behaviorData.Barracks.BarracksDescription.Smell != 0)
            {

                ExplosionComponent ec = (ExplosionComponent)mc;

                if (ec.ExplosionDescription.TeamId != behaviorData.Barracks.BarracksDescription.TeamId)
                {
                    // Enemy blasts drain smell and mark this position as the latest enemy sighting
                    // for this team.
                    behaviorData.Barracks.BarracksDescription.Smell -= ec.ExplosionDescription.Power;
                    behaviorData.StageService.SetLatestEnemyPosition(BarracksDescription.TeamId, MapComponentDescription.World.Translation);
                }
                else
                {
                    // Friendly blasts top smell up, clamped to MaxSmell below.
                    behaviorData.Barracks.BarracksDescription.Smell += ec.ExplosionDescription.Power;
                }
                if (behaviorData.Barracks.BarracksDescription.Smell <= 0)
                {
                    behaviorData.Barracks.BarracksDescription.Smell = 0;
                    // Smell is clamped to zero and the switch-team behavior takes over; TeamSwitch
                    // is expected to run from it.
                    behaviorData.CurrentBehavior = behaviorData.SwitchTeamBehavior;
                    behaviorData.CurrentBehavior.Reset();
                    collision = true;
                }
                if (behaviorData.Barracks.BarracksDescription.Smell > behaviorData.Barracks.BarracksDescription.MaxSmell)
                {
                    behaviorData.Barracks.BarracksDescription.Smell = behaviorData.Barracks.BarracksDescription.MaxSmell;
                }
            }
			return collision;
		}

        //This method changes this barracks team color from enemy to your team or vice versa.
        public void TeamSwitch()
        {
            // Any team other than skunk, including an unknown one, is switched to skunk.
            Texture2D tempTexture;
            //convert the barracks to Spices and stop shooting at spices
            if (behaviorData.Barracks.BarracksDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                behaviorData.DashboardService.IncrementTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
                behaviorData.DashboardService.DecrementTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
                behaviorData.Barracks.BarracksDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
                tempTexture = barracksTexture;
                barracksTexture = opposingBarracksTexture;
                opposingBarracksTexture = tempTexture;
                // Texture slot 0 is the one added in Initialize; the swap keeps the opposing
                // texture ready for the next switch.
                basicComponent.SetTexture(0, barracksTexture);
                behaviorData.AudioEngineService.PlaySound3D(switchToSpice);
                return;
            }
            //convert the barracks to Skunks and stop shooting at skunks
            behaviorData.DashboardService.IncrementTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
            behaviorData.DashboardService.DecrementTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
            behaviorData.Barracks.BarracksDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
            Texture2D tempVar = barracksTexture;
            barracksTexture = opposingBarracksTexture;
            opposingBarracksTexture = tempVar;
            basicComponent.SetTexture(0, barracksTexture);
            behaviorData.AudioEngineService.PlaySound3D(switchToSkunk);
        }

        public void FarDistance()
        {
			// The crossing event is reset to idle so that it can fire again on the next crossing.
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
