/*
 * Releases a pre-built set of power-ups onto the screen one at a time, with a random wait between
 * them. Initialize fetches the sleep manager and screen services, schedules the first sleep, and
 * fills a stack with PowerUpLimit power-ups, each chosen at random as health, damage or speed.
 * Each time the sleep event reaches its complete state, SleepComplete pops one power-up, starts
 * it, adds it to the screen and schedules the next sleep. Once the stack is empty, the creator
 * removes itself from the screen.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Screen;
using Integrity.Component;
using Integrity.Utils;
using Integrity.Work;

namespace EldaNor.PowerUp
{
    public class PowerUpCreatorComponent : UpdateComponent
    {
        #region Fields

        private WorkEventSleep sleep;
        private StateChange sleepComplete;
        private ISleepManagerService sleepManagerService;
        private IScreenService screenService;
        private Random random;

        private Stack<PowerUpComponent> powerUpComponents;

        #endregion

        #region Properties

        public PowerUpCreatorDescription PowerUpCreatorDescription
        {
            get { return ((PowerUpCreatorDescription)Description); }
        }

        #endregion

        #region Constructor
        public PowerUpCreatorComponent(Game g) :
            base(g)
        {
            Description = new PowerUpCreatorDescription();

            sleepComplete = new StateChange(this.SleepComplete);

            sleep = new WorkEventSleep();
            sleep.UpdateComponent = this;
            // Binds the sleep event's complete state to SleepComplete, which drives the release
            // loop.
            stateController.RegisterState(sleep.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, sleepComplete));


            powerUpComponents = new Stack<PowerUpComponent>();

        }
        #endregion

        #region Update Component 
        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);

            // Resets the sleep and the stack so that a reused component begins idle and empty.
            sleep.StateEntity.State = WorkState.IDLE_STATE;
            powerUpComponents.Clear();

            sleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));
            screenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));

            // Must run before the loop below: it creates the random generator that the loop uses.
            // It also needs sleepManagerService, which is fetched just above.
            UpdateSleepTime();



            for (int i = 0; i < PowerUpCreatorDescription.PowerUpLimit; i++)
            {

                // Next(3) gives 0, 1 or 2, so each pass pushes exactly one power-up and the stack
                // ends with PowerUpLimit entries.
                int spawn = random.Next(3);

                if (spawn == 0)
                {
                    PowerUpComponent pc = new PowerUpComponent(this.Game);
                    pc.Initialize(PowerUpCreatorDescription.HealthPowerUp);
                    powerUpComponents.Push(pc);
                }
                else if (spawn == 1)
                {
                    PowerUpComponent pc = new PowerUpComponent(this.Game);
                    pc.Initialize(PowerUpCreatorDescription.DamagePowerUp);
                    powerUpComponents.Push(pc);
                }
                else if (spawn == 2)
                {
                    PowerUpComponent pc = new PowerUpComponent(this.Game);
                    pc.Initialize(PowerUpCreatorDescription.SpeedPowerUp);
                    powerUpComponents.Push(pc);
                }        
            }
        }

        #endregion

        #region State Changes

        public void SleepComplete()
        {
            if (powerUpComponents.Count > 0)
            {
                // The stack hands out power-ups in the reverse of the order they were pushed.
                PowerUpComponent pc = powerUpComponents.Pop();
                pc.Start();
                screenService.Add(pc);
                UpdateSleepTime();
            }
            else
            {
                // With nothing left, no further sleep is scheduled and the creator takes itself
                // off the screen.
                screenService.Remove(this);
            }
        }

        #endregion

        #region Private Methods
        private void UpdateSleepTime()
        {

            random = new Random();
            // Picks a time uniformly between FrequencyMin and FrequencyMax. For example, with 2
            // and 5 and NextDouble returning 0.5, the time is 0.5 * 3 + 2 = 3.5. A new Random is
            // made on each call.
            sleep.SleepTime = (random.NextDouble() * (PowerUpCreatorDescription.FrequencyMax - PowerUpCreatorDescription.FrequencyMin) + PowerUpCreatorDescription.FrequencyMin);
            sleepManagerService.AddSleepEvent(sleep);
        }

        #endregion
    }
}
