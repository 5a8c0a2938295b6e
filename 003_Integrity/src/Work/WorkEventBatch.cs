/*
 * Runs a list of collected work events one after another inside a single Execute. AddWorkRequest
 * matches the AddToWorkQueue delegate, so an event whose AddToWorkQueueMethod is set to it is
 * batched here instead of going to a Worker queue.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Integrity.Utils;
using Integrity.Component;
using Integrity.GameMap;
using Integrity.Screen;

namespace Integrity.Work
{
    public class WorkEventBatch : WorkEvent
    {
        protected List<WorkEvent> batchedRequests = null;
        public AddToWorkQueue AddWorkRequest;
        public WorkEventBatch()
        {
            batchedRequests = new List<WorkEvent>();
            batchedRequests.Capacity = 100;
            AddWorkRequest = new AddToWorkQueue(AddWork);
        }
        public virtual void AddWork(WorkEvent wr)
        {
            // Marks the event queued, matching what the Worker queues see.
            wr.StateEntity.State = WorkState.IN_QUEUE_STATE;
            batchedRequests.Add(wr);
        }
        public virtual void Reset()
        {
            batchedRequests.Clear();
        }
        public override void Execute()
        {            
            // The list is not cleared after running, so the same events run again on each Execute
            // until Reset is called.
            for (int i = 0; i < batchedRequests.Count; i++)
            {
                WorkEvent wr = batchedRequests[i];
                wr.Execute();
                wr.Complete();
            }

            base.Execute();
        }
    }
}
