/*
 * Search state of a grunt, run as two work chains that Reset starts together. The movement chain
 * plans a track to the team's latest enemy position or a random map point, then alternates
 * TrackFollower and Translate step by step, re-planning when the end is reached or a step fails.
 * The sensing chain sorts sensed components into line-of-sight blockers and targets, then picks
 * the lowest-smell friend or enemy, with priority set by the team order, and enters attack. When
 * nothing can be targeted it sleeps and senses again. A sensed power-up or a chosen target leaves
 * search through FlushBehavior, with NextBehavior set first.
 */
using System;

using Microsoft.Xna.Framework;

using Integrity;
using Integrity.Work;
using Integrity.Component;

using EldaNor.CommonDescription;

namespace EldaNor.Grunt
{
    public class GruntBehaviorSearch : GruntBehavior
    {
        public GruntBehaviorSearch()
        {
        }

        public override void Reset()
        {
            base.Reset();
            // This only sets DestinationPosition. Queuing TrackFinder starts movement, and queuing
            // Sensor starts the independent sensing chain alongside it.
            FindNewPosition();
            Data.TrackFinder.AddToQueue();
            Data.Sensor.AddToQueue();
        }

        public override void TrackFinderComplete()
        {
            base.TrackFinderComplete();
            // The follower starts from the grunt's current translation at the current update time
            // and moves at RunSpeed along the new track.
            Data.TrackFollower.Track = Data.TrackFinder.Track;
            Data.TrackFollower.GameTime = Data.ScreenManagerService.UpdateTime;
            Data.TrackFollower.Speed = Data.RunSpeed;
            Data.TrackFollower.CurrentPosition = Data.Grunt.MapComponentDescription.World.Translation;
            Data.TrackFollower.AddToQueue();
            // The animation is assigned only when it is not already Run, so re-planning mid-run
            // leaves it untouched.
            if (Data.Grunt.CurrentAnimation != Data.Run) Data.Grunt.CurrentAnimation = Data.Run;
        }

        public override void TrackFollowerComplete()
        {
            base.TrackFollowerComplete();
            // The follower's proposed position goes to Translate, and TranslateComplete then
            // checks Success before moving on.
            Data.Translate.NewPosition = Data.TrackFollower.NewPosition;
            Data.Translate.AddToQueue();
        }

        public override void TranslateComplete()
        {
            base.TranslateComplete();
            // Reaching Track[0] exactly, by Vector3.Equals with no tolerance, ends the route and a
            // new destination is planned. Otherwise the grunt keeps following.
            if (!Data.Translate.NewPosition.Equals(Data.TrackFollower.Track[0]))
            {
                // On a successful step the follower is re-queued from the updated position and
                // time. A failed step drops the track and plans again from where the grunt stands.
                if (Data.Translate.Success)
                {
                    Data.Grunt.WorldUpdate();
                    Data.TrackFollower.GameTime = Data.ScreenManagerService.UpdateTime;
                    Data.TrackFollower.CurrentPosition = Data.Grunt.MapComponentDescription.World.Translation;
                    Data.TrackFollower.AddToQueue();
                }
                else
                {
                    FindNewPosition();
                    Data.TrackFinder.AddToQueue();
                }
            }
            else
            {
                FindNewPosition();
                Data.TrackFinder.AddToQueue();
            }
        }

        public override void SensorComplete()
        {
            base.SensorComplete();
            // Both lists are reused across scans, so they are emptied before they are refilled.
            Data.LineOfSight.BlockingComponents.Clear();
            Data.LineOfSight.TargetComponents.Clear();
            bool teamOrder = Data.DashboardService.GetTeamOrder(Data.Grunt.GruntDescription.TeamId);
            bool haveLatestEnemyPosition = Data.StageService.HaveLatestEnemyPosition(Data.Grunt.GruntDescription.TeamId);
            // Friendly targets are excluded only when there is no team order and the team already
            // has a latest enemy position. Order true gives false; order false with a stored
            // position gives true; order false without one gives false.
            bool restrictFriendlyTarget = teamOrder ? false : haveLatestEnemyPosition;
            for (int j = 0; j < Data.Sensor.SensedComponents.Count; j++)
            {
                MapComponent mapComponent = Data.Sensor.SensedComponents[j];
                if (mapComponent != Data.Grunt)
                {
                    // The first power-up or weapon power-up found wins at once. The scan stops,
                    // neither line of sight nor sleep is queued, and the run-to-power-up behavior
                    // takes over.
                    if (mapComponent is PowerUp.PowerUpComponent || mapComponent is WeaponPowerUp.WeaponPowerUpComponent)
                    {
                        Data.PowerUpLocation = mapComponent.MapComponentDescription.World.Translation;
                        Data.FlushBehavior.NextBehavior = Data.RunToPowerUpBehavior;
                        Data.CurrentBehavior = Data.FlushBehavior;
                        Data.CurrentBehavior.Reset();
                        return;
                    }
                    else
                    {
                        // Every other sensed component, target or not, counts as a possible
                        // blocker for the line-of-sight check.
                        Data.LineOfSight.BlockingComponents.Add(mapComponent);
                        if (mapComponent.MapComponentDescription is CommonDescription.CommonDescription)
                        {
                            CommonDescription.CommonDescription cd = (CommonDescription.CommonDescription)mapComponent.MapComponentDescription;
							// Explosions are never targets. Of the rest, a teammate is a target
							// only when friendlies are not restricted and its smell is below
							// MaxSmell. An enemy-team member is always a target, and any other
							// team id never is.
							if (cd.TypeId != CommonDescription.CommonDescription.TYPE_EXPLOSION_1)
                            {
                                if (cd.TeamId == Data.Grunt.GruntDescription.TeamId)
                                {
                                    if (!restrictFriendlyTarget && cd.Smell < cd.MaxSmell)
                                    {
                                        Data.LineOfSight.TargetComponents.Add(mapComponent);
                                    }
                                }
                                else if (cd.TeamId == Data.Grunt.GruntDescription.EnemyTeamId)
                                {
                                    Data.LineOfSight.TargetComponents.Add(mapComponent);
                                }
                            }
                        }
                    }
                }
            }
            // With no targets the grunt sleeps for its SleepTime, and SleepComplete then restarts
            // the scan. Otherwise line of sight is cast from the grunt's position.
            if (Data.LineOfSight.TargetComponents.Count == 0)
            {
                Data.Sleep.SleepTime = Data.Grunt.GruntDescription.SleepTime;
                Data.SleepManagerService.AddSleepEvent(Data.Sleep);
            }
            else
            {
                Data.LineOfSight.StartPosition = Data.Grunt.MapComponentDescription.World.Translation;
                Data.LineOfSight.AddToQueue();
            }
        }

