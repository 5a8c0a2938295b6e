/*
 * Base unit of work handed to worker queues, plus a work event that fires callbacks when a
 * component's distance from the camera crosses a threshold. A WorkEvent is queued through its
 * AddToWorkQueueMethod delegate and then run by calling Execute followed by Complete. Complete
 * marks the event complete and counts the update on its owning component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Component;
using Integrity.Utils;

namespace Integrity.Work
{
    public class WorkEvent    
    {   
        public UpdateComponent UpdateComponent { get; set; }
        private StateEntity stateEntity = null;
        public AddToWorkQueue AddToWorkQueueMethod {get; set; }
        public StateEntity StateEntity { get { return stateEntity; } }
        public WorkEvent()
        {
            stateEntity = new WorkState();            
        }
        public void AddToQueue()
        {
            StateEntity.State = WorkState.IN_QUEUE_STATE;
            // AddToWorkQueueMethod must be set before this call, for example to Worker.AddNormal
            // or a batch's AddWorkRequest.
            AddToWorkQueueMethod(this);
        }
        public virtual void Execute()
        {
        }
        public virtual void Complete()
        {
            StateEntity.State = WorkState.COMPLETE_STATE;
            if (UpdateComponent != null)
            {
                // Complete can run on worker threads while the component resets UpdateCount in
                // Update, so the increment is atomic.
                Interlocked.Increment(ref UpdateComponent.UpdateCount);
            }
        }
    }

    // Work event that detects if the distance from the camera to the signed focal component has been breached
    public class WorkEventCameraDistance : WorkEvent
    {
        public ICameraService CameraService;
        private List<CameraDistanceEvent> cameraEvents;

        public WorkEventCameraDistance()
        {
            cameraEvents = new List<CameraDistanceEvent>();
        }

        public override void Execute()
        {
            for (int i = 0; i < cameraEvents.Count; i++)
            {
                CameraDistanceEvent cde = cameraEvents[i];

                Vector3 worldTranslate = cde.Component.MapComponentDescription.World.Translation;
                float distance = GeometryHelper.Distance(ref CameraService.DrawDescription.Position, ref worldTranslate);

                // The comparisons are strict. With threshold 10, going from 9 to 11 fires
                // CrossGreaterThan and going from 11 to 9 fires CrossLessThan. A stored previous
                // distance of exactly 10 fires neither.
                if (distance > cde.DistanceThreshold && cde.PreviousDistance < cde.DistanceThreshold)
                {
                    // Crossed the threshold, however slight
                    cde.CrossGreaterThan.Execute();
                    // The crossing event is run and completed inline on this thread, not queued.
                    cde.CrossGreaterThan.Complete();
                }
                else if (distance < cde.DistanceThreshold && cde.PreviousDistance > cde.DistanceThreshold)
                {
                    // Crossed the threshold, however slight
                    cde.CrossLessThan.Execute();
                    cde.CrossLessThan.Complete();
                }

                // Stored for every event whether or not it fired, so each crossing fires once.
                cameraEvents[i].PreviousDistance = distance;

            }

            base.Execute();
        }

        public void Register(CameraDistanceEvent cde)
        {
            cameraEvents.Add(cde);
        }

        public void UnRegister(CameraDistanceEvent cde)
        {
            cameraEvents.Remove(cde);
        }
    }
}
