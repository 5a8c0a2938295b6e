/*
 * Adds a pause component to the gameplay screen that waits for a start-button press and then swaps
 * in a pause screen. The component's work event is queued on the input service's start-button
 * queue when the component is constructed. Its completion, bound through the state controller,
 * pauses the background music, builds a PauseScreen from this screen's fonts and textures with a
 * reference back to this screen, and makes that screen current.
 */
using Integrity;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Integrity.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EldaNor.GameScreen {
    public class GamePlayScreen : GameScreen {

        public GamePlayScreen(Microsoft.Xna.Framework.Game g)
            : base(g) {
        }

        public override void AddServices() {
            base.AddServices();            
            pauseComponent = new PauseComponent(Game);
            // The back reference is what the pause screen receives as the gameplay screen it
            // interrupts.
            pauseComponent.gps = this;
            pauseComponent.TitleTexture = titleTexture;
            pauseComponent.AButtonTexture = aButtonTexture;
            pauseComponent.BButtonTexture = bButtonTexture;
            Add(pauseComponent);
        }

        private PauseComponent pauseComponent;
        private class PauseComponent : UpdateComponent {

            public GamePlayScreen gps;
            public StateChange pauseComplete;
            private WorkEvent pauseEvent;            
            public Microsoft.Xna.Framework.Graphics.Texture2D TitleTexture;
            public Microsoft.Xna.Framework.Graphics.Texture2D AButtonTexture;
            public Microsoft.Xna.Framework.Graphics.Texture2D BButtonTexture;

            public PauseComponent(Microsoft.Xna.Framework.Game g)
                : base(g) {
                pauseEvent = new WorkEvent();
                pauseEvent.UpdateComponent = this;
                IInputService im = (IInputService)g.Services.GetService(typeof(IInputService));
                // The event is handed to the input service's start-button queue rather than a
                // worker, so its completion comes through that service.
                pauseEvent.AddToWorkQueueMethod = im.StartButtonPressQueue;                                
                pauseComplete = new StateChange(PauseComplete);
                stateController.RegisterState(pauseEvent.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, pauseComplete));
                pauseEvent.AddToQueue();
            }

            public void PauseComplete() {
                IScreenManagerService sms = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
                sms.BackgroundMusic.Pause();
                PauseScreen p = new PauseScreen(Game);
                p.Font14pt = GameScreen.Font14pt;
                p.Font18pt = GameScreen.Font18pt;
                p.Font24pt = GameScreen.Font24pt;
                p.TitleTexture = TitleTexture;
                p.AButtonTexture = AButtonTexture;
                p.BButtonTexture = BButtonTexture;
                p.GamePlayScreen = gps;
                // Init runs only after the fonts, textures and gameplay screen are all set on the
                // pause screen.
                p.Init();
                sms.CurrentScreen = p;
            }
        }
    }
}
