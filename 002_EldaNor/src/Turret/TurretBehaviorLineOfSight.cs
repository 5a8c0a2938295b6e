using Microsoft.Xna.Framework;
using Integrity.Component;
using EldaNor.Stage;
using EldaNor.CommonDescription;
using EldaNor.Projectile;

namespace EldaNor.Turret
{
    public class TurretBehaviorLineOfSight : TurretBehavior
    {

        /// <summary>
        /// A reused field, so ShootProjectile allocates no vector per shot.
        /// </summary>
        private Vector3 pos = new Vector3();

        public override void Reset()
        {
            base.Reset();
            Data.LineOfSight.AddToQueue();
        }

        //The line of sight search has finished, so the map components in line of sight are known
        public override void LineOfSightComplete()
        {
            base.LineOfSightComplete();

            //Now that we have all the map components in the line of sight, its time to decide which ones are
            //enemies and which ones are friendlies.

            MapComponent target = null;
            MapComponent enemyTarget = null;

            //there are projectiles, explosions and profiles in line of sight, so make our turret shoot at whatever is 
            //not in the turrets team

            for (int i = 0; i < Data.LineOfSight.OutputComponents.Count; i++)
            {
                MapComponent mc = Data.LineOfSight.OutputComponents[i];
                //dont check against yourself
                if (mc != Data.Turret && mc.MapComponentDescription is CommonDescription.CommonDescription)
                {
                    CommonDescription.CommonDescription cMcDesc = (CommonDescription.CommonDescription)mc.MapComponentDescription;

                    //ignore explosions
                    if (cMcDesc.TypeId != CommonDescription.CommonDescription.TYPE_EXPLOSION_1)
                    {
                        //for the components in line of sight, get the friendly ones or enemy ones

                        //A friendly has been found
                        if (cMcDesc.TeamId == Data.Turret.TurretDescription.TeamId)
                        {
                            //Ignore friendlies at max capacity
                            if (cMcDesc.Smell < cMcDesc.MaxSmell)
                            {
                                //remember the friendly with the lowest smell
                                if (target == null) target = mc;
                                // Friendlies below max smell are ranked by smell, so the weakest
                                // ally is the heal target; on a tie the first one found is kept.
                                if (cMcDesc.Smell < ((CommonDescription.CommonDescription)target.MapComponentDescription).Smell)
                                {
                                    target = mc;
                                }
                            }
                        }
                        //An enemy has been found
                        else if (cMcDesc.TeamId == Data.Turret.TurretDescription.EnemyTeamId)
                        {
                            // The weakest enemy in sight is chosen.
                            if (enemyTarget == null) enemyTarget = mc;
                            //remember the enemy with the lowest smell
                            if (cMcDesc.Smell < ((CommonDescription.CommonDescription)enemyTarget.MapComponentDescription).Smell)
                            {
                                enemyTarget = mc;
                            }
                        }
                    }
                }
            }

            //Get the team order status: true is a Heal order (help friendlies first), false a Fight order (shoot enemies first),
            //as the dashboard shows it
            bool teamOrder = Data.DashboardService.GetTeamOrder(Data.Turret.TurretDescription.TeamId);
            //Your team has been ordered to heal

            if (teamOrder)
            {
                //There is a friendly in need, help it out
                if (target != null) ShootProjectile(target);
                //There are enemies, but no friendlies
                else if (enemyTarget != null)
                {
                    // Under a heal order a weak friendly comes before an enemy.
                    ShootProjectile(enemyTarget);
                    Data.StageService.SetLatestEnemyPosition(Data.Turret.TurretDescription.TeamId, enemyTarget.MapComponentDescription.World.Translation);
                }
            }
            //Fighting. Now it is time to see what to do
            else
            {
                //The team has been ordered to fight, there is at least one enemy in range, shoot it
                if (enemyTarget != null)
                {
                    ShootProjectile(enemyTarget);
                    Data.StageService.SetLatestEnemyPosition(Data.Turret.TurretDescription.TeamId, enemyTarget.MapComponentDescription.World.Translation);
                }
                //No Enemies, but there is a friendly mech close by, help it out
                else if (target != null)
                {
                    ShootProjectile(target);            
                }
            }

            // The turret flushes and goes back to searching whether or not it fired.
            Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
            Data.CurrentBehavior = Data.FlushBehavior;
            Data.CurrentBehavior.Reset();
        }

        private void ShootProjectile(MapComponent mc)
        {
            //Create the projectile
            ProjectileFactory factory = ProjectileFactory.Instance(Data.Turret.Game);
            ProjectileDescription projDesc = Data.Turret.TurretDescription.ProjectileDescription;
            //create the default matrix for calculation parameters
            pos = Data.Turret.TurretDescription.World.Translation;
            // The launch point is fixed at height 2.2 above the turret's ground position.
            pos.Y = 2.2f;
            // World is written into the shared ProjectileDescription before New, so the factory
            // reads this launch point.
            projDesc.World = Matrix.CreateTranslation(pos);
            //set the destination of the projectile to the middle of the map component
            BoundingBox bb = mc.MapComponentDescription.BoundingBox;
            pos.X = (bb.Max.X + bb.Min.X) / 2;
            pos.Y = (bb.Max.Y + bb.Min.Y) / 2;
            // The target is the bounding-box center; a box from (0,0,0) to (2,4,2) is aimed at
            // (1,2,1).
            pos.Z = (bb.Max.Z + bb.Min.Z) / 2;

            ProjectileComponent projectile = (ProjectileComponent)factory.New(projDesc);
            // Owner marks the turret as the one that fired the projectile.
            projectile.Owner = Data.Turret;
            //Add it to the scene
            Data.ScreenService.Add(projectile);
            projectile.Launch(pos);
        }
    }
}
