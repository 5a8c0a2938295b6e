/*
 * When the explosion's distance calculation completes, every component found in range collides
 * with the explosion. The explosion is then removed from the screen and returned to its factory.
 */
namespace EldaNor.Explosion {
    public class ExplosionBehaviorNormal : ExplosionBehavior {

        public override void Reset() {
            base.Reset();
        }

        public override void RegisterComplete() {
        }
        
        public override void UnregisterComplete() {
        }

        public override void CalcExplosionDistanceComplete() {
            base.CalcExplosionDistanceComplete();
            for (int i = 0; i < Data.CalcExplosionDistance.InRangeComponents.Count; i++) {
                Integrity.Component.MapComponent gmc = Data.CalcExplosionDistance.InRangeComponents[i];
                gmc.Collide(Data.Explosion);
            }
            // Removal and release come after the collision loop, so each in-range component is hit
            // before the explosion is freed.
            Data.ScreenService.Remove(Data.Explosion);
            ExplosionFactory.Instance(Data.Explosion.Game).Free(Data.Explosion);
        }
    }
}
