using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Integrity.Utils;

namespace Integrity.Work
{
    /// <summary>
    /// An alarm clock for sleeping objects.  This gets a list of 
    /// sleeping objects and wakes "x" amount to time.
    /// </summary>
    public class WorkEventSleepAlarm : WorkEvent
    {
        /// <summary>
        /// The current time in seconds.
        /// </summary>
        public double currentTime;
        /// <summary>
        /// Events to be added to the list of sleeping events.
        /// </summary>
        public List<WorkEventSleep> AwakeEvents;
        /// <summary>
        /// A list of currently sleeping events.
        /// </summary>
        private List<WorkEventSleep> sleepingEvents;
        /// <summary>
        /// The number of events sleeping.
        /// </summary>
        public int SleepCount
        {
            get { return sleepingEvents.Count; }
        }

        /// <summary>
        /// Constructor that initializes the list of sleep events (an
        /// internal store of sleeping events)
        /// </summary>
        public WorkEventSleepAlarm()
        {
            sleepingEvents = new List<WorkEventSleep>();
        }
        /// <summary>
        /// Determines which events are awake and which ones are asleep.
        /// </summary>
        public override void Execute()
        {
            // Wake the sleeping events whose awake time has
            // been reached.
            while (sleepingEvents.Count > 0)
            {
                // Only the head is checked, and the loop stops at the first event not yet due. The
                // list must therefore stay ordered by AwakeTime.
                WorkEventSleep we = sleepingEvents[0];
                if (we.AwakeTime <= this.currentTime)
                {
                    // The event is executed before it leaves the list and completed after.
                    we.Execute();
                    sleepingEvents.RemoveAt(0);
                    we.Complete();
                }
                else break;
            }

            // Add Awake Events that need to be added to
            // the list of sleep events.
            if (AwakeEvents.Count > 0)
            {
                // AwakeEvents must be set before Execute. It is the same list instance the caller
                // fills.
                for (int i = 0; i < AwakeEvents.Count; i++)
                {
                    // Awake times count from this run's currentTime. These events are not woken
                    // before the next Execute.
                    AwakeEvents[i].CalculateAwakeTime(this.currentTime);
                    sleepingEvents.Add(AwakeEvents[i]);
                }
                sleepingEvents.Sort();
                // Clearing also empties the caller's list, because it is shared.
                AwakeEvents.Clear();
            }
            base.Execute();
        }
    }
}
