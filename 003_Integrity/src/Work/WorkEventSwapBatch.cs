/*
 * Double-buffers work events. AddWork sends events to a waiting list, and AddNonWaitingWorkRequest
 * goes straight into the active batchedRequests. Swap empties the active list, makes the waiting
 * list active, and keeps the emptied list as the new waiting one, so neither list is reallocated.
 */
using System.Collections.Generic;
  
namespace Integrity.Work
{
    public class WorkEventSwapBatch : WorkEventSyncBatch
    {
        private List<WorkEvent> batchedRequestsWaiting;
        
        public WorkEventSwapBatch()
            : base()
        {
            batchedRequestsWaiting = new List<WorkEvent>();
            batchedRequestsWaiting.Capacity = 100;
        }

        public override void Reset()
        {
            base.Reset();
            batchedRequestsWaiting.Clear();
        }

        public int WaitingEventCount
        {
            get { return batchedRequestsWaiting.Count; }
        }

        public override void AddWork(WorkEvent wr)
        {
            batchedRequestsWaiting.Add(wr);
        }

        public void AddNonWaitingWorkRequest(WorkEvent we)
        {
            batchedRequests.Add(we);
        }

        /// <summary>
        /// Anything still in the active list is dropped. For example, with 3 waiting and 2 active,
        /// afterward 3 are active and 0 are waiting.
        /// </summary>
        public void Swap()
        {
            batchedRequests.Clear();            
            List<WorkEvent> tempList = batchedRequests;
            batchedRequests = batchedRequestsWaiting;
            batchedRequestsWaiting = tempList;
        }
    }
}
