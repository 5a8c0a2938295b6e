/*
 * Keeps two camera descriptions: an update one, held as the component's Description and written by
 * a camera-target work event, and a separate draw copy. Follow gives that work event a queue
 * callback, a target and the current map, then queues it. When the event's state entity reaches
 * COMPLETE_STATE, the registered binding calls TargetComplete. TargetComplete sets the event back
 * to idle and copies the finished view, projection, position, right vector and frustum into the
 * draw copy. The work event receives the update description only in Initialize, so Initialize must
 * run before Follow.
 */
using Microsoft.Xna.Framework;
using Integrity.Work;
using Integrity.Utils;
using IntegrityLevel;
using Integrity.Screen;
  
namespace Integrity.Component
{
    public class Camera : UpdateComponent, ICameraService
    {
        /// <summary>
        /// Changes only in Initialize and UpdateDrawDescription, so it keeps the last completed
        /// camera state while the work event writes into the update description.
        /// </summary>
        private CameraDescription drawDescription;
        public CameraDescription UpdateDescription
        {
            // The cast succeeds only while Description holds a CameraDescription, which the
            // constructor assigns.
            get { return (CameraDescription)Description; }
        }
        public CameraDescription DrawDescription
        {
            get { return drawDescription; }
        }
        protected WorkEventCameraTarget workEventTarget;
        private StateChange targetComplete;
        private MapComponent collisionTestComponent;
        public MapComponent CollisionTestComponent
        {
            get { return collisionTestComponent; }
        }

        public Camera(Game g)
            : base(g)
        {
            drawDescription = new CameraDescription();
            targetComplete = new StateChange(TargetComplete);

            workEventTarget = new WorkEventCameraTarget(g);
            workEventTarget.UpdateComponent = this;

            // When the work event's state entity enters COMPLETE_STATE, the state controller calls
            // TargetComplete through this binding.
            stateController.RegisterState(workEventTarget.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, targetComplete));
            Game.Services.AddService(typeof(ICameraService), this);
            Description = new CameraDescription();

            // A small box from -0.1 to 0.1 on each axis around the camera, handed to the work
            // event for its collision tests.
            collisionTestComponent = new MapComponent(g);
            collisionTestComponent.MapComponentDescription.MinOffset = new Vector3(-0.1f, -0.1f, -0.1f);
            collisionTestComponent.MapComponentDescription.MaxOffset = new Vector3(0.1f, 0.1f, 0.1f);
            workEventTarget.CollisionTestComponent = collisionTestComponent;
        }

        public override void Dispose()
        {            
            base.Dispose();
            Game.Services.RemoveService(typeof(ICameraService));
        }

        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);
            // Back to idle, so a later Follow can queue the event again.
            workEventTarget.StateEntity.State = WorkState.IDLE_STATE;
            // Each Update call comes before its copy, so the draw description starts with the same
            // projection and view as the update one.
            UpdateDescription.UpdateProjection();
            drawDescription.Projection = UpdateDescription.Projection;
            UpdateDescription.UpdateView();
            drawDescription.View = UpdateDescription.View;

            workEventTarget.Description = UpdateDescription;
            UpdateCount = 0;
        }

        public virtual void Follow(WorkEventBatch batchEvent, IFollowable target)
        {
            // Needs an IScreenPlayService registered in Game.Services; without one, reading Map
            // throws a NullReferenceException.
            workEventTarget.AddToWorkQueueMethod = batchEvent.AddWorkRequest;
            workEventTarget.Target = target;
            IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
            workEventTarget.Map = screenPlayService.Map;
            workEventTarget.AddToQueue();
        }    
    
        public void TargetComplete()      
        {
            workEventTarget.StateEntity.State = WorkState.IDLE_STATE;
            UpdateDrawDescription();
        }

        public void UpdateDrawDescription()
        {            
            // Matrix and Vector3 are structs, so these copies are not changed by later writes to
            // the update description.
            drawDescription.View = UpdateDescription.View;
            drawDescription.RightVector = UpdateDescription.RightVector;
            drawDescription.Position = UpdateDescription.Position;
            drawDescription.Projection = UpdateDescription.Projection;
            drawDescription.BoundingFrustum.Matrix = UpdateDescription.BoundingFrustum.Matrix;            
        }
    }
}
