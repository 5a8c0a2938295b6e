/*
 * Picks out the grunts, turrets, players and barracks among a list of map components whose
 * bounding boxes touch a sphere around an explosion. The caller fills Components,
 * ExplosionPosition and DistanceThreshold before the event runs, and reads the matches from
 * InRangeComponents afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Integrity.Component;
using EldaNor.Turret;
using EldaNor.Barracks;
using EldaNor.Grunt;
using EldaNor.Player;
using Integrity.Work;

namespace EldaNor.Explosion
{
    public class WorkEventCalcExplosionDistance : WorkEvent
    {
        public List<MapComponent> Components;
        public List<MapComponent> InRangeComponents; //outcome of worker
        public Vector3 ExplosionPosition;
        public float DistanceThreshold;
        private BoundingSphere bs;
        public WorkEventCalcExplosionDistance()
        {
            InRangeComponents = new List<MapComponent>(100);
            bs = new BoundingSphere();
        } 
        public override void Execute()
        {
            // The list is reused between runs, so it is emptied first; without this, hits from an
            // earlier explosion would stay in the result.
            InRangeComponents.Clear();
            bs.Center = ExplosionPosition;
            bs.Radius = DistanceThreshold;
            for (int i = 0; i < Components.Count; i++)
            {
                MapComponent mapComponent = Components[i];
                if (mapComponent is EldaNor.Grunt.GruntComponent ||
                    mapComponent is EldaNor.Turret.TurretComponent ||
                    mapComponent is EldaNor.Player.PlayerComponent ||
                    mapComponent is EldaNor.Barracks.BarracksComponent)
                {    
                    // The test is sphere against box, not centre distance, so a large component
                    // only partly inside the radius still counts.
                    if (bs.Intersects(mapComponent.MapComponentDescription.BoundingBox))
                    {
                        InRangeComponents.Add(mapComponent);
                    }
                }
            }
            base.Execute();
        }
    }
}
