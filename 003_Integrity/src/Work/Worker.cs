/*
 * Work dispatcher with four shared priority queues. Static Add methods enqueue a WorkEvent under a
 * lock on its queue and signal that queue's AutoResetEvent. Each Worker is bound to one priority.
 * Its ThreadRun loop dequeues events, runs Execute then Complete, and waits on the event when the
 * queue is empty. The queues and events are created by the first Worker constructed and shared by
 * all workers of a priority, so a Worker must exist before any Add method is called.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Integrity.Work
{
    public class Worker
    {
        /// <summary>
        /// Static, so every worker of a priority drains the same queue.
        /// </summary>
        private static Queue<WorkEvent> highestPriorityRequests = null;
        private static Queue<WorkEvent> aboveNormalPriorityRequests = null;
        private static Queue<WorkEvent> normalPriorityRequests = null;
        private static Queue<WorkEvent> belowNormalPriorityRequests = null;

        /// <summary>
        /// A Set with no waiting thread leaves the event signalled, so a request added between the
        /// empty check and WaitOne is not missed. Each Set releases one waiting worker.
        /// </summary>
        private static AutoResetEvent highestPriorityWaitHandle;
        private static AutoResetEvent aboveNormalPriorityWaitHandle;
        private static AutoResetEvent normalPriorityWaitHandle;
        private static AutoResetEvent belowNormalPriorityWaitHandle;

        /// <summary>
        /// Delegates matching AddToWorkQueue, to be assigned to WorkEvent.AddToWorkQueueMethod;
        /// avatar animations use AddNormal.
        /// </summary>
        public static AddToWorkQueue AddHighest = AddHighestPriorityRequest;
        public static AddToWorkQueue AddAboveNormal = AddAboveNormalPriorityRequest;
        public static AddToWorkQueue AddNormal = AddNormalPriorityRequest;
        public static AddToWorkQueue AddBelowNormal = AddBelowNormalPriorityRequest;

        private Queue<WorkEvent> workRequestList;

        private bool exitFlag;
        /// <summary>
        /// Becomes true only after ThreadRun has left its loop and cleared the queue.
        /// </summary>
        public bool DoneFlag { get { return doneFlag; } }

        private int processor = 0;
        private AutoResetEvent waitHandle = null;
        private bool doneFlag = false;
        public Worker(int priority, int processor)
        {
            this.processor = processor;
            // Each queue and its event are created once, by the first Worker constructed.
            if (highestPriorityRequests == null)
            {
                highestPriorityRequests = new Queue<WorkEvent>();
                highestPriorityWaitHandle = new AutoResetEvent(false);
            }
            if (aboveNormalPriorityRequests == null)
            {
                aboveNormalPriorityRequests = new Queue<WorkEvent>();
                aboveNormalPriorityWaitHandle = new AutoResetEvent(false);
            }
            if (normalPriorityRequests == null)
            {
                normalPriorityRequests = new Queue<WorkEvent>();
                normalPriorityWaitHandle = new AutoResetEvent(false);
            }
            if (belowNormalPriorityRequests == null)
            {
                belowNormalPriorityRequests = new Queue<WorkEvent>();
                belowNormalPriorityWaitHandle = new AutoResetEvent(false);
            }

            exitFlag = false;
            doneFlag = false;
            // Any priority other than the four WorkerPriority values leaves
            // workRequestList and waitHandle null, and ThreadRun then fails.
            switch (priority)
            {
                case WorkerPriority.HIGHEST_PRIORITY:
                    {
                        workRequestList = highestPriorityRequests;
                        waitHandle = highestPriorityWaitHandle;
                        break;
                    }
                case WorkerPriority.ABOVE_NORMAL_PRIORITY:
                    {
                        workRequestList = aboveNormalPriorityRequests;
                        waitHandle = aboveNormalPriorityWaitHandle;
                        break;
                    }
                case WorkerPriority.NORMAL_PRIORITY:
                    {
                        workRequestList = normalPriorityRequests;
                        waitHandle = normalPriorityWaitHandle;
                        break;
                    }
                case WorkerPriority.BELOW_NORMAL_PRIORITY:
                    {
                        workRequestList = belowNormalPriorityRequests;
                        waitHandle = belowNormalPriorityWaitHandle;
                        break;
                    }
            }
        }
        public bool ExitFlag
        {
            get { return exitFlag; }
            set { exitFlag = value; }
        }
        /// <summary>
        /// Stopping a worker takes setting ExitFlag and then calling this, so a blocked ThreadRun
        /// wakes and sees the flag. The event is shared, so the release may go to another worker of
        /// the same priority.
        /// </summary>
        public void Wakeup()
        {
            waitHandle.Set();
        }
        /// <summary>
        /// Returns null on an empty queue instead of waiting. The PROCESSING state is set while the
        /// lock is still held.
        /// </summary>
        public WorkEvent GetNextPriorityRequest(Queue<WorkEvent> requestList)
        {
            lock (requestList)
            {
                if (requestList.Count > 0)
                {
                    WorkEvent request = requestList.Dequeue();
                    request.StateEntity.State = WorkState.PROCESSING_STATE;
                    return request;
                }
            }
            return null;
        }
        public static void AddHighestPriorityRequest(WorkEvent request)
        {
            lock (highestPriorityRequests)
            {
                highestPriorityRequests.Enqueue(request);
            }
            // Signalled after the lock is released, waking one worker waiting on this priority.
            highestPriorityWaitHandle.Set();
        }
        public static void AddAboveNormalPriorityRequest(WorkEvent request)
        {
            lock (aboveNormalPriorityRequests)
            {
                aboveNormalPriorityRequests.Enqueue(request);
            }
            aboveNormalPriorityWaitHandle.Set();
        }
        public static void AddNormalPriorityRequest(WorkEvent request)
        {
            lock (normalPriorityRequests)
            {
                normalPriorityRequests.Enqueue(request);
            }
            normalPriorityWaitHandle.Set();
        }
        public static void AddBelowNormalPriorityRequest(WorkEvent request)
        {
            lock (belowNormalPriorityRequests)
            {
                belowNormalPriorityRequests.Enqueue(request);
            }
            belowNormalPriorityWaitHandle.Set();
        }
        /// <summary>
        /// Handle all requests in this worker's queue.
        /// </summary>
        public void ThreadRun()
        {
            WorkEvent request;
            request = null;
            while (!exitFlag)
            {
                request = GetNextPriorityRequest(workRequestList);

                if (request == null)
                {
                    // Blocks until an Add method or Wakeup signals this priority, then loops to
                    // check the queue and the exit flag again.
                    waitHandle.WaitOne();
                }
                else
                {
                    request.Execute();
                    request.Complete();
                    // Sleeps at least 1 ms after each request before taking the next.
                    Thread.Sleep(1);
                }
            }
            // Clearing the shared queue discards events still waiting for every worker of this
            // priority. Those events never get Execute or Complete.
            lock (workRequestList)
            {
                workRequestList.Clear();
            }
            doneFlag = true;
        }
    }

}
