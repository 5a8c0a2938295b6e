using System;
using System.Collections.Generic;

using Integrity.Avatar;
using Integrity.Component;

namespace Integrity.Work
{
    /// <summary>
    /// Work event that animates an avatar up to a point in its skeletal animation.
    /// </summary>
    public class WorkEventAvatarUpdate : WorkEvent
    {
        /// <summary>
        /// Animation event class that calls a work event at a specified time.
        /// </summary>
        private class AnimationEvent
        {
            /// <summary>
            /// The time at which the work event should be executed.
            /// </summary>
            public TimeSpan TimeSpan;
            /// <summary>
            /// The work event that should be executed when the update animation
            /// loop reaches the specified time.
            /// </summary>
            public WorkEvent WorkEvent;
            /// <summary>
            /// Overridden method to determine whether animation events have the same properties.
            /// </summary>
            /// <param name="obj">Animation event to compare against.</param>
            /// <returns>Whether the object is equal to this based upon properties.</returns>
            public override bool Equals(object obj)
            {
                // obj must be an AnimationEvent. A null or another type throws.
                AnimationEvent ae = (AnimationEvent)obj;

                return ae.TimeSpan.Equals(this.TimeSpan) && ae.WorkEvent.Equals(this.WorkEvent);
            }
            /// <summary>
            /// Overridden method to calculate a hashcode.
            /// </summary>
            /// <returns>Hashcode for this animation event.</returns>
            public override int GetHashCode()
            {
                // Hash codes stay per instance, so equal events can hash differently. List.Remove
                // relies on Equals alone.
                return base.GetHashCode();
            }
        }
        /// <summary>
        /// The amount of previous game time this object has tracked
        /// </summary>
        private TimeSpan previousTime;
        /// <summary>
        /// The total amount of game time.
        /// </summary>
        public TimeSpan TotalGameTime;
        /// <summary>
        /// The time difference from the previous execution.
        /// </summary>
        private TimeSpan previousTimeDiff;
        /// <summary>
        /// The avatar animation that this event is going to 
        /// update.
        /// </summary>
        public CustomAvatarAnimationPlayer AvatarAnimation;
        /// <summary>
        /// A flag that indicates whether the animation should
        /// loop once it reaches the end or not.
        /// </summary>
        public bool Loop = true;
        /// <summary>
        /// A list of animation events to track.
        /// </summary>
        private List<AnimationEvent> animationEvents;
        /// <summary>
        /// Performance flag to halve the rate of calculation when
        /// more time is spent comparing animation events.
        /// </summary>
        private bool checkAnimationEvents = true;
        /// <summary>
        /// A flag that keeps track of whether we've recently had a reset.
        /// </summary>
        public bool resetFlag;
        /// <summary>
        /// Constructor to set a default list.
        /// </summary>
        public WorkEventAvatarUpdate()
        {
            animationEvents = new List<AnimationEvent>();
        }
        /// <summary>
        /// Method required to reset previous game time and difference
        /// of time for when the animation is starting over.
        /// </summary>
        public void Reset()
        {
            resetFlag = true;
            // TotalGameTime must be current before Reset, because the next step's difference
            // counts from it.
            previousTime = this.TotalGameTime;
            previousTimeDiff = TimeSpan.Zero;
        }
        /// <summary>
        /// Executes the avatar animation to a certain amount of time
        /// minus the previous time.
        /// </summary>
        public override void Execute()
        {
            TimeSpan diff = this.TotalGameTime - previousTime;

            TimeSpan previousPosition = this.AvatarAnimation.CurrentPosition;
            // The animation advances by this step's difference plus the previous one. Example: 16
            // ms now and 17 ms before give 33 ms. After Reset the previous part is zero.
            AvatarAnimation.Update(diff+previousTimeDiff, this.Loop);
            TimeSpan currentPosition = this.AvatarAnimation.CurrentPosition;

            previousTime = this.TotalGameTime;            
            previousTimeDiff = diff;

            if (checkAnimationEvents)
            {
                for (int i = 0; i < animationEvents.Count; i++)
                {
                    AnimationEvent ae = animationEvents[i];
                    TimeSpan checkPoint = ae.TimeSpan;
                    // On forward motion, events whose time lies between previousPosition and
                    // currentPosition fire, both ends included.
                    if (previousPosition.CompareTo(currentPosition) <= 0)
                    {
                        if (checkPoint.CompareTo(previousPosition) >= 0 && checkPoint.CompareTo(currentPosition) <= 0)
                        {
                            // Events run inline, Execute then Complete. They stay in the list and
                            // can fire again on a later pass.
                            ae.WorkEvent.Execute();
                            ae.WorkEvent.Complete();
                        }
                    }
                    else
                    {
                        // The position moved backward, as when a looping clip wraps. Events at or
                        // before the new position fire.
                        if (checkPoint.CompareTo(currentPosition) <= 0)
                        {
                            ae.WorkEvent.Execute();
                            ae.WorkEvent.Complete();
                        }
                    }
                }
            }
            // Events are checked on every second Execute. The flag flips after each call.
            checkAnimationEvents = !checkAnimationEvents;

            base.Execute();
        }
        /// <summary>
        /// Adds an animation event for execution.
        /// </summary>
        /// <param name="ts">Game Time to call the event at.</param>
        /// <param name="we">The work event that should be called
        /// when the animation reaches the time.</param>
        public void AddAnimationEvent(TimeSpan ts, WorkEvent we)
        {
            AnimationEvent ae = new AnimationEvent();
            // ts is compared with AvatarAnimation.CurrentPosition, so it is a position in the
            // clip.
            ae.TimeSpan = ts;
            ae.WorkEvent = we;
            // Duplicates are kept, and each one fires.
            animationEvents.Add(ae);
        }
        /// <summary>
        /// Removes an animation event from the list.
        /// </summary>
        /// <param name="ts">The time at which the event was previously added.</param>
        /// <param name="we">The work event uses to compare which animation event to remove.</param>
        public void RemoveAnimationEvent(TimeSpan ts, WorkEvent we)
        {
            AnimationEvent ae = new AnimationEvent();
            ae.TimeSpan = ts;
            ae.WorkEvent = we;
            // Matches by time and work event through Equals, and removes only the first matching
            // entry.
            animationEvents.Remove(ae);
        }
    }
}
