/*
 * Spawns a grunt by registering it on the map and retrying at nearby Z positions when registration
 * fails. Reset places the bounding box at the current translation and queues the register work
 * event. RegisterComplete reads the result. On failure it raises spawnAttempt and calls Reset
 * again; on success it signs the grunt up with the dashboard and moves on. Each step moves Z by an
 * amount relative to the previous try. The tried offsets from the start are 0, +1.5, -1.5, +3.0
 * and -3.0. After the fifth failure the grunt is removed from the screen and disposed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Component;
using Integrity.Utils;

namespace EldaNor.Grunt
{
	public class GruntBehaviorRegister:GruntBehavior
	{
		/// <summary>
		/// Counts failed register attempts; it returns to 0 after a success or after the grunt is
		/// given up.
		/// </summary>
		private int spawnAttempt;

		public override void Reset()
		{
			base.Reset();

			// The first try keeps the original position and only builds the box from it.
			if(spawnAttempt == 0)
			{
				// The box must follow the current translation plus its offsets, or registration
				// would test a stale area.
				Data.Grunt.MapComponentDescription.BoundingBox.Min = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MinOffset;
				Data.Grunt.MapComponentDescription.BoundingBox.Max = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MaxOffset;
				Data.Register.AddToQueue();
			}
			//Collides with map, try next position
			else if(spawnAttempt == 1)
			{
				Vector3 pos = Data.Grunt.MapComponentDescription.World.Translation;
				// Attempt 1 is 1.5 above the original position.
				pos.Z += 1.5f;
				Data.Grunt.MapComponentDescription.World.Translation = pos;
				// The world transform is refreshed after the move, before the box is rebuilt from
				// the new translation.
				Data.Grunt.WorldUpdate();
				
				Data.Grunt.MapComponentDescription.BoundingBox.Min = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MinOffset;
				Data.Grunt.MapComponentDescription.BoundingBox.Max = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MaxOffset;
				Data.Register.AddToQueue();
			}
			else if(spawnAttempt == 2)
			{
				Vector3 pos = Data.Grunt.MapComponentDescription.World.Translation;
				// Attempt 2 moves down 3.0 from attempt 1, ending 1.5 below the original position.
				pos.Z -= 3.0f;
				Data.Grunt.MapComponentDescription.World.Translation = pos;
				Data.Grunt.WorldUpdate();
				
				Data.Grunt.MapComponentDescription.BoundingBox.Min = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MinOffset;
				Data.Grunt.MapComponentDescription.BoundingBox.Max = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MaxOffset;
				Data.Register.AddToQueue();
			}
			else if(spawnAttempt == 3)
			{
				Vector3 pos = Data.Grunt.MapComponentDescription.World.Translation;
				// Attempt 3 moves up 4.5 from attempt 2, ending 3.0 above the original position.
				pos.Z += 4.5f;
				Data.Grunt.MapComponentDescription.World.Translation = pos;
				Data.Grunt.WorldUpdate();
				
				Data.Grunt.MapComponentDescription.BoundingBox.Min = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MinOffset;
				Data.Grunt.MapComponentDescription.BoundingBox.Max = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MaxOffset;
				Data.Register.AddToQueue();
			}
			else if(spawnAttempt == 4)
			{
				Vector3 pos = Data.Grunt.MapComponentDescription.World.Translation;
				// Attempt 4 moves down 6.0 from attempt 3, ending 3.0 below the original position.
				pos.Z -= 6.0f;
				Data.Grunt.MapComponentDescription.World.Translation = pos;
				Data.Grunt.WorldUpdate();
				
				Data.Grunt.MapComponentDescription.BoundingBox.Min = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MinOffset;
				Data.Grunt.MapComponentDescription.BoundingBox.Max = Data.Grunt.MapComponentDescription.World.Translation+Data.Grunt.MapComponentDescription.MaxOffset;
				Data.Register.AddToQueue();
			}
			//Couldn't spawn at selected screen location, remove
			else
			{
				// Reached when spawnAttempt is 5. The counter is cleared so this behavior object
				// starts from the original-position case again.
				Data.ScreenService.Remove(Data.Grunt);
				Data.Grunt.Dispose();
				spawnAttempt = 0;
			}
		}
		
		/// <summary>
		/// Collision completions have no effect while this behavior is current.
		/// </summary>
		public override void CollisionComplete()
		{
		}

		public override void RegisterComplete()
		{
			base.RegisterComplete();

			//Collides with map
			if(!Data.Register.Success)
			{
				// Each failure advances to the next offset; the Reset call below queues
				// registration again, so retries chain through completions.
				spawnAttempt++;
				Reset();
			}
			//Spawned
			else
			{
				spawnAttempt = 0;
				
				//Start saying the grunts team text
				Data.Grunt.StartSaying();

				//Add space to dashboard for this guys team color if needed
				Data.DashboardService.IncrementTeamCount(Data.Grunt.GruntDescription.TeamId);
				Data.DashboardService.AddHealthBinding(Data.Grunt);
				// The flush behavior runs next and is given search as the behavior that follows
				// it.
				Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
				
				Data.CurrentBehavior = Data.FlushBehavior;
				Data.CurrentBehavior.Reset();
			}
		}
	}
}
