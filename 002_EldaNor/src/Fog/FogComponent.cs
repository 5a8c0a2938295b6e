/*
 * Drives scene fog from the team balance. A repeating sleep event wakes SleepComplete, which
 * nudges the fog end distance toward a value computed from the dashboard's team counts. A static
 * BasicEffect hook installed in Initialize applies the current color and end distance to each
 * effect passed to it. The sleep event is added again at the end of each wake, which keeps the
 * cycle going.
 */
using Integrity.Component;
using Integrity.Work;
using Integrity.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.Dashboard;

namespace EldaNor.Fog {
    public class FogComponent : Integrity.Component.UpdateComponent {

        public FogDescription FogDescription {
            get { return (FogDescription)Description; }
        }

        public FogComponent(Game g) : base(g) {
            sleep = new WorkEventSleep();
            sleep.UpdateComponent = this;
            sleepComplete = new StateChange(SleepComplete);
            stateController.RegisterState(sleep.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, sleepComplete));
            Description = new FogDescription();
        }

        public override void Initialize(IntegrityDescription d) {
            base.Initialize(d);
            sleep.SleepTime = FogDescription.SleepTime;
            // The hook is static, so the FogComponent initialized last is the one whose settings
            // are applied.
            BasicComponent.UpdateBasicEffect = new UpdateBasicEffect(UpdateBasicEffect);
            dashboardService = (IDashboardService)Game.Services.GetService(typeof(IDashboardService));
            sleepManagerService = (ISleepManagerService)Game.Services.GetService(typeof(ISleepManagerService));
            sleepManagerService.AddSleepEvent(sleep);
        }

        public void UpdateBasicEffect(BasicEffect e) {
            e.FogColor = FogDescription.Color;
            e.FogStart = 0;
            e.FogEnd = fogEnd;
            e.FogEnabled = true;
        }
        
        private void SleepComplete() {
            float spiceCount = dashboardService.GetTeamCount(CommonDescription.CommonDescription.TEAM_SPICE);
            float skunkCount = dashboardService.GetTeamCount(CommonDescription.CommonDescription.TEAM_SKUNK);
            float incr = 2.0f;
            if (skunkCount != 0) {
                // For example, 3 spice and 6 skunk give a target of 0.5 * 200 + 60 = 160. From a
                // fogEnd of 300, each wake lowers it by 2, and once it is within 2 of the target
                // it stays put.
                float targetFogEnd = (spiceCount / skunkCount) * 200 + 60;
                if (targetFogEnd > fogEnd + incr) {
                    fogEnd += incr;
                }
                else if (targetFogEnd < fogEnd - incr) {
                    fogEnd -= incr;
                }
                if (fogEnd < 60) {
                    fogEnd = 60;
                }
            }
            else {
                // With no skunk members the ratio is not computed, and the fog only recedes by 2
                // per wake, up to 5000.
                fogEnd += incr;
                if (fogEnd > 5000) {
                    fogEnd = 5000;
                }
            }
            sleepManagerService.AddSleepEvent(sleep);
        }

        private float fogEnd = 300;
        private WorkEventSleep sleep;
        private StateChange sleepComplete;
        private ISleepManagerService sleepManagerService;
        private IDashboardService dashboardService;
    }
}
