/*
 * Runs a grunt's attack loop as a chain of work-event completions. Reset starts the throw
 * animation. ProjectileCreateComplete spawns a projectile attached to the animated bones, and
 * ProjectileReleaseComplete launches it at the centre of the target's bounding box. ThrowComplete
 * returns the grunt to standing and sleeps. When the sleep ends, the sensor runs. SensorComplete
 * narrows the sensed components into line-of-sight blockers and candidates, and
 * LineOfSightComplete picks the next target or falls back to searching. Every behavior change sets
 * FlushBehavior.NextBehavior, makes the flush behavior current, and resets it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Integrity.Screen;

using Integrity;
using Integrity.Avatar;
using Integrity.Utils;
using Integrity.Component;
using Integrity.Work;
using EldaNor.CommonDescription;
using EldaNor.Projectile;

namespace EldaNor.Grunt
{
    public class GruntBehaviorAttack : GruntBehavior
    {
        #region Fields
        /// <summary>
        /// The component under attack, set on AttackBehavior just before it is reset.
        /// ProjectileReleaseComplete reads its bounding box whenever a projectile exists.
        /// </summary>
        public MapComponent MapComponent;
        #endregion


        #region Methods
        public override void Reset()
        {
            base.Reset();

            Data.Throw.Reset();
            Data.Grunt.CurrentAnimation = Data.Throw;

            // Animation work is queued only when the batch is idle. When it is already running,
            // AnimationBatchComplete keeps re-queuing it.
            if(Data.AnimationBatch.StateEntity.State == WorkState.IDLE_STATE)
            {
                Data.AnimationWorldUpdate.AddToQueue();
                Data.AnimationBatch.Swap();
                Data.AnimationBatch.AddToQueue();
            }
            
        }

        /// <summary>
        /// Each batch completion queues the world update, swaps the batch buffers and queues the
        /// batch again, which makes the animation loop sustain itself.
        /// </summary>
        public override void AnimationBatchComplete()
        {
            base.AnimationBatchComplete();

            Data.AnimationWorldUpdate.AddToQueue();
            Data.AnimationBatch.Swap();
            Data.AnimationBatch.AddToQueue();
        }

        public override void ProjectileCreateComplete()
        {
            base.ProjectileCreateComplete();

            ProjectileFactory factory = ProjectileFactory.Instance(Data.Grunt.Game);
            // The projectile starts at the world transform of one bone taken from the latest
            // animation pose.
            Data.Grunt.GruntDescription.ProjectileDescription.World = Data.AnimationWorldUpdate.BonesWorldSpace[36];

            // free/remove prevoius
            if (Data.CurrentProjectile != null)
            {
                Data.ScreenService.Remove(Data.CurrentProjectile);
                factory.Free(Data.CurrentProjectile);
            }

            // The team is written into the shared description before New, so the projectile
            // carries the thrower's team.
            Data.Grunt.GruntDescription.ProjectileDescription.TeamId = Data.Grunt.GruntDescription.TeamId;

            // create
            Data.CurrentProjectile = (ProjectileComponent)factory.New(Data.Grunt.GruntDescription.ProjectileDescription);
            // Following the animation batch and bone transforms keeps the projectile with the
            // thrower until Launch.
            Data.CurrentProjectile.Follow(Data.AnimationBatch, Data.AnimationWorldUpdate.BonesWorldSpace);
            Data.CurrentProjectile.Owner = Data.Grunt;
            Data.ScreenService.Add(Data.CurrentProjectile);
        }

        public override void ProjectileReleaseComplete()
        {
            base.ProjectileReleaseComplete();

            if (Data.CurrentProjectile != null)
            {
                Vector3 position = Vector3.Zero;
                BoundingBox mapComponentBB = MapComponent.MapComponentDescription.BoundingBox;
                // The aim point is the midpoint of each axis. Example: a box from (0, 0, 0) to (2,
                // 4, 6) gives (1, 2, 3).
                position.X = (mapComponentBB.Max.X + mapComponentBB.Min.X) / 2.0f;
                position.Y = (mapComponentBB.Max.Y + mapComponentBB.Min.Y) / 2.0f;
                position.Z = (mapComponentBB.Max.Z + mapComponentBB.Min.Z) / 2.0f;
                Data.CurrentProjectile.Launch(position);
            }
            // Cleared whether or not a launch happened, so the next ProjectileCreateComplete does
            // not remove or free an already launched projectile.
            Data.CurrentProjectile = null;
        }

        public override void ThrowComplete()
        {
            base.ThrowComplete();
            Data.Grunt.CurrentAnimation = Data.Stand;
            // The pause between throws comes from the grunt's description.
            Data.Sleep.SleepTime = Data.Grunt.GruntDescription.SleepTime;
            Data.SleepManagerService.AddSleepEvent(Data.Sleep);
        }

        public override void SleepComplete()
        {
            base.SleepComplete();
            Data.Sensor.AddToQueue();
        }

        public override void SensorComplete()
        {
            base.SensorComplete();
     
            Data.LineOfSight.BlockingComponents.Clear();
            Data.LineOfSight.TargetComponents.Clear();


            bool teamOrder = Data.DashboardService.GetTeamOrder(Data.Grunt.GruntDescription.TeamId);
            bool enemyPositionAvailable = Data.StageService.HaveLatestEnemyPosition(Data.Grunt.GruntDescription.TeamId);
            // searchEnemy is true only when the team has no order and a latest enemy position is
            // known. In that case friendly components are not collected as candidates.
            bool searchEnemy = (teamOrder == true ? false : enemyPositionAvailable);

            for (int i = 0; i < Data.Sensor.SensedComponents.Count; i++)
            {
                MapComponent mapComponent = Data.Sensor.SensedComponents[i];
                // The grunt itself is never a blocker or a candidate.
                if (mapComponent != Data.Grunt)
                {
                    // Any sensed power-up takes priority: the grunt runs to it and the rest of the
                    // scan is abandoned, leaving the line-of-sight lists partly filled.
                    if (mapComponent is EldaNor.PowerUp.PowerUpComponent || mapComponent is EldaNor.WeaponPowerUp.WeaponPowerUpComponent)
                    {
                        Data.PowerUpLocation = mapComponent.MapComponentDescription.World.Translation;
                        Data.FlushBehavior.NextBehavior = Data.RunToPowerUpBehavior;
                        Data.CurrentBehavior = Data.FlushBehavior;
                        Data.CurrentBehavior.Reset();
                        return;
                    }

                    // Every other sensed component, including non-candidates such as explosions,
                    // can block line of sight.
                    Data.LineOfSight.BlockingComponents.Add(mapComponent);

                    if (mapComponent.MapComponentDescription is CommonDescription.CommonDescription)
                    {
                        CommonDescription.CommonDescription commonDescription = (CommonDescription.CommonDescription)mapComponent.MapComponentDescription;

                        // Explosions are never candidates.
                        if (commonDescription.TypeId != EldaNor.CommonDescription.CommonDescription.TYPE_EXPLOSION_1)
                        {
                            if (commonDescription.TeamId == Data.Grunt.GruntDescription.TeamId)
                            {
                                // Friendlies qualify only while their Smell is below MaxSmell.
                                if (!searchEnemy && commonDescription.Smell < commonDescription.MaxSmell)
                                {
                                    Data.LineOfSight.TargetComponents.Add(mapComponent);
                                }
                            }
                            else if(commonDescription.TeamId == Data.Grunt.GruntDescription.EnemyTeamId)
                            {
                                Data.LineOfSight.TargetComponents.Add(mapComponent);
                            }
                        }
                    }
                }
            }
            // With no candidates, the grunt goes straight to searching and no line-of-sight pass
            // runs.
            if(Data.LineOfSight.TargetComponents.Count == 0)
            {
                Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }
            else
            {
                // Sight is traced from the grunt's current position.
                Data.LineOfSight.StartPosition = Data.Grunt.MapComponentDescription.World.Translation;
                Data.LineOfSight.AddToQueue();
            }
        }

        public override void LineOfSightComplete()
        {
            base.LineOfSightComplete();

            // The scan keeps the visible enemy with the lowest Smell and the visible friendly with
            // the lowest Smell below MaxSmell. Because the comparison is strict, ties keep the
            // earlier entry; for enemy smells 5, 3, 3 the first 3 wins.
            MapComponent target = null;
            MapComponent friendlyTarget = null;

            for (int i = 0; i < Data.LineOfSight.OutputComponents.Count; i++)
            {
                MapComponent mapComponent = Data.LineOfSight.OutputComponents[i];

                if (mapComponent != Data.Grunt)
                {
                    if (mapComponent.MapComponentDescription is CommonDescription.CommonDescription)
                    {
                        CommonDescription.CommonDescription commonDescription = (CommonDescription.CommonDescription)mapComponent.MapComponentDescription;

                        if (commonDescription.TypeId != EldaNor.CommonDescription.CommonDescription.TYPE_EXPLOSION_1)
                        {
                            if (commonDescription.TeamId == Data.Grunt.GruntDescription.TeamId)
                            {
                                if (commonDescription.Smell < commonDescription.MaxSmell)
                                {
                                    if (friendlyTarget == null)
                                    {
                                        friendlyTarget = mapComponent;
                                    }
                                    else if (commonDescription.Smell < ((CommonDescription.CommonDescription)friendlyTarget.MapComponentDescription).Smell)
                                    {
                                        friendlyTarget = mapComponent;
                                    }
                                }
                            }
                            else if (commonDescription.TeamId == Data.Grunt.GruntDescription.EnemyTeamId)
                            {
                                if (target == null)
                                {
                                    target = mapComponent;
                                }
                                else if (commonDescription.Smell < ((CommonDescription.CommonDescription)target.MapComponentDescription).Smell)
                                {
                                    target = mapComponent;
                                }
                            }
                        }
                    }
                }
            }
            bool teamOrder = Data.DashboardService.GetTeamOrder(Data.Grunt.GruntDescription.TeamId);

            // With a team order, a friendly target is preferred over an enemy. Without one, an
            // enemy is preferred.
            if (teamOrder == true)
            {
                if (friendlyTarget != null)
                {
                    UpdateRotation(friendlyTarget.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = friendlyTarget;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
                else if (target != null)
                {
                    UpdateRotation(target.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = target;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                    // Only an enemy target updates the shared latest enemy position, keyed by the
                    // grunt's own team id, the team that should go there.
                    Data.StageService.SetLatestEnemyPosition(Data.Grunt.GruntDescription.TeamId, target.MapComponentDescription.World.Translation);
                }
                else
                {
                    Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
            }
            else
            {
                if(target != null)
                {
                    UpdateRotation(target.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = target;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                    // Each chosen enemy records its position as the team's latest enemy position,
                    // which later feeds searchEnemy in SensorComplete.
                    Data.StageService.SetLatestEnemyPosition(Data.Grunt.GruntDescription.TeamId, target.MapComponentDescription.World.Translation);
                }
                else if (friendlyTarget != null)
                {
                    UpdateRotation(friendlyTarget.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = friendlyTarget;
                    Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
                else
                {
                    Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
            }
        }
        #endregion
    }
}
