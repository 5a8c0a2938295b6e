using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Integrity.Utils;
using Integrity.Work;

namespace Integrity.Component
{
    /// <summary>
    /// A class that connects work events to a distance measurement between
    /// the MapComponent associated with CameraDistanceEvent and the
    /// camera.  If the camera distance crosses the CameraDistanceEvent's
    /// threshold then the work event associated with crossing the threshold
    /// is executed towards or away from the camera.
    /// 
    /// Instead of checking just based upon time, this method checks whether an event should 
    /// be processed based on the change of distance between the camera and
    /// the Map Component who is the listener in this case.  Different MapComponents
    /// may have their own events to run on the component that is listening.
    /// </summary>
    public class CameraDistanceManager : UpdateComponent, ICameraDistanceManagerService
    {
        /// <summary>
        /// The work event that determines whether the distance between the
        /// CameraDistanceEvent's MapComponent and the camera have changed
        /// since the last update -- event processed.
        /// </summary>
        private WorkEventCameraDistance workEventCameraDistance;
        /// <summary>
        /// State change delegate to register or unregister additional
        /// CameraDistanceEvents that may have been added while the work event
        /// was executing.
        /// </summary>
        private StateChange cameraDistanceComplete;
        /// <summary>
        /// List of additional register events.
        /// </summary>
        private List<CameraDistanceEvent> registerList, unRegisterList;
        /// <summary>
        /// Sets up the camera distance work event, queues it and adds
        /// this manager to the game services.
        /// </summary>
        /// <param name="g">The game.</param>
        public CameraDistanceManager(Microsoft.Xna.Framework.Game g)
            : base(g)
        {
            registerList = new List<CameraDistanceEvent>();
            unRegisterList = new List<CameraDistanceEvent>();
            cameraDistanceComplete = CameraDistanceComplete;

            workEventCameraDistance = new WorkEventCameraDistance();
            workEventCameraDistance.UpdateComponent = this;
            // ICameraService must be registered before this manager is built, or CameraService
            // stays null.
            workEventCameraDistance.CameraService = (ICameraService)g.Services.GetService(typeof(ICameraService));
            workEventCameraDistance.AddToWorkQueueMethod = Worker.AddNormal;
            
            // CameraDistanceComplete runs each time the work event reaches COMPLETE_STATE.
            stateController.RegisterState(workEventCameraDistance.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, cameraDistanceComplete));

            // Distance checks start at construction, and the service is also registered here.
            workEventCameraDistance.AddToQueue();
            g.Services.AddService(typeof(ICameraDistanceManagerService), this);
        }

        /// <summary>
        /// Dispose method to remove the service from the game
        /// object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Removes the service added in the constructor.
            Game.Services.RemoveService(typeof(ICameraDistanceManagerService));
        }
        
        /// <summary>
        /// The work event has been completed so that additional
        /// CameraDistanceEvents can be added or removed.
        /// </summary>
        public void CameraDistanceComplete()
        {
            // Register before you unregister in case there
            // are overlaps.
            for (int i = 0; i < registerList.Count; i++)
            {
                // Pending changes are applied only here, between runs, so the registered set never
                // changes while the work event executes. An event in both lists ends up
                // unregistered.
                workEventCameraDistance.Register(registerList[i]);
            }

            registerList.Clear();

            for (int i = 0; i < unRegisterList.Count; i++)
            {
                workEventCameraDistance.UnRegister(unRegisterList[i]);
            }

            // Requeueing after each completion keeps the check running.
            unRegisterList.Clear();
            // Continue waiting for another Update.
            workEventCameraDistance.AddToQueue();
        }
        /// <summary>
        /// Adds a CameraDistanceEvent to the work event.
        /// </summary>
        /// <param name="cde">The event to add.</param>
        public void Register(CameraDistanceEvent cde)
        {
            // Takes effect only after the current run completes.
            registerList.Add(cde);
        }

        /// <summary>
        /// Removes a CameraDistanceEvent from the work event.
        /// </summary>
        /// <param name="cde">The event to remove.</param>
        public void UnRegister(CameraDistanceEvent cde)
        {
            // Takes effect only after the current run completes.
            unRegisterList.Add(cde);
        }
    }

    /// <summary>
    /// An event class that has an event to occur based upon crossing
    /// distance thresholds.
    /// </summary>
    public class CameraDistanceEvent
    {
        /// <summary>
        /// The component we are tracking the distance to determine whether it is
        /// ok to call the events based upon crossing distance thresholds.
        /// </summary>
        public MapComponent Component;
        /// <summary>
        /// The previous distance.  Used to calculate whether events
        /// associated with crossing the distance threshold happen.
        /// </summary>
        public float PreviousDistance;
        /// <summary>
        /// The distance that must be crossed to call the associated event.
        /// </summary>
        public float DistanceThreshold;
        /// <summary>
        /// The event to call should the distance cross the threshold towards
        /// the camera.
        /// </summary>
        public WorkEvent CrossLessThan;
        /// <summary>
        /// The event to call should the distance cross the threshold away
        /// from the camera.
        /// </summary>
        public WorkEvent CrossGreaterThan;

        /// <summary>
        /// Instantiator
        /// </summary>
        public CameraDistanceEvent()
        { 
        }
        /// <summary>
        /// An instantiator for an edge case where the camera is being
        /// initialized and the previous distance is impossible to know.
        /// It is set to the max in this constructor..
        /// </summary>
        /// <param name="c">The MapComponent to track.</param>
        /// <param name="dt">The distance threshold.</param>
        /// <param name="crossLess">The event when camera is approaching the threshold.</param>
        /// <param name="crossGreat">The event when camera is going away from the threshold.</param>
        public CameraDistanceEvent(MapComponent c, float dt, WorkEvent crossLess, WorkEvent crossGreat)
        {
            this.Component = c;
            this.DistanceThreshold = dt;
            this.CrossLessThan = crossLess;
            this.CrossGreaterThan = crossGreat;
            // float.MaxValue stands for no previous measurement, so any first distance is smaller.
            // The parameterless constructor leaves PreviousDistance at 0.
            this.PreviousDistance = float.MaxValue;
        }
    }
}
