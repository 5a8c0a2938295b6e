/*
 * Gives projectile work events stable callback delegates. Each delegate calls the same-named
 * method on whichever behavior Data.CurrentBehavior holds at call time, so swapping behaviors
 * needs no rebinding.
 */
using Integrity.Utils;

namespace EldaNor.Projectile
{
	public class ProjectileBehaviorAdapter
	{
		public StateChange FollowHand;

		public StateChange FollowTrack;

		public StateChange Translate;

		public StateChange Unregister;

		public StateChange Register;

		public ProjectileBehaviorData Data;

		/// <summary>
		/// The delegates are bound once here. Data must be assigned before any of them fires, or
		/// the forwarding call throws.
		/// </summary>
		public ProjectileBehaviorAdapter()
		{
			FollowHand = FollowHandComplete;
			FollowTrack = FollowTrackComplete;
			Translate = TranslateComplete;
			Unregister = UnregisterComplete;
			Register = RegisterComplete;
		}

		public void FollowHandComplete()
		{
			Data.CurrentBehavior.FollowHandComplete();
		}

		public void FollowTrackComplete()
		{
			Data.CurrentBehavior.FollowTrackComplete();
		}

		public void TranslateComplete()
		{
			Data.CurrentBehavior.TranslateComplete();
		}

		public void UnregisterComplete()
		{
			Data.CurrentBehavior.UnregisterComplete();
		}

		public void RegisterComplete()
		{
			Data.CurrentBehavior.RegisterComplete();
		}
	}
}
