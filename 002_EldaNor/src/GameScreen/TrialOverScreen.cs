/*
 * Shows a full-screen end-of-trial panel with a Purchase prompt on the A button and a Main Menu
 * prompt on the B button, and moves on to the next stage once the game is no longer in trial mode.
 * The constructor records the input service registered at that time. AddServices then lays out the
 * text and icons, swaps in a new Input component as the game's IInputService, and loads the sound
 * and textures. Update creates an InputListener for this screen on its first call, then checks
 * Guide.IsTrialMode every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Integrity.Avatar;
using Integrity.Work;
using Integrity.Screen;
using Integrity.Component;
using EldaNor;
using EldaNor.Stage;

namespace EldaNor.GameScreen
{
    public class TrialOverScreen : GameScreen, InputObserver
    {
        /// <summary>
        /// Filled in the constructor, before AddServices replaces the registered service; the shown
        /// code only stores it.
        /// </summary>
        private IInputService oldInputService;
        private IInputService inputService;
        private InputListener inputListener;

        public StageDescription StageDescription;
        /// <summary>
        /// Passed to StageDescription.UpdateNextStage once the trial ends, where Equals is called
        /// on it, so it must be set (non-null) before that happens.
        /// </summary>
        public string NextStageName;
        

        private Rectangle windowRec;

        private Rectangle bButtonRec;
        private Vector2 exitPos;

        private Rectangle aButtonRec;
        private Vector2 purchasePos;

        

        private WorkEventSoundPlay backSound;

        private Texture2D shadowTexture;
        private Vector2 trialEndPos1;
        private Vector2 trialEndPos2;
        private Vector2 trialEndPos3;

        public TrialOverScreen(Game g)
            : base(g)
        {
            oldInputService = (IInputService)g.Services.GetService(typeof(IInputService));
        }

        public override void AddServices()
        {
            base.AddServices();

            Viewport vp = Game.GraphicsDevice.Viewport;
            // Horizontal centre of the viewport, e.g. X 0 and Width 1280 give 640; each line of
            // text is then centred by subtracting half its measured width.
            int centerX = (vp.X + Game.GraphicsDevice.Viewport.Width) / 2;
            int centerY = (vp.Y + Game.GraphicsDevice.Viewport.Height) / 2;

            windowRec.Width = 1280;
            windowRec.Height = 720;
            windowRec.X = 0;
            windowRec.Y = 0;

            Vector2 dim = Font24pt.MeasureString("Trial Ended");

            trialEndPos1.X = centerX - dim.X / 2;
            // The heading sits 80 pixels below the top of the title-safe area, and the next two
            // lines follow 100 and then 60 pixels lower.
            trialEndPos1.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 80;

            dim = Font18pt.MeasureString("Purchase the game for greater scent action!");

            trialEndPos2.X = centerX - dim.X / 2;
            trialEndPos2.Y = trialEndPos1.Y + 100;

            dim = Font18pt.MeasureString("Only 80 points");

            trialEndPos3.X = centerX - dim.X / 2;
            trialEndPos3.Y = trialEndPos2.Y + 60;

            

            // Icons are drawn at a third of their texture size using integer division, so a
            // 100-pixel texture gives 33.
            aButtonRec.Width = aButtonTexture.Width / 3;
            aButtonRec.Height = aButtonTexture.Height / 3;

            aButtonRec.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 15;
            // Places the A icon in the bottom-left of the title-safe area: the bottom edge (Y +
            // Height) minus the icon height minus a 15-pixel margin.
            aButtonRec.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Height + Game.GraphicsDevice.Viewport.TitleSafeArea.Y - aButtonRec.Height - 15;

            // Each label sits 3 pixels right of its icon and 3 pixels higher.
            purchasePos.X = aButtonRec.X + aButtonRec.Width + 3;
            purchasePos.Y = aButtonRec.Y - 3;

            bButtonRec.Width = bButtonTexture.Width / 3;
            bButtonRec.Height = bButtonTexture.Height / 3;
            Vector2 purchaseSize = Font14pt.MeasureString("Purchase");
            // The B icon starts 15 pixels past the end of the "Purchase" label as measured in
            // Font14pt, truncated to an int.
            bButtonRec.X = (int)(purchasePos.X + purchaseSize.X + 15);
            bButtonRec.Y = aButtonRec.Y;

            exitPos.X = bButtonRec.X + bButtonRec.Width + 3;
            exitPos.Y = bButtonRec.Y - 3;

            exitPos.X = bButtonRec.X + bButtonRec.Width + 3;
            exitPos.Y = bButtonRec.Y - 3;

            Input input = new Input(Game);
            input.Initialize(new IntegrityDescription());
            // GameServiceContainer.AddService throws if the type is already registered, so the
            // existing service is removed first; the Input is also added to the screen as a
            // component.
            Game.Services.RemoveService(typeof(IInputService));
            Game.Services.AddService(typeof(IInputService), input);
            Add(input);


            IAudioEngineService audioService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            backSound = new WorkEventSoundPlay();
            backSound.SoundBank = audioService.SoundBank;
            backSound.SoundName = "Back";
            backSound.AddToWorkQueueMethod = Worker.AddNormal;

            borderTexture = Game.Content.Load<Texture2D>("Border");
            shadowTexture = Game.Content.Load<Texture2D>("DarkBox");
        }

        public override void Update()
        {
            base.Update();
            // On the first Update the service looked up is the Input registered in AddServices,
            // and the listener is created once with this screen as its observer.
            if (inputListener == null)
            {
                inputService = (IInputService)Game.Services.GetService(typeof(IInputService));

                inputListener = new InputListener(Game, this);
                Add(inputListener);
            }
            // Checked every frame, so once the game leaves trial mode the screen goes straight on
            // to the next stage.
            if (!Guide.IsTrialMode)
            {
                // Advances the stage description to NextStageName, hands it to the screen manager,
                // and transitions from the current screen to a new StageScreen.
                stageDescription.UpdateNextStage(NextStageName);
                screenManagerService.GameDescription = stageDescription;
                StageScreen ss = new StageScreen(Game);
                TransitionScreen t = new TransitionScreen(Game, (GameScreen)screenManagerService.CurrentScreen, ss);
                screenManagerService.CurrentScreen = t;
            }
        }

        public override void Draw()
        {
            base.Draw();
            spriteBatch.Begin();
            // Draw order sets the layering: the shadow goes first, then the border on the same
            // 1280x720 rectangle, then the text and icons on top.
            spriteBatch.Draw(shadowTexture, windowRec, Color.White);
            spriteBatch.Draw(borderTexture, windowRec, Color.White);
            spriteBatch.DrawString(Font24pt, "Trial Ended", trialEndPos1, Color.White);
            spriteBatch.DrawString(Font18pt, "Purchase the game for greater scent action!", trialEndPos2, Color.White);
            spriteBatch.DrawString(Font18pt, "Only 80 points", trialEndPos3, Color.White);
            spriteBatch.Draw(aButtonTexture, aButtonRec, Color.White);
            spriteBatch.DrawString(Font14pt, "Purchase", purchasePos, Color.White);
            spriteBatch.Draw(bButtonTexture, bButtonRec, Color.White);
            spriteBatch.DrawString(Font14pt, "Main Menu", exitPos, Color.White);
            spriteBatch.End();
        }


        private void IncrementIndex()
        {
        }

        private void DecrementIndex()
        {
        }

        public void LeftStickComplete() 
        {
        }

        public void DPadComplete()
        {
        }

        public void AButtonPress()
        {
            try
            {
                // Opens the marketplace for the primary player; any exception is caught, and the
                // screen stays as it is.
                Guide.ShowMarketplace(screenManagerService.PrimaryPlayerIndex);
            }
            catch (System.Exception e)
            {
            }
        }

        public void BButtonPress()
        {
            // B leaves the trial screen through a transition to a new main menu.
            TransitionScreen transition = new TransitionScreen(Game, this, new MainMenuScreen(Game));
            screenManagerService.CurrentScreen = transition;
        }
    }
}