        public override void LineOfSightComplete()
        {
            base.LineOfSightComplete();

            MapComponent mcFriend = null;
            MapComponent mcEnemy = null;

            // Picks the lowest-smell visible teammate below MaxSmell and the lowest-smell visible
            // enemy. The first match is taken and only a strictly lower smell replaces it, so ties
            // keep the earlier one: for example, enemies with smell 5, 3, 3 give the first 3.
            for (int j = 0; j < Data.LineOfSight.OutputComponents.Count; j++)
            {
                MapComponent mapComponent = Data.LineOfSight.OutputComponents[j];
                if (mapComponent != Data.Grunt && mapComponent.MapComponentDescription is CommonDescription.CommonDescription)
                {
                    CommonDescription.CommonDescription cd = (CommonDescription.CommonDescription)mapComponent.MapComponentDescription;
                    if (cd.TypeId != CommonDescription.CommonDescription.TYPE_EXPLOSION_1)
                    {
                        if (cd.TeamId == Data.Grunt.GruntDescription.TeamId)
                        {
                            if (cd.Smell < cd.MaxSmell)
                            {
                                if (mcFriend == null) mcFriend = mapComponent;
                                if (cd.Smell < ((CommonDescription.CommonDescription)mcFriend.MapComponentDescription).Smell)
                                {
                                    mcFriend = mapComponent;
                                }
                            }
                        }
                        else if (cd.TeamId == Data.Grunt.GruntDescription.EnemyTeamId)
                        {
                            if (mcEnemy == null) mcEnemy = mapComponent;
                            if (cd.Smell < ((CommonDescription.CommonDescription)mcEnemy.MapComponentDescription).Smell)
                            {
                                mcEnemy = mapComponent;
                            }
                        }
                    }
                }
            }

            bool teamOrder = Data.DashboardService.GetTeamOrder(Data.Grunt.GruntDescription.TeamId);

            // With a team order, a teammate below MaxSmell is chosen over an enemy; without one,
            // an enemy comes first. Either way the grunt turns to face the chosen target before
            // attacking.
            if (teamOrder)
            {
                if (mcFriend != null)
                {
                    UpdateRotation(mcFriend.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = mcFriend;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
                else if (mcEnemy != null)
                {
                    Data.Grunt.EnemySpottedSaying();
                    UpdateRotation(mcEnemy.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = mcEnemy;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                    // Only a spotted enemy updates the shared enemy position, which
                    // FindNewPosition later walks toward. It is keyed by the grunt's own team id,
                    // the team that should go there.
                    Data.StageService.SetLatestEnemyPosition(
                        Data.Grunt.GruntDescription.TeamId,
                        mcEnemy.MapComponentDescription.World.Translation);
                }
                else
                {
                    // Nothing visible to target, so the grunt sleeps and then senses again.
                    Data.Sleep.SleepTime = Data.Grunt.GruntDescription.SleepTime;
                    Data.SleepManagerService.AddSleepEvent(Data.Sleep);
                }
            }
            else
            {
                if (mcEnemy != null)
                {
                    Data.Grunt.EnemySpottedSaying();
                    UpdateRotation(mcEnemy.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = mcEnemy;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                    Data.StageService.SetLatestEnemyPosition(
                        Data.Grunt.GruntDescription.TeamId,
                        mcEnemy.MapComponentDescription.World.Translation);
                }
                else if (mcFriend != null)
                {
                    UpdateRotation(mcFriend.MapComponentDescription.World.Translation);
                    Data.AttackBehavior.MapComponent = mcFriend;
                    Data.FlushBehavior.NextBehavior = Data.AttackBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
                else
                {
                    Data.Sleep.SleepTime = Data.Grunt.GruntDescription.SleepTime;
                    Data.SleepManagerService.AddSleepEvent(Data.Sleep);
                }
            }

        }

        public override void SleepComplete()
        {
            base.SleepComplete();
            // Closes the sensing loop, whether the sleep came from an empty scan or from an empty
            // line-of-sight result.
            Data.Sensor.AddToQueue();
        }

        private void FindNewPosition()
        {
            Vector3 newPosition;
            // The team's latest enemy position is preferred. A random map position is used only
            // when no enemy position is stored.
            bool haveTarget = Data.StageService.GetLatestEnemyPosition(Data.Grunt.GruntDescription.TeamId, out newPosition);
            if (!haveTarget)
            {
                Data.StageService.GetRandomMapPosition(out newPosition);
            }
            // Y is set to zero, so a stored (12, 3, -4) becomes the destination (12, 0, -4).
            newPosition.Y = 0;
            Data.TrackFinder.DestinationPosition = newPosition;
        }
    }
}
