/*
 * A map component that registers itself on the map through the transform batcher's work queue and
 * draws a flat, scaled shadow model under itself while the shadow flag is on. Initialize wires
 * three work events into the state controller. The registration's completion either throws or adds
 * the component to the dashboard's visible list. The two camera-distance events turn the shadow
 * flag on and off. WorldUpdate recomputes the shadow's world matrix from the draw position, and
 * DrawModel renders the shadow with that matrix and then lets the shared BasicEffect hook adjust
 * each effect.
 */
using Integrity.Work;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Component;
using Integrity.GameMap;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace EldaNor.Barrior {
    public class BarriorComponent : Integrity.Component.BasicComponent {

        public BarriorComponent(Game g)
            : base(g) {
            // The register is created here with this component as its owner. Initialize later
            // supplies the map and the queue method before queuing it.
            register = new WorkEventRegister();
            register.UpdateComponent = this;
        } 

        public override void Initialize(IntegrityDescription description) {
            base.Initialize(description);
            IScreenPlayService sps = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            register.Map = sps.Map;
            registerComplete = new StateChange(RegisterComplete);
            ITransformBatcherService tbs = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
            register.AddToWorkQueueMethod = tbs.TransformBatch.AddWorkRequest;
            // The bounding box is the world translation plus the description's min and max
            // offsets. For example, translation (4,0,6) with offsets (-1,0,-1) and (1,2,1) gives a
            // box from (3,0,5) to (5,2,7).
            Vector3 tranVec = MapComponentDescription.World.Translation;
            MapComponentDescription.BoundingBox.Min = tranVec + MapComponentDescription.MinOffset;
            MapComponentDescription.BoundingBox.Max = tranVec + MapComponentDescription.MaxOffset;

            shadow = Game.Content.Load<Model>("Shadow");
            shadowTexture = Game.Content.Load<Texture2D>("ShadowTexture");
            if (shadowBones == null) {
                shadowBones = new Matrix[shadow.Bones.Count];
            }
            // A scale of 3 on X and Z and 1 on Y spreads the shadow model flat. WorldUpdate
            // applies this scale before the translation.
            shadowScaleMatrix = Microsoft.Xna.Framework.Matrix.CreateScale(3, 1, 3);            
            farDistance = new StateChange(FarDistance);
            closeDistance = new StateChange(CloseDistance);
            crossLess = new WorkEvent();
            crossLess.UpdateComponent = this;
            crossGreat = new WorkEvent();
            crossGreat.UpdateComponent = this;
            cameraDistanceEvent = new CameraDistanceEvent(this, 35, crossLess, crossGreat);
            // Each binding calls its StateChange when the event's entity reaches COMPLETE_STATE:
            // registration goes to RegisterComplete, crossLess turns the shadow on and crossGreat
            // turns it off.
            stateController.RegisterState(register.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, registerComplete));
            stateController.RegisterState(crossLess.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, closeDistance));
            stateController.RegisterState(crossGreat.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, farDistance));
            register.AddToQueue();
            WorldUpdate();
            // The box is narrowed by 0.2 on each side of X and Z only after the registration is
            // queued and WorldUpdate has run. The example box above ends as (3.2,0,5.2) to
            // (4.8,2,6.8).
            MapComponentDescription.BoundingBox.Min.X += .2f;
            MapComponentDescription.BoundingBox.Max.X -= .2f;
            MapComponentDescription.BoundingBox.Min.Z += .2f;
            MapComponentDescription.BoundingBox.Max.Z -= .2f;
            ICameraDistanceManagerService cdms = (ICameraDistanceManagerService)Game.Services.GetService(typeof(ICameraDistanceManagerService));
            cdms.Register(cameraDistanceEvent);
        }

        public void RegisterComplete() {
            // A failed registration throws. Only a success puts the barrier into the dashboard's
            // visible components.
            if (register.Success == false) {
                throw new Exception("Unable to register barrior");
            }
            EldaNor.Dashboard.IDashboardService ds = (EldaNor.Dashboard.IDashboardService)Game.Services.GetService(typeof(EldaNor.Dashboard.IDashboardService));
            ds.VisibleComponents().Add(this);
        }

        public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc) {            
            // Barriers may share a map cell with each other; any other companion is left to the
            // base rule.
            if (gmc is BarriorComponent) {
                return true;
            }
            return base.IsAcceptableCellCompanion(cell, gmc);
        }

        public override void WorldUpdate() {
            base.WorldUpdate();
            Vector3 trans = drawWorld.Translation;
            // The shadow keeps the component's X and Z but sits at a fixed Y of 0.02. For example,
            // a draw translation of (10,4,-6) gives scale(3,1,3) followed by a translation to
            // (10,0.02,-6).
            trans.Y = .02f;
            shadowWorld = shadowScaleMatrix * Matrix.CreateTranslation(trans);
        }

        protected override void DrawModel() {
            base.DrawModel();
            if (drawShadow) {
                shadow.CopyAbsoluteBoneTransformsTo(shadowBones);
                foreach (ModelMesh mesh in shadow.Meshes) {
                    foreach (Effect effect in mesh.Effects) {
                        // Every effect on the shadow model is cast to BasicEffect, and the cast
                        // throws if the model carries another effect type.
                        BasicEffect b = (BasicEffect)effect;
                        b.EnableDefaultLighting();
                        if (shadowTexture != null) {
                            b.TextureEnabled = true;
                            b.Texture = shadowTexture;
                        }
                        b.World = shadowWorld;
                        b.View = cameraDescription.View;
                        b.Projection = cameraDescription.Projection;
                        // The shared hook adjusts the effect last, after world, view and
                        // projection are set. FogComponent installs a hook that turns on fog.
                        if (BasicComponent.UpdateBasicEffect != null) {
                            BasicComponent.UpdateBasicEffect(b);
                        }
                    }
                    mesh.Draw();
                }
            }
        }

        public void FarDistance() {
            // The event is put back to idle once its completion is handled, so the same binding
            // can fire again on a later crossing.
            crossGreat.StateEntity.State = WorkState.IDLE_STATE;
            drawShadow = false;
        }

        public void CloseDistance() {
            crossLess.StateEntity.State = WorkState.IDLE_STATE;
            drawShadow = true;
        }

        private WorkEventRegister register;
        private StateChange registerComplete;
        private bool drawShadow;
        private Model shadow;
        private Texture2D shadowTexture;
        private Matrix[] shadowBones;
        private Matrix shadowWorld;
        private Matrix shadowScaleMatrix;
        private StateChange farDistance;
        private StateChange closeDistance;
        private CameraDistanceEvent cameraDistanceEvent;
        private WorkEvent crossLess;
        private WorkEvent crossGreat;
    }
}
