/*
 * Sets up a camera whose reactions are handled by swappable behavior objects that all share one
 * CameraBehaviorData. The constructor pulls the game's services and wires three work events:
 * right-trigger input, track following and camera targeting. It then creates every behavior
 * against the shared data and starts in the normal behavior. Each work event's COMPLETE state is
 * bound to an adapter callback, so finished work flows back through the adapter. Finally it queues
 * the right-trigger event, resets the current behavior and fills the collision ignore lists.
 * Follow hands the new target both to the base camera and to the targeting work event.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Integrity.Component;
using Integrity.Work;
using Integrity.Utils;
using Integrity.Screen;

namespace EldaNor.CameraControl
{
	public class CameraComponent:Camera
	{
		/// <summary>
		/// Shared state for every camera behavior, the adapter and the work events; it is built
		/// once in the constructor.
		/// </summary>
		private CameraBehaviorData	behaviorData;
		/// <summary>
		/// Receives the completion callbacks registered with stateController and holds the same
		/// behaviorData.
		/// </summary>
		private CameraBehaviorAdapter	adapter;

		public CameraComponent(Game g):
			base(g)
		{
			behaviorData = new CameraBehaviorData();
			
			// Both services must already be registered: the next lines read InputService to get
			// RightTriggerQueue, so a missing service fails here.
			behaviorData.InputService			= (IInputService)g.Services.GetService(typeof(IInputService));
			behaviorData.ScreenManagerService	= (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));
			
			//Trigger work events
			behaviorData.RightTrigger				= new WorkEvent();
			behaviorData.RightTrigger.UpdateComponent	= this;
			// Right-trigger work is queued through the input service's own queue, not the general
			// worker.
			behaviorData.RightTrigger.AddToWorkQueueMethod	= behaviorData.InputService.RightTriggerQueue;
			
			//Track follower
			behaviorData.TrackFollower = new WorkEventTrackFollower();
			behaviorData.TrackFollower.UpdateComponent = this;
			List<Vector3> tt = new List<Vector3>();
			tt.Add(new Vector3(0,0,0));
			tt.Add(new Vector3(0,0,0));
			behaviorData.TrackFollower.Track = tt;
			behaviorData.TrackFollower.Speed = 10;
			
			//Target work event
			behaviorData.CameraTarget = new WorkEventCameraTarget(g);
			behaviorData.CameraTarget.UpdateComponent = this;
			behaviorData.CameraTarget.Description = UpdateDescription;
			ITransformBatcherService tbs = (ITransformBatcherService)g.Services.GetService(typeof(ITransformBatcherService));
			// Camera-target work joins the transform batcher's batch, so it runs when that batch
			// does.
			behaviorData.CameraTarget.AddToWorkQueueMethod = tbs.TransformBatch.AddWorkRequest;
			// Collision tests for targeting go through a separate MapComponent created just for
			// this event.
			behaviorData.CameraTarget.CollisionTestComponent = new MapComponent(g);
			IScreenPlayService sps = (IScreenPlayService)g.Services.GetService(typeof(IScreenPlayService));
			behaviorData.CameraTarget.Map = sps.Map;
			
			//WorkBach requests
			behaviorData.TrackFollower.AddToWorkQueueMethod = Integrity.Work.Worker.AddHighest;

			//Behaviors
			behaviorData.NormalBehavior = new CameraBehaviorNormal();
			// Every behavior points at the same data object, so switching CurrentBehavior keeps
			// the work events and services in place.
			behaviorData.NormalBehavior.Data = behaviorData;
			behaviorData.TargetZoomBehavior = new CameraBehaviorTargetZoom();
			behaviorData.TargetZoomBehavior.Data = behaviorData;
			behaviorData.TargetZoomInBehavior = new CameraBehaviorTargetZoomIn();
			behaviorData.TargetZoomInBehavior.Data = behaviorData;
			behaviorData.TargetZoomOutBehavior = new CameraBehaviorTargetZoomOut();
			behaviorData.TargetZoomOutBehavior.Data = behaviorData;
			behaviorData.FlushBehavior = new CameraBehaviorFlush();
			behaviorData.FlushBehavior.Data = behaviorData;
			//Set current behavior to normal
			behaviorData.CurrentBehavior = behaviorData.NormalBehavior;
			//Wire component
			behaviorData.CameraComponent = this;
			
			//Adapter
			adapter = new CameraBehaviorAdapter();
			adapter.Data = behaviorData;
			
			//State change setup
			stateController.RegisterState(behaviorData.RightTrigger.StateEntity,
			                              new StateEntityBinding(WorkState.COMPLETE_STATE,adapter.RightTrigger));
			stateController.RegisterState(behaviorData.TrackFollower.StateEntity,
			                              new StateEntityBinding(WorkState.COMPLETE_STATE,adapter.TrackFollow));
			stateController.RegisterState(behaviorData.CameraTarget.StateEntity,
			                              new StateEntityBinding(WorkState.COMPLETE_STATE,adapter.CameraTarget));
			
			//Trigger work events
			behaviorData.RightTrigger.AddToQueue();
			behaviorData.CurrentBehavior.Reset();
			
			//Catch missed target collisions
			workEventTarget.TypeToIgnore = new List<Type>();
			workEventTarget.TypeToIgnore.Add(typeof(Projectile.ProjectileComponent));
			workEventTarget.TypeToIgnore.Add(typeof(Explosion.ExplosionComponent));
			workEventTarget.TypeToIgnore.Add(typeof(Grunt.GruntComponent));
			workEventTarget.TypeToIgnore.Add(typeof(Player.PlayerComponent));
			workEventTarget.TypeToIgnore.Add(typeof(Barrior.BarriorComponent));
			
			// The same five types are skipped by this component's own targeting event, so the two
			// tests agree.
			behaviorData.CameraTarget.TypeToIgnore = new List<Type>();
			behaviorData.CameraTarget.TypeToIgnore.Add(typeof(Projectile.ProjectileComponent));
			behaviorData.CameraTarget.TypeToIgnore.Add(typeof(Explosion.ExplosionComponent));
			behaviorData.CameraTarget.TypeToIgnore.Add(typeof(Grunt.GruntComponent));
			behaviorData.CameraTarget.TypeToIgnore.Add(typeof(Player.PlayerComponent));
			behaviorData.CameraTarget.TypeToIgnore.Add(typeof(Barrior.BarriorComponent));
		}
		

		public override void Initialize(IntegrityDescription d)
		{
			base.Initialize(d);
		}

		/// <summary>
		/// The base camera gets the target first; the targeting work event then keeps the same
		/// target for its own collision checks.
		/// </summary>
		public override void Follow(WorkEventBatch batchEvent, IFollowable target)
		{
			base.Follow(batchEvent,target);
			
			//add target wework event
			behaviorData.CameraTarget.Target = target;
		}
	}
}
