/*
 * Faint state. Reset restarts the faint animation, marks FaintComplete as queued and has the grunt
 * speak. When the faint ends, the grunt changes team, drops to one eighth of its maximum smell and
 * moves into search through the flush behavior.
 */
using Integrity;

using Microsoft.Xna.Framework;

using EldaNor.CommonDescription;
using EldaNor.PowerUp;
using EldaNor.WeaponPowerUp;

namespace EldaNor.Grunt
{
    public class GruntBehaviorFaint : GruntBehavior
    {
        public override void Reset()
        {
            base.Reset();
            Data.FaintComplete.StateEntity.State = Integrity.Work.WorkState.IN_QUEUE_STATE;
            Data.Faint.Reset();
            Data.Grunt.CurrentAnimation = Data.Faint;
            Data.Grunt.FaintSaying();
        }

        public override void FaintComplete()
        {
            base.FaintComplete();
            Data.Grunt.SwitchTeams();
            // For example, MaxSmell 80 gives Smell 10.
            Data.Grunt.GruntDescription.Smell = Data.Grunt.GruntDescription.MaxSmell / 8f;
            Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
            Data.CurrentBehavior = Data.FlushBehavior;
            Data.CurrentBehavior.Reset();
        }

        public override void FaintSmokeComplete()
        {
            base.FaintSmokeComplete();
            Data.Grunt.DrawFaintSmoke();
        }

        public override void CollisionComplete()
        {
            Data.Collision.StateEntity.State = Integrity.Work.WorkState.IDLE_STATE;
            // Collisions found while fainting are dropped without being handled.
            Data.Collision.MapComponents.Clear();
        }
    }
}
