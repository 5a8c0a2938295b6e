/*
 * State shared by the explosion behaviors: the component, the current and normal behaviors, two
 * work events and the screen service.
 */
namespace EldaNor.Explosion {
	using Integrity.Screen;
	using Integrity.Work;

	public class ExplosionBehaviorData {
		public ExplosionComponent Explosion;
		public ExplosionBehavior CurrentBehavior;
		public ExplosionBehaviorNormal NormalBehavior;
		public WorkEventCalcExplosionDistance CalcExplosionDistance;
		public WorkEventSoundPlay3D ExplosionSound;
		public IScreenService ScreenService;
	}
}
