/*
 * Before launch, each FollowHand completion updates the projectile's world state and queues
 * another FollowHand step, so the cycle repeats on every completion.
 */
namespace EldaNor.Projectile
{
    public class ProjectileBehaviorPreLaunch : ProjectileBehavior
    {
        public override void FollowHandComplete()
        {
            base.FollowHandComplete();

            this.Data.Projectile.WorldUpdate();
            this.Data.FollowHand.AddToQueue();
        }
    }
}
