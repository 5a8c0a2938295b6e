/*
 * Holds, in public fields, the shared state for the stage-exit behaviors: the work events they
 * queue, the behavior objects and which one is current, the game services they call, and the exit
 * component itself.
 */
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;

using EldaNor.Dashboard;
using EldaNor.Stage;
using EldaNor.CommonDescription;

namespace EldaNor.StageExit
{
    public class StageExitBehaviorData
    {
        public WorkEventRegister Register;
        public WorkEventUniqueMapComponents Collision;
        public WorkEventSleep Sleep;
        public WorkEventSoundPlay SpawnSound;
        public StageExitBehavior CurrentBehavior;
        public StageExitBehaviorRegister RegisterBehavior;
        public StageExitBehaviorWaitForPlayer WaitForPlayerBehavior;
        public IStageService StageService;
        public IDashboardService DashboardService;
        public ISleepManagerService SleepManagerService;
        public IScreenManagerService ScreenManagerService;
        public IAudioEngineService AudioEngineService;
        public StageExitComponent StageExitComponent;
    }
}
