/*
 * Groups what the turret behaviors share: the active behavior and the four behavior instances, the
 * sleep, sensor, collision, line-of-sight and register work events, the owning turret, and the
 * services they call.
 */
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;

using EldaNor.ParticleSystem;
using EldaNor.Dashboard;
using EldaNor.Stage;

namespace EldaNor.Turret
{
	public class TurretBehaviorData
	{
		/// <summary>
		/// Holds whichever of the four behavior instances below is active.
		/// </summary>
		public TurretBehavior CurrentBehavior;

		public TurretBehaviorFlush FlushBehavior;

		public TurretBehaviorLineOfSight LineOfSightBehavior;

		public TurretBehaviorSearch SearchBehavior;

		public TurretBehaviorSwitchTeam SwitchTeamBehavior;

		/// <summary>
		/// Sleep and Sleep2 are separate event objects, so two sleeps can be tracked independently.
		/// </summary>
		public WorkEventSleep Sleep;

		public WorkEventSleep Sleep2;

		public WorkEventSensor Sensor;

		public WorkEventUniqueMapComponents Collision;

		public WorkEventLineOfSight LineOfSight;

		public WorkEventRegister Register;

		public TurretComponent Turret;

		public ISleepManagerService SleepManagerService;

		public IScreenService ScreenService;

		public IStageService StageService;

		public IParticleManagerService ParticleManagerService;

		public IDashboardService DashboardService;
	}
}
