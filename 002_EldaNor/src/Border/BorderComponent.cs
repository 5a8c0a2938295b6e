/*
 * Places a border piece on the game map and draws an extra shadow model under it only while the
 * camera is near. The constructor builds a register work event, plus two events handed to a
 * CameraDistanceEvent with a 50.0f threshold. Initialize wires the register event to the map and
 * the transform batcher, binds each event's completion to a handler in the state controller,
 * queues registration, and registers with the distance manager and the dashboard. The distance
 * handlers flip drawShadow, and DrawModel reads it each frame. A failed registration throws in
 * RegisterComplete.
 */
using System;
using Integrity.Component;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Work;
using Integrity.GameMap;
using Integrity.Screen;
using Integrity.Utils;
using EldaNor.ParticleSystem;
using EldaNor.Stage;
using EldaNor.Dashboard;

namespace EldaNor.Border
{
    /*
     * This class's main purpose is to register a border component to a map to 
     * exists in the game map snake. I needed a no particular reason type of 
     * map component to do this because border components are only common components
     * that only exist on a few areas of the map.
     * 
     */

    public class BorderComponent : BasicComponent
    {
        /// <summary>
        /// Queued once from Initialize; when it completes, the state controller calls
        /// RegisterComplete, which checks Success.
        /// </summary>
        private WorkEventRegister register;
        private StateChange registerComplete;

        private Model shadow;
        private Texture2D shadowTexture;
        /// <summary>
        /// Scratch array for the shadow model's bone transforms, sized to its bone count in
        /// Initialize and reused on every draw.
        /// </summary>
        private Matrix[] shadowBones;
        /// <summary>
        /// Set only in the constructor, so the shadow keeps the matrix it was built with.
        /// </summary>
        private Matrix shadowWorld;

        private StateChange farDistance;
        private StateChange closeDistance;
        private CameraDistanceEvent cameraDistanceEvent;
        private WorkEvent crossLess;
        private WorkEvent crossGreat;

        /// <summary>
        /// Starts false, so no shadow is drawn until CloseDistance has run.
        /// </summary>
        private bool drawShadow;


        public BorderComponent(Game g, Matrix sm)
            : base(g)
        {
            register = new WorkEventRegister();
            register.UpdateComponent = this;
            shadowWorld = sm;

            farDistance = new StateChange(FarDistance);
            closeDistance = new StateChange(CloseDistance);


            crossLess = new WorkEvent();
            crossLess.UpdateComponent = this;


            crossGreat = new WorkEvent();
            crossGreat.UpdateComponent = this;

            // crossLess completing leads to CloseDistance and crossGreat to FarDistance, through
            // the bindings made in Initialize.
            cameraDistanceEvent = new CameraDistanceEvent(this, 50.0f, crossLess, crossGreat);

        }

        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);

            IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            register.Map = screenPlayService.Map;

            registerComplete = new StateChange(RegisterComplete);

            ITransformBatcherService cbs = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            register.AddToWorkQueueMethod = cbs.TransformBatch.AddWorkRequest;


            // The bounding box is the world translation plus the description's offsets; for
            // example, translation (10,0,5) with MinOffset (-1,0,-1) gives Min (9,0,4).
            Vector3 v = MapComponentDescription.World.Translation;
            MapComponentDescription.BoundingBox.Min = v + MapComponentDescription.MinOffset;
            MapComponentDescription.BoundingBox.Max = v + MapComponentDescription.MaxOffset;

            shadow = Game.Content.Load<Model>("Shadow");            
            shadowTexture = Game.Content.Load<Texture2D>("ShadowTextureBorder");

            if (shadowBones == null)
            {
                shadowBones = new Matrix[shadow.Bones.Count];
            }

            //Register
            this.stateController.RegisterState(register.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.registerComplete));

            //Far, close
            this.stateController.RegisterState(crossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.closeDistance));
            // The bindings are in place before the register event is queued and before the
            // distance event is handed to its manager below.
            this.stateController.RegisterState(crossGreat.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.farDistance));

            //add to the register queue
            register.AddToQueue();
            WorldUpdate();

            ICameraDistanceManagerService cameraDistanceService = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
            cameraDistanceService.Register(this.cameraDistanceEvent);           


            EldaNor.Dashboard.IDashboardService dashboardService = (EldaNor.Dashboard.IDashboardService)Game.Services.GetService(typeof(EldaNor.Dashboard.IDashboardService));
            dashboardService.VisibleComponents().Add(this);            

        }

        public void RegisterComplete()
        {
            // A failed registration is turned into an exception instead of leaving the border
            // silently off the map.
            if (!register.Success)
            {
                throw new Exception("Unable to register barrior");
            }
        }        

        public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc)
        {
            // Two border pieces may share a map cell; any other companion falls back to the base
            // rule.
            if (gmc is BorderComponent) return true;

            return base.IsAcceptableCellCompanion(cell, gmc);
        }

        public override void WorldUpdate()
        {
            base.WorldUpdate();
        }

        protected override void DrawModel()
        {
            base.DrawModel();

            if (drawShadow)
            {
                shadow.CopyAbsoluteBoneTransformsTo(shadowBones);

                foreach (ModelMesh m in shadow.Meshes)
                {
                    foreach (Effect e in m.Effects)
                    {
                        // The cast requires every effect on the shadow model to be a BasicEffect;
                        // any other effect type throws InvalidCastException here.
                        BasicEffect b = (BasicEffect)e;
                        b.EnableDefaultLighting();

                        if (shadowTexture != null)
                        {
                            b.TextureEnabled = true;
                            b.Texture = shadowTexture;
                        }

                        b.World = this.shadowWorld;
                        b.View = cameraDescription.View;
                        b.Projection = cameraDescription.Projection;

                        if (BasicComponent.UpdateBasicEffect != null)
                        {
                            BasicComponent.UpdateBasicEffect(b);
                        }
                    }

                    m.Draw();
                }
            }
        }


        /// <summary>
        /// Handles crossGreat completing: it sets that event back to idle and hides the shadow.
        /// CloseDistance does the same for crossLess and shows the shadow.
        /// </summary>
        public void FarDistance()
        {
            this.crossGreat.StateEntity.State = WorkState.IDLE_STATE;
            drawShadow = false;
        }

        public void CloseDistance()
        {
            this.crossLess.StateEntity.State = WorkState.IDLE_STATE;
            drawShadow = true;
        }

    }
}
