/*
 * Forwards completion callbacks to whichever behavior is current. The constructor builds each
 * StateChange delegate once, and each forwarding method reads Data.CurrentBehavior only when
 * invoked, so replacing CurrentBehavior redirects later callbacks without rebuilding the
 * delegates.
 */
using Integrity.Utils;

namespace EldaNor.Barracks
{
    public class BarracksBehaviorAdapter
    {
        /// <summary>
        /// Must be assigned before any of the delegates below is invoked, because every forwarding
        /// method dereferences Data and its CurrentBehavior at call time.
        /// </summary>
        public BarracksBehaviorData Data;

        public StateChange Sleep;
        public StateChange Sleep2;
        public StateChange Sleep3;
        public StateChange Register;
        public StateChange Collision;

        public BarracksBehaviorAdapter()
        {
            this.Sleep = new StateChange(this.SleepComplete);
            this.Sleep2 = new StateChange(this.Sleep2Complete);
            this.Sleep3 = new StateChange(this.Sleep3Complete);
            this.Register = new StateChange(this.RegisterComplete);
            this.Collision = new StateChange(this.CollisionComplete);
        }

        public void SleepComplete()
        {
            this.Data.CurrentBehavior.SleepComplete();
        }

        public void Sleep2Complete()
        {
            this.Data.CurrentBehavior.Sleep2Complete();
        }

        public void Sleep3Complete()
        {
            this.Data.CurrentBehavior.Sleep3Complete();
        }

        public void RegisterComplete()
        {
            this.Data.CurrentBehavior.RegisterComplete();
        }

        public void CollisionComplete()
        {
            this.Data.CurrentBehavior.CollisionComplete();
        }
    }
}
