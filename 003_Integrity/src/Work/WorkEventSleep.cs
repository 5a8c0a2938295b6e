/*
 * Work event carrying a sleep duration. CalculateAwakeTime sets AwakeTime to the start plus
 * SleepTime, so 100 + 2.5 gives 102.5. CompareTo orders events by AwakeTime, earliest first.
 */
using System;
using Microsoft.Xna.Framework;

namespace Integrity.Work
{
    public class WorkEventSleep : WorkEvent, IComparable<WorkEventSleep>
    {
        public double SleepTime = 0;
        public double AwakeTime = 0;

        public WorkEventSleep()
        {
        }
        public void CalculateAwakeTime(double startTime)
        {
            AwakeTime = startTime + SleepTime;
        }

        public int CompareTo(WorkEventSleep wes)
        {
            // Compare smallest awaketime is equal, greater is larger, lesser is smaller
            if (AwakeTime < wes.AwakeTime)
                return -1;
            else if (AwakeTime > wes.AwakeTime)
                return 1;
            else
                return 0;
        }
    }
}
