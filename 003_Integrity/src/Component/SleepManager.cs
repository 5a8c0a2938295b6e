using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Integrity.Utils;
using Integrity.Work;
using Integrity.Screen;

namespace Integrity.Component
{
    /// <summary>
    /// A threadless implementation of a sleep manager.  Keeps track of
    /// all sleeping objects and awakes them when their time comes.  It
    /// keeps track of the scene time.  So, when the scene is paused, it
    /// is paused as well.  AI can use this to track when an
    /// object should awake and to wake it.
    /// </summary>
    public class SleepManager : UpdateComponent, ISleepManagerService
    {        
        // To acquire the currentTime.
        private IScreenManagerService screenManagerService;
        /// <summary>
        /// The event to call every time AddSleepEvent is called.
        /// </summary>
        private WorkEventSleepAlarm sleepAlarm;
        /// <summary>
        /// A list of sleeping entities.  This is kept as
        /// a member to enforce that calls to Sleep only 
        /// append to the list of sleeping entities.
        /// </summary>
        private List<WorkEventSleep> awakeEvents, waitingEvents;
        /// <summary>
        /// Sleep Manager constructor.  Sets up the double-buffered
        /// lists of events and the sleep alarm.
        /// </summary>
        /// <param name="g">The game.</param>
        public SleepManager(Microsoft.Xna.Framework.Game g)
            : base(g)
        {
            // Double buffer. AddSleepEvent fills waitingEvents while the alarm owns awakeEvents,
            // and Update swaps the two.
            awakeEvents = new List<WorkEventSleep>();
            waitingEvents = new List<WorkEventSleep>();

            sleepAlarm = new WorkEventSleepAlarm();
            sleepAlarm.AwakeEvents = awakeEvents;
            sleepAlarm.UpdateComponent = this;
            sleepAlarm.AddToWorkQueueMethod = Worker.AddNormal;
        }

        /// <summary>
        /// Makes sure the service is removed from the game
        /// services.
        /// </summary>
        override public void Dispose()
        {
            base.Dispose();
            // Dispose and RemoveServices both remove this service.
            Game.Services.RemoveService(typeof(ISleepManagerService));
        }
        /// <summary>
        /// Initializes the game time so that this syncs with the rest
        /// of the program.
        /// </summary>
        override public void Initialize(IntegrityDescription d)
        {
            // Idle means no alarm run is pending, so the first AddSleepEvent starts one.
            sleepAlarm.StateEntity.State = WorkState.IDLE_STATE;

            // IScreenManagerService must already be registered, or the next line throws
            // NullReferenceException.
            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));

            // Times come from the screen manager's game time, so pausing the scene also pauses
            // waking.
            sleepAlarm.currentTime = screenManagerService.UpdateTime.TotalGameTime.TotalSeconds;
            base.Initialize(d);
        }
        /// <summary>
        /// Adds itself to the game services.
        /// </summary>
        override public void AddServices()
        {
            base.AddServices();
            
            // Add this as a service.
            Game.Services.AddService(typeof(ISleepManagerService), this);
        }
        /// <summary>
        /// Removes itself from the game services.
        /// </summary>
        override public void RemoveServices()
        {
            base.RemoveServices();
            Game.Services.RemoveService(typeof(ISleepManagerService));
        }

        /// <summary>
        /// Allows an event (not a IntegrityComponent) to register itself with sleep manager.
        /// </summary>
        /// <param name="wes">Component event to sleep.</param>
        public void AddSleepEvent(WorkEventSleep wes)
        {
            waitingEvents.Add(wes);
            wes.StateEntity.State = WorkState.IN_QUEUE_STATE;
            // Need to update the manager to awake the entity later.
            if (sleepAlarm.StateEntity.State == WorkState.IDLE_STATE)
            {
                // Marking the alarm complete lets the next Update swap the buffers and queue it,
                // just as after a finished run.
                this.UpdateCount = 1;
                sleepAlarm.StateEntity.State = WorkState.COMPLETE_STATE;
            }
        }

        /// <summary>
        /// Will add the sleeping events to the screen's
        /// work queue.
        /// </summary>
        public override void Update()
        {
            // Get rid of the extra process call.
            UpdateCount = 1;
            // Swap the double-buffered lists and process
            // the awake messages.
            if (sleepAlarm.StateEntity.State == WorkState.COMPLETE_STATE)
            {
                // The swap happens only when the alarm is complete, so its list never changes
                // while it runs. The alarm has emptied that list, and it becomes the new waiting
                // list.
                List<WorkEventSleep> temp = awakeEvents;
                awakeEvents = waitingEvents;
                waitingEvents = temp;

                // currentTime is refreshed once per queued run.
                this.sleepAlarm.currentTime = screenManagerService.UpdateTime.TotalGameTime.TotalSeconds;
                this.sleepAlarm.AwakeEvents = awakeEvents;

                this.sleepAlarm.AddToQueue();
            }           
        }
    }
}
