/*
 * Starts a projectile's flight. Reset stores the target as the second point of the follow track,
 * computes the bounding box at the current position, and queues registration. If registration
 * succeeds, the projectile switches to the track-following behavior and starts following the track
 * from its current position at the current game time. If registration fails, it unregisters, and
 * when that completes it is taken off the screen and returned to the factory.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Avatar;
using Integrity.Component;
using Integrity.Work;
using Integrity.Screen;

namespace EldaNor.Projectile
{
    public class ProjectileBehaviorStartLaunch : ProjectileBehavior
    {
        #region Fields
        public Vector3 Target;
        #endregion


        #region Methods
        public override void Reset()
        {
            base.Reset();

            // Target must be set before Reset; it becomes track entry 0.
            Data.FollowTrack.Track[0] = Target;

            // The box is placed at the current position before registering, so registration sees
            // the projectile's present extents.
            Data.Projectile.MapComponentDescription.BoundingBox.Min = Data.Projectile.MapComponentDescription.World.Translation + Data.Projectile.MapComponentDescription.MinOffset;
            Data.Projectile.MapComponentDescription.BoundingBox.Max = Data.Projectile.MapComponentDescription.World.Translation + Data.Projectile.MapComponentDescription.MaxOffset;
            Data.Register.AddToQueue();
        }

        public override void RegisterComplete()
        {
            base.RegisterComplete();

            if(Data.Register.Success == true)
            {
                // The behavior is switched before the follow-track event is queued.
                Data.CurrentBehavior = Data.FollowTrackBehavior;
                
                Vector3 position = Data.Projectile.ProjectileDescription.World.Translation;
          
                // if sky is truely the limit
                if (position.Y < 1.0f)
                {
                    position.Y = 1.0f;
                }

                Data.FollowTrack.Track[1] = position;
                Data.FollowTrack.CurrentPosition = Data.Projectile.ProjectileDescription.World.Translation;
                Data.FollowTrack.GameTime = Data.ScreenManagerService.UpdateTime;
                Data.FollowTrack.AddToQueue();
                Data.AudioEngineService.PlaySound3D(Data.ThrowSound);
            }
            else
            {
                RemoveProjectile();
            }
        }

        /// <summary>
        /// Only reached through RemoveProjectile after a failed registration.
        /// </summary>
        public override void UnregisterComplete()
        {
            base.UnregisterComplete();

            ProjectileFactory factory = ProjectileFactory.Instance(Data.Projectile.Game);

            Data.ScreenService.Remove(Data.Projectile);
            factory.Free(Data.Projectile);
        }

        private void RemoveProjectile()
        {
            Data.Unregister.AddToQueue();
        }
        #endregion
    }
}
