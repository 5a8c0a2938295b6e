/*
 * Builds one playable stage and serves as the game's IStageService while it lives. Initialize
 * registers the service, maps level item kinds to the Create methods, and fills the grunt and
 * explosion caches. AddToScreen then adds the camera, particles, dashboard and fog, loads the
 * level asset, and lets the level factory call a Create method for each item. Boundary items widen
 * a shared X/Z bounding box that GetRandomMapPosition samples. Barracks and turret items seed
 * per-team enemy-position stacks that other code reads through the Get/Have methods. Dispose
 * removes the service registration.
 */
using IntegrityLevel;
using Integrity.Component;
using Integrity.Level;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using EldaNor.Border;
using EldaNor.Barracks;
using EldaNor.CameraControl;
using EldaNor.Fog;
using EldaNor.StageExit;
using EldaNor.Grunt;
using EldaNor.Dashboard;
using EldaNor.Projectile;
using EldaNor.WeaponPowerUp;
using EldaNor.Turret;
using EldaNor.Explosion;
using EldaNor.Barrior;
using EldaNor.PowerUp;

namespace EldaNor.Stage
{
    public class StageComponent : IntegrityComponent, IStageService
    {
        /// <summary>
        /// Only read and written through CurrentStageMembers; nothing in this class changes it.
        /// </summary>
        private int currentStageMembers = 0;
        public int MaxStageMembers { get { return this.StageDescription.MaxStageMembers; } }
        private LevelFactory levelFactory;
        /// <summary>
        /// Indexed by team id, one stack per team; it holds the position that team should head for.
        /// </summary>
        private Stack<Vector3>[] enemyPositions;
        private Random random;
        /// <summary>
        /// Only X and Z are tracked; Y stays at its default because spawn points are placed at
        /// ground level.
        /// </summary>
        private BoundingBox boundingBox;
        private DashboardComponent dashboard;
        private Texture2D stageExitTexture;
        private Model stageExitModel;

        /// <summary>
        /// The cast throws if Description has been replaced by an object that is not a
        /// StageDescription.
        /// </summary>
        public StageDescription StageDescription
        {
            get
            {
                return (StageDescription)this.Description;
            }
        }

        public int CurrentStageMembers
        {
            get { return currentStageMembers; }
            set { currentStageMembers = value; }
        }

        public StageComponent(Game g)
            : base(g)
        {
            // Set before Initialize so that StageDescription can be read as soon as the component
            // exists.
            this.Description = new StageDescription();

            // The array has two slots, so the team constants TEAM_SPICE and TEAM_SKUNK must be 0
            // and 1 or these lines throw IndexOutOfRangeException.
            this.enemyPositions = new Stack<Vector3>[2];
            this.enemyPositions[CommonDescription.CommonDescription.TEAM_SPICE] = new Stack<Vector3>();
            this.enemyPositions[CommonDescription.CommonDescription.TEAM_SKUNK] = new Stack<Vector3>();

            this.random = new Random();

            // Min starts at the largest float and Max at the smallest, so the first boundary
            // merged in CreateBoundary always replaces both. Until that happens the box is
            // inverted.
            this.boundingBox.Min.X = Single.MaxValue;
            this.boundingBox.Min.Z = Single.MaxValue;
            this.boundingBox.Max.X = Single.MinValue;
            this.boundingBox.Max.Z = Single.MinValue;
        }

        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);

            // Registers this component so other components can look it up as IStageService;
            // Dispose removes it again.
            this.Game.Services.AddService(typeof(IStageService), this);

            this.levelFactory = new LevelFactory();
            // Each key names a kind of level item, and AddLevel in AddToScreen calls the matching
            // method for every item of that kind. The methods read extra settings from the item
            // name, split on underscores.
            this.levelFactory.AddComponentAdder("Floor", CreateFloor);
            this.levelFactory.AddComponentAdder("Boundary", CreateBoundary);
            this.levelFactory.AddComponentAdder("Barracks", CreateBarracks);
            this.levelFactory.AddComponentAdder("Sky", CreateSky);
            this.levelFactory.AddComponentAdder("Barrior", CreateBarrior);
            this.levelFactory.AddComponentAdder("Exit", CreateExit);
            this.levelFactory.AddComponentAdder("Music", CreateMusic);
            this.levelFactory.AddComponentAdder("Turret", CreateTurret);

