/*
 * Base explosion behavior: Reset and the register and unregister completions do nothing, and the
 * distance-calculation completion only marks that event idle.
 */
namespace EldaNor.Explosion {
	using Integrity.Work;

	public class ExplosionBehavior {
		public ExplosionBehaviorData Data;

		public virtual void Reset() {}
		public virtual void RegisterComplete() {}
		public virtual void UnregisterComplete() {}
		public virtual void CalcExplosionDistanceComplete() {
			this.Data.CalcExplosionDistance.StateEntity.State = WorkState.IDLE_STATE;
		}
	}
}
