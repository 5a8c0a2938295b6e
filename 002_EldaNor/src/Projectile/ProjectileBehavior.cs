/*
 * The base projectile behavior marks each finished event idle, and on unregister also removes the
 * camera-distance event. The follow-track variant runs the flight loop: each track step queues a
 * translation. A successful translation either ends the flight at Track[0] or queues the next step
 * from the new position. A failed translation spawns an explosion at the attempted position with
 * the projectile's team and owner, then unregisters. When unregister completes, the projectile
 * leaves the screen and goes back to its factory.
 */
namespace EldaNor.Projectile {
	using System;
	using Integrity.Component;
	using Integrity.Screen;
	using Integrity.Work;
	using EldaNor.Explosion;

	public class ProjectileBehavior {
		public ProjectileBehaviorData Data;
		public virtual void Reset() {}

		public virtual void FollowHandComplete() {
			this.Data.FollowHand.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void FollowTrackComplete() {
			this.Data.FollowTrack.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void TranslateComplete() {
			this.Data.Translate.StateEntity.State = WorkState.IDLE_STATE;
		}

		public virtual void UnregisterComplete() {
			this.Data.Unregister.StateEntity.State = WorkState.IDLE_STATE;
			this.Data.CameraDistanceService.UnRegister(this.Data.CameraDistanceEvent);
		}

		public virtual void RegisterComplete() {
			this.Data.Register.StateEntity.State = WorkState.IDLE_STATE;
		}
	}

	public class ProjectileBehaviorFollowTrack : ProjectileBehavior {
		public override void FollowTrackComplete() {
			base.FollowTrackComplete();
			this.Data.Translate.NewPosition = this.Data.FollowTrack.NewPosition;
			this.Data.Translate.AddToQueue();
		}

		public override void TranslateComplete() {
			base.TranslateComplete();
			if (this.Data.Translate.Success) {
				this.Data.Projectile.WorldUpdate();
				// Track[0] is the end point, and the check is exact Vector3 equality.
				if (this.Data.Translate.NewPosition.Equals(this.Data.FollowTrack.Track[0])) {
					this.RemoveProjectile();
				}
				else {
					// The next step starts from the position the projectile now has in the world,
					// and uses the current update time.
					this.Data.FollowTrack.CurrentPosition = this.Data.Projectile.ProjectileDescription.World.Translation;
					this.Data.FollowTrack.GameTime = this.Data.ScreenManagerService.UpdateTime;
					this.Data.FollowTrack.AddToQueue();
				}
			}
			else {
				ExplosionDescription ed = this.Data.Projectile.ProjectileDescription.ExplosionDescription;
				ed.World.Translation = this.Data.Translate.NewPosition;
				ed.TeamId = this.Data.Projectile.ProjectileDescription.TeamId;
				ExplosionFactory f = ExplosionFactory.Instance(this.Data.Projectile.Game);
				ExplosionComponent ec = (ExplosionComponent)f.New(ed);
				ec.Owner = this.Data.Projectile.Owner;
				this.Data.ScreenService.Add(ec);
				this.RemoveProjectile();
			}
		}

		public override void UnregisterComplete() {
			base.UnregisterComplete();
			ProjectileFactory pf = ProjectileFactory.Instance(this.Data.Projectile.Game);
			// The projectile is removed from the screen before it is handed back to the factory.
			this.Data.ScreenService.Remove(this.Data.Projectile);
			pf.Free(this.Data.Projectile);
		}

		private void RemoveProjectile() {
			this.Data.Unregister.AddToQueue();
		}
	}
}
