/*
 * Shows a credits screen that fades in its text, then a background image, then keeps emitting
 * title smoke, and returns to the main menu on the B button. The constructor lays out each
 * centered credit line and the back prompt once, from the viewport and font sizes. AddServices
 * adds a fixed camera and the particle manager that AddSmoke uses. Update advances the fade and
 * hooks up input on its first call, and Draw layers the background, the child components and the
 * text in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Integrity;
using Integrity.Utils;
using Integrity.Work;
using Integrity.Component;
using Integrity.Screen;
using EldaNor.ParticleSystem;

namespace EldaNor.GameScreen {
    public class CreditsScreen : GameScreen, InputObserver {

        private IInputService inputService;
        private InputListener inputListener;
        private Rectangle bButtonRec;
        private Vector2 backPos;
        private WorkEventSoundPlay backSound;
        private Vector2 programmerPos;
        private Vector2 garyPos;
        private Vector2 musicPos;
        private Vector2 howeverPos1;
        private Vector2 recordPos1;
        private Vector2 syllaPos;
        private Vector2 perfPos;
        private Vector2 howeverPos;
        private Vector2 recordPos;        
        private ParticleManagerComponent pmc;
        private byte titleAlpha;
        private byte backgroundAlpha;        

        public CreditsScreen(Microsoft.Xna.Framework.Game g)
            : base(g) {
            
            // x is the horizontal middle of the viewport, computed in integer math, and each line
            // starts half its measured width to the left of it. For example, a width of 1280 gives
            // x = 640, so a 300-pixel string starts at 490.
            int x = (g.GraphicsDevice.Viewport.X + g.GraphicsDevice.Viewport.Width) / 2;            
            Vector2 v = GameScreen.Font18pt.MeasureString("Programmer");
            programmerPos.X = x - v.X / 2;                        
            programmerPos.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + 80;
            v = GameScreen.Font18pt.MeasureString("Jordan Vale");
            garyPos.X = x - v.X / 2;            
            // Each line sits below the previous one by its own measured height plus a 10-pixel
            // gap. The music heading is instead placed a fixed 100 below the name line, and the
            // song title line gets a 20-pixel gap.
            garyPos.Y = programmerPos.Y + v.Y + 10;
            v = GameScreen.Font18pt.MeasureString("Music Composed and Performed (Or Improvised) By Alex Morrow");
            musicPos.X = x - v.X / 2;
            musicPos.Y = garyPos.Y + 100;
            v = GameScreen.Font18pt.MeasureString("(C) 2010 Sample Songs Co. (BMI)");
            howeverPos1.X = x - v.X / 2;
            howeverPos1.Y = musicPos.Y + v.Y + 10;
            v = GameScreen.Font18pt.MeasureString("(P) 2010 Example Audio Ltd.");
            recordPos1.X = x - v.X / 2;
            recordPos1.Y = howeverPos1.Y + v.Y + 10;         
            v = GameScreen.Font18pt.MeasureString("Scylla And Charybdis (from the album Sample Band - Sunrise)");
            syllaPos.X = x - v.X / 2;            
            syllaPos.Y = recordPos1.Y + v.Y + 20;
            v = GameScreen.Font18pt.MeasureString("Composed By Alex Morrow; Performed By him and Casey Dunn");
            perfPos.X = x - v.X / 2;
            perfPos.Y = syllaPos.Y + v.Y + 10;
            v = GameScreen.Font18pt.MeasureString("(C) 1995 Sample Songs Co. (BMI)");
            howeverPos.X = x - v.X / 2;
            howeverPos.Y = perfPos.Y + v.Y + 10;
            v = GameScreen.Font18pt.MeasureString("(P) 1995 Example Audio Ltd.");
            recordPos.X = x - v.X / 2;
            recordPos.Y = howeverPos.Y + v.Y + 10;

            // The button icon is drawn at a third of its texture size, 5 pixels in from the left
            // and bottom of the title-safe area. Its label sits 3 pixels to the right of the icon
            // and 3 pixels higher.
            bButtonRec.Width = bButtonTexture.Width / 3;
            bButtonRec.Height = bButtonTexture.Height / 3;
            v = GameScreen.Font14pt.MeasureString("Select");
            bButtonRec.X = g.GraphicsDevice.Viewport.TitleSafeArea.X + 5;
            bButtonRec.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + g.GraphicsDevice.Viewport.TitleSafeArea.Height - bButtonRec.Height - 5;
            backPos.X = bButtonRec.X + bButtonRec.Width + 3;
            backPos.Y = bButtonRec.Y - 3;

            IAudioEngineService aes = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            backSound = new WorkEventSoundPlay();
            backSound.SoundBank = aes.SoundBank;
            backSound.SoundName = "Back";            
            backSound.AddToWorkQueueMethod = Worker.AddNormal;
        }

        public override void AddServices() {
            base.AddServices();

            // The camera sits 5 units out on Z looking at the origin, facing the smoke emitters
            // that AddSmoke places around X = ±2 and Y = -3.
            Camera camera = new Camera(Game);
            CameraDescription cd = new CameraDescription();
            cd.FieldOfView = MathHelper.ToRadians(45.0f);
            IGraphicsDeviceService gds = (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));
            cd.AspectRatio = gds.GraphicsDevice.Viewport.AspectRatio;
            cd.NearPlaneDistance = .01f;
            cd.FarPlaneDistance = 200.0f;

            Vector3 tranVec = new Vector3(0, 0, 5);
            cd.Position = tranVec;
            cd.OriginReference = tranVec;
            cd.Target = Vector3.Zero;
            cd.UpVector = Vector3.Up;
            cd.RightVector = Vector3.UnitX;
            camera.Initialize(cd);
            Add(camera);

            // pmc is created only here and AddSmoke uses it, so AddServices must run before Update
            // reaches the smoke stage.
            pmc = new ParticleManagerComponent(Game);            
            IntegrityDescription pmcd = new IntegrityDescription();
            pmc.Initialize(pmcd);
            Add(pmc);
        }

        public void LeftStickComplete() {        
        }

        public void DPadComplete() {
        }

        public void AButtonPress() {
        }

        public void BButtonPress() {
            backSound.AddToQueue();
            // The back sound is queued before the screen switches, and the main menu is reached
            // through a TransitionScreen that is given both this screen and the menu.
            TransitionScreen ts = new TransitionScreen(Game, this, new MainMenuScreen(Game));
            screenManagerService.CurrentScreen = ts;
        }

        public override void Update() {
            // Text fades in first, then the background, and only when both are opaque does each
            // Update add smoke. Each alpha starts at 0 and rises by 3, reaching 255 exactly after
            // 85 updates, so neither byte wraps.
            if (titleAlpha < 255) titleAlpha+=3;
            else if (backgroundAlpha < 255) backgroundAlpha+=3;
            else AddSmoke();             
            base.Update();
            // The input listener is created once, on the first Update and after base.Update; until
            // then no button press reaches this screen.
            if (inputService == null) {
                inputService = (IInputService)Game.Services.GetService(typeof(IInputService));
                inputListener = new InputListener(Game, this);
                Add(inputListener);
            }
        }

        public override void Draw() {
            // The background is drawn alone with backgroundAlpha, so the child components drawn by
            // base.Draw, such as the particles, appear over it and the credit text appears over
            // both.
            spriteBatch.Begin();
            spriteBatch.Draw(titleTexture, Vector2.Zero, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)backgroundAlpha));
            spriteBatch.End();
            base.Draw();
            spriteBatch.Begin();
            spriteBatch.DrawString(GameScreen.Font18pt, "Programmer", programmerPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "Jordan Vale", garyPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "Music Composed and Performed (Or Improvised) By Alex Morrow", musicPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "(C) 2010 Sample Songs Co. (BMI)", howeverPos1, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "(P) 2010 Example Audio Ltd.", recordPos1, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "Scylla And Charybdis (from the album Sample Band - Sunrise)", syllaPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "Composed By Alex Morrow; Performed By him and Casey Dunn", perfPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "(C) 1995 Sample Songs Co. (BMI)", howeverPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.DrawString(GameScreen.Font18pt, "(P) 1995 Example Audio Ltd.", recordPos, new Microsoft.Xna.Framework.Color(255, 255, 255, (int)titleAlpha));
            // The button icon and its label are drawn fully opaque from the first frame, unlike
            // the fading credit text.
            spriteBatch.Draw(bButtonTexture, bButtonRec, Microsoft.Xna.Framework.Color.White);
            spriteBatch.DrawString(GameScreen.Font14pt, "Back", backPos, Microsoft.Xna.Framework.Color.White);
            spriteBatch.End();
        }

        private void AddSmoke() {
            // Two spice emitters on the left and two skunk emitters on the right, each pair 0.5
            // apart, each receive 5 particles per call.
            Vector3 loc = new Vector3(-2, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref loc);
            loc = new Vector3(-2.5f, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref loc);
            loc = new Vector3(2, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref loc);
            loc = new Vector3(2.5f, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref loc);            
        }
    }
}
