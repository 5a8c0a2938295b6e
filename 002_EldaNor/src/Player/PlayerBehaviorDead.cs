/*
 * On death, plays the faint animation. When the faint finishes, it replaces the current gameplay
 * screen with a stage-lost screen that keeps a reference to the gameplay screen.
 */
using EldaNor.GameScreen;
using Integrity.Screen;

namespace EldaNor.Player {
    public class PlayerBehaviorDead : PlayerBehavior {

        public void Reset() {
            Data.Player.CurrentAnimation = Data.Faint;
        }

        public override void FaintComplete() {
            base.FaintComplete();
            IScreenManagerService sms = (IScreenManagerService)Data.Player.Game.Services.GetService(typeof(IScreenManagerService));
            StageLostScreen sls = new StageLostScreen(Data.Player.Game);
            sls.Init();
            // The cast throws if the current screen is not a GamePlayScreen.
            sls.GamePlayScreen = (GamePlayScreen)sms.CurrentScreen;
            sms.CurrentScreen = sls;
        }
    }
}
