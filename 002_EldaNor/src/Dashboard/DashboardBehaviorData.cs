/*
 * Holds the state the dashboard behaviors share: the work events they queue, the dashboard
 * component, and the input, player and stage services. It also holds the normal, target and flush
 * behavior instances next to CurrentBehavior, so one of them can be assigned as current. It has no
 * logic.
 */
using Integrity.Component;
using Integrity.Work;

using EldaNor.Player;
using EldaNor.Stage;

namespace EldaNor.Dashboard
{
    public class DashboardBehaviorData
    {
        public WorkEvent RightTrigger;
        public WorkEvent DPad;
        public WorkEventCalcScreenPosition CalcPlayerTargetPosition;
        public WorkEventSwapBatch CalcScreenBatch;
        public WorkEventStageExitCalc CalcStageExit;
        public WorkEventSoundPlay HealSound;
        public WorkEventSoundPlay FightSound;
        public DashboardComponent Dashboard;
        public DashboardBehavior CurrentBehavior;
        public DashboardBehaviorNormal NormalBehavior;
        public DashboardBehaviorTarget TargetBehavior;
        public DashboardBehaviorFlush FlushBehavior;        
        public IInputService InputService;
        public IPlayerService PlayerService;
        public IStageService StageService;
   }
}
