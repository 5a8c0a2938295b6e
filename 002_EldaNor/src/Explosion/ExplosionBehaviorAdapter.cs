using Integrity.Utils;

namespace EldaNor.Explosion 
{
	/// <summary>
	/// Explosion Behavior Adapter is responsible for converting IntegrityChange events into Explosion Specific events.
	/// Explosion handles the returning of workevent state here. 
	/// </summary>
	public class ExplosionBehaviorAdapter
	{
		/// <summary>
		/// Must be set before any of the callbacks fire; every completion call goes through
		/// Data.CurrentBehavior.
		/// </summary>
		public ExplosionBehaviorData Data;
        public StateChange Register;
        public StateChange Unregister;
        public StateChange CalcExplosionDistance;

		public ExplosionBehaviorAdapter()
		{
            // The delegates are created once here so the same instances can be bound to state
            // changes and stay valid for the adapter's lifetime.
            Register = new StateChange(RegisterComplete);
            Unregister = new StateChange(UnregisterComplete);
            CalcExplosionDistance = new StateChange(CalcExplosionDistanceComplete);
		}

		/// <summary>
		/// Forwards to whichever behavior is current when the event completes, not the one that
		/// queued the work.
		/// </summary>
		public void RegisterComplete()
		{
            Data.CurrentBehavior.RegisterComplete();
        }

		public void UnregisterComplete()
		{
            Data.CurrentBehavior.UnregisterComplete();
        }

        public void CalcExplosionDistanceComplete()
        {
            Data.CurrentBehavior.CalcExplosionDistanceComplete();
        }
	}
}
