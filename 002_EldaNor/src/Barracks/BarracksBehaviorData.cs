/*
 * Holds the state that the barracks behaviors share: three sleep work events, a register event, a
 * collision event, a 3D spawn sound, the active behavior and the two behavior states, the owning
 * barracks component, and the services those behaviors reach through it. It holds no logic of its
 * own.
 */
using Integrity.Work;
using EldaNor.Stage;
using Integrity.Screen;
using Integrity.Component;
using EldaNor.Dashboard;
using EldaNor.ParticleSystem;

namespace EldaNor.Barracks
{
    public class BarracksBehaviorData
    {
        public WorkEventSleep Sleep;
        public WorkEventSleep Sleep2;
        public WorkEventSleep Sleep3;

        public WorkEventRegister Register;
        public WorkEventUniqueMapComponents Collision;

        public WorkEventSoundPlay3D SpawnFromBarracksSound;

        public BarracksBehavior CurrentBehavior;
        //States
        public BarracksBehaviorNormal NormalBehavior;
        public BarracksBehaviorSwitchTeam SwitchTeamBehavior;

        public BarracksComponent Barracks;

        public IStageService StageService;
        public IScreenService ScreenService;
        public ISleepManagerService SleepManagerService;
        public IDashboardService DashboardService; 
        public ICameraService CameraService;  
        public IParticleManagerService ParticleManagerService;
        public IAudioEngineService AudioEngineService;
    }
}
