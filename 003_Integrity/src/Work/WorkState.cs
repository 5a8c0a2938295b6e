/*
 * Work event lifecycle states: IDLE, IN_QUEUE when queued, PROCESSING when a worker dequeues it,
 * and COMPLETE after Complete.
 */
using Integrity.Utils;

namespace Integrity.Work
{
    public class WorkState : StateEntity
    {
        public static int IDLE_STATE = 0;
        public static int IN_QUEUE_STATE = 1;
        public static int PROCESSING_STATE = 2;
        public static int COMPLETE_STATE = 3;

        public WorkState()
        {
        }
    }
}
