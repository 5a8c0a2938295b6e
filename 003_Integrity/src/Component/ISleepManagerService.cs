/*
 * Contract for passing a WorkEventSleep to a sleep manager.
 */
using Integrity.Work;
using Microsoft.Xna.Framework;


namespace Integrity.Component
{
    public interface ISleepManagerService
    {
        void AddSleepEvent(WorkEventSleep wes);
    }
}
