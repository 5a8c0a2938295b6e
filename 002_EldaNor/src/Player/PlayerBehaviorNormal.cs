/*
 * Controls how the player moves, animates and handles a held projectile while in its normal state.
 * Each Complete handler reacts to a finished work item and reads the current sticks and right
 * trigger from Data.InputService. It writes its choice to Data.BatchEnd.NextAnimation and queues a
 * move through TranslateBatch when that batch is idle. The handlers share all their state through
 * Data: the last stick values in BatchEnd, and the projectile currently held in CurrentProjectile.
 * A projectile is created at a bone when the create event completes, freed when the player moves
 * away instead of throwing, and launched toward LookAt on release.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.Projectile;
using Integrity.Component;
using Integrity.Utils;
using Integrity.Work;

namespace EldaNor.Player
{
    public class PlayerBehaviorNormal : PlayerBehavior
    {
        public override void LeftStickComplete()
        {
            base.LeftStickComplete();

            // Any positive right trigger halves the movement speed; for example, a Speed of 6
            // becomes 3.
            if (this.Data.InputService.RightTrigger > 0)
            {
                this.Data.Translate.MovementSpeed = this.Data.Player.PlayerDescription.Speed / 2f;
            }
            else
            {
                this.Data.Translate.MovementSpeed = this.Data.Player.PlayerDescription.Speed;
            }

            // Saved in BatchEnd so that RightStickComplete, which queues the same translate, uses
            // the latest value of both sticks.
            this.Data.BatchEnd.LeftStickValue = this.Data.InputService.LeftStick;

            // Translate is queued only when the batch is idle, so at most one move is pending.
            // Inputs that arrive while it runs are picked up by a later call.
            if (this.Data.TranslateBatch.StateEntity.State == WorkState.IDLE_STATE)
            {
                this.Data.Translate.InputMovementPosition = this.Data.BatchEnd.LeftStickValue;
                this.Data.Translate.InputTargetPosition = this.Data.BatchEnd.RightStickValue;
                this.Data.Translate.ElapsedTime = (float)this.Data.ScreenManagerService.UpdateTime.ElapsedGameTime.TotalSeconds;
                this.Data.TranslateBatch.AddToQueue();
            }

            // With the trigger released, the left stick picks the animation; with it pressed, the
            // else branch below leans toward Throw.
            if (this.Data.InputService.RightTrigger == 0f)
            {
                if (!this.Data.InputService.LeftStick.Equals(Vector2.Zero))
                {
                    // The player runs when either axis is beyond ±0.5 and walks otherwise. For
                    // example, (0.6, 0) runs, but (0.3, 0.4) walks even though its length is 0.5.
                    // In both cases a held projectile is removed from the screen and returned to
                    // the factory.
                    if ((this.Data.InputService.LeftStick.X > .5f) ||
                        (this.Data.InputService.LeftStick.Y > .5f) ||
                        (this.Data.InputService.LeftStick.X < -.5f) ||
                        (this.Data.InputService.LeftStick.Y < -.5f))
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Run;
                        if (this.Data.CurrentProjectile != null)
                        {
                            this.Data.ScreenService.Remove(this.Data.CurrentProjectile);
                            ProjectileFactory projectileFactory = ProjectileFactory.Instance(this.Data.Player.Game);
                            projectileFactory.Free(this.Data.CurrentProjectile);
                            this.Data.CurrentProjectile = null;
                        }
                    }
                    else
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Walk;
                       if (this.Data.CurrentProjectile != null)
                        {
                            this.Data.ScreenService.Remove(this.Data.CurrentProjectile);
                            ProjectileFactory projectileFactory = ProjectileFactory.Instance(this.Data.Player.Game);
                            projectileFactory.Free(this.Data.CurrentProjectile);
                            this.Data.CurrentProjectile = null;
                        }
                    }
                }
                else
                {
                    // With the left stick at rest, Throw is kept until the throw animation
                    // position passes ThrowCompletePosition, and then the player stands.
                    if (this.Data.ThrowCompletePosition > this.Data.BlendRun.AvatarThrowUpdate.AvatarAnimation.CurrentPosition)
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Throw;
                    }
                    else
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Stand;
                    }
                }
            }
            else
            {
                if (!this.Data.InputService.LeftStick.Equals(Vector2.Zero))
                {
                    if ((this.Data.InputService.RightStick.Equals(Vector2.Zero)) &&
                        (this.Data.InputService.RightTrigger == 0))
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Walk;
                        return;
                    }
                }
                // With the trigger held and only the left stick moved, the next animation is
                // Throw.
                if (!this.Data.InputService.LeftStick.Equals(Vector2.Zero))
                {
                    if ((this.Data.InputService.RightStick.Equals(Vector2.Zero)) &&
                        (this.Data.InputService.RightTrigger > 0))
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Throw;
                    }
                }
            }
        }
        public override void RightStickComplete()
        {
            base.RightStickComplete();

            // Stored so that a translate queued from either stick handler carries both stick
            // values.
            this.Data.BatchEnd.RightStickValue = this.Data.InputService.RightStick;

            if (this.Data.TranslateBatch.StateEntity.State == WorkState.IDLE_STATE)
            {
                this.Data.Translate.InputMovementPosition = this.Data.BatchEnd.LeftStickValue;
                this.Data.Translate.InputTargetPosition = this.Data.BatchEnd.RightStickValue;
                this.Data.Translate.ElapsedTime = (float)this.Data.ScreenManagerService.UpdateTime.ElapsedGameTime.TotalSeconds;
                this.Data.TranslateBatch.AddToQueue();
            }

            // The right stick only changes the animation when the left stick is at rest; otherwise
            // LeftStickComplete's choice remains in effect.
            if (this.Data.InputService.LeftStick.Equals(Vector2.Zero))
            {
                if (!this.Data.InputService.RightStick.Equals(Vector2.Zero))
                {
                    // While aiming with the right stick, Throw is chosen if the trigger is held or
                    // the throw has not yet reached ThrowCompletePosition. Otherwise the player
                    // walks and any held projectile is freed.
                    if (this.Data.InputService.RightTrigger > 0 ||
                        (this.Data.ThrowCompletePosition > this.Data.BlendWalk.AvatarThrowUpdate.AvatarAnimation.CurrentPosition))
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Throw;
                    }
                    else
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Walk;
                        if (this.Data.CurrentProjectile != null)
                        {
                            this.Data.ScreenService.Remove(this.Data.CurrentProjectile);
                            ProjectileFactory projectileFactory = ProjectileFactory.Instance(this.Data.Player.Game);
                            projectileFactory.Free(this.Data.CurrentProjectile);
                            this.Data.CurrentProjectile = null;
                        }
                    }
                }
                else
                {
                    // With both sticks at rest, an unfinished throw continues. Stand is chosen
                    // only if the trigger is released; with the trigger held and the throw
                    // finished, NextAnimation is left as it was.
                    if (this.Data.ThrowCompletePosition > this.Data.BlendWalk.AvatarThrowUpdate.AvatarAnimation.CurrentPosition)
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Throw;
                    }
                    else if (this.Data.InputService.RightTrigger == 0f)
                    {
                        this.Data.BatchEnd.NextAnimation = this.Data.Stand;
                    }
                }
            }
        }
        public override void TranslateComplete()
        {
            base.TranslateComplete();
            // The player's world transform is updated only after a translate that reports success.
            if (this.Data.Translate.Success)
            {
                this.Data.Player.WorldUpdate();
            }
        }
        public override void RightTriggerComplete()
        {
            base.RightTriggerComplete();
            // Pressing the trigger with both sticks at rest starts a throw.
            if (this.Data.InputService.RightTrigger > 0f)
            {
                if ((this.Data.InputService.LeftStick.Equals(Vector2.Zero)) &&
                   (this.Data.InputService.RightStick.Equals(Vector2.Zero)))
                {
                    this.Data.BatchEnd.NextAnimation = this.Data.Throw;
                }
            }
        }
        public override void LeftTriggerComplete()
        {
            base.LeftTriggerComplete();
        }
        public override void ThrowComplete()
        {
            base.ThrowComplete();
            // After a throw, the player returns to Stand only when the trigger is released and
            // both sticks are at rest. Otherwise the other handlers choose the next animation.
            if (!(this.Data.InputService.RightTrigger > 0f))
            {
                if ((this.Data.InputService.LeftStick.Equals(Vector2.Zero)) &&
                    (this.Data.InputService.RightStick.Equals(Vector2.Zero)))
                {
                    this.Data.BatchEnd.NextAnimation = this.Data.Stand;
                }
            }
        }
        public override void ProjectileCreateComplete()
        {
            base.ProjectileCreateComplete();
            ProjectileFactory projectileFactory = ProjectileFactory.Instance(this.Data.Player.Game);
            // The projectile spawns at the world transform at index 36 of BonesWorldSpace.
            this.Data.Player.PlayerDescription.ProjectileDescription.World = this.Data.AnimationWorldUpdate.BonesWorldSpace[36];
            // Any projectile still held is removed and freed first, so only one is ever held.
            if (this.Data.CurrentProjectile != null)
            {
                this.Data.ScreenService.Remove(this.Data.CurrentProjectile);
                projectileFactory.Free(this.Data.CurrentProjectile);
            }

            // The owner's team id is copied into the description before New, so the new projectile
            // carries that team.
            this.Data.Player.PlayerDescription.ProjectileDescription.TeamId = this.Data.Player.PlayerDescription.TeamId;
            this.Data.CurrentProjectile = (ProjectileComponent)projectileFactory.New(this.Data.Player.PlayerDescription.ProjectileDescription);
            this.Data.CurrentProjectile.Owner = this.Data.Player;
            // Follow ties the projectile to the animation batch and bone transforms, so it moves
            // with the player until Launch.
            this.Data.CurrentProjectile.Follow(this.Data.AnimationBatch, this.Data.AnimationWorldUpdate.BonesWorldSpace);
            this.Data.ScreenService.Add(this.Data.CurrentProjectile);
        }
        public override void ProjectileReleaseComplete()
        {
            base.ProjectileReleaseComplete();
            if (this.Data.CurrentProjectile != null)
            {
                // Launches toward the player's LookAt. CurrentProjectile is then cleared even if
                // it was already null, so later moves or new projectiles never free a projectile
                // that has been launched.
                this.Data.CurrentProjectile.Launch(this.Data.Player.IFollowable.LookAt);
            }
            this.Data.CurrentProjectile = null;
        }
        public override void CollisionComplete()
        {
            base.CollisionComplete();
            // Set back to idle before the gathered map components are processed.
            this.Data.Collision.StateEntity.State = WorkState.IDLE_STATE;
            for (int idx = 0; idx < this.Data.Collision.MapComponents.Count; idx++)
            {
                // Stops at the first component for which Collide returns true; the rest are
                // dropped by the Clear below.
                if (this.Data.Player.Collide(this.Data.Collision.MapComponents[idx]))
                    break;
            }
            this.Data.Collision.MapComponents.Clear();
        }
    }
}
