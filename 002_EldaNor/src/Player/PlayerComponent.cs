/*
 * Drives the player avatar by turning input, movement, animation, collision and timed vibration
 * into work events whose completion is bound in the state controller to callbacks. Each input,
 * movement, animation, collision and faint event has its COMPLETE_STATE bound to a method of an
 * adapter. The adapter, the normal behavior and the dead behavior all share one behaviorData
 * object. The constructor builds the events and bindings, and Initialize must run before use: it
 * resets every event to idle, points the events at the input and transform-batch queues, and
 * builds the blend animations. Explosions change the player's Smell, which can switch the player
 * to the dead behavior. Each change in Smell also pulses one controller motor, and a sleep event
 * later restores the motor to its previous level.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Integrity.Avatar;
using Integrity.Component;
using Integrity.GameMap;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;

using EldaNor.Projectile;

namespace EldaNor.Player
{
	// PlayerComponent only needs to be a component for drawing. Everything else is done via behaviorData
	// Think of PlayerComponent as the interface for the player and behaviorData as the implementation.
	public class PlayerComponent : Avatar, IPlayerService
	{
		#region decorator component system
		/// <summary>
		/// Holds every work event, animation, behavior and service for the player; the adapter and
		/// both behaviors get this same instance through Data, so a change such as CurrentBehavior
		/// is seen by all of them.
		/// </summary>
		private PlayerBehaviorData behaviorData;
		/// <summary>
		/// Its members are the callbacks bound to each work event's COMPLETE_STATE in the
		/// constructor.
		/// </summary>
		private PlayerBehaviorAdapter adapter;
		#endregion
		#region for sleeping
		/// <summary>
		/// Each stack's top is the level that side's motor currently runs at; pushes in
		/// UpdateControllerVibrations are paired with one pop when that side's sleep completes, so
		/// the initial base entry is never popped and Peek always has a value.
		/// </summary>
		private Stack<float> vibrationChangesLeft;
		private Stack<float> vibrationChangesRight;
		/// <summary>
		/// Kept as fields so the same delegate instances are registered with the state controller
		/// for the two sleep events.
		/// </summary>
		private StateChange updateVibrationLeft;
		private StateChange updateVibrationRight;
		/// <summary>
		/// One sleep per motor side; while it is not IDLE, a new pulse on that side is ignored, so
		/// only one pulse per side is pending at once.
		/// </summary>
		private WorkEventSleep sleepLeft;
		private WorkEventSleep sleepRight;
		/// <summary>
		/// Resolved only in Initialize, so vibration pulses depend on Initialize having run.
		/// </summary>
		private ISleepManagerService sleepManagerService;
		#endregion
		/// <summary>
		/// Followers track the player through the movement work event rather than through the
		/// component itself.
		/// </summary>
		public  IFollowable IFollowable { get { return behaviorData.Translate; } }
		public Vector3 Position { get { return MapComponentDescription.World.Translation; } }
		public MapComponent Component { get { return this; } }
		public List<Matrix> BonesWorldSpace { get { return behaviorData.AnimationWorldUpdate.BonesWorldSpace; } }
		public WorkEventBatch Batch { get {return behaviorData.TranslateBatch;} }
		/// <summary>
		/// Direct cast, so it throws InvalidCastException if Description ever holds another type.
		/// </summary>
		public PlayerDescription PlayerDescription { get { return (PlayerDescription)Description; } }

		#region Constructor and Initialize

		#region construct
		/// <summary>
		/// Steps run in dependency order: behaviorData first, then the events that reference it,
		/// then the bindings that reference those events; the input events are queued only in
		/// Initialize, since the input service is looked up there.
		/// </summary>
		public PlayerComponent(Microsoft.Xna.Framework.Game g) : base(g)
		{
			#region init
			Description = new PlayerDescription();
			behaviorData = new PlayerBehaviorData();
			behaviorData.Player = this;
			#endregion

			#region transform
			behaviorData.TranslateBatch = new WorkEventSyncBatch();
			behaviorData.Translate = new WorkEventPlayerUpdate();
			behaviorData.Translate.UpdateComponent = this;
			// Placeholder value; Initialize replaces it with PlayerDescription.Speed.
			behaviorData.Translate.MovementSpeed = 6.0f;
			behaviorData.Translate.AddToWorkQueueMethod = behaviorData.TranslateBatch.AddWorkRequest;
			// AddToQueue uses AddToWorkQueueMethod, so it must follow the assignment above;
			// movement thus waits on TranslateBatch from construction on.
			behaviorData.Translate.AddToQueue();
			#endregion 

			#region animation
			behaviorData.AnimationBatch = new WorkEventSwapBatch();
			#endregion 

			#region collision
			behaviorData.Collision = new WorkEventUniqueMapComponents();
			behaviorData.Collision.UpdateComponent = this;
			#endregion 

			#region animations
			// Run, Walk, Stand and Throw queue their updates on AnimationBatch, but Faint goes
			// straight to Worker.AddHighest and bypasses the batch.
			behaviorData.Run = new IntegrityAvatarAnimation(g, this, "Run", stateController, true);
			behaviorData.Run.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.Walk = new IntegrityAvatarAnimation(g, this, "Walk", stateController, true);
			behaviorData.Walk.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.Stand = new IntegrityAvatarAnimation(g, this, "Stand", stateController, false);
			behaviorData.Stand.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.Throw = new IntegrityAvatarAnimation(g, this, "Throw", stateController, true);
			behaviorData.Throw.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.Faint = new IntegrityAvatarAnimation(g, this, "Faint", stateController, false);
			behaviorData.Faint.AvatarUpdate.AddToWorkQueueMethod = Worker.AddHighest;
			#endregion

			#region create work events
			behaviorData.LeftStickChange = new WorkEvent();
			behaviorData.LeftStickChange.UpdateComponent = this;
			behaviorData.RightStickChange = new WorkEvent();
			behaviorData.RightStickChange.UpdateComponent = this;
			behaviorData.RightTriggerChange = new WorkEvent();
			behaviorData.RightTriggerChange.UpdateComponent = this;
			behaviorData.LeftTriggerChange = new WorkEvent();
			behaviorData.LeftTriggerChange.UpdateComponent = this;
			behaviorData.ProjectileCreate = new WorkEvent();
			behaviorData.ProjectileCreate.UpdateComponent = this;
			behaviorData.ProjectileRelease = new WorkEvent();
			behaviorData.ProjectileRelease.UpdateComponent = this;
			behaviorData.ThrowComplete = new WorkEvent();
			behaviorData.ThrowComplete.UpdateComponent = this;

			// These three events fire at set positions in the throw animation; Initialize attaches
			// the same event objects to both blend throw updates, so every throw path reaches the
			// same callbacks.
			behaviorData.Throw.AvatarUpdate.AddAnimationEvent(behaviorData.ThrowCompletePosition, behaviorData.ThrowComplete);
			behaviorData.Throw.AvatarUpdate.AddAnimationEvent(behaviorData.ProjectileCreatePosition, behaviorData.ProjectileCreate);
			behaviorData.Throw.AvatarUpdate.AddAnimationEvent(behaviorData.ProjectileReleasePosition, behaviorData.ProjectileRelease);
			
			behaviorData.FaintComplete = new WorkEvent();
			behaviorData.FaintComplete.UpdateComponent = this;

			behaviorData.Faint.AvatarUpdate.AddAnimationEvent(behaviorData.FaintCompletePosition, behaviorData.FaintComplete);
			#endregion

			#region adapter and behaviors
			adapter = new PlayerBehaviorAdapter();
			adapter.Data = behaviorData;

			// Both behaviors share behaviorData; the player starts in NormalBehavior, and Collide
			// switches to DeadBehavior when Smell reaches zero.
			behaviorData.NormalBehavior = new PlayerBehaviorNormal();
			behaviorData.NormalBehavior.Data = behaviorData;

			behaviorData.DeadBehavior = new PlayerBehaviorDead();
			behaviorData.DeadBehavior.Data = behaviorData;

			behaviorData.CurrentBehavior = behaviorData.NormalBehavior;
			#endregion

			#region for sleeping
			
			//stacks should contain current state at the top
			vibrationChangesLeft = new Stack<float>();
			// This base entry is the resting level; each pulse pushes 1.0 on top and a later pop
			// returns to it.
			vibrationChangesLeft.Push(0.0f);
			vibrationChangesRight = new Stack<float>();
			vibrationChangesRight.Push(0.0f);

			updateVibrationLeft = new StateChange(UpdateVibrationLeft);
			updateVibrationRight = new StateChange(UpdateVibrationRight);

			sleepLeft = new WorkEventSleep();
			sleepLeft.UpdateComponent = this;
			// Both sides use the same SleepTime of 0.25, so a pulse holds its motor at 1.0 for
			// that long before the pop.
			sleepLeft.SleepTime = 0.25;

			sleepRight = new WorkEventSleep();
			sleepRight.UpdateComponent = this;
			sleepRight.SleepTime = 0.25;
			
			#endregion

			#region register state and change
			// Every registration ties an event's COMPLETE_STATE to one callback; Initialize later
			// sets all of these events to IDLE. FaintComplete alone gets its callback wrapped in a
			// new StateChange.
			stateController.RegisterState(behaviorData.RightTriggerChange.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.RightTrigger));
			stateController.RegisterState(behaviorData.LeftStickChange.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.LeftStick));
			stateController.RegisterState(behaviorData.RightStickChange.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.RightStick));
			stateController.RegisterState(behaviorData.Translate.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Translate));
			stateController.RegisterState(behaviorData.LeftTriggerChange.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.LeftTrigger));
			stateController.RegisterState(behaviorData.ThrowComplete.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Throw));
			stateController.RegisterState(behaviorData.ProjectileCreate.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.ProjectileCreate));
			stateController.RegisterState(behaviorData.ProjectileRelease.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.ProjectileRelease));
			stateController.RegisterState(behaviorData.Collision.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.Collision));
			stateController.RegisterState(behaviorData.FaintComplete.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, new StateChange(adapter.FaintComplete)));
			stateController.RegisterState(sleepLeft.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, updateVibrationLeft));
			stateController.RegisterState(sleepRight.StateEntity,
				new StateEntityBinding(WorkState.COMPLETE_STATE, updateVibrationRight));
			#endregion
			// The avatar shows the Stand animation until a behavior picks another.
			CurrentAnimation = behaviorData.Stand;

			// Looked up at construction, so these services must be registered before the player is
			// created; GetService returns null when a service is absent.
			behaviorData.ScreenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
			behaviorData.ScreenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));

			// Begin and end components hold both batches, and both batches report to BatchBegin;
			// AddToScreen places the pair on the screen with the player.
			behaviorData.BatchBegin = new PlayerBatchBegin(g);
			behaviorData.BatchBegin.TransformBatch = behaviorData.TranslateBatch;
			behaviorData.BatchBegin.AnimationBatch = behaviorData.AnimationBatch;
			behaviorData.BatchBegin.Initialize();
			behaviorData.TranslateBatch.UpdateComponent = behaviorData.BatchBegin;
			behaviorData.AnimationBatch.UpdateComponent = behaviorData.BatchBegin;

			behaviorData.BatchEnd = new PlayerBatchEnd(g);
			behaviorData.BatchEnd.TransformBatch = behaviorData.TranslateBatch;
			behaviorData.BatchEnd.Translate = behaviorData.Translate;
			behaviorData.BatchEnd.ScreenManagerService = behaviorData.ScreenManagerService;
			behaviorData.BatchEnd.AnimationBatch = behaviorData.AnimationBatch;
			behaviorData.BatchEnd.Data = behaviorData;
			
			// Dispose removes this registration.
			g.Services.AddService(typeof(IPlayerService), this);
			drawShadow = true;
		}
		#endregion

		/// <summary>
		/// A signed-in primary gamer with a valid avatar gets that avatar; a signed-in gamer with
		/// an invalid avatar falls back to the base renderer; with no signed-in gamer, a random
		/// avatar is used.
		/// </summary>
		public override Microsoft.Xna.Framework.GamerServices.AvatarRenderer GetAvatarRenderer() {
			AvatarDescription ad = null;
			IScreenManagerService isms = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));

			if (Gamer.SignedInGamers[isms.PrimaryPlayerIndex] != null) {
				ad = Gamer.SignedInGamers[isms.PrimaryPlayerIndex].Avatar;
				if (!ad.IsValid) {
					return base.GetAvatarRenderer();
				}
			}
			else {
				ad = AvatarDescription.CreateRandom();
			}
			return new AvatarRenderer(ad, true);
		}

		public override void Dispose() {
			base.Dispose();
			Game.Services.RemoveService(typeof(IPlayerService));
		}

		/// <summary>
		/// The begin and end batch components are added together with the player, since the batches
		/// they hold feed the player's movement and animation.
		/// </summary>
		public void AddToScreen(IScreenService screenService) {
			screenService.Add(this);
			screenService.Add(behaviorData.BatchBegin);
			screenService.Add(behaviorData.BatchEnd);
		}

		#region Initialize
		public override void Initialize(IntegrityDescription id)
		{
			base.Initialize(id);

			// Every bound event starts IDLE; CollideMap queues collision only from IDLE, and
			// vibration pulses need each sleep to be IDLE.
			behaviorData.RightTriggerChange.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.LeftStickChange.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.RightStickChange.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.Translate.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.LeftTriggerChange.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.ThrowComplete.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.ProjectileCreate.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.ProjectileRelease.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.Collision.StateEntity.State = WorkState.IDLE_STATE;
			behaviorData.FaintComplete.StateEntity.State = WorkState.IDLE_STATE;
			sleepLeft.StateEntity.State = WorkState.IDLE_STATE;
			sleepRight.StateEntity.State = WorkState.IDLE_STATE;

			#region transformation
			// The initial target sits 10 units lower in X and 100 lower in Z than the spawn point,
			// with Y fixed at 0.5; for example, a spawn at (20, 0, 50) gives a target of (10, 0.5,
			// -50).
			Vector3 newTargetPosition = new Vector3();
			newTargetPosition.X = MapComponentDescription.World.Translation.X - 10.0f;
			newTargetPosition.Z = MapComponentDescription.World.Translation.Z - 100.0f;
			newTargetPosition.Y = 0.5f;
			#region source

			behaviorData.Translate.MovementSpeed = PlayerDescription.Speed;

			IScreenPlayService screenPlayService = (IScreenPlayService)Game.Services.GetService(typeof(IScreenPlayService));
			behaviorData.Translate.NewPosition = MapComponentDescription.World.Translation;
			behaviorData.Translate.NewTargetPosition = newTargetPosition;
			behaviorData.Translate.TargetOffset = PlayerDescription.TargetOffset;
			behaviorData.Translate.StartingAngleY = PlayerDescription.Rotation.Y;

			behaviorData.Translate.Map = screenPlayService.Map;
			behaviorData.Translate.CameraDescription = cameraDescription;
			// Seeds the movement step with the current frame's elapsed seconds.
			behaviorData.Translate.ElapsedTime = (float)behaviorData.ScreenManagerService.UpdateTime.ElapsedGameTime.TotalSeconds;
			behaviorData.Translate.TargetAngleX = PlayerDescription.TargetAngleX;
			behaviorData.Translate.TargetAngleY = PlayerDescription.TargetAngleY;

			ITransformBatcherService transformBatcherService = (ITransformBatcherService)Game.Services.GetService(typeof(ITransformBatcherService));
			// Both batches wait in the shared TransformBatch, while collision is added as a
			// non-waiting request.
			behaviorData.TranslateBatch.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			behaviorData.AnimationBatch.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddWorkRequest;
			behaviorData.Collision.AddToWorkQueueMethod = transformBatcherService.TransformBatch.AddNonWaitingWorkRequest;

			behaviorData.InputService = (IInputService)Game.Services.GetService(typeof(IInputService));
			#endregion
			// Each input event is queued on its input-service queue; this needs InputService,
			// which is set just above.
			behaviorData.LeftStickChange.AddToWorkQueueMethod = behaviorData.InputService.LeftStickQueue;
			behaviorData.LeftStickChange.AddToQueue();

			behaviorData.RightTriggerChange.AddToWorkQueueMethod = behaviorData.InputService.RightTriggerQueue;
			behaviorData.RightTriggerChange.AddToQueue();

			behaviorData.LeftTriggerChange.AddToWorkQueueMethod = behaviorData.InputService.LeftTriggerQueue;
			behaviorData.LeftTriggerChange.AddToQueue();
			#endregion

			#region animation
			// Built here, after base.Initialize, because they take avatarRenderer; each blend
			// queues its avatar, throw and blend updates on AnimationBatch.
			behaviorData.BlendWalk = new AvatarAnimationBlend(avatarRenderer, Game, this, "Walk", stateController, true);
			behaviorData.BlendWalk.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.BlendWalk.AvatarThrowUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.BlendWalk.BlendUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;

			behaviorData.BlendWalk.AvatarThrowUpdate.AddAnimationEvent(behaviorData.ProjectileCreatePosition, behaviorData.ProjectileCreate);
			behaviorData.BlendWalk.AvatarThrowUpdate.AddAnimationEvent(behaviorData.ThrowCompletePosition, behaviorData.ThrowComplete);
			behaviorData.BlendWalk.AvatarThrowUpdate.AddAnimationEvent(behaviorData.ProjectileReleasePosition, behaviorData.ProjectileRelease);

			behaviorData.BlendRun = new AvatarAnimationBlend(avatarRenderer, Game, this, "Run", stateController, true);
			behaviorData.BlendRun.AvatarUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.BlendRun.AvatarThrowUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			behaviorData.BlendRun.BlendUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;

			behaviorData.BlendRun.AvatarThrowUpdate.AddAnimationEvent(behaviorData.ThrowCompletePosition, behaviorData.ThrowComplete);
			behaviorData.BlendRun.AvatarThrowUpdate.AddAnimationEvent(behaviorData.ProjectileCreatePosition, behaviorData.ProjectileCreate);
			behaviorData.BlendRun.AvatarThrowUpdate.AddAnimationEvent(behaviorData.ProjectileReleasePosition, behaviorData.ProjectileRelease);
			#endregion

			#region WorldUpdate
			// BonesWorldSpace reads from this event, so that property cannot be used until
			// Initialize has run.
			behaviorData.AnimationWorldUpdate = new WorkEventAnimWorldUpdate();
			behaviorData.AnimationWorldUpdate.UpdateComponent = this;

			behaviorData.AnimationWorldUpdate.Animation = behaviorData.Throw;
			behaviorData.AnimationWorldUpdate.BindPose = BindPoses;
			behaviorData.AnimationWorldUpdate.ParentBones = ParentBones;
			behaviorData.AnimationWorldUpdate.MapComponentDescription = MapComponentDescription;
			behaviorData.AnimationWorldUpdate.AddToWorkQueueMethod = behaviorData.AnimationBatch.AddWorkRequest;
			#endregion

			IScreenManagerService screenManager = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
			behaviorData.Translate.ScreenManagerService = screenManager;

			behaviorData.RightStickChange.AddToWorkQueueMethod = behaviorData.InputService.RightStickQueue;
			// RightStickComplete runs once directly before the right stick event is first queued.
			adapter.RightStickComplete();
			behaviorData.RightStickChange.AddToQueue();

			#region dashboard image and model tests
			EldaNor.Dashboard.IDashboardService dashboardService = (EldaNor.Dashboard.IDashboardService)Game.Services.GetService(typeof(EldaNor.Dashboard.IDashboardService));

			// Each call of Initialize adds one to the team count for this player's team.
			dashboardService.IncrementTeamCount(PlayerDescription.TeamId);
			dashboardService.SetPlayerService(this);
			dashboardService.VisibleComponents().Add(this);
			#endregion

			#region adjust light to reflect team colors
			// Every team id other than TEAM_SKUNK gets the SPICE light colors.
			if (PlayerDescription.TeamId == EldaNor.CommonDescription.CommonDescription.TEAM_SKUNK) {
				lightColor = EldaNor.CommonDescription.CommonDescription.TEAM_SKUNK_DIRECT_LIGHT_COLOR;
				ambientLightColor = EldaNor.CommonDescription.CommonDescription.TEAM_SKUNK_AMBIENT_LIGHT_COLOR;
			}
			else {
				lightColor = EldaNor.CommonDescription.CommonDescription.TEAM_SPICE_DIRECT_LIGHT_COLOR;
				ambientLightColor = EldaNor.CommonDescription.CommonDescription.TEAM_SPICE_AMBIENT_LIGHT_COLOR;
			}
			#endregion

			sleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));

			// Adds 10 to the power of this player's projectile explosions each time Initialize
			// runs.
			PlayerDescription.ProjectileDescription.ExplosionDescription.Power += 10.0f;
		}
		#endregion

		#endregion

		#region MapComponent Interface
		/// <summary>
		/// Accepts projectiles owned by this player and the camera's collision test component in
		/// the same cell; projectiles owned by others and all other components go to the base rule.
		/// </summary>
		public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc) {
			// Any Projectile created by THIS Player is ok;
			if (gmc is ProjectileComponent) {
				ProjectileComponent p = (ProjectileComponent)gmc;
				if (p.Owner == this) {
					return true;
				}
			}
			else if (gmc == cameraService.CollisionTestComponent) {
				return true;
			}
			return base.IsAcceptableCellCompanion(cell, gmc);
		}
		/// <summary>
		/// Colliders are gathered without duplicates, and the collision event is queued only while
		/// IDLE, so several hits before it runs are handled in one pass.
		/// </summary>
		public override void CollideMap(MapComponent mc) {
			base.CollideMap(mc);
			behaviorData.Collision.AddUnique(mc);
			if (behaviorData.Collision.StateEntity.State == WorkState.IDLE_STATE) {
				behaviorData.Collision.AddToQueue();
			}
		}
		/// <summary>
		/// Only explosions count, and only while Smell is nonzero, so a dead player ignores further
		/// blasts. An enemy blast subtracts its power and a same-team blast adds it. For example,
		/// Smell 30 hit by an enemy blast of power 40 gives -10, which is set to 0 and returns
		/// true. Smell 90 with MaxSmell 100 hit by a same-team blast of power 20 gives 110, which
		/// is clamped to 100.
		/// </summary>
		public override bool Collide(MapComponent mc) {
			bool ret = false;
			if (mc is EldaNor.Explosion.ExplosionComponent
				&& PlayerDescription.Smell != 0.0f) {
				EldaNor.Explosion.ExplosionComponent expl = (EldaNor.Explosion.ExplosionComponent)mc;
				if (expl.ExplosionDescription.TeamId != PlayerDescription.TeamId) {
					float oldSmell = PlayerDescription.Smell;
					PlayerDescription.Smell = PlayerDescription.Smell - expl.ExplosionDescription.Power;
					UpdateControllerVibrations(oldSmell, PlayerDescription.Smell);
				}
				else {
					float oldSmell = PlayerDescription.Smell;
					PlayerDescription.Smell = PlayerDescription.Smell + expl.ExplosionDescription.Power;
					UpdateControllerVibrations(oldSmell, PlayerDescription.Smell);
				}
				if (PlayerDescription.Smell > PlayerDescription.MaxSmell) {
					PlayerDescription.Smell = PlayerDescription.MaxSmell;
				}
				if (PlayerDescription.Smell <= 0.0f) {
					ret = true;
					PlayerDescription.Smell = 0.0f;
					behaviorData.CurrentBehavior = behaviorData.DeadBehavior;
					behaviorData.DeadBehavior.Reset();
				}
			}
			return ret;
		}
		#endregion
		/// <summary>
		/// A drop in Smell pulses the left motor and a gain pulses the right, each at 1.0 while the
		/// other side keeps its current top level. The push and the sleep happen only if that
		/// side's sleep is IDLE and SetVibration succeeds. Equal values do nothing.
		/// </summary>
		public void UpdateControllerVibrations(float oldSmell, float newSmell) {
			if (oldSmell != newSmell) {
				if (oldSmell > newSmell) {
					if (sleepLeft.StateEntity.State == WorkState.IDLE_STATE
						&& GamePad.SetVibration(behaviorData.ScreenManagerService.PrimaryPlayerIndex,
						1.0f, vibrationChangesRight.Peek())) {
						vibrationChangesLeft.Push(1.0f);
						sleepManagerService.AddSleepEvent(sleepLeft);
					}
				}
				else {
					if (sleepRight.StateEntity.State == WorkState.IDLE_STATE
						&& GamePad.SetVibration(behaviorData.ScreenManagerService.PrimaryPlayerIndex,
						vibrationChangesLeft.Peek(), 1.0f)) {
						vibrationChangesRight.Push(1.0f);
						sleepManagerService.AddSleepEvent(sleepRight);
					}
				}	 
			}
		}
		/// <summary>
		/// Runs when sleepLeft completes. The event is set to IDLE first so new pulses are allowed,
		/// then the previous level is applied. For example, a left stack of 0 under 1 pops to 0. If
		/// SetVibration fails, the 1 is pushed back and the sleep is scheduled again to retry.
		/// </summary>
		public void UpdateVibrationLeft() {
			sleepLeft.StateEntity.State = WorkState.IDLE_STATE;
			float oldState = vibrationChangesLeft.Peek();
			vibrationChangesLeft.Pop();
			if (!GamePad.SetVibration(behaviorData.ScreenManagerService.PrimaryPlayerIndex,
				vibrationChangesLeft.Peek(), vibrationChangesRight.Peek())) {
				vibrationChangesLeft.Push(oldState);
				sleepManagerService.AddSleepEvent(sleepLeft);
			}
		}
		/// <summary>
		/// Mirrors UpdateVibrationLeft for the right motor and sleepRight.
		/// </summary>
		public void UpdateVibrationRight() {
			sleepRight.StateEntity.State = WorkState.IDLE_STATE;
			float oldState = vibrationChangesRight.Peek();
			vibrationChangesRight.Pop();
			if (!GamePad.SetVibration(behaviorData.ScreenManagerService.PrimaryPlayerIndex,
				vibrationChangesLeft.Peek(), vibrationChangesRight.Peek())) {
				vibrationChangesRight.Push(oldState);
				sleepManagerService.AddSleepEvent(sleepRight);
			}
		}
	}
}
