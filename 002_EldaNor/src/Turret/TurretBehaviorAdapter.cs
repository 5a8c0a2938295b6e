/*
 * Gives the turret one StateChange delegate for each kind of completion, and each delegate
 * forwards to Data.CurrentBehavior. Work events can therefore be wired to these delegates once,
 * while the behaviour that handles them changes.
 */
using Integrity.Work;
using Integrity.Utils;

namespace EldaNor.Turret
{
    public class TurretBehaviorAdapter
    {
        /// <summary>
        /// This must be assigned before any delegate fires, since each handler dereferences it
        /// without a check.
        /// </summary>
        public TurretBehaviorData Data;
        public StateChange Sleep;
        public StateChange Sleep2;
        public StateChange Collision;
        public StateChange Sensor;
        public StateChange LineOfSight;
        public StateChange Register;
        
        /// <summary>
        /// The delegates are created once here and look up CurrentBehavior only when invoked, so
        /// they follow behaviour switches.
        /// </summary>
        public TurretBehaviorAdapter()
        {
            Sleep = new StateChange(SleepComplete);
            Sleep2 = new StateChange(Sleep2Complete);
            Collision = new StateChange(CollisionComplete);
            Sensor = new StateChange(SensorComplete);
            LineOfSight = new StateChange(LineOfSightComplete);
            Register = new StateChange(RegisterComplete);
        }

        public void SleepComplete()
        {
            Data.CurrentBehavior.SleepComplete();
        }
        
        public void Sleep2Complete()
        {
            Data.CurrentBehavior.Sleep2Complete();
        }
        
        public void CollisionComplete()
        {
            Data.CurrentBehavior.CollisionComplete();
        }
        
        public void SensorComplete()
        {
            Data.CurrentBehavior.SensorComplete();
        }
        
        public void LineOfSightComplete()
        {
            Data.CurrentBehavior.LineOfSightComplete();
        }
        
        public void RegisterComplete()
        {
            Data.CurrentBehavior.RegisterComplete();
        }
    }
}
