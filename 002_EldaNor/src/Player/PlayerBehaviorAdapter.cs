using Microsoft.Xna.Framework;

using Integrity.Component;
using Integrity.Utils;
using Integrity.Avatar;
using Integrity.Work;

using EldaNor.CommonDescription;
using EldaNor.Grunt;
using EldaNor.Projectile;
using EldaNor.Stage;
using EldaNor.Dashboard;
using EldaNor.PowerUp;

namespace EldaNor.Player
{
    /// <summary>
    /// This represents the adapter for the Player behavior.
    /// </summary>
    public class PlayerBehaviorAdapter
    {
        #region Fields

        /// <summary>
        /// Must be set before any state change fires, because every handler dereferences
        /// Data.CurrentBehavior.
        /// </summary>
        public PlayerBehaviorData Data;

        #endregion

        #region State Changes

        /// <summary>
        /// Statechange for the left stick.
        /// </summary>
        public StateChange LeftStick;
        /// <summary>
        /// Statechange for the right stick.
        /// </summary>
        public StateChange RightStick;
        /// <summary>
        /// Statechange for the translation.
        /// </summary>
        public StateChange Translate;
        /// <summary>
        /// Statechange for the right trigger. 
        /// </summary>
        public StateChange RightTrigger;
        /// <summary>
        /// Statechange for the left trigger.
        /// </summary>
        public StateChange LeftTrigger;
        /// <summary>
        /// Statechange for the avatars throw heavily animation.
        /// </summary>
        public StateChange Throw;
        /// <summary>
        /// Statechange for the avatars projectile create action.
        /// </summary>
        public StateChange ProjectileCreate;
        /// <summary>
        /// Statechange for the avatars projectile release action.
        /// </summary>
        public StateChange ProjectileRelease;
        /// <summary>
        /// Statechange for the avatars collision.
        /// </summary>
        public StateChange Collision;
        /// <summary>
        /// Statechange for the avatars faint.
        /// </summary>
        public StateChange Faint;
    
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.  Initializes all of the state change instances. 
        /// </summary>
        public PlayerBehaviorAdapter()
        {

            // Each StateChange is bound once here. Handlers read Data.CurrentBehavior when they
            // run, so swapping the behaviour needs no re-registration.
            LeftStick = new StateChange(this.LeftStickComplete);
            RightStick = new StateChange(this.RightStickComplete);
            Translate = new StateChange(this.TranslateComplete);
            RightTrigger = new StateChange(this.RightTriggerComplete);
            LeftTrigger = new StateChange(this.LeftTriggerComplete);
            Throw = new StateChange(this.ThrowComplete);
            ProjectileCreate = new StateChange(this.ProjectileCreateComplete);
            ProjectileRelease = new StateChange(this.ProjectileReleaseComplete);
            Collision = new StateChange(this.CollisionComplete);
            Faint = new StateChange(this.FaintComplete);
        }
        #endregion 

        #region State changes

        /// <summary>
        /// The state behavior when the left stick is moved.
        /// </summary>
        public void LeftStickComplete()
        {

            // Forwards the event to whichever behaviour is current at the moment it fires.
            Data.CurrentBehavior.LeftStickComplete();
        }

        /// <summary>
        /// The state behavior when the right stick is moved.
        /// </summary>
        public virtual void RightStickComplete()
        {

            // Forwards to the current behaviour; subclasses may override this to intercept the
            // event.
            Data.CurrentBehavior.RightStickComplete();
        }
        /// <summary>
        /// The state behavior when the translate is complete. 
        /// </summary>
        public virtual void TranslateComplete()
        {
            Data.CurrentBehavior.TranslateComplete();
        }
        /// <summary>
        /// The state behavior when the right trigger is drawn.
        /// </summary>
        public virtual void RightTriggerComplete()
        {
            Data.CurrentBehavior.RightTriggerComplete();
        }
        /// <summary>
        /// The state behavior when the left trigger is drawn.
        /// </summary>
        public virtual void LeftTriggerComplete()
        {
            Data.CurrentBehavior.LeftTriggerComplete();
        }
        /// <summary>
        /// The state behavior when the throw is complete.
        /// </summary>
        public virtual void ThrowComplete()
        {

            // Forwards the end of the throw animation to the current behaviour.
            Data.CurrentBehavior.ThrowComplete();
        }
        /// <summary>
        /// The state behavior when the projectile create is complete. 
        /// </summary>
        public virtual void ProjectileCreateComplete()
        {
            Data.CurrentBehavior.ProjectileCreateComplete();
        }
        /// <summary>
        /// The state behavior when the projectile release is complete.
        /// </summary>  
        public virtual void ProjectileReleaseComplete()
        {
            Data.CurrentBehavior.ProjectileReleaseComplete();
        }
        /// <summary>
        /// The state behavior when there is a collison. 
        /// </summary>  
        public virtual void CollisionComplete()
        { 
            // Forwards collision handling to the current behaviour.
            Data.CurrentBehavior.CollisionComplete();
        }
        /// <summary>
        /// The state behavior when there is a faint on the avatar.
        /// </summary>  
        public virtual void FaintComplete()
        {
            // Forwards the faint to the current behaviour.
            Data.CurrentBehavior.FaintComplete();
        }
     
        #endregion
    }
}
