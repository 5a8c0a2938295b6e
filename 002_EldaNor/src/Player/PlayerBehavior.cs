/*
 * Returns the player's input, movement, throw, projectile, collision and faint work items to
 * WorkState.IDLE_STATE once each one completes. Each completion handler touches exactly one item
 * held in the shared Data object, and no handler depends on another. Every method is virtual, so a
 * subclass that overrides one must call the base version, or that work item stays in its previous
 * state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;

using EldaNor.GameScreen;

namespace EldaNor.Player
{
    public class PlayerBehavior
    {
        /// <summary>
        /// Every handler dereferences this field, so it must be assigned before any completion
        /// fires, or the call throws NullReferenceException.
        /// </summary>
        public PlayerBehaviorData Data;

        #region Left Stick
        /// <summary>
        /// The handlers below all follow the same pattern, and each resets only the item whose work
        /// just finished.
        /// </summary>
        public virtual void LeftStickComplete()
        {
            Data.LeftStickChange.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion


        #region RightStick
        public virtual void RightStickComplete()
        {
            Data.RightStickChange.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion


        #region Translate Complete
        public virtual void TranslateComplete()
        {
            Data.Translate.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion


        #region Right Trigger Complete
        public virtual void RightTriggerComplete()
        {
            Data.RightTriggerChange.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion

        #region Left Trigger Complete
        public virtual void LeftTriggerComplete()
        {
            Data.LeftTriggerChange.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion

        #region Throw Complete
        public virtual void ThrowComplete()
        {
            Data.ThrowComplete.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion

        #region Projectile Create Complete
        public virtual void ProjectileCreateComplete()
        {
            Data.ProjectileCreate.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion

        #region Projectile Release Complete
        public virtual void ProjectileReleaseComplete()
        {
            Data.ProjectileRelease.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion



        #region CollisionComplete
        public virtual void CollisionComplete()
        {
            Data.Collision.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion


        #region FaintComplete
        public virtual void FaintComplete()
        {
            Data.FaintComplete.StateEntity.State = WorkState.IDLE_STATE;
        }
        #endregion
    }
}
