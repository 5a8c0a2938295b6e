/*
 * Routes each grunt work event's completion to whichever behavior is current. The constructor
 * binds one StateChange delegate per event to a forwarding method. Each method reads
 * Data.CurrentBehavior when it is called, not when it is bound. Because of that, assigning a new
 * CurrentBehavior redirects every event without registering the delegates again. Data must be
 * assigned before any delegate fires, because every forwarding method dereferences it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Utils;

namespace EldaNor.Grunt
{
	public class GruntBehaviorAdapter
	{
		/// <summary>
		/// Shared grunt state; its CurrentBehavior field decides which behavior receives each
		/// completion.
		/// </summary>
		public GruntBehaviorData Data;

		/// <summary>
		/// Public delegate fields that callers register with a state controller; each is set in the
		/// constructor.
		/// </summary>
		public StateChange Translate;
		public StateChange TrackFinder;
		public StateChange TrackFollower;
		public StateChange Collision;
		public StateChange Sensor;
		public StateChange Register;
		public StateChange Sleep;
		public StateChange ProjectileCreate;
		public StateChange ProjectileRelease;
		public StateChange AnimationBatch;
		public StateChange Throw;
		public StateChange LineOfSight;
		public StateChange Faint;
		public StateChange FaintSmoke;
		
		
		/// <summary>
		/// Binds each delegate to its forwarding method once, so registrations keep one stable
		/// delegate for the adapter's lifetime.
		/// </summary>
		public GruntBehaviorAdapter ()
		{
			Translate = TranslateComplete;
			TrackFinder = TrackFinderComplete;
			TrackFollower = TrackFollowerComplete;
			Collision = CollisionComplete;
			Register = RegisterComplete;
			Sensor = SensorComplete;
			Sleep = SleepComplete;
			ProjectileCreate = ProjectileCreateComplete;
			ProjectileRelease = ProjectileReleaseComplete;
			AnimationBatch = AnimationBatchComplete;
			Throw = ThrowComplete;
			LineOfSight = LineOfSightComplete;
			Faint = FaintComplete;
			FaintSmoke = FaintSmokeComplete;
		}
		
		public void TranslateComplete()
		{
			Data.CurrentBehavior.TranslateComplete();
		}

		public void TrackFinderComplete()
		{
			Data.CurrentBehavior.TrackFinderComplete();
		}
		
		public void TrackFollowerComplete()
		{
			Data.CurrentBehavior.TrackFollowerComplete();
		}
		
		public void CollisionComplete()
		{
			Data.CurrentBehavior.CollisionComplete();
		}
		
		public void SensorComplete()
		{
			Data.CurrentBehavior.SensorComplete();
		}

		public void RegisterComplete()
		{
			Data.CurrentBehavior.RegisterComplete();
		}
		
		public void SleepComplete()
		{
			Data.CurrentBehavior.SleepComplete();
		}

		public void ProjectileCreateComplete()
		{
			Data.CurrentBehavior.ProjectileCreateComplete();
		}

		public void ProjectileReleaseComplete()
		{
			Data.CurrentBehavior.ProjectileReleaseComplete();
		}
		
		public void AnimationBatchComplete()
		{
			Data.CurrentBehavior.AnimationBatchComplete();
		}
		
		public void ThrowComplete()
		{
			Data.CurrentBehavior.ThrowComplete();
		}
		
		public void LineOfSightComplete()
		{
			Data.CurrentBehavior.LineOfSightComplete();
		}

		public void FaintComplete()
		{
			Data.CurrentBehavior.FaintComplete();
		}

		public void FaintSmokeComplete()
		{
			Data.CurrentBehavior.FaintSmokeComplete();
		}
	}
}