            GruntFactory grunts = GruntFactory.Instance(this.Game);
            grunts.PopulateCache();

            ExplosionFactory ef = ExplosionFactory.Instance(this.Game);
            ef.PopulateCache();
        }

        /// <summary>
        /// Replaces any stored target with pos, pushed twice. After this call, two
        /// GetLatestEnemyPosition calls return pos and the third returns false. Because the stack
        /// is cleared first, the last barracks or turret the level loads for a team wins.
        /// </summary>
        public void SetLatestEnemyPosition(int teamId, Vector3 pos)
        {
            this.enemyPositions[teamId].Clear();
            this.enemyPositions[teamId].Push(pos);
            this.enemyPositions[teamId].Push(pos);
        }

        /// <summary>
        /// Pops, so each successful call uses up one stored entry. When the stack is empty it
        /// returns false and pos stays Vector3.Zero.
        /// </summary>
        public bool GetLatestEnemyPosition(int teamId, out Vector3 pos)
        {
            pos = Vector3.Zero;
            if (this.enemyPositions[teamId].Count > 0)
            {
                pos = this.enemyPositions[teamId].Pop();
                return true;
            }

            return false;
        }

        public bool HaveLatestEnemyPosition(int teamId)
        {
            return enemyPositions[teamId].Count > 0;
        }

        /// <summary>
        /// Picks a uniform point inside the merged boundary box at Y = 0. Example: boundaries
        /// spanning X -10..10 with NextDouble 0.25 give 0.25 * 20 + (-10) = -5. The result is only
        /// meaningful after CreateBoundary has run at least once.
        /// </summary>
        public void GetRandomMapPosition(out Vector3 pos)
        {
            pos = Vector3.Zero;
            pos.X = (float)random.NextDouble() * (boundingBox.Max.X - boundingBox.Min.X) + boundingBox.Min.X;
            pos.Y = 0.0f;
            pos.Z = (float)random.NextDouble() * (boundingBox.Max.Z - boundingBox.Min.Z) + boundingBox.Min.Z;
        }

        /// <summary>
        /// The order of the steps matters. The dashboard must exist before AddLevel runs, because
        /// CreateExit writes into its description. The component adds itself to the screen last.
        /// </summary>
        public void AddToScreen(Screen sc)
        {
            // Create Camera
            CameraComponent cc = new CameraComponent(this.Game);
            CameraDescription cDesc = new CameraDescription();
            cDesc.FieldOfView = MathHelper.ToRadians(45.0f);
            IGraphicsDeviceService graphicsService = (IGraphicsDeviceService)this.Game.Services.GetService(typeof(IGraphicsDeviceService));
            cDesc.AspectRatio = graphicsService.GraphicsDevice.Viewport.AspectRatio;
            cDesc.NearPlaneDistance = 0.01f;
            cDesc.FarPlaneDistance = 200.0f;
            Vector3 campos = new Vector3(0.0f, 0.0f, 5.0f);
            cDesc.Position = campos;
            cDesc.OriginReference = campos;
            cDesc.Target = Vector3.Zero;
            cDesc.UpVector = Vector3.Up;
            cDesc.RightVector = Vector3.UnitX;

            cc.Initialize(cDesc);
            sc.Add(cc);

            IAudioEngineService audioService = (IAudioEngineService)this.Game.Services.GetService(typeof(IAudioEngineService));
            // Gives the audio engine the camera's description, presumably so 3D sound follows the
            // listener position.
            audioService.CameraDescription = cc.UpdateDescription;

            // Create particle system
            ParticleSystem.ParticleManagerComponent psc = new ParticleSystem.ParticleManagerComponent(this.Game);
            IntegrityDescription pcDesc = new IntegrityDescription();
            psc.Initialize(pcDesc);
            sc.Add(psc);

            CameraDistanceManager cdm = new CameraDistanceManager(this.Game);
            sc.Add(cdm);

            // Create projectiles
            ProjectileFactory projectiles = ProjectileFactory.Instance(this.Game);
            // Fills the projectile and weapon power-up caches before the level spawns anything
            // that may request them.
            projectiles.PopulateCache();

            WeaponPowerUpFactory wpuf = WeaponPowerUpFactory.Instance(this.Game);
            wpuf.PopulateCache();

            // Create dashboard
            DashboardDescription dsd = new DashboardDescription();
            dsd.TargetReticleSpiceTextureName = "TargetReticleSpice";
            dsd.TargetReticleSkunkTextureName = "TargetReticleSkunk";

            dsd.StageExitDescription = new StageExitDescription();
            dsd.StageExitDescription.ModelName = "Exit";
            dsd.StageExitDescription.TextureNames.Add(StageExitComponent.STAGE_EXIT_TEXTURE);
            dsd.StageExitDescription.Weight = 1000;
            dsd.StageExitDescription.World = Matrix.CreateTranslation(Vector3.Zero);

            dashboard = new DashboardComponent(this.Game);
            dashboard.Initialize(dsd);
            // Each team's order flag is an independent coin flip per stage, since Next(2) returns
            // 0 or 1.
            dashboard.SetTeamOrder(CommonDescription.CommonDescription.TEAM_SKUNK, random.Next(2) == 0);
            dashboard.SetTeamOrder(CommonDescription.CommonDescription.TEAM_SPICE, random.Next(2) == 0);
            sc.Add(dashboard);

            // Loaded here, but the fields are not read anywhere in this class.
            stageExitTexture = this.Game.Content.Load<Texture2D>(StageExitComponent.STAGE_EXIT_TEXTURE);
            stageExitModel = this.Game.Content.Load<Model>("Exit");

            // Create fog
            FogDescription fogDesc = new FogDescription();
            FogComponent fog = new FogComponent(this.Game);
            fog.Initialize(fogDesc);
            sc.Add(fog);


            // The asset name joins LevelName and StageNumber; for example "Matterhorn" and stage 2
            // give "Matterhorn2". AddLevel then calls the Create methods registered in Initialize
            // for each item.
            LevelDescription ldesc = this.Game.Content.Load<LevelDescription>(this.StageDescription.LevelName + this.StageDescription.StageNumber); 
            this.levelFactory.AddLevel(this.Game, ldesc, sc);

            PowerUpCreatorDescription pucdesc = new PowerUpCreatorDescription();
            PowerUpCreatorComponent puc = new PowerUpCreatorComponent(this.Game);
            puc.Initialize(pucdesc);
            sc.Add(puc);

            WeaponPowerUpCreatorDescription wpucdesc = new WeaponPowerUpCreatorDescription();
            // On every Matterhorn stage the creator is told to allow zero P3 weapon power-ups; all
            // other levels keep the default limit.
            if (this.StageDescription.LevelName.Equals("Matterhorn"))
            {
                wpucdesc.P3Limit = 0;
            }

            WeaponPowerUpCreatorComponent wpuc = new WeaponPowerUpCreatorComponent(this.Game);
            wpuc.Initialize(wpucdesc);
            sc.Add(wpuc);

            sc.Add(this);
        }

        /// <summary>
        /// The item name must have at least two underscore-separated parts, and the second part is
        /// the texture; otherwise sa[1] throws. The border is drawn with its own matrix, and its
        /// bounding box is merged into the map box.
        /// </summary>
        public void CreateBoundary(LevelItem li, Screen sc)
        {
            BasicComponentDescription bcDesc = new BasicComponentDescription();

            // Calculate the part's world matrix
            Matrix world = Matrix.CreateRotationX(MathHelper.ToRadians(li.Rotation.X));
            // With XNA's row-vector matrices, this product applies the X, Y and Z rotations first,
            // then the scale, then the translation. Scaling after rotating keeps the scale axes in
            // world space. The same pattern appears in every Create method.
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Y));
            world *= Matrix.CreateRotationZ(MathHelper.ToRadians(li.Rotation.Z));
            world *= Matrix.CreateScale(li.Scale);
            world *= Matrix.CreateTranslation(li.Position);
            bcDesc.World = world;
            bcDesc.Scale = li.Scale;
            char[] sep = { '_' };
            string[] sa = li.Name.Split(sep);
            bcDesc.ModelName = "Boundary";
            bcDesc.TextureNames.Add(sa[1]);
            bcDesc.Weight = 1000;

			// This second matrix is the one handed to BorderComponent. It uses a fixed (3, 1, 25)
			// scale, turns about Y by the item's Z rotation, and sits at Y 0.02, just above the
			// floor.
			world = Matrix.CreateScale(new Vector3(3, 1, 25));
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Z));
            Vector3 tempPos = li.Position;
            tempPos.Y = 0.02f;
            world *= Matrix.CreateTranslation(tempPos);
            BorderComponent bc = new BorderComponent(this.Game, world);
            bc.Initialize(bcDesc);
            sc.Add(bc);

            // Read after Initialize, which is where the component's box is available. The
            // comparisons below grow the stage box to enclose it on X and Z only.
            BoundingBox tempb = bc.MapComponentDescription.BoundingBox;

            if (this.boundingBox.Min.X > tempb.Min.X)
            {
                this.boundingBox.Min.X = tempb.Min.X;
            }

            if (this.boundingBox.Min.Z > tempb.Min.Z)
            {
                this.boundingBox.Min.Z = tempb.Min.Z;
            }

            if (this.boundingBox.Max.X < tempb.Max.X)
            {
                this.boundingBox.Max.X = tempb.Max.X;
            }

            if (this.boundingBox.Max.Z < tempb.Max.Z)
            {
                this.boundingBox.Max.Z = tempb.Max.Z;
            }
        }

        /// <summary>
        /// The name layout is kind_model_texture..._last. Example: a five-part name A_M_T1_T2_N
        /// gives model M and textures T1 and T2, because the loop stops before the final part.
        /// </summary>
        public void CreateBarrior(LevelItem li, Screen sc)
        {
            BasicComponentDescription bcDesc = new BasicComponentDescription();

            // Calculate the part's world matrix
            Matrix world = Matrix.CreateRotationX(MathHelper.ToRadians(li.Rotation.X));
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Y));
            world *= Matrix.CreateRotationZ(MathHelper.ToRadians(li.Rotation.Z));
            world *= Matrix.CreateScale(li.Scale);
            world *= Matrix.CreateTranslation(li.Position);
            bcDesc.World = world;
            bcDesc.Scale = li.Scale;
            char[] sep = { '_' };
            string[] sa = li.Name.Split(sep);
            bcDesc.ModelName = sa[1];
            for (int i = 2; i < sa.Length - 1; i++)
            {
                bcDesc.TextureNames.Add(sa[i]);
            }
            bcDesc.Weight = 1000;

            BarriorComponent bc = new BarriorComponent(this.Game);
            bc.Initialize(bcDesc);
            // Draw order 300 puts barriers, barracks and turrets after the floor and sky at 200.
            bc.DrawOrder = 300;
            sc.Add(bc);
        }
        
        /// <summary>
        /// The texture comes from the second name part. The bounding box is set from the item
        /// position plus the model's offsets, and only then is WorldUpdate called.
        /// </summary>
        public void CreateFloor(LevelItem li, Screen sc)
        {
            BasicComponentDescription bcDesc = new BasicComponentDescription();

            // Calculate the part's world matrix
            Matrix world = Matrix.CreateRotationX(MathHelper.ToRadians(li.Rotation.X));
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Y));
            world *= Matrix.CreateRotationZ(MathHelper.ToRadians(li.Rotation.Z));
            world *= Matrix.CreateScale(li.Scale);
            world *= Matrix.CreateTranslation(li.Position);
            bcDesc.World = world;

            char[] sep = { '_' };
            string[] sa = li.Name.Split(sep);
            bcDesc.TextureNames.Add(sa[1]);
            bcDesc.ModelName = "Floor";

            BasicComponent bc = new BasicComponent(this.Game);
            bc.Initialize(bcDesc);
            // These lines run after Initialize, presumably because that is where MinOffset and
            // MaxOffset are filled in from the model.
            bc.MapComponentDescription.BoundingBox.Min = li.Position + bc.MapComponentDescription.MinOffset;
            bc.MapComponentDescription.BoundingBox.Max = li.Position + bc.MapComponentDescription.MaxOffset;
            bc.DrawOrder = 200;
            bc.WorldUpdate();
            sc.Add(bc);
        }

        public void CreateSky(LevelItem li, Screen sc)
        {
            Matrix world;
            world = Matrix.CreateRotationX(MathHelper.ToRadians(li.Rotation.X));
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Y));
            world *= Matrix.CreateRotationZ(MathHelper.ToRadians(li.Rotation.Z));
            // The sky ignores li.Scale and always uses a fixed 0.7 scale.
            world *= Matrix.CreateScale(new Vector3(0.7f, 0.7f, 0.7f));
            world *= Matrix.CreateTranslation(li.Position);
            
            BasicComponentDescription bcDesc = new BasicComponentDescription();
            bcDesc.World = world;

            char[] sep = {'_'};
            String[] sa = li.Name.Split(sep);
            bcDesc.TextureNames.Add(sa[1]);
            bcDesc.ModelName = "Sky";

            BasicComponent bc = new BasicComponent(this.Game);
            bc.Initialize(bcDesc);
            bc.MapComponentDescription.BoundingBox.Min = li.Position + bc.MapComponentDescription.MinOffset;
            bc.MapComponentDescription.BoundingBox.Max = li.Position + bc.MapComponentDescription.MaxOffset;
            bc.DrawOrder = 200;
            bc.WorldUpdate();
            // Lighting is turned off so the sky is drawn at its texture colours regardless of
            // scene lights.
            bc.LightingEnabled = false;
            sc.Add(bc);
        }

        /// <summary>
        /// The name must have at least four parts: kind, team ("Spice" or "Skunk"), own texture,
        /// and opposing texture. Any other team part creates nothing. Each branch fills the team's
        /// BarracksDescription from StageDescription before initialising the component.
        /// </summary>
        public void CreateBarracks(LevelItem li, Screen sc)
        {
            char[] sep = { '_' };
            String[] sa = li.Name.Split(sep);
            
            // Calculate the part's world matrix
            Matrix world = Matrix.CreateRotationX(MathHelper.ToRadians(li.Rotation.X));
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Y));
            world *= Matrix.CreateRotationZ(MathHelper.ToRadians(li.Rotation.Z));
            world *= Matrix.CreateScale(li.Scale);
            world *= Matrix.CreateTranslation(li.Position);

            if (sa[1].Equals("Spice"))
            {
                BarracksComponent barracks = new BarracksComponent(this.Game);

                BarracksDescription bDescription = this.StageDescription.SpiceTeamDescription.BarracksDescription;
                bDescription.World = world;
                bDescription.Rotation = li.Rotation;
                bDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
                bDescription.BarracksTexture = sa[2];
                bDescription.OpposingBarracksTexture = sa[3];
                bDescription.TypeId = CommonDescription.CommonDescription.TYPE_BARRACKS_1;
                bDescription.Weight = 1000;

                barracks.Initialize(bDescription);
                barracks.DrawOrder = 300;
                sc.Add(barracks);

                // A Spice barracks becomes the Skunk team's enemy target, and the reverse in the
                // other branch, so each side starts knowing where the other's base is.
                this.SetLatestEnemyPosition(CommonDescription.CommonDescription.TEAM_SKUNK, li.Position);
            }
            else if (sa[1].Equals("Skunk"))
            {
                BarracksComponent barracks = new BarracksComponent(this.Game);

                BarracksDescription bDescription = this.StageDescription.SkunkTeamDescription.BarracksDescription;
                bDescription.World = world;
                bDescription.Rotation = li.Rotation;

                bDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
                bDescription.Weight = 1000;
                bDescription.BarracksTexture = sa[2];
                bDescription.OpposingBarracksTexture = sa[3];
                bDescription.TypeId = CommonDescription.CommonDescription.TYPE_BARRACKS_1;

                barracks.Initialize(bDescription);
                barracks.DrawOrder = 300;
                sc.Add(barracks);

                this.SetLatestEnemyPosition(CommonDescription.CommonDescription.TEAM_SPICE, li.Position);
            }
 
        }

        /// <summary>
        /// Uses the same four-part name layout and team choice as CreateBarracks, but fills the
        /// team's TurretDescription. It also overwrites the opposing team's enemy position, so
        /// loading order decides whether a barracks or a turret is the initial target.
        /// </summary>
        public void CreateTurret(LevelItem li, Screen sc)
        {
            char[] sep = { '_' };
            String[] sa = li.Name.Split(sep);

            // Calculate the part's world matrix
            Matrix world = Matrix.CreateRotationX(MathHelper.ToRadians(li.Rotation.X));
            world *= Matrix.CreateRotationY(MathHelper.ToRadians(li.Rotation.Y));
            world *= Matrix.CreateRotationZ(MathHelper.ToRadians(li.Rotation.Z));
            world *= Matrix.CreateScale(li.Scale);
            world *= Matrix.CreateTranslation(li.Position);

            if (sa[1].Equals("Spice"))
            {
                TurretComponent turret = new TurretComponent(this.Game);

                TurretDescription tDescription = this.StageDescription.SpiceTeamDescription.TurretDescription;
                tDescription.World = world;
                tDescription.Rotation = li.Rotation;
                tDescription.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;

                tDescription.TurretTexture = sa[2];
                tDescription.OpposingTurretTexture = sa[3];
                tDescription.TypeId = CommonDescription.CommonDescription.TYPE_BARRACKS_1;

                turret.Initialize(tDescription);
                turret.DrawOrder = 300;
                sc.Add(turret);

                this.SetLatestEnemyPosition(CommonDescription.CommonDescription.TEAM_SKUNK, li.Position);
            }
            else if (sa[1].Equals("Skunk"))
            {
                TurretComponent turret = new TurretComponent(this.Game);

                TurretDescription tDescription = this.StageDescription.SkunkTeamDescription.TurretDescription;
                tDescription.World = world;
                tDescription.Rotation = li.Rotation;

                tDescription.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;

                tDescription.TurretTexture = sa[2];
                tDescription.OpposingTurretTexture = sa[3];
                tDescription.TypeId = CommonDescription.CommonDescription.TYPE_BARRACKS_1;

                turret.Initialize(tDescription);
                turret.DrawOrder = 300;
                sc.Add(turret);

                this.SetLatestEnemyPosition(CommonDescription.CommonDescription.TEAM_SPICE, li.Position);
            }

        }

        /// <summary>
        /// Only records the second name part as the next stage's name on the dashboard's exit
        /// description; nothing is added to the screen. This relies on AddToScreen having created
        /// the dashboard first.
        /// </summary>
        public void CreateExit(LevelItem li, Screen sc)
        {
            char[] sep = { '_' };
            String[] sa = li.Name.Split(sep);

            this.dashboard.DashboardDescription.StageExitDescription.NextStageName = sa[1];
        }

        /// <summary>
        /// Queues a background sound whose cue name is the second name part, taken from the audio
        /// service's sound bank, as a normal-priority work item. It adds no component to the
        /// screen.
        /// </summary>
        public void CreateMusic(LevelItem li, Screen sc)
        {
            char[] sep = { '_' };
            String[] sa = li.Name.Split(sep);

            IAudioEngineService audioService = (IAudioEngineService)this.Game.Services.GetService(typeof(IAudioEngineService));

            WorkEventSoundPlayBackground pb = new WorkEventSoundPlayBackground();
            pb.ScreenManagerService = (IScreenManagerService)this.Game.Services.GetService(typeof(IScreenManagerService));
            pb.SoundBank = audioService.SoundBank;
            pb.SoundName = sa[1];
            pb.AddToWorkQueueMethod = Worker.AddNormal;
            pb.AddToQueue();
        }

        /// <summary>
        /// Unregisters IStageService so later lookups do not get a disposed stage.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.Game.Services.RemoveService(typeof(IStageService));
        }
    }
}
