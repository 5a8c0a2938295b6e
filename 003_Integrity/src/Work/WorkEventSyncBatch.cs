using Integrity.Utils;

namespace Integrity.Work
{
    /// <summary>
    /// An example of a syncronous event batch.  This is needed for
    /// when you want a one event to sync to multiple events.
    /// </summary>
    public class WorkEventSyncBatch : WorkEventBatch
    {
        /// <summary>
        /// Determine whether to sync after events are executed.
        /// </summary>
        public bool SyncOnExecute;

        /// <summary>
        /// Nothing is done in this constructor at the moment.  Calls
        /// the default constructor.
        /// </summary>
        public WorkEventSyncBatch()
        {
        }
        /// <summary>
        /// Goes through each event in the batch and calls execute.  If
        /// the SyncOnExecute flag is set, then sync is called.
        /// </summary>
        public override void Execute()
        {
            for (int i = 0; i < batchedRequests.Count; i++)
            {
                WorkEvent we = batchedRequests[i];
                // Every event in the batch executes before any of them completes.
                we.Execute();
            }
            if (SyncOnExecute)
            {
                // Without SyncOnExecute, completion waits for an explicit Sync call.
                Sync();
            }
        }
        /// <summary>
        /// Calls complete for every event in the batch.
        /// </summary>
        public void Sync()
        {
            for (int i = 0; i < batchedRequests.Count; i++)
            {
                WorkEvent we = batchedRequests[i];
                // Events complete in batch order. Calling Sync again calls Complete on each of
                // them again.
                we.Complete();
            }
        }
    }
}
