using Integrity.Component;
using Integrity.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace EldaNor.ParticleSystem {
    /// <summary>
    /// Component for encapsulating aspects of the particle system.
    /// </summary>
    public class ParticleManagerComponent : DrawComponent, IParticleManagerService {
        // Load in Skunk and Spice smoke 
        public static readonly int TYPE_SPAWN_SPICE = 0;
        /// <summary>
        /// Each constant is an index into configFileNames and particleSystems, so its value must match
        /// the position of its config name in that array.
        /// </summary>
        public static readonly int TYPE_SPAWN_SKUNK = 1;
        public static readonly int TYPE_BARRACKS_SPICE = 2;
        public static readonly int TYPE_BARRACKS_SKUNK = 3;
        public static readonly int TYPE_SPAWN_GIFT = 4;
        public static readonly int TYPE_SPAWN_EXIT = 5;
        public static readonly int TYPE_SKUNK_TITLE = 6;
        public static readonly int TYPE_SPICE_TITLE = 7;
        public static readonly int TYPE_PROJECTILE_SKUNK = 8;
        public static readonly int TYPE_PROJECTILE_SPICE = 9;
        public static readonly int TYPE_EXPLOSION_SKUNK = 10;
        public static readonly int TYPE_EXPLOSION_SKUNK2 = 11;
        public static readonly int TYPE_EXPLOSION_SKUNK3 = 12;
        public static readonly int TYPE_EXPLOSION_SPICE = 13;
        public static readonly int TYPE_EXPLOSION_SPICE2 = 14;
        public static readonly int TYPE_EXPLOSION_SPICE3 = 15;
        public static readonly int TYPE_EXPLOSION_SMOKE_SKUNK = 16;
        public static readonly int TYPE_EXPLOSION_SMOKE_SKUNK2 = 17;
        public static readonly int TYPE_EXPLOSION_SMOKE_SKUNK3 = 18;
        public static readonly int TYPE_EXPLOSION_SMOKE_SPICE = 19;
        public static readonly int TYPE_EXPLOSION_SMOKE_SPICE2 = 20;
        public static readonly int TYPE_EXPLOSION_SMOKE_SPICE3 = 21;

        /// <summary>
        /// Filenames of configs for the ParticleSystems.
        /// </summary>
        private static readonly string[] configFileNames =
            {
                "SpawnSmokeSpice",
                "SpawnSmokeSkunk",
                "BarracksSmokeSpice",
                "BarracksSmokeSkunk",
                "SpawnSmokeGift",
                "SpawnSmokeExit",
                "SpawnSmokeSkunkTitle",
                "SpawnSmokeSpiceTitle",
                "ProjectileSmokeSkunk",
                "ProjectileSmokeSpice",
                "ExplosionSettingsSkunk",
                "ExplosionSettingsSkunk2",
                "ExplosionSettingsSkunk3",
                "ExplosionSettingsSpice",
                "ExplosionSettingsSpice2",
                "ExplosionSettingsSpice3",
                "ExplosionSmokeSettingsSkunk",
                "ExplosionSmokeSettingsSkunk2",
                "ExplosionSmokeSettingsSkunk3",
                "ExplosionSmokeSettingsSpice",
                "ExplosionSmokeSettingsSpice2",
                "ExplosionSMokeSettingsSpice3"
            };

        /// <summary>
        /// Instances of the used particle systems.
        /// </summary>
        private ParticleSystem[] particleSystems;
        /// <summary>
        /// Camera description.
        /// </summary>
        private CameraDescription cameraDescription;
        /// <summary>
        /// Screen manager service.
        /// </summary>
        private IScreenManagerService screenManagerService;

        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="g">Monogame object reference</param>
        public ParticleManagerComponent(Game g) : base(g) {
            Description = new IntegrityDescription();

            // One particle system is created per config name, and all content is loaded at
            // construction, before Initialize runs.
            particleSystems = new ParticleSystem[configFileNames.Length];
            for(int i = 0; i < configFileNames.Length; i++) {
                particleSystems[i] = new ParticleSystem(g, g.Content, configFileNames[i]);
                particleSystems[i].LoadContent(g);
            }
           
            // A high draw order puts particles late in the draw sequence, over most of the scene.
            DrawOrder = 100000;
            UpdateCount = 1;
            // The service is registered in the constructor, so explosions can look it up as soon
            // as this component exists.
            AddServices();
        }

        /// <summary>
        /// Initialize the component.
        /// </summary>
        /// <param name="d">Component description</param>
        public override void Initialize(IntegrityDescription d) {
            base.Initialize(d);
            ICameraService camService = (ICameraService)Game.Services.GetService(typeof(ICameraService));
            cameraDescription = camService.DrawDescription;
            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
        }

        /// <summary>
        /// Add self to services.
        /// </summary>
        public override void AddServices() {
            base.AddServices();
            Game.Services.AddService(typeof(IParticleManagerService), this);
        }

        /// <summary>
        /// Remove self from services.
        /// </summary>
        public override void RemoveServices() {
            base.RemoveServices();
            Game.Services.RemoveService(typeof(IParticleManagerService));
        }


        /// <summary>
        /// Cleanup resources.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            // Unregisters the service so later lookups do not return a disposed manager.
            RemoveServices();
        }

        /// <summary>
        /// Add particles to be drawn and updated.
        /// </summary>
        /// <param name="type">Index of type of particles to add.</param>
        /// <param name="count">Number of particles to add.</param>
        /// <param name="position">Position of particles.</param>
        public void AddParticle(int type, int count, ref Microsoft.Xna.Framework.Vector3 position) {
            // There is no bounds check: type must be a valid index into particleSystems, and a count of
            // zero or less adds nothing.
            for (int i = 0; i < count; i++)
                particleSystems[type].AddParticle(position, Microsoft.Xna.Framework.Vector3.Zero);
        }

        /// <summary>
        /// Update timer callback.
        /// </summary>
        public override void Update() {
            base.Update();
            // UpdateCount is set back to 1 on every update so the component keeps getting updated
            // each cycle.
            UpdateCount = 1;
            for (int i = 0; i < configFileNames.Length; i++)
                particleSystems[i].Update(screenManagerService.UpdateTime);
        }

        /// <summary>
        /// Draw timer callback.
        /// </summary>
        public override void Draw() {
            base.Draw();
            for (int i = 0; i < configFileNames.Length; i++) {
                // The camera matrices are read fresh on every draw because the camera description
                // changes as the camera moves.
                particleSystems[i].SetCamera(cameraDescription.View, cameraDescription.Projection);
                particleSystems[i].Draw(Game);
            }
        }
    }
}
