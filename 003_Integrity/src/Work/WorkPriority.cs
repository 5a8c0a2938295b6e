using System.Collections.Generic;
using Integrity.Component;
using Microsoft.Xna.Framework;
using Integrity.Utils;

namespace Integrity.Work
{
    /// <summary>
    /// Delegate used to push a work event onto a worker queue.
    /// </summary>
    public delegate void AddToWorkQueue(WorkEvent wr);

    // we must specifically set the priority levels, or we will encounter a null
    // dictionary reference...the implementation is optimized for a small number
    // or priorites, since most work rarely deviates from normal
    public static class WorkEventPriority
    {
        /// <summary>
        /// Lower number means higher priority.
        /// </summary>
        public const int HIGH = 0;
        public const int MEDIUM = 1;
        public const int LOW = 2;
    }

    // the work Priority of a thread, we offer indiviual methods to check different
    // Priority levels for flexibility when transaversing the worker priority LinkedList
    // and hasing into the available work events
    
    // we have separate classes to indicate the workers priority compared
    // to the work event methods. The priority should be the same for the
    // same names, but the value might change if they become out of order...the
    // highest priority should have the lowest number...if you change the number 
    // make sure you update the work event priority to match
    public static class WorkerPriority
    {
        /// <summary>
        /// These values must stay in the same order as WorkEventPriority; lower is higher priority.
        /// </summary>
        public const int HIGHEST_PRIORITY = 0;
        public const int ABOVE_NORMAL_PRIORITY = 1;
        public const int NORMAL_PRIORITY = 2;
        public const int BELOW_NORMAL_PRIORITY = 3;
    }
}
