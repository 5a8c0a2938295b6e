/*
 * Spawns weapon power-ups at random intervals from a fixed pool built during Initialize: P2Limit
 * components with TYPE_EXPLOSION_2 and P3Limit with TYPE_EXPLOSION_3. A single sleep work event
 * drives it. Each time the sleep reaches COMPLETE_STATE, SleepComplete pops one pooled component,
 * starts it, adds it to the screen and schedules the next sleep. When both pools are empty it
 * removes itself from the screen service instead.
 */
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Integrity.Utils;

namespace EldaNor.WeaponPowerUp {
    /// <summary>
    /// Class for creating WeaponPowerUp at runtime.
    /// </summary>
    class WeaponPowerUpCreatorComponent : UpdateComponent {
        #region private properties
        /// <summary>
        /// Event used to sleep
        /// </summary>
        private WorkEventSleep sleep;
        /// <summary>
        /// Used for adding sleep complete state method
        /// </summary>
        private StateChange sleepComplete;
        /// <summary>
        /// Sleep manger service
        /// </summary>
        private ISleepManagerService sleepManagerService;
        /// <summary>
        /// Screen service
        /// </summary>
        private IScreenService screenService;
        /// <summary>
        /// Random number generator
        /// </summary>
        private Random random;
        /// <summary>
        ///  Component to use for p2 WeaponPowerUp
        /// </summary>
        private Stack<WeaponPowerUpComponent> p2Components;
        /// <summary>
        ///  Component to use for p3 WeaponPowerUp
        /// </summary>
        private Stack<WeaponPowerUpComponent> p3Components;
        #endregion
        #region properties
        /// <summary>
        /// Component's description
        /// </summary>
        public WeaponPowerUpCreatorDescription WeaponPowerUpCreatorDescription {
            get {
                return (WeaponPowerUpCreatorDescription)Description;
            }
        }
        #endregion
        #region constructor and initializer
        /// <summary>
        /// Constructor
        /// </summary>
        public WeaponPowerUpCreatorComponent(Game g) : base(g) {
            Description = new WeaponPowerUpCreatorDescription();
            sleepComplete = new StateChange(SleepComplete);
            sleep = new WorkEventSleep();
            sleep.UpdateComponent = this;
            // The sleep's state entity is bound once here so that reaching COMPLETE_STATE calls
            // SleepComplete; Initialize only resets it to IDLE_STATE.
            stateController.RegisterState(sleep.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, sleepComplete));
            p2Components = new Stack<WeaponPowerUpComponent>();
            p3Components = new Stack<WeaponPowerUpComponent>();
        }

        /// <summary>
        /// Initialize the component.
        /// </summary>
        /// <param name="d">Component description</param>
        public override void Initialize(IntegrityDescription d) {
            base.Initialize(d);
            sleep.StateEntity.State = WorkState.IDLE_STATE;
            sleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));
            screenService = (IScreenService)Game.Services.GetService(typeof(IScreenService));
            // One description object is reused for every component in both loops; only
            // ExplosionType and, between the loops, the texture list change.
            WeaponPowerUpDescription wepd = new WeaponPowerUpDescription();
            for (int i = 0; i < WeaponPowerUpCreatorDescription.P2Limit; i++) {
                wepd.ExplosionType = CommonDescription.CommonDescription.TYPE_EXPLOSION_2;
                WeaponPowerUpComponent wepc = new WeaponPowerUpComponent(Game);
                wepc.Initialize(wepd);
                p2Components.Push(wepc);
            }
            // The texture list is replaced with a single entry before the P3 components are
            // created.
            wepd.TextureNames.Clear();
            wepd.TextureNames.Add("GiftWeaponTexture1");
            for (int i = 0; i < WeaponPowerUpCreatorDescription.P3Limit; i++) {
                wepd.ExplosionType = CommonDescription.CommonDescription.TYPE_EXPLOSION_3;
                WeaponPowerUpComponent wepc = new WeaponPowerUpComponent(Game);
                wepc.Initialize(wepd);
                p3Components.Push(wepc);
            }
            // Schedules the first sleep and also creates random, which SleepComplete needs, so
            // Initialize must run before any sleep completes.
            UpdateSleepTime();
        }
        #endregion
        #region state machine methods
        /// <summary>
        /// Called when sleep is done
        /// </summary>
        public void SleepComplete() {
            WeaponPowerUpComponent wepc = null;
            // Next(2) returns 0 or 1, giving each pool an even chance of being tried first. If the
            // preferred stack is empty the other is used, e.g. a 0 roll with no P2 left takes a P3
            // component.
            if (random.Next(2) == 0) {
                if (p2Components.Count > 0) {
                    wepc = p2Components.Pop();
                }
                else if (p3Components.Count > 0) {
                    wepc = p3Components.Pop();
                }
            }
            else {
                if (p3Components.Count > 0) {
                    wepc = p3Components.Pop();
                }
                else if (p2Components.Count > 0) {
                    wepc = p2Components.Pop();
                }
            }
            // Only a spawned power-up schedules another sleep. The creator therefore spawns
            // P2Limit + P3Limit power-ups and removes itself on the wake after the last one.
            if (wepc != null) {
                wepc.Start();
                screenService.Add(wepc);
                UpdateSleepTime();
            }
            else {
                screenService.Remove(this);
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// Used to Update the time between sleep execution
        /// </summary>
        private void UpdateSleepTime() {
            // random is recreated on each call. SleepTime is uniform in [FrequencyMin,
            // FrequencyMax): with Min 5, Max 15 and NextDouble 0.3 it is 0.3 * 10 + 5 = 8.
            random = new Random();
            sleep.SleepTime =
                random.NextDouble() *
                (WeaponPowerUpCreatorDescription.FrequencyMax - WeaponPowerUpCreatorDescription.FrequencyMin) +
                WeaponPowerUpCreatorDescription.FrequencyMin;
            sleepManagerService.AddSleepEvent(sleep);
        }
        #endregion
    }
}
