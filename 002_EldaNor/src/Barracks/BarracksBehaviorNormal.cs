/*
 * Runs a barracks' spawn cycle through sleep events and spawns a unit when each second sleep ends.
 * RegisterComplete calls Sleep2Complete directly, so the first spawn happens at registration, with
 * no wait. On that first spawn, a barracks that carries a PlayerDescription creates the player and
 * points the camera at it. Every other spawn builds a grunt through the shared GruntFactory. After
 * each spawn the first sleep is queued. When it ends, SleepComplete queues the second sleep only
 * while the dashboard count is below the stage's member limit, so a full stage stops the cycle
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Component;
using Integrity.Work;
using Integrity.Screen;

using Integrity;
using Integrity.Avatar;
using Integrity.Utils;
using EldaNor.Player;
using EldaNor.Grunt;
using EldaNor.CommonDescription;
using EldaNor.ParticleSystem;

namespace EldaNor.Barracks
{
    public class BarracksBehaviorNormal : BarracksBehavior
    {
		#region Fields
        /// <summary>
        /// True until the first Sleep2Complete finishes. It limits the player spawn and the extra
        /// smoke call to that first pass.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// Scratch values that are overwritten before each use, so nothing carries over between
        /// calls.
        /// </summary>
        private Matrix tempMatrix1;
        private Matrix tempMatrix2;
        private Vector3 tempPos1;

        /// <summary>
        /// Units spawn 2 units along X from the barracks centre: +X for a non-skunk team and -X for
        /// skunk. Example: a skunk barracks at (10, 3, 5) gives a grunt spawn point of (8, 0, 5).
        /// </summary>
        private Vector3 offsetPosSpice = new Vector3(2.0f, 0.0f, 0.0f);
        private Vector3 offsetPosSkunk = new Vector3(-2.0f, 0.0f, 0.0f);
        #endregion


		#region Methods
        public override void SleepComplete()
        {
            base.SleepComplete();

            // When the stage is full, no sleep event is queued here, so the barracks spawns
            // nothing more from this path.
            if (Data.DashboardService.Count < Data.StageService.MaxStageMembers)
            {
                StartSmoke();
                Data.SleepManagerService.AddSleepEvent(Data.Sleep2);
            }
        }

        /// <summary>
        /// Plays the spawn sound and emits 50 team-specific particles at the spawn point, flattened
        /// to ground height.
        /// </summary>
        private void StartSmoke()
        {
            Data.AudioEngineService.PlaySound3D(Data.SpawnFromBarracksSound);

            if (Data.Barracks.BarracksDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                tempPos1 = Data.Barracks.BarracksDescription.World.Translation + offsetPosSkunk;
                tempPos1.Y = 0.0f;
                Data.ParticleManagerService.AddParticle(ParticleManagerComponent.TYPE_BARRACKS_SKUNK, 50, ref tempPos1);
            }
            else
            {
                tempPos1 = Data.Barracks.BarracksDescription.World.Translation + offsetPosSpice;
                tempPos1.Y = 0.0f;
                Data.ParticleManagerService.AddParticle(ParticleManagerComponent.TYPE_BARRACKS_SPICE, 50, ref tempPos1);
            }
        }

        public override void Sleep2Complete()
        {
            base.Sleep2Complete();

            // The first spawn arrives through RegisterComplete and skips SleepComplete, so the
            // smoke must be started here; later spawns already got smoke in SleepComplete.
            if (firstTime)
            {
                StartSmoke();
            }

            if (Data.Barracks.BarracksDescription.PlayerDescription != null && firstTime)
            {
                Data.ScreenService = (IScreenService)Data.Barracks.Game.Services.GetService(typeof(IScreenService));

                PlayerDescription pd = Data.Barracks.BarracksDescription.PlayerDescription;
                // Rotation.Y is in degrees. The player both faces the barracks' yaw and gets it as
                // its starting TargetAngleX.
                Matrix.CreateRotationY(MathHelper.ToRadians(Data.Barracks.BarracksDescription.Rotation.Y), out tempMatrix1);
                pd.TargetAngleX = MathHelper.ToRadians(Data.Barracks.BarracksDescription.Rotation.Y);

                if (Data.Barracks.BarracksDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
                {
                    tempPos1 = Data.Barracks.BarracksDescription.World.Translation + offsetPosSkunk;
                }
                else
                {
                    tempPos1 = Data.Barracks.BarracksDescription.World.Translation + offsetPosSpice;
                }
                // The rotation is multiplied before the translation, so the player turns in place
                // and is then moved to the spawn point. Unlike the grunt branch, Y keeps the
                // barracks' height here.
                Matrix.CreateTranslation(ref tempPos1, out tempMatrix2);
                Matrix.Multiply(ref tempMatrix1, ref tempMatrix2, out tempMatrix2);
                pd.World = tempMatrix2;

                PlayerComponent playerComponent = new PlayerComponent(Data.Barracks.Game);
                playerComponent.Initialize(pd);
                playerComponent.AddToScreen(Data.ScreenService);

                // The camera follows the new player's batch from its first frame.
                Data.CameraService.Follow(playerComponent.Batch, playerComponent.IFollowable);
                
            }
            else
            {
                // Reached on every spawn after the first, and also on the first spawn when the
                // barracks has no PlayerDescription.
                GruntFactory factory = GruntFactory.Instance(Data.Barracks.Game);
                Data.ScreenService = (IScreenService)Data.Barracks.Game.Services.GetService(typeof(IScreenService));

                GruntDescription gd = Data.Barracks.BarracksDescription.GruntDescription;
                tempPos1 = Data.Barracks.BarracksDescription.World.Translation;
                tempPos1.Y = 0.0f;

                if (Data.Barracks.BarracksDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
                {
                    tempPos1 += offsetPosSkunk;
                }
                else
                {
                    tempPos1 += offsetPosSpice;
                }
                Matrix.CreateTranslation(ref tempPos1, out tempMatrix2);
                // gd is the same object that is passed to factory.New, so the world set here is
                // the one the new grunt receives, with translation only and no rotation.
                gd.World = tempMatrix2;
                GruntComponent grunt = (GruntComponent)factory.New(Data.Barracks.BarracksDescription.GruntDescription);
                Data.ScreenService.Add(grunt);
            }

            // Cleared after either branch, so one behavior instance creates at most one player.
            firstTime = false;

            // Queuing the first sleep keeps the loop going; its completion returns to
            // SleepComplete.
            Data.SleepManagerService.AddSleepEvent(Data.Sleep);
        }

        /// <summary>
        /// A failed registration is fatal; on success the first spawn runs at once.
        /// </summary>
        public override void RegisterComplete()
        {
            base.RegisterComplete();
            if(Data.Register.Success == false)
            {
                throw new Exception("Unable to register barracks");
            }
            Sleep2Complete();
        }

        public override void CollisionComplete()
        {
            base.CollisionComplete();

            List<MapComponent> mapComponents = Data.Collision.MapComponents;
            // Stops at the first component that Barracks.Collide reports as hit, so at most one
            // collision is handled per pass.
            for (int j = 0; j < mapComponents.Count; j++)
            {
                if (Data.Barracks.Collide(mapComponents[j]))
                {
                    break;
                }
            }
            // Emptied after each pass so the next collision pass starts from a fresh list.
            Data.Collision.MapComponents.Clear();
        }
        #endregion
    }
}
